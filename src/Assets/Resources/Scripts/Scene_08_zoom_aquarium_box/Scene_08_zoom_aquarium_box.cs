/*
 * Round zoom of the aquarium box that holds the captain key. It reads GS_MG_WIN, shared with the
 * aquarium scene, to decide whether the box opens on click or already stands open with the key
 * showing. On pickup it sets GS_KEY_PICKED, which the aquarium scene reads to hide its box link.
 * The zoom closes 1.5 s after the key is taken.
 */
using UnityEngine;

public class Scene_08_zoom_aquarium_box : ZoomSceneRound 
{


	private const string GS_KEY_PICKED				= "08_capitan_key_picked";
	private const string GS_MG_WIN					= "08_mg_submarine_complete";
	private const string GS_BOX_OPEN				= "08_box_open";

	private const string T_CAPITAN_KEY				= "08_captain_key";
	private const string TIP_KAPITAN_KEY			= "08_capitan_key";
	
	////////////////////////////////////////////////

	[SerializeField] private ActiveZone m_zoneOpenBox;
	[SerializeField] private ActiveZone m_zonePickedKey;
	[SerializeField] private ActiveZone m_zoneKeyTip;
	[SerializeField] private ActiveZone m_zoneTips;

	[SerializeField] private Sprite		m_layerOpenBox;
	[SerializeField] private Sprite		m_layerCloseBox;
	[SerializeField] private Sprite		m_layerKeyInWater;
	[SerializeField] private Sprite		m_layerKeyInBox;
	
	////////////////////////////////////////////////
	
	public override void Awake()
	{
		base.Awake();
		
		m_zonePickedKey.Hide();

		m_layerOpenBox.Hide();
		m_layerKeyInBox.Hide();
		
		m_zoneOpenBox.cursor = Cursor.Type.HandAnimated;
		ShowTipOnClick(m_zoneKeyTip, new string[] {TIP_KAPITAN_KEY});
		ShowTipOnClick(m_zoneTips, new string[] {"08_place_to_drop_key"});
	}
	
	////////////////////////////////////////////////
	
	public override void Start() 
	{
		base.Start();
		
		// Clears the visit flag that the aquarium scene registered as the mini-quest hint for this
		// box zone.
		if(GameState.Has("08_aqu_box_visited"))
		{
			GameState.Set("08_aqu_box_visited", false);
		}
		
		if(GameState.Has(GS_MG_WIN))
		{
			m_layerKeyInBox.Show();
			m_layerKeyInWater.Hide();
			m_zoneKeyTip.Hide();
			m_zoneTips.Hide();
		}

		if(!GameState.Has(GS_MG_WIN))
		{
			// Before the minigame is won, the box can be opened by hand but the key zone stays
			// hidden; after the win, the box is shown open at once and the key can be picked.
			m_zoneOpenBox.onMouseClick = delegate(MouseResponder responder) 
			{
				m_zoneOpenBox.Hide();
				m_layerCloseBox.Hide();
				m_layerOpenBox.Show();
				
				PlaySound("08/open_box", false);
				
				if(GameState.Has(GS_MG_WIN))
				{
					m_zonePickedKey.Show();
				}
			};
		}
		else
		{
			m_zoneOpenBox.Hide();
			m_layerCloseBox.Hide();
			m_layerOpenBox.Show();
			
			m_zonePickedKey.Show();
		}
		
		AddFindToolTask(T_CAPITAN_KEY, m_layerKeyInBox.gameObject, m_zonePickedKey, delegate(Task task) 
		{
			if(!task.complete)
			{
				GameState.Set(GS_KEY_PICKED, true);
			}
			else
			{
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// Only the captain key closes the zoom, 1.5 s after its pickup finishes.
		if (tool.name == T_CAPITAN_KEY) 
		{
			DisableAt(1.5f);
		}
	}
}
