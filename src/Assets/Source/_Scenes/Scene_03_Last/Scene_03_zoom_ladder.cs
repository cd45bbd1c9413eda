/*
 * Runs the zoom view of a ladder where the balloon, a gas handle and the lighter must be used in
 * that order. Each step shows the zone of the next, so the handle can only be turned after the
 * balloon is applied, and the lighter zone appears only after gas is flowing. A butterfly
 * animation loops on its own, restarting from its own onFinish at a random point. Lighting the
 * burner sets GS_BALLOON_UP and closes the view once the lighter animation has played.
 */
using UnityEngine;

public class Scene_03_zoom_ladder : ZoomSceneTall
{
	const string GS_APPLY_BALLOON		= "03_apply_balloon";
	const string GS_BALLOON_UP			= "03_balloon_up";

	const string T_BALLOON				= "01_balloon";
	const string T_LIGHTER				= "01_lighter";

	const string TIP_LADDER				= "03_zoom__ladder";
	const string TIP_BURNER				= "03_zoom_ladder_burner";

	const string S_APPLY_LIGHTER		= "03/zoom_ladder_apply_lighter";
	const string S_OPEN_GAS				= "03/zoom_ladder_open_gas";
	const string S_GAS_CYCLE			= "03/zoom_ladder_gas_cycle";

	[SerializeField] ActiveZone m_zoneApplyBalloon		= null;
	[SerializeField] ActiveZone m_zoneApplyLighter		= null;
	[SerializeField] ActiveZone m_zoneTurnHandle		= null;
	[SerializeField] Sprite m_animationGas				= null;
	[SerializeField] Sprite m_layerBalloon				= null;
	[SerializeField] Sprite m_layerHandleTurnOff		= null;
	[SerializeField] Sprite m_layerHandleTurnOn			= null;
	[SerializeField] Sprite m_layerMask					= null;
	[SerializeField] CompositionSequence m_animationButterfly	= null;
	[SerializeField] CompositionSequence m_animationApplyLighter= null;
	[SerializeField] CompositionSequence m_animationGasOn		= null;


    public override void Awake()
    {
		base.Awake();

		// Only the balloon zone starts active; the handle and lighter zones wait for the step
		// before them.
		m_zoneTurnHandle.Hide();
		m_zoneApplyLighter.Hide();

		m_animationApplyLighter.StopAndHide();
		m_animationGasOn.StopAndHide();
		m_animationGas.Hide();

		m_layerBalloon.Hide();
		m_layerHandleTurnOff.Hide();
		m_layerHandleTurnOn.Hide();
		m_layerMask.Hide();
    }

	public override void Start()
	{
		base.Start();

		ShowTipOnClick(m_zoneApplyBalloon, TIP_LADDER);
		ShowTipOnClick(m_zoneApplyLighter, TIP_BURNER);

		// Assigning RandomAnimation to onFinish and calling it once keeps the butterfly replaying
		// for as long as the view exists.
		m_animationButterfly.onFinish = RandomAnimation;
		RandomAnimation(m_animationButterfly);
		
		AddApplyToolTask(T_BALLOON, m_zoneApplyBalloon, (task) =>
		{
			m_zoneApplyBalloon.Hide();
			m_zoneTurnHandle.Show();
			// The balloon, the mask and the handle's off state appear together when the balloon is
			// attached.
			ShowItemForTask(m_layerBalloon, task);
			ShowItemForTask(m_layerMask, task);
			ShowItemForTask(m_layerHandleTurnOff, task);

			if (!task.complete)
			{
				ShowTip("03_apply_baloon");
				GameState.Set(GS_APPLY_BALLOON, true);
			}
		});

		AddTriggerTask(m_zoneTurnHandle, (task) =>
		{
			m_zoneTurnHandle.Hide();
			// The handle swaps from its off sprite to its on sprite in both branches.
			HideItemForTask(m_layerHandleTurnOff, task);
			ShowItemForTask(m_layerHandleTurnOn, task);

			if (!task.complete)
			{
				// The looping gas sound starts only when the opening sound ends, so the two never
				// overlap.
				PlaySound(S_OPEN_GAS).onFinish = (finish) =>
				{
					PlaySound(S_GAS_CYCLE, true);
				};
				m_animationGasOn.ShowAndPlay();
				// The cycling gas sprite and the lighter zone wait for the gas-on animation to
				// finish, so the lighter cannot be applied too early.
				m_animationGasOn.onFinish = (anim) =>
				{
					m_animationGas.Show();
					m_animationGas.PlayAnimation(ChangeType.StartToEndCycled);
					m_zoneApplyLighter.Show();
				};
			}
			else
			{
				m_animationGas.Show();
				m_animationGas.PlayAnimation(ChangeType.StartToEndCycled);
				m_zoneApplyLighter.Show();
			}
		}, Cursor.Type.HandAnimated);

		AddApplyToolTask(T_LIGHTER, m_zoneApplyLighter, (task) =>
		{
			m_zoneApplyLighter.Hide();
			if(!task.complete)
			{
				PlaySound(S_APPLY_LIGHTER);
				GameState.Set(GS_BALLOON_UP, true);
				// The disable is scheduled with the lighter animation's own duration, so the view
				// closes as that animation ends.
				DisableAt(m_animationApplyLighter.duration);
				m_animationApplyLighter.ShowAndPlay();
			}
			else
			{
				// When the task is already complete, nothing is left to do in this view, so it
				// closes at once.
				Disable();
			}
		});
	}

	private void RandomAnimation(CompositionSequence seq)
	{
		// Each replay starts at a new Randomizer.Int(3, 7) value, so the butterfly does not repeat
		// in step.
		seq.PlayAt(Randomizer.Int(3, 7));
	}
}
