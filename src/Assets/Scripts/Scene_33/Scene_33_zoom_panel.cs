/*
 * Runs a zoomed panel puzzle in four steps: open the cover, apply a spring, apply a valve, then
 * turn the valve. Each step's handler is registered with AddTriggerTask or AddApplyToolTask. A
 * handler either plays the step live with sound and animation (task.complete false) or restores a
 * step already done by going straight to its end state. The spring and the valve can be applied in
 * either order, and two GameState flags let whichever comes second reveal the rotate trigger.
 * Awake hides everything that has to wait for an earlier step.
 */
using System;
using UnityEngine;
using System.Xml.XPath;

public class Scene_33_zoom_panel : ZoomSceneTall {

	private const string T_SPRING = "27_spring";
	private const string T_VALVE = "34_valve";
	private const string GS_VALVE_APPLAYED = "33_valve_applayed";
	private const string GS_SPRING_APPLAYED = "33_spring_applayed";
	private const string GS_33_VALVE_ALREADY_USERD = "33_valve_already_userd";
	private const string TIP_CONTROL = "33_zoom_panel_click_on_control";
	private const string S_INSERT = "33/insert";
	private const string S_UP_LADDER = "33/up_leader";
	private const string S_OPENING = "33/opening";

	[SerializeField]
	private ActiveZone m_zoneApplySpring;
	[SerializeField]
	private ActiveZone m_zoneApplyValve;
	[SerializeField]
	private ActiveZone m_zoneTriggerRotateValve;
	[SerializeField]
	private ActiveZone m_zoneOpen;
	[SerializeField]
	private Sprite m_layerValve;
	[SerializeField]
	private CompositionSequence m_animApplyigSpring;
	[SerializeField]
	private CompositionSequence m_animOpening;
	[SerializeField]
	private CompositionSequence m_animClosing;
	[SerializeField]
	private CompositionSequence m_animRotateValve;

	public override void Awake() {
		base.Awake();
		m_zoneApplySpring.Hide();
		m_zoneTriggerRotateValve.Hide();
		m_animOpening.Stop();
		m_animApplyigSpring.StopAndHide();
		m_animClosing.StopAndHide();
		m_animRotateValve.StopAndHide();
		m_layerValve.Hide();
	}

	public override void Start() {
		base.Start();

		AddTriggerTask(m_zoneOpen, task => {
			m_zoneOpen.Hide();
			if(!task.complete) {
				PlaySound(S_OPENING);
				m_animOpening.Play();
				m_animOpening.onFinish += sequence => {
					m_zoneApplySpring.Show();
				};
			} else {
				// Restore path: the opening animation is rewound instead of played, and the spring
				// zone is revealed just as the live onFinish handler would reveal it.
				m_animOpening.Rewind();
				m_animOpening.Rewind(true);
				m_zoneApplySpring.Show();
			}
		}, Cursor.Type.HandAnimated);

		AddApplyToolTask(T_SPRING, m_zoneApplySpring, task => {
			m_zoneApplySpring.Hide();
			m_animOpening.Hide();
			if(!task.complete) {
				GameState.Set(GS_SPRING_APPLAYED, true);
				PlaySound(S_INSERT);
				m_inputBlocker.Show();
				// The valve was applied first, so the trigger is shown here, because the valve
				// handler checked the spring flag only when it ran.
				if(GameState.Has(GS_VALVE_APPLAYED)) {
					m_zoneTriggerRotateValve.Show();
				}
				m_animApplyigSpring.ShowAndPlay();
				m_animApplyigSpring.onFinish += a => {
					// Input stays blocked through both animations. The blocker is released only
					// when the closing animation finishes, and that animation starts only after
					// the spring animation ends.
					m_animClosing.onFinish += b => {
						m_inputBlocker.Hide();
					};
					
					m_animApplyigSpring.Hide();
					m_animClosing.ShowAndPlay();
				};
				m_animOpening.Hide();
			} else {
				m_animClosing.Show();
				m_animClosing.Rewind();
				m_animClosing.Rewind(true);
			}
		}, TIP_CONTROL, false);

		AddApplyToolTask(T_VALVE, m_zoneApplyValve, task => {
			m_zoneApplyValve.Hide();
			m_layerValve.Show();
			if(!task.complete) {
				PlaySound("33/apply_valve");
				GameState.Set(GS_VALVE_APPLAYED, true);
			}
			if(GameState.Has(GS_SPRING_APPLAYED)) {
				m_zoneTriggerRotateValve.Show();
			}
		}, TIP_CONTROL, false);

		AddTriggerTask(m_zoneTriggerRotateValve, task => {
			m_zoneTriggerRotateValve.Hide();
			m_layerValve.Hide();
			m_animClosing.StopAndHide();
			// This flag is set in both the live and the restore branch, and both branches then
			// call DisableAt(1.5f).
			GameState.Set(GS_33_VALVE_ALREADY_USERD, true);
			if(!task.complete) {
				m_animRotateValve.onFinish += a => {

				};
				DisableAt(1.5f);
				PlaySound(S_UP_LADDER);
				m_animRotateValve.ShowAndPlay();
			} else {
				m_animRotateValve.Rewind(true);
				DisableAt(1.5f);
			}
		}, Cursor.Type.HandAnimated);
	}
}
