/*
 * Runs the pump puzzle in two steps. Applying the bellows plays both pump halves and then opens
 * the run-pump trigger, and pressing that trigger sets the pump-running flag that the pipe scene
 * reads under the same key. When a task is already complete, its callback skips the animations and
 * sets the end state directly.
 */
using UnityEngine;

public class Scene_29_zoom_pump : ZoomSceneWide
{
	const string T_BELLOWS = "29_bellows";

	const string GS_PUMP_IN_WORK       = "29_pump_in_work";

	const string TIP_CLICK_ON_PUMP_1   = "29_zoom_pump_click_on_bellows_target_place_1";
	const string TIP_CLICK_ON_PUMP_2   = "29_zoom_pump_click_on_bellows_target_place_2";

	const string S_BUTTON              = "29/zoom_04_button_pressing";
	const string S_PUMP                = "29/zoom_04_pomp_inserting";

	[SerializeField] ActiveZone m_zoneApplyBellows;
	[SerializeField] ActiveZone m_zoneTriggerRunPump;

	[SerializeField] CompositionSequence m_animationButtonPressing;
	[SerializeField] CompositionSequence m_animationPompLeft;
	[SerializeField] CompositionSequence m_animationPompRight;

	public override void Awake()
	{
		base.Awake();

		//show
		m_zoneApplyBellows.Show();

		//hide
		m_zoneTriggerRunPump.Hide();
		
		// Starting state: only the bellows zone is clickable, and the pump halves stay hidden
		// until the tool is applied.
		m_animationPompLeft.StopAndHide();
		m_animationPompRight.StopAndHide();
		m_animationButtonPressing.Stop();
	}

	public override void Start()
	{
		base.Start();
		ShowTipOnClick(m_zoneApplyBellows, new[]{TIP_CLICK_ON_PUMP_1, TIP_CLICK_ON_PUMP_2});
		AddApplyToolTask(T_BELLOWS, m_zoneApplyBellows, delegate(Task task)
					{
						m_zoneApplyBellows.Hide();
						if (!task.complete)
						{
							PlaySound(S_PUMP);
							m_animationPompLeft.ShowAndPlay();
							m_animationPompRight.ShowAndPlay();
							// Only the right sequence is waited on, so the run trigger appears
							// when it ends, whatever the left one is doing.
							m_animationPompRight.onFinish += delegate(CompositionSequence sequence)
							{
								m_zoneTriggerRunPump.Show();
							};
						}
						else
						{
							m_animationPompLeft.Show();
							m_animationPompRight.Show();
							m_animationPompLeft.Rewind(true);
							m_animationPompRight.Rewind(true);
							m_zoneTriggerRunPump.Show();
						}
					}, false);
		AddTriggerTask(m_zoneTriggerRunPump, delegate(Task task)
							{
								m_zoneTriggerRunPump.Hide();
								if (!task.complete)
								{
									ShowTip("29_pomp_work");
									PlaySound(S_BUTTON);
									m_animationButtonPressing.Play();
									// The pipe scene reads this key as its pump-on flag, and its
									// smoke clears only once it is set.
									GameState.Set(GS_PUMP_IN_WORK, true);
									DisableAt(1.5f);
								}
							}, Cursor.Type.HandAnimated);
	}
}
