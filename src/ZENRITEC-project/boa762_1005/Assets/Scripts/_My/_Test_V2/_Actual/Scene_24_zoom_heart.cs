/*
 * Heart close-up where the cupped leaf draws blood, and which reacts to the key placed in the lock
 * close-up. Awake links the lock zone to its zoom level, hides the cover and wire zones and stops
 * both animations; Start then registers the leaf task. Progress lives in GameState flags, and
 * ValidateLayers rereads them at start and after each child zoom closes, so a key inserted in the
 * lock shows up on return.
 */
using UnityEngine;

//----------------------------------------------------------------------------------------
public class Scene_24_zoom_heart : ZoomSceneTall
{
	private const string GS_COVER_OPEN = "24_opne_cover";
	private const string GS_KEY_INSERTED = "24_key_inserted";
	private const string GS_BLOOD_TAKED = "24_blood_taked";
	private const string GS_WIRE_COMPLETE = "24_wire_complete";

	private const string T_BLOOD = "24_tree_blood";
	private const string T_LEAF = "23_cupped_leaf";
	private const string T_KEY = "23_key_to_the_larvae";
	
	private const string LVL_Z_LOCK = "24_zoom_lock";

	private const string S_INTERNOISE = "24/heart_idle";
	private const string S_LADLE = "24/ladle";
	
	[SerializeField]
	private ActiveZone m_zoneTakeBlood = null;
	[SerializeField]
	private ActiveZone m_zoneOpenCover = null;
	[SerializeField]
	private ActiveZone m_zoneApplyWire = null;
	[SerializeField]
	private ActiveZone m_zoneZoomLock = null;
	
	[SerializeField]
	private CompositionSequence m_animApplyKey = null;
	[SerializeField]
	private CompositionSequence m_animGetBlood = null;
	
	//-----------------------------------------------------------------------

	public override void Awake ()
	{
		base.Awake();
		CreateZoomLink( m_zoneZoomLock, LVL_Z_LOCK );
		
		m_zoneOpenCover.Hide();
		m_zoneApplyWire.Hide();
		
		m_animApplyKey.Stop();
		m_animGetBlood.Stop();
	}
	//-----------------------------------------------------------------------
	public override void Start ()
	{
		base.Start();
		
		PlayInternoise(S_INTERNOISE);
		
		// The callback runs on first use and also when the task is already complete. On first use
		// the blood flag is set at once, but the blood tool is granted only when the animation
		// ends. In the complete case the tool is added only if it is missing, and the animation is
		// removed.
		AddApplyToolTask( T_LEAF, m_zoneTakeBlood, delegate(Task task) {
			m_zoneTakeBlood.Hide();
			if (!task.complete) 
			{
				PlaySound(S_LADLE, false);
				GameState.Set(GS_BLOOD_TAKED, true);
				m_animGetBlood.onFinish += delegate (CompositionSequence a) {
					ToolFoundScreen.Show(Tools.Add(T_BLOOD));
				};
				m_animGetBlood.Play();
				return;
			}
			else
			{
				if (!Tools.Have(T_BLOOD))
				{
					ToolFoundScreen.Show(Tools.Add(T_BLOOD));
				}
				m_animGetBlood.Destroy();
			}
		},"24_liquid",false);
		
		ValidateLayers();
	
	}
	//-----------------------------------------------------------------------
	
	
	public override void OnZoomClose (ZoomScene zoom)
	{
		base.OnZoomClose (zoom);
		ValidateLayers();
	}
	private void ValidateLayers()
	{
		// The cover check keeps the cover zone from showing again once the cover is recorded as
		// open.
		if (GameState.Has(GS_KEY_INSERTED) && !GameState.Has(GS_COVER_OPEN))
		{
			m_animApplyKey.Rewind();
			m_zoneOpenCover.Show();
		}
		
		if ( GameState.Has("24_zoom_lock_disabled") )
		{
			Disable();
		}
	}
	//-----------------------------------------------------------------------

}
