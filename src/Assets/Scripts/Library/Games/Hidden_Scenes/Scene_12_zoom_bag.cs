/*
 * Round zoom where applying the broken glass tool cuts the bag. It sets the bag completion flag,
 * plays the sand animation, and schedules the disable for the animation's own duration; a second
 * sound plays when the sand finishes.
 */
using UnityEngine;

public class Scene_12_zoom_bag : ZoomSceneRound
{
	#region Constants

	private const string GS_BAG_COMPLETE = "12_bag_complete";
	private const string T_BROKEN_GLASS = "11_broken_glass";
	private const string S_CUT_BAG = "12/cut_bag";
	private const string TIP_BAG = "12_zoom_bag_apply_glass";

	#endregion

	#region Variables
	[SerializeField]
	private ActiveZone m_zoneApplyGlass;

	[SerializeField]
	private CompositionSequence m_animationSand;

	#endregion
	#region ZoomScene methods

	public override void Awake()
	{
		base.Awake();

		// Stopped in Awake so the sand only moves after the glass is applied.
		m_animationSand.Stop();
	}

	public override void Start()
	{
		base.Start();

		AddApplyToolTask(T_BROKEN_GLASS, m_zoneApplyGlass, task =>
		{
			m_zoneApplyGlass.Hide();

			if (!task.complete)
			{
				PlaySound("12/cutting_bag", false);
				GameState.Set(GS_BAG_COMPLETE, true);

				m_animationSand.Play();
				DisableAt(m_animationSand.duration);

				m_animationSand.onFinish = finish => {
					PlaySound(S_CUT_BAG, false);
				};
			}
			else if(!GameState.Has(GS_BAG_COMPLETE))
			{
				// On the restored path the flag is written only if it is missing, and the zoom
				// disables at once instead of waiting for the animation.
				GameState.Set(GS_BAG_COMPLETE, true);
				Disable();
			}
		}, TIP_BAG);
	}

	#endregion
}
