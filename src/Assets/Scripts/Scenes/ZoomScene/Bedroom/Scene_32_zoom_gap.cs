/*
 * Close-up of a gap where a banana is applied and the pass is then taken. Applying the banana for
 * the first time sets the robot flag, plays the banana animation and calls CloseAt when it
 * finishes. The card, robot hand and pass pickup zone are set up only in the branch for an
 * already-complete banana task. The find-pass callback disables the scene 1.5 s later when its
 * task is complete, and OnToolFoundFinish does the same whenever the pass is in the inventory.
 */
using UnityEngine;

public class Scene_32_zoom_gap : ZoomSceneWide
{
	const string T_BANANA = "31_banana";
	const string T_PASS = "32_pass";

	const string GS_ROBOT_DESTROYING_READY_TO_PLAY = "32_robot_destroying_ready_to_play";

	const string TIP_GAP = "32_zoom_gap_click_on_gap";

	const string S_APPLY_BANANA = "32/zoom_02_banana";
	const string S_STEPS = "32/zoom_02_idle";

	[SerializeField]
	ActiveZone 	m_zoneApplyBanana;
	[SerializeField]
	ActiveZone 	m_zoneFindPass;

	[SerializeField]
	Sprite 	m_layerCard;
	[SerializeField]
	CompositionSequence m_layerRobotHand;

	[SerializeField]
	CompositionSequence m_animApplyBanana;

	[SerializeField]
	CompositionSequence m_animRobotIdle;

	public override void Awake()
	{
		base.Awake();

		m_zoneFindPass.Hide();
		m_zoneApplyBanana.Show();

		m_layerCard.Hide();

		m_layerRobotHand.Hide();
		m_layerCard.Hide();

		m_animApplyBanana.Stop();
	}

	public override void Start()
	{
		base.Start();

		PlaySound(S_STEPS, true);

		AddApplyToolTask(T_BANANA, m_zoneApplyBanana, task =>
		{
			m_zoneApplyBanana.Hide();

			if(task.complete == false)
			{
				PlaySound(S_APPLY_BANANA);

			    GameState.Set( GS_ROBOT_DESTROYING_READY_TO_PLAY, true );
				m_animApplyBanana.onFinish += anim =>
				{
					CloseAt();
				};
				m_animApplyBanana.Play();
			}
			else
			{
                StopSound(S_STEPS);

				m_animApplyBanana.Hide();

				m_layerCard.Show();

				m_zoneFindPass.Show();

				m_layerCard.Show();
				m_layerRobotHand.Show();

				m_animRobotIdle.Destroy();
			}
		}, TIP_GAP);

		AddFindToolTask( T_PASS, m_layerCard.gameObject, m_zoneFindPass, task =>
		{
			m_zoneFindPass.Hide();

			if(task.complete == true)
			{
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish( Tool tool )
	{
		base.OnToolFoundFinish(tool);
		if(Tools.Have(T_PASS))
		{
			DisableAt(1.5f);
		}
	}
}
