/*
 * Runs the zoomed vacuum-cleaner puzzle as a chain of tasks in which each step reveals the zone
 * for the next. The off switch stops the idle animation and the working sound and reveals the
 * cover. Opening the cover reveals the acorn, taking the acorn reveals the cleaner, and taking the
 * cleaner records it in GameState. Awake hides every zone and layer that a later step shows, so at
 * first only the off switch and the tip zone can be clicked. The zoom disables itself 1.5 seconds
 * after the cleaner is found.
 */
using UnityEngine;

// минимешный вакуум
public class Scene_06_zoom_cleaner : ZoomSceneTall
{
	const string GS_CLEANER_TAKED = "06_cleaner_is_taken";
	const string GS_CLEANER_STOPED = "06_cleaner_stoped";
	public const string GS_VACUUM_CLEANER_OPENED = "06_zoom_cleaner_vacuum_cleaner_opened";

	const string TIP_CLEANER = "06_zoom_cleaner";

	const string S_CLEANER_OFF = "06/cleaner_off";
	const string S_CLEANER_OPEN = "06/cleaner_open";

	const string T_ACORN = "06_acorn";
	const string T_VACUUM_CLEANER = "06_vacuum_cleaner";

	[SerializeField] ActiveZone m_zoneAcorn;
	[SerializeField] ActiveZone m_zoneCleaner;
	[SerializeField] ActiveZone m_zoneCover;
	[SerializeField] ActiveZone m_zoneOff;
	[SerializeField] ActiveZone m_zoneTip;

	[SerializeField] Sprite m_layerAcorn;
	[SerializeField] Sprite m_layerCleaner;
	[SerializeField] Sprite m_layerButton;
	[SerializeField] Sprite m_layerCover;
	[SerializeField] Sprite m_layerHandle;

	[SerializeField] CompositionSequence m_animationIdle;
	[SerializeField] Sprite m_animationButton;
	[SerializeField] CompositionSequence m_animationOpen;

	public override void Awake()
	{
		base.Awake();

		m_zoneCleaner.Hide();
		m_zoneCover.Hide();
		m_zoneAcorn.Hide();
		m_animationOpen.StopAndHide();
		m_layerButton.Hide();
		m_layerCleaner.Hide();

		ShowTipOnClick(m_zoneTip, TIP_CLEANER);
	}

	public override void Start()
	{
		base.Start();

		Profiles.current.journal.GoalsAdd("wiki/viki_10");
		// The off-switch task stops this sound by the same name string, so the two strings must
		// stay identical.
		PlaySound("06/cleaner_work_in_zoom", true);

		AddTriggerTask(m_zoneOff, delegate(Task task) {

			m_zoneOff.Hide();
			m_animationIdle.StopAndHide();
			m_layerCleaner.Show();
			m_animationOpen.Show();
			m_zoneCover.Show();
			m_layerCover.Hide();
			m_layerHandle.Hide();
			m_zoneTip.Hide();
			StopSound("06/cleaner_work_in_zoom");
			// Only the first, uncompleted run sets the stopped flag, plays the sound and runs the
			// button animation. The visual changes above apply in both cases.
			if (!task.complete)
			{
				GameState.Set(GS_CLEANER_STOPED, true);
				PlaySound(S_CLEANER_OFF);
				m_animationButton.Show();
				m_animationButton.PlayAnimation(ChangeType.StartToEnd);
			}
		}, Cursor.Type.HandAnimated);

		AddTriggerTask(m_zoneCover, delegate(Task task) {

			m_zoneCover.Hide();
			m_zoneAcorn.Show();
			if (!task.complete)
			{
				GameState.Set(GS_VACUUM_CLEANER_OPENED, true);
				PlaySound(S_CLEANER_OPEN);
				m_animationOpen.Play();
			}
			else
			{
				// In the completed branch the open animation is rewound instead of played, and no
				// sound or state write repeats.
				m_animationOpen.Rewind(true);
			}
		}, Cursor.Type.HandAnimated);

		AddFindToolTask(T_ACORN, m_layerAcorn.gameObject, m_zoneAcorn, delegate(Task task) {

			m_zoneAcorn.Hide();
			m_zoneCleaner.Show();
		});

		AddFindToolTask(T_VACUUM_CLEANER, m_layerCleaner.gameObject, m_zoneCleaner, delegate(Task task) {

			m_zoneCleaner.Hide();
			m_animationButton.Hide();
			m_animationOpen.Hide();
			if (!task.complete)
			{
				GameState.Set(GS_CLEANER_TAKED, true);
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

		if (tool.name == T_VACUUM_CLEANER)
		{
			DisableAt(1.5f);
		}
	}
}
