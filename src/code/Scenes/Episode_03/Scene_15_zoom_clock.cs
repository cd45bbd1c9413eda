/*
 * Runs the clock close-up, where applying the load tool starts the clock. On the first application
 * it plays the sound, sets GS_CLOCK_RUNED, plays the animation, adds an idle sound once that
 * animation ends and disables the zoom after 2.5 s. When the task is already complete it only
 * hides the zone.
 */
using UnityEngine;

public class Scene_15_zoom_clock : ZoomSceneTall {

	const string GS_CLOCK_RUNED = "15_clock_runed";

	const string T_NEEDLE = "15_needle";
	const string T_LOAD = "16_load";

	const string TIP_CLOCK = "15_zoom_clock";

	const string S_APPLY_LOAD = "15/clock";
	const string S_IDLE = "15/clock_idle";

	#region Variables

	[SerializeField]
	ActiveZone m_zoneApplyLoad;

	[SerializeField]
	CompositionSequence m_animationApplyLoad;

	#endregion

	public override void Awake() {
		base.Awake();
		m_animationApplyLoad.Stop();
	}

	public override void Start() {
		base.Start();
		
		AddApplyToolTask(T_LOAD, m_zoneApplyLoad, delegate(Task task) {
			m_zoneApplyLoad.Hide();
			if(!task.complete) {

				PlaySound(S_APPLY_LOAD);

				GameState.Set(GS_CLOCK_RUNED);

				m_animationApplyLoad.Play();
				m_animationApplyLoad.onFinish += delegate(CompositionSequence sequence) {
					PlaySound(S_IDLE);
				};
				DisableAt(2.5f);
			}
		}, TIP_CLOCK, false);

	}

}
