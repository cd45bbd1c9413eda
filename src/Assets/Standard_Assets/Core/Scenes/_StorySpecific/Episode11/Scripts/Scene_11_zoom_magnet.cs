/*
 * Runs a magnet zoom: a tip zone explains the tokens until the magnet is applied. The magnet
 * sequence then reveals the punch, and taking the punch disables the scene.
 */
using UnityEngine;

public class Scene_11_zoom_magnet : ZoomSceneWide {

	const string T_MAGNET = "10_magnet", T_PUNCH = "11_punch";
	const string TIP_TOKENS = "11_zoom_window_tokens", TIP_MAGNET = "11_zoom_window_magnet";

	[SerializeField] ActiveZone m_zonePickedPunch, m_zoneApplyMagnet, m_zoneTips;
	[SerializeField] CompositionSequence m_animationApplyMagnet;

	public override void Awake() {
		base.Awake();
		m_zonePickedPunch.Hide();
		m_animationApplyMagnet.Stop();
	}

	public override void Start() {
		base.Start();
		ShowTipOnClick(m_zoneTips, TIP_TOKENS);
		AddApplyToolTask(T_MAGNET, m_zoneApplyMagnet, (task) => {
			m_zoneApplyMagnet.Hide();
			m_zoneTips.Hide();
			if (!task.complete) {
				PlaySound("11/screw_motion");
				m_animationApplyMagnet.ShowAndPlay();
				m_animationApplyMagnet.onFinish = (sequence) => m_zonePickedPunch.Show();
			} else {
				m_animationApplyMagnet.Show();
				m_animationApplyMagnet.Rewind(false);
				m_animationApplyMagnet.Rewind(true);
				m_zonePickedPunch.Show();
			}
		}, TIP_MAGNET, false);

		// The punch is found from the magnet sequence's own object; an already complete find
		// disables the scene here, and a fresh one does so in OnToolFoundFinish.
		AddFindToolTask(T_PUNCH, m_animationApplyMagnet.gameObject, m_zonePickedPunch, (task) => {
			if (task.complete) {
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool) {
		base.OnToolFoundFinish(tool);
		if (tool.name == T_PUNCH) {
			DisableAt(1.5f);
		}
	}
}
