/*
 * Zoom where clicking a spring frees a tail. The trigger hides the zone. When task.complete is
 * false it sets GS_TAIL_FREE, plays a sound and the tail sequence, and calls DisableAt(1.5f) once
 * the sequence finishes; otherwise it calls DisableAt(1.5f) at once.
 */
using UnityEngine;

public class Scene_01_zoom_tail : ZoomSceneRound
{
	//  GAME STATES  -----------------------------------------------------------
	private const string GS_TAIL_FREE = "01_tail_free";

	//  ACTIVE ZONES  ----------------------------------------------------------
	[SerializeField] private ActiveZone m_zoneTurnSpring;

	//  ANIMATIONS  ------------------------------------------------------------
	[SerializeField] private CompositionSequence m_animationTail;

	public override void Awake()
	{
		base.Awake();

		// Stopped so the sequence plays only from the trigger.
		m_animationTail.Stop();
	}

	public override void Start()
	{
		base.Start();

		AddTriggerTask(m_zoneTurnSpring, task => {
			m_zoneTurnSpring.Hide();

			if (!task.complete)
			{
				GameState.Set(GS_TAIL_FREE, true);
				PlaySound("01/turn_spring", false);
				m_animationTail.Play();

				m_animationTail.onFinish += sequence => DisableAt(1.5f);
			}
			else
				DisableAt(1.5f);
		}, Cursor.Type.HandAnimated);
	}
}
