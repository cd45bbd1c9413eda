/*
 * Door close-up where applying the glowworm plays the bug animation, lights the right layer and
 * sets the bug flag the village reads to show its right eye; the zoom closes when the animation
 * ends.
 */
using UnityEngine;

/// <summary>
/// Zoom scene_20_zoom_door.
/// </summary>
public class Scene_20_zoom_door : ZoomSceneTall
{
	#region Consts: Private

	private const string T_GLOWWORM = "19_glowworm";
	private const string GS_BUG_APPLAYED = "20_bug_applayed";

	private const string TIP_SKULL = "20_zoom_door_skull";

	private const string S_APPLY_BUG = "20/apply_bug";

	#endregion

	#region Fields: Serialized

	[SerializeField]
	private ActiveZone m_zoneApplyGlowworm;

	[SerializeField]
	private Sprite m_layerRightLight;

	[SerializeField]
	private CompositionSequence m_animationApplyBug;

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		m_animationApplyBug.Stop();
		// The right light appears only 0.9 s into a fresh application.
		m_layerRightLight.Hide();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();

		AddApplyToolTask(T_GLOWWORM, m_zoneApplyGlowworm,
			task =>
		{
			m_zoneApplyGlowworm.Hide();
			if (!task.complete)
			{
				PlaySound(S_APPLY_BUG);
				m_animationApplyBug.Play();
				// Closing is timed to the animation length so the full animation is seen.
				DisableAt(m_animationApplyBug.duration);
				AddTimer(0.9f, timer => m_layerRightLight.Show());
				// Read by the village ValidateLayers when this zoom closes.
				GameState.Set(GS_BUG_APPLAYED, true);
			}
			else
			{
				// Already completed: nothing to show, so the zoom closes at once.
				Disable();
			}
		},
			TIP_SKULL);
	}

	#endregion
}
