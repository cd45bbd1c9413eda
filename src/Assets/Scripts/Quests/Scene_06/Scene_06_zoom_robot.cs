/*
 * Takes the robot apart in three steps. Applying the wrench to the tip zone plays the wrench and
 * spike animations and reveals the helm zone. Clicking the helm plays its removal and reveals the
 * plate, which is then taken as a tool. On the first run each later zone appears only from the
 * previous animation's onFinish handler, so the player cannot skip ahead mid-animation. The
 * completed branches show the end state directly, and progress is kept in GameState flags.
 */
using UnityEngine;
using System;

// разбираем робота
public class Scene_06_zoom_robot : ZoomSceneWide
{

	const string GS_PLATE_PICKED = "06_plate_picked";
	const string GS_HEAD_OPEN = "06_head_open";
	const string GS_PART_OF_HEAD_REMOVE = "06_part_of_head_remove";

	const string TIP_ZOOM_ROBOT = "06_zoom_robot";
	const string TIP_ZOOM_ROBOT2 = "06_zoom_robot2";

	const string T_WRENCH = "05_wrench";
	const string T_PLATE2 = "06_plate#2";

	const string S_APPLY_WRENCH = "06/apply_wrench";
	const string S_REMOVE_SPIKE = "06/remove_spike";
	const string S_REMOVE_HELM = "06/remove_helm";

	[SerializeField] ActiveZone m_zoneHelm;
	[SerializeField] ActiveZone m_zoneTip;
	[SerializeField] ActiveZone m_zonePlate;

	[SerializeField] Sprite m_layerHelmClose;
	[SerializeField] Sprite m_layerPlate;

	[SerializeField] CompositionSequence m_animationWrench;
	[SerializeField] CompositionSequence m_animationTip;
	[SerializeField] CompositionSequence m_animationHelm;

	public override void Awake()
	{
		base.Awake();

		m_animationTip.StopAndHide();
		m_animationHelm.StopAndHide();
		m_animationWrench.Stop();
		m_zoneHelm.Hide();
		m_zonePlate.Hide();
	}

	public override void Start()
	{
		base.Start();

		// With no active tool, the click shows one of two tips picked at random. With the wrench,
		// the apply task below handles it on the same zone.
		m_zoneTip.onMouseClick += delegate(MouseResponder a) {
			if (GenericPanel< InventoryPanel >.instance.activeTool == null)
			{
				ShowTip(Randomizer.Bool() ? TIP_ZOOM_ROBOT : TIP_ZOOM_ROBOT2);
			}
		};

		AddApplyToolTask(T_WRENCH, m_zoneTip, delegate(Task task) {
			m_zoneTip.Hide();
			if (!task.complete)
			{
				PlaySound(S_APPLY_WRENCH);

				GameState.Set(GS_PART_OF_HEAD_REMOVE, true);
				m_animationWrench.ShowAndPlay();
				m_animationWrench.onFinish = delegate(CompositionSequence finish) {
					m_zoneHelm.Show();
					m_animationWrench.Hide();
					m_animationTip.ShowAndPlay();
					PlaySound(S_REMOVE_SPIKE);
				};
			}
			else
			{
				m_animationTip.Show();
				m_animationTip.Rewind(false);
				m_animationTip.Rewind(true);
				m_animationWrench.Hide();
				m_zoneHelm.Show();
			}
		}, false);

		AddTriggerTask(m_zoneHelm, delegate(Task task) {
			m_zoneHelm.Hide();
			m_layerHelmClose.Hide();
			if (!task.complete)
			{
				PlaySound(S_REMOVE_HELM);
				GameState.Set(GS_HEAD_OPEN, true);
				m_animationHelm.ShowAndPlay();
				m_animationHelm.onFinish = delegate(CompositionSequence finish) {
					m_zonePlate.Show();
				};
			}
			else
			{
				m_animationHelm.Show();
				m_animationHelm.Rewind(true);
				m_zonePlate.Show();
			}
		}, Cursor.Type.HandAnimated);

		AddFindToolTask(T_PLATE2, m_layerPlate.gameObject, m_zonePlate, delegate(Task task) {
			m_zonePlate.Hide();
			if (task.complete)
			{
				// The completed branch disables the zoom after 1 second, not the 1.5 seconds used
				// in OnToolFoundFinish.
				DisableAt(1);
			}
			else
			{
				GameState.Set(GS_PLATE_PICKED, true);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		if (tool.name == "06_plate")
		{
			DisableAt(1.5f);
		}
	}
}
