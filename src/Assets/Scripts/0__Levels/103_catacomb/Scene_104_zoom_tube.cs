/*
 * Runs the tube close-up: applying the candle reveals a button to pick up, and taking the button
 * closes the zoom 1.5 s after its found screen. A first application plays the insert animation
 * behind an input blocker; a task that is already complete jumps straight to the idle loop.
 */
using UnityEngine;

public class Scene_104_zoom_tube : ZoomSceneWide {
	private const string T_CANDLE = "104_candle";
	private const string T_BUTTON = "104_button";

	private const string TIP_APPLYING_CANDLE = "104_zoom_02_click_on_dark";

	private const string S_CANDLE_INSERT = "104/104_zoom_tube_candle_insert";

	[SerializeField] ActiveZone m_zoneApplyCandle;
	[SerializeField] ActiveZone m_zoneFindButton;
	[SerializeField] Sprite m_layerButton;
	[SerializeField] CompositionSequence m_animCandleApplying;
	[SerializeField] CompositionSequence m_animIdle;

	public override void Awake () {
		base.Awake ();
		m_zoneFindButton.Hide ();
		m_animCandleApplying.Stop ();
		m_animIdle.StopAndHide ();
	}

	public override void Start () {
		base.Start ();

		AddApplyToolTask (T_CANDLE, m_zoneApplyCandle, (task) => {
			m_zoneApplyCandle.Hide ();
			if ( ! task.complete) {
				m_inputBlocker.Show ();
				m_zoneFindButton.Show ();
				PlaySound ("104/apply_candle");
				// When the insert animation ends, the insert sound is cut, the idle loop takes
				// over and input is released; the button zone was already shown before the
				// animation.
				m_animCandleApplying.onFinish += (anim) => {
					StopSound(S_CANDLE_INSERT);
					m_animCandleApplying.Hide ();
					m_animIdle.ShowAndPlay ();
					m_inputBlocker.Hide ();
				};
				m_animCandleApplying.Play ();
				PlaySound (S_CANDLE_INSERT);
			}
			else {
				m_animCandleApplying.Hide ();
				m_animIdle.ShowAndPlay ();
				m_zoneFindButton.Show ();
			}
		}, TIP_APPLYING_CANDLE);

		AddFindToolTask (T_BUTTON, m_layerButton.gameObject, m_zoneFindButton);
	}

	protected override void OnToolFoundFinish (Tool tool) {
		base.OnToolFoundFinish (tool);
		if (tool.name == T_BUTTON) {
			DisableAt (1.5f);
		}
	}
}
