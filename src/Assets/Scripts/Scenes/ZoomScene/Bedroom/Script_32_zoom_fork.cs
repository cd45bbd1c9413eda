/*
 * Close-up where the tool named by T_FORK is applied to a target zone, after which the scene
 * disables itself.
 */
using UnityEngine;

public class Script_32_zoom_fork : ZoomSceneTall
{
	const string T_FORK 	= "31_pennant";

	const string LVL_MG_RAT 	= "32_mg_rat_race";

	const string TIP_FORK = "32_zoom_fork_click_on_fork_target_place";

	const string S_APPLY_FORK 	= "32/apply_fork";

	[SerializeField]
	CompositionSequence m_animForkApplying;

	[SerializeField]
	ActiveZone 	m_zoneApplyFork;

	public override void Awake()
	{
		base.Awake();
		m_animForkApplying.Stop();

	}

	public override void Start()
	{
		base.Start();

		AddApplyToolTask(T_FORK, m_zoneApplyFork, task =>
		{
			m_zoneApplyFork.Hide();

			if(task.complete == false)
			{
				PlaySound(S_APPLY_FORK);
				// The delay covers the whole applying animation plus 1.5 s; a restored,
				// already-complete task waits only 1.5 s.
				DisableAt(m_animForkApplying.duration + 1.5f);
				m_animForkApplying.Play();
			}
			else
			{
				DisableAt(1.5f);
			}

		}, TIP_FORK);
	}
}
