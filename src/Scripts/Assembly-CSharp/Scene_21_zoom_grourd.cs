/*
 * Handles the gourd zoom: the assegai cracks the grid, then a click takes the pumpkin into
 * inventory. The crack flag is what the shaman hut reads on zoom close to swap its grid layers.
 */
using System;
using UnityEngine;

public class Scene_21_zoom_grourd : ZoomSceneTall
{
	private const string GS_21_GRID_CRACKED = "21_zoom_grourd_crid_cracked";

	private const string T_ASSAGAI = "20_assegai";

	private const string T_GROURD = "21_pumpkin";

	private const string TIP_GROURD = "21_zoom_grourd";

	private const string S_INTERNOISE = "21/pumkin_idle";

	private const string S_CUTING = "21/cuting";

	private const string S_TAKING = "21/taking";

	[SerializeField]
	private ActiveZone m_zoneApplyAssagai;

	[SerializeField]
	private ActiveZone m_zoneTakeGrourd;

	[SerializeField]
	private CompositionSequence m_animationIdle1;

	[SerializeField]
	private CompositionSequence m_animationIdle2;

	[SerializeField]
	private CompositionSequence m_animationIdle3;

	[SerializeField]
	private CompositionSequence m_animationAssagai;

	[SerializeField]
	private CompositionSequence m_animationPumpkin;

	public override void Awake()
	{
		base.Awake();
		m_zoneTakeGrourd.Hide();
		m_animationIdle2.StopAndHide();
		m_animationIdle3.StopAndHide();
		m_animationAssagai.StopAndHide();
		m_animationPumpkin.StopAndHide();
	}

	public override void Start()
	{
		base.Start();
		PlayInternoise("21/pumkin_idle");
		AddApplyToolTask("20_assegai", m_zoneApplyAssagai, delegate(Task task)
		{
			m_zoneApplyAssagai.Hide();
			m_animationIdle1.StopAndHide();
			// The flag is set before the branch, so it is written on the restore path too.
			GameState.Set("21_zoom_grourd_crid_cracked", true);
			if (!task.complete)
			{
				PlaySound("21/cuting");
				GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
				m_animationAssagai.ShowAndPlay();
				m_animationAssagai.onFinish = delegate
				{
					m_animationAssagai.StopAndHide();
					m_animationIdle2.Show();
					m_zoneTakeGrourd.Show();
				};
			}
			else
			{
				m_animationIdle2.Show();
				m_zoneTakeGrourd.Show();
			}
		}, "21_zoom_grourd", true);
		// Take step. On a first run the zoom is disabled after the pumpkin animation's duration,
		// and the pumpkin is added and shown on the found screen when the animation ends. On the
		// restore path the found screen is shown at once and DisableAt(1.5f) runs from its
		// callback.
		AddTriggerTask(m_zoneTakeGrourd, delegate(Task task)
		{
			m_zoneTakeGrourd.Hide();
			m_animationIdle2.Hide();
			if (!task.complete)
			{
				PlaySound("21/taking");
				m_animationPumpkin.ShowAndPlay();
				DisableAt(m_animationPumpkin.duration);
				m_animationPumpkin.onFinish = delegate
				{
					m_animationPumpkin.StopAndHide();
					m_animationIdle3.Show();
					ToolFoundScreen.Show(Tools.Add("21_pumpkin"), null);
				};
			}
			else
			{
				ToolFoundScreen.Show(Tools.Add("21_pumpkin"), delegate
				{
					DisableAt(1.5f);
				});
			}
		}, Cursor.Type.HandAnimated);
	}
}
