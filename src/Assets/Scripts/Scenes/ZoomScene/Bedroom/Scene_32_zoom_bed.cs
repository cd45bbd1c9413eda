/*
 * Runs the bedroom close-up where turning a pillow uncovers a piece of paper that can then be
 * taken. The paper pickup zone stays hidden from Awake until the pillow trigger fires, so the find
 * task is reachable only after it. Finding the paper disables the scene.
 */
using UnityEngine;
using System;

public class Scene_32_zoom_bed : ZoomSceneRound
{
	const string GS_PILLOW_OPEN = "32_pillow_open";

	const string T_PIECE_OF_SCHEDULE = "32_piece_of_schedule";

	[SerializeField]
	ActiveZone	m_zoneTakePaper;

	[SerializeField]
	ActiveZone	m_zoneTurnPillow;

	[SerializeField]
	Sprite 	m_layerPaper;

	[SerializeField]
	Sprite	m_layerPillowClose;

	[SerializeField]
	Sprite	m_layerPillowOpen;


	public override void Awake()
	{
		base.Awake();

		m_layerPillowOpen.Hide();
		m_zoneTakePaper.Hide();
	}

	public override void Start()
	{
		base.Start();

		AddTriggerTask( m_zoneTurnPillow, task =>
		{
			m_zoneTurnPillow.Hide();

			if(task.complete == false)
			{
				GameState.Set( GS_PILLOW_OPEN, true );

				m_layerPillowClose.FadeOutAndHide();
				m_layerPillowOpen.ShowAndFadeIn();

				m_zoneTakePaper.Show();
			}
			else
			{
				// Already-complete trigger: jump straight to the open pillow without fades and
				// without storing the state again.
				m_layerPillowClose.Hide();
				m_layerPillowOpen.Show();

				m_zoneTakePaper.Show();
			}
		}, Cursor.Type.HandAnimated);

		AddFindToolTask( T_PIECE_OF_SCHEDULE, m_layerPaper.gameObject, m_zoneTakePaper, task =>
		{
			Disable();
		});
	}

}
