/*
 * Zoom on a door that takes the emblem. A finished task jumps the insert animation to its end and
 * disables after 1.5. A fresh insert plays the animation and disables when it ends.
 */
using UnityEngine;

public class Scene_25_zoom_door : ZoomSceneRound
{
	private const string T_EMBLEM 		= "11_emblem";

	private const string TIP_EMBLEM 	= "25_emblem";

	[SerializeField] private ActiveZone m_zoneApplyEmblem;
	[SerializeField] private CompositionSequence m_animInsert;

	public override void Awake()
	{
		base.Awake();

		m_animInsert.Stop();
	}

	public override void Start()
	{
		base.Start();

		AddApplyToolTask(T_EMBLEM, m_zoneApplyEmblem, delegate(Task task) {
		    m_zoneApplyEmblem.Hide();

		    if (task.complete) {
		        m_animInsert.Show();
		        m_animInsert.Rewind(false);
		        m_animInsert.Rewind(true);

		        DisableAt(1.5f);
		    }
		    else {
		        PlaySound("25/apply_embelem", false);
		        m_animInsert.Play();

		        DisableAt(m_animInsert.duration);
		    }
		}, TIP_EMBLEM);
	}
}
