/*
 * Discharger zoom: the player hammers the glass, fits 110_arrester_block, then pulls the lever,
 * and each step reveals the next zone when its animation ends. The lever sets the public flag
 * 110_dischanger_run, which the laboratory reads to light its zoom layers and to offer the colb
 * zoom. Pulling the lever also closes this zoom after 1.5 seconds.
 */
using UnityEngine;

public class Scene_110_zoom_discharger : ZoomSceneTall
{
	public const string GS_DISCHANGER_RUN = "110_dischanger_run";

	public const string GS_HAMMER_APPLYED = "110_zoom_discharger_hammer_applyed";

	private const string T_HAMMER = "111_hummer";

	private const string T_ARRESTER_BLOCK = "110_arrester_block";

	private const string TIP_HAMMER = "110_zoom_07_click_on_glass";

	private const string TIP_ARRESTER_BLOCK = "110_zoom_07_click_on_energy_block_if_glass_already_crached";

	private const string S_DISCHARGER_LAMP_IDLE = "110/110_zoom_discharger_lamp_idle";

	private const string S_DISCHARGER_LAMP_START = "110/110_zoom_discharger_lamp_start";

	private const string S_DISCHARGER_UTIL_BOTTOM_PASTE = "110/110_zoom_discharger_util_bottom_paste";

	private const string S_DISCHARGER_UTIL_TOP_PASTE = "110/110_zoom_discharger_util_top_paste";

	private const string S_DISCHARGER_WINDOW_BREAKING = "110/110_zoom_discharger_window_breaking";

	[SerializeField]
	private ActiveZone m_zoneApplyHammer;

	[SerializeField]
	private ActiveZone m_zoneApplyPowerBox;

	[SerializeField]
	private ActiveZone m_zoneLever;

	[SerializeField]
	private CompositionSequence m_animLampBottomIdle;

	[SerializeField]
	private CompositionSequence m_animLampBottomStart;

	[SerializeField]
	private CompositionSequence m_animLampTopIdle;

	[SerializeField]
	private CompositionSequence m_animLampTopStart;

	[SerializeField]
	private CompositionSequence m_animUtilBottomApplying;

	[SerializeField]
	private CompositionSequence m_animUtilTopApplying;

	[SerializeField]
	private CompositionSequence m_animWindowBreaking;

	public override void Awake()
	{
		base.Awake();
		// The power box and lever zones start hidden, so the three steps can only be done in
		// order; the bottom lamp idles from the start while the top idle lamp stays hidden.
		m_zoneApplyPowerBox.Hide();
		m_zoneLever.Hide();
		m_animLampBottomIdle.ShowAndPlay();
		m_animLampBottomStart.StopAndHide();
		m_animLampTopIdle.StopAndHide();
		m_animLampTopStart.Stop();
		m_animUtilBottomApplying.Rewind(instantly: false);
		m_animUtilBottomApplying.Rewind();
		m_animUtilTopApplying.StopAndHide();
		m_animWindowBreaking.Stop();
	}

	public override void Start()
	{
		base.Start();
		AddApplyToolTask("111_hummer", m_zoneApplyHammer, delegate (Task task)
		{
			m_zoneApplyHammer.Hide();
			// Whether the hammer is dropped from the active slot depends on the washbasin flag
			// from another scene; the negated flag is also passed as the task's final argument.
			if (!GameState.Has("111_zoom_washbasin_hummer_applyed"))
			{
				GenericPanel<InventoryPanel>.instance.DropActiveTool(true);
			}
			if (!task.complete)
			{
				// False branch: records the hammer flag, and the power box zone appears only after
				// the glass has finished breaking.
				GameState.Set("110_zoom_discharger_hammer_applyed", value: true);
				m_animWindowBreaking.onFinish += delegate
				{
					m_zoneApplyPowerBox.Show();
				};
				PlaySound("110/110_zoom_discharger_window_breaking");
				m_animWindowBreaking.Play();
			}
			else
			{
				m_animWindowBreaking.Rewind(instantly: false);
				m_animWindowBreaking.Rewind();
				m_zoneApplyPowerBox.Show();
			}
		}, "110_zoom_07_click_on_glass", !GameState.Has("111_zoom_washbasin_hummer_applyed"));
		AddApplyToolTask("110_arrester_block", m_zoneApplyPowerBox, delegate (Task task)
		{
			m_zoneApplyPowerBox.Hide();
			m_animWindowBreaking.Hide();
			m_animUtilTopApplying.Show();
			// False branch: the util top paste plays, then the lamp start, then the idle lamp with
			// its sound and the lever zone. Each step is chained on the previous animation's
			// onFinish.
			if (!task.complete)
			{
				m_animUtilTopApplying.onFinish += delegate
				{
					m_animLampTopStart.onFinish += delegate (CompositionSequence animLampStart)
					{
						animLampStart.Hide();
						PlaySound("110/110_zoom_discharger_lamp_idle");
						m_animLampTopIdle.ShowAndPlay();
						m_zoneLever.Show();
					};
					PlaySound("110/110_zoom_discharger_lamp_start");
					m_animLampTopStart.Play();
				};
				PlaySound("110/110_zoom_discharger_util_top_paste");
				m_animUtilTopApplying.Play();
			}
			else
			{
				// True branch: skips the chain and shows the idle lamp and lever directly.
				m_animUtilTopApplying.Rewind(instantly: false);
				m_animUtilTopApplying.Rewind();
				m_animLampTopStart.Hide();
				PlaySound("110/110_zoom_discharger_lamp_idle");
				m_animLampTopIdle.ShowAndPlay();
				m_zoneLever.Show();
			}
		}, "110_zoom_07_click_on_energy_block_if_glass_already_crached");
		AddTriggerTask(m_zoneLever, delegate (Task task)
		{
			m_zoneLever.Hide();
			// Only the false branch sets the run flag and closes; in the true branch the lever
			// just stays hidden.
			if (!task.complete)
			{
				GameState.Set("110_dischanger_run", value: true);
				DisableAt(1.5f);
			}
		}, Cursor.Type.HandAnimated);
	}
}
