/*
 * Runs a sharpener zoom where clicking the crank spins the gears once, and applying the rusty
 * razor plays the razor animation, grants the sharpened razor and disables the scene after 1.5
 * seconds. The gears loop by default, so the crank turns looping off for one pass and the finish
 * handler turns it back on and stops them.
 */
using UnityEngine;

public class Scene_21_zoom_sharpener : ZoomSceneTall {
	private const string T_RUSTY_RAZOR = "25_rusty_razor";
	private const string T_RAZOR = "21_razor";
	private const string T_SKIN = "20_skin";
	private const string TIP_SHARPENER = "21_zoom_sharpener";
	private const string S_SHARPENER = "21/sharpener";
	private const string S_RAZOR = "21/razor";
	[SerializeField] private ActiveZone m_zoneApplyRazor = null;
	[SerializeField] private ActiveZone m_zoneTurn = null;
	[SerializeField] private CompositionSequence m_animationRazor = null;
	[SerializeField] private CompositionSequence m_animationGears = null;
	[SerializeField] private CompositionSequence m_animationGears2 = null;

	public override void Awake()
	{
		base.Awake();

		m_animationGears.Stop();
		m_animationRazor.StopAndHide();
		m_animationGears2.Stop();
		// The crank zone is a plain click zone, not a task, so it can be turned any number of
		// times until the razor is applied.
		m_zoneTurn.cursor = Cursor.Type.HandAnimated;
	}

	public override void Start()
	{
		base.Start();

		m_zoneTurn.onMouseClick = delegate(MouseResponder responder) {
			PlaySound(S_SHARPENER);
			m_animationGears.cyclic = false;
			m_animationGears2.cyclic = false;
			m_inputBlocker.Show();
			m_animationGears.Play();
			m_animationGears2.Play();
			// Only the second gear sequence carries the finish handler, and that handler resets
			// and stops both sequences and unblocks input.
			m_animationGears2.onFinish = delegate(CompositionSequence sequence) {
				m_animationGears.cyclic = true;
				m_animationGears.Stop();
				m_animationGears2.cyclic = true;
				m_animationGears2.Stop();
				m_inputBlocker.Hide();
			};
		};

		AddApplyToolTask(T_RUSTY_RAZOR, m_zoneApplyRazor, delegate(Task task) {
			m_zoneTurn.Hide();
			m_zoneApplyRazor.Hide();

			if (!task.complete)
			{
				PlaySound(S_RAZOR);
				m_animationRazor.ShowAndPlay();
				m_animationGears.Play();
				m_animationGears2.Play();
				m_animationRazor.onFinish = delegate(CompositionSequence sequence) 
				{
					// The gears loop while the razor animation plays. When it ends they are
					// switched to non-looping, so each finishes its current pass instead of
					// repeating.
					m_animationGears.cyclic = false;
					m_animationGears2.cyclic = false;
					ToolFoundScreen.Show(Tools.Add(T_RAZOR), delegate(ToolFoundScreen screen) {
						DisableAt(1.5f);
					});
				};
			}
			else
			{
				// On a repeat visit the razor is granted only if it is not already held alive, so
				// the tool is never added twice.
				if (!Tools.HaveAlive(T_RAZOR))
				{
					ToolFoundScreen.Show(Tools.Add(T_RAZOR), delegate(ToolFoundScreen screen) {
						DisableAt(1.5f);
					});
				}
			}
		}, TIP_SHARPENER);
	}
}
