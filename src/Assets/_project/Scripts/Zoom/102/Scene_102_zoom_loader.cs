/*
 * Runs the loader zoom. Applying the heart plays its insertion, starts the lamp and lever, and
 * closes the zoom, while leaving the heart ready to pick up from m_zoneFindHeart. Picking it up
 * sets a picked flag, returns the heart to the inventory and disables the zoom after the tool
 * screen.
 */
using UnityEngine;

public class Scene_102_zoom_loader : ZoomSceneTall
{
	private const string T_HEART = "101_heart";
	private const string GS_LOADER_IN_WORK = "102_loader_in_work";
	private const string TIP_APPLY_HEART = "102_zoom_01_click_on_tubes";
	private const string TIP_LEAVER = "102_zoom_01_click_on_leaver_if_heart_not_applyed_yet";
	private const string S_LOADER_ARM_ACRION = "102/102_zoom_loader_arm_action";
	private const string S_LOADER_HEART_IDLE = "102/102_zoom_loader_heart_idle";
	private const string S_LOADER_HEART_INSERT = "102/102_zoom_loader_heart_insert";
	private const string S_LOADER_IDLE = "102/102_zoom_loader_idle";

	[SerializeField]
	private ActiveZone m_zoneApplyHeart;

	[SerializeField]
	private ActiveZone m_zoneFindHeart;

	[SerializeField]
	private ActiveZone m_zoneTipLeaver;

	[SerializeField]
	private CompositionSequence m_animIdleLamp;

	[SerializeField]
	private CompositionSequence m_animInsertHeart;

	[SerializeField]
	private CompositionSequence m_animLever;

	public override void Awake()
	{
		base.Awake();
		m_zoneFindHeart.Hide();
		m_animIdleLamp.StopAndHide();
		m_animInsertHeart.Stop();
		m_animLever.Stop();
	}

	public override void Start()
	{
		base.Start();
		PlaySound(S_LOADER_IDLE, true);
		ShowTipOnClick(m_zoneTipLeaver, new string[1] { TIP_LEAVER });
		AddApplyToolTask(T_HEART, m_zoneApplyHeart, delegate(Task task)
		{
			m_zoneTipLeaver.Hide();
			m_zoneApplyHeart.Hide();
			if (!task.complete)
			{
				// On first application, input is blocked for the whole sequence, which ends by
				// closing the zoom half a second after the lever animation finishes.
				m_inputBlocker.Show();
				m_zoneFindHeart.Show();
				GameState.Set(GS_LOADER_IN_WORK, true);
				m_animInsertHeart.onFinish += delegate(CompositionSequence anim)
				{
					PlaySound(S_LOADER_HEART_IDLE, true);
					m_animInsertHeart.Hide();
					m_animIdleLamp.ShowAndPlay();
					m_animLever.onFinish += delegate
					{
						CloseAt(0.5f);
					};
					PlaySound(S_LOADER_ARM_ACRION);
					m_animLever.ShowAndPlay();
				};
				PlaySound(S_LOADER_HEART_INSERT);
				m_animInsertHeart.Play();
			}
			else
			{
				PlaySound(S_LOADER_HEART_IDLE, true);
				// For an already complete task, the lever is set to its full duration and the lamp
				// is shown without replaying the insertion.
				m_animLever.Rewind(m_animLever.duration);
				m_animIdleLamp.ShowAndPlay();
				m_animInsertHeart.Hide();
				m_zoneFindHeart.Show();
			}
		}, TIP_APPLY_HEART);
		AddTriggerTask(m_zoneFindHeart, delegate
		{
			GameState.Set("102_heart_picked", true);
			// Stops the looping heart idle sound that either branch of the apply task started.
			StopSound(S_LOADER_HEART_IDLE);
			Tools.Set(T_HEART, 1);
			m_animIdleLamp.Hide();
			ToolFoundScreen.Show(Tools.Get(T_HEART), delegate
			{
				DisableAt(1.5f);
			});
		}, Cursor.Type.HandAnimated);
	}
}
