/*
 * Runs the bell close-up. Applying the bell tool plays an insert animation while input is blocked,
 * then shows the bell and its ring zone. Ringing sets GS_BELL_RINGING, which the dais reads when a
 * zoom closes. The zoom is disabled after the ring animation's duration, or after 1.5 s when the
 * task is already complete.
 */
using UnityEngine;

public class Scene_16_zoom_bell : ZoomSceneTall {

	const string T_BELL = "17_bell";

	const string TIP_BELL = "16_bell";

	public const string GS_BELL_RINGING = "16_zoom_bell_ringing";

	#region Variables

	[SerializeField]
	ActiveZone m_zoneApplyBell, m_zoneTriggerRing;
	[SerializeField]
	CompositionSequence m_animBell, m_animInsert;

	#endregion

	public override void Awake() {
		base.Awake();
		m_zoneTriggerRing.Hide();
		m_animInsert.Stop();
		m_animBell.StopAndHide();
	}

	public override void Start() {
		base.Start();
		
		AddApplyToolTask(T_BELL, m_zoneApplyBell, delegate(Task task) {
			m_zoneApplyBell.Hide();

			if(!task.complete) {				
				m_zoneTriggerRing.Show();
				m_inputBlocker.Show();
				// Attached before ShowAndPlay, so the blocker is lifted and the bell shown only
				// once the insert ends.
				m_animInsert.onFinish += delegate(CompositionSequence anim){
					anim.Hide();
					m_animBell.Show();
					m_inputBlocker.Hide();
				};
				m_animInsert.ShowAndPlay();
			}

			else {
				m_animBell.Show();
				m_zoneTriggerRing.Show();
			}
		}, TIP_BELL, false);

		AddTriggerTask(m_zoneTriggerRing, delegate(Task task) {
			GameState.Set(GS_BELL_RINGING);
			if(!task.complete) {
				PlaySound("16/bell");
				m_animBell.Play();
				DisableAt(m_animBell.duration);
			}
			else {
				DisableAt(1.5f);
				m_animBell.Rewind(false);
				m_animBell.Rewind(true);
			}
		}, Cursor.Type.HandAnimated);
	}
}
