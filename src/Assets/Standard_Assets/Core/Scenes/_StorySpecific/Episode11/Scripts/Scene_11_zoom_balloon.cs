/*
 * Runs a zoom where a boathook frees a bolt and the balloon can then be moved. Applying the hook
 * sets GS_BOLT_REMOVE, and the move zone's click handler reads that flag. With the flag set, the
 * click marks the balloon done, plays the free-move sequence and the oil movie, and then disables
 * the scene. Without the flag, the click plays a right-then-left swing and returns to the resting
 * pose.
 */
using UnityEngine;

public class Scene_11_zoom_balloon : ZoomSceneTall {

	#region States and items name's

	const string GS_BALLOON_DONE = "11_balloon_done", GS_BOLT_REMOVE = "11_bolt_remove", GS_INSTRUCTION_COMPLETE = "12_instruction_complete";
	const string T_HOOK = "12_boathook";
	const string M_OIL = "11_oil";

	#endregion

	#region Sounds

	const string S_WRONG_MOVE_BALLOON = "11/wrong_move_balloon", S_MOVE_BALLOON = "11/move_baloon", S_CUTSCENE = "11/cutscene", S_REMOVE_BOLT = "11/remove_bolt";

	#endregion

	const float MT_OIL = 11f;
	const string TIP_BOLT = "11_zoom_balloon_bolt", TIP_OILER = "11_zoom_balloon_oiler";

	[SerializeField] ActiveZone m_zoneApplyBagor, m_zoneMoveLeft, m_zoneOilerTip;
	[SerializeField] CompositionSequence m_animationRemoveBolt, m_animationMoveRight, m_animationMoveLeft, m_animationMoveFree;

	/// <summary>
	/// Sets the starting pose: the move-right sequence stays visible as the resting balloon, while
	/// the move-left, move-free and bolt-removal sequences are stopped and hidden.
	/// </summary>
	public override void Awake() {
		base.Awake();
		m_animationRemoveBolt.Stop();
		m_animationMoveLeft.StopAndHide();
		m_animationMoveRight.Stop();
		m_animationMoveFree.StopAndHide();
		m_animationRemoveBolt.StopAndHide();
	}

	public override void Start() {
		base.Start();
		// The hint entry tracks "11_move_balloon_ready", which the hook task sets true and a
		// successful move sets false.
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneMoveLeft.name, "11_move_balloon_ready", true);
		ShowTipOnClick(m_zoneOilerTip, TIP_OILER);
		m_zoneMoveLeft.cursor = Cursor.Type.HandAnimated;
		m_zoneMoveLeft.onMouseClick += (click) => {
			// Input stays blocked for the whole move; in this handler only the wrong-move path
			// releases it, after its return swing.
			m_inputBlocker.Show();
			if (GameState.Has(GS_BOLT_REMOVE)) {
				if (GameState.Has(GS_INSTRUCTION_COMPLETE)) {
					GameState.Set("12_ornitopter_ready_to_fly_0", true);
				}
				GameState.Set("11_move_balloon_ready", false);
				GameState.Set(GS_BALLOON_DONE, true);
				PlaySound(S_MOVE_BALLOON);
				m_animationMoveRight.Hide();
				m_animationMoveFree.ShowAndPlay();
				m_animationMoveFree.onFinish = (finish) => {
					PlaySound(S_CUTSCENE);
					PlayMovie(M_OIL, MT_OIL).onFinish = Disable;
				};

			} else {
				PlaySound(S_WRONG_MOVE_BALLOON);
				m_animationMoveRight.Play();
				// On a wrong move the balloon swings right, then left, then the right sequence is
				// rewound and shown again, so the resting pose is restored and the click can be
				// retried.
				m_animationMoveRight.onFinish = (finish) => {
					m_animationMoveRight.StopAndHide();
					m_animationMoveLeft.ShowAndPlay();
				};

				m_animationMoveLeft.onFinish = (finish) => {
					m_animationMoveRight.Rewind(true);
					m_animationMoveRight.Rewind(false);
					m_animationMoveRight.Show();
					m_animationMoveLeft.Hide();
					m_inputBlocker.Hide();
				};
			}
		};

		AddApplyToolTask(T_HOOK, m_zoneApplyBagor,
			(task) => {
				m_zoneApplyBagor.Hide();
				m_animationMoveRight.Hide();
				m_animationMoveFree.Show();
				// Only the first application sets the flags and plays the bolt removal with input
				// blocked; when the task is already complete, the bolt sequence is just hidden and
				// the freed pose shown.
				if (!task.complete) {
					GameState.Set("11_move_balloon_ready", true);
					GameState.Set(GS_BOLT_REMOVE, true);
					PlaySound(S_REMOVE_BOLT);
					m_inputBlocker.Show();
					m_animationRemoveBolt.ShowAndPlay();
					m_animationRemoveBolt.onFinish = (finish) => {
						m_animationRemoveBolt.Hide();
						m_inputBlocker.Hide();
					};
				} else {
					m_animationRemoveBolt.Hide();
				}
			},

		TIP_BOLT, false);
	}
}
