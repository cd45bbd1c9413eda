/*
 * Runs the lamp close-up: applying the clip unlocks the lamp and exposes the candle, and taking
 * the candle ends the zoom 1.5 s after its found screen. On a first application the lock and door
 * animations play in turn behind an input blocker. When the task arrives already complete, the
 * open state is set at once.
 */
using UnityEngine;

public class Scene_104_zoom_lamp : ZoomSceneTall {
	private const string T_CLIP = "105_clip";
	private const string T_CANDLE = "104_candle";

	private const string GS_104_ZOOM_LAMP_LAMP_OPENED = "104_zoom_lamp_lamp_opened";

	private const string TIP_APPLYING_CLIP = "104_zoom_03_click_on_lamp";

	private const string S_LAMP_IDLE 			= "104/104_zoom_lamp_idle";
	private const string S_LAMP_OPEN_DOORS 		= "104/104_zoom_lamp_open_doors";
	private const string S_LAMP_OPEN_LOCK 		= "104/104_zoom_lamp_open_lock";

	[SerializeField] ActiveZone m_zoneApplyClip;
	[SerializeField] ActiveZone m_zoneFindCandle;

	[SerializeField] Sprite m_layerCandle;

	[SerializeField] CompositionSequence m_animOpenDoor;
	[SerializeField] CompositionSequence m_animOpenLock;

	public override void Awake () {
		base.Awake ();
		m_zoneFindCandle.Hide ();
		m_animOpenDoor.Play ();
		m_animOpenDoor.Stop ();
		m_animOpenLock.Stop ();
	}

	public override void Start() {
		base.Start();
		PlaySound(S_LAMP_IDLE, true);
		AddApplyToolTask(T_CLIP, m_zoneApplyClip, (task) => {
			m_zoneApplyClip.Hide ();
			m_zoneFindCandle.Show ();
			if ( ! task.complete) {
				// Input stays blocked until the door animation ends. The door handler is attached
				// only after the lock animation ends, so the two play strictly one after the
				// other.
				m_inputBlocker.Show ();
				GameState.Set (GS_104_ZOOM_LAMP_LAMP_OPENED, true);
				m_animOpenLock.onFinish += (anim)=>{
					m_animOpenLock.Hide();
					m_animOpenDoor.onFinish += (doorAnim) => {
						m_inputBlocker.Hide ();
					};
					PlaySound(S_LAMP_OPEN_DOORS);
					m_animOpenDoor.Play ();
				};
				PlaySound(S_LAMP_OPEN_LOCK);
				m_animOpenLock.Play ();
			}
			else {
				m_animOpenDoor.Rewind (true);
				m_animOpenLock.Hide ();
				m_zoneFindCandle.Show ();
			}
		}, TIP_APPLYING_CLIP);
		// The idle sound started with looping on is stopped once the candle is taken.
		AddFindToolTask (T_CANDLE, m_layerCandle.gameObject, m_zoneFindCandle, (task)=>{StopSound (S_LAMP_IDLE);});
	}

	protected override void OnToolFoundFinish (Tool tool) {
		base.OnToolFoundFinish (tool);
		if (tool.name == T_CANDLE) {
			DisableAt (1.5f);
		}
	}

}
