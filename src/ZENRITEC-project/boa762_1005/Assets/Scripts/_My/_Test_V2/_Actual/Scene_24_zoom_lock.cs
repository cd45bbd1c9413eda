/*
 * Lock close-up where applying the key hides the zone, plays a sound and sets the key-inserted
 * flag that the heart zoom checks. It then plays the insert animation and disables this zoom after
 * 1.5 seconds.
 */
using UnityEngine;

//-----------------------------------------------------------------------
public class Scene_24_zoom_lock : ZoomSceneRound
{
	private const string GS_KEY_INSERTED = "24_key_inserted";
	private const string T_KEY = "23_key_to_the_larvae";
	private const string S_KEY = "24/apply_key";	
	
	[SerializeField]
	private ActiveZone m_zoneApplyKey	= null;
	[SerializeField]
	private CompositionSequence m_animationInsertKey = null;
	
	//----------------------------------------------------------

	public override void Awake ()
	{
		base.Awake();
		m_animationInsertKey.StopAndHide();
	}
	
	//----------------------------------------------------------
	public override void Start ()
	{
		base.Start();
		
		AddApplyToolTask( T_KEY, m_zoneApplyKey, delegate(Task task) {
			m_zoneApplyKey.Hide();
			// When the task is already complete, only the zone is hidden, and the flag and
			// animation are left untouched.
			if (!task.complete) 
			{
				
				PlaySound(S_KEY, false);
				GameState.Set(GS_KEY_INSERTED, true);
				m_animationInsertKey.ShowAndPlay();
				DisableAt(1.5f);
			}
		},"24_need_key",false);
	
	}
	
	//----------------------------------------------------------
}
