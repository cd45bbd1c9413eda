/*
 * Zoom on a container where a fitted unit is removed, a power box is applied and a rope ladder can
 * be picked up. Both task callbacks branch on task.complete: a finished task rewinds its animation
 * instead of playing it and skips the sound and state writes. The zoom is disabled 1.5 after the
 * ladder is held and the power box applied, whichever of the two comes last.
 */
using System;
using MG_Tools;
using UnityEngine;

public class Scene_25_zoom_container : ZoomSceneWide
{
	private const string GS_BOX_OPEN 				= "25_box_open";
	private const string GS_POWER_BOX_APPLAYED 	= "25_powerbox_applayed";

	public const string GS_POWER_BOX_REMOVED 		= "25_zoom_container_power_box_removed";

	private const string T_LADDER 				= "25_rope_ladder";
	private const string T_POWER_BOX 			= "13_power_box";

	private const string CT_NAME					= "25_zoom_balloon_ct";

	private const string S_REMOVE_POWER_BOX 		= "25/remove_power_box";
	private const string S_APPLY_POWER_BOX 		= "25/apply_power_box";

	[SerializeField] private ActiveZone m_zoneTakeLadder;
	[SerializeField] private ActiveZone m_zoneApplyBalloon;
	[SerializeField] private ActiveZone m_zoneRemoveBalloon;
	[SerializeField] private Sprite m_layerLadder;

	[SerializeField] CompositionSequence m_animationOpenBox;
	[SerializeField] CompositionSequence m_animationInput;
	[SerializeField] CompositionSequence m_animationOutput;

	public override void Awake()
	{
		base.Awake();

		m_animationOpenBox.Stop();
		m_animationInput.StopAndHide();
		m_animationOutput.Stop();

		m_zoneApplyBalloon.Hide();

		m_animationOpenBox.Rewind(true);
	}

	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_LADDER, m_layerLadder.gameObject, m_zoneTakeLadder);

		// Removing the unit shows the apply zone only after the output animation ends, or at once
		// when the task is restored as complete.
		AddTriggerTask(m_zoneRemoveBalloon, delegate(Task task) {
		   m_zoneRemoveBalloon.Hide();
		   if(task.complete) {
		       m_animationOutput.Rewind(true);
		       m_zoneApplyBalloon.Show();
		   }
		   else {
		       GameState.Set(GS_POWER_BOX_REMOVED, true);

		       PlaySound(S_REMOVE_POWER_BOX, false);

		       m_animationOutput.Play();
		       m_animationOutput.onFinish += delegate(CompositionSequence sequence) {
		           m_zoneApplyBalloon.Show();
		       };
		   }
		}, Cursor.Type.HandAnimated);

		AddApplyToolTask(T_POWER_BOX, m_zoneApplyBalloon, delegate(Task task) {
		    m_zoneApplyBalloon.Hide();
		    m_animationOutput.StopAndHide();

		    // Handles the case where the ladder was found first; OnToolFoundFinish handles the
		    // other order.
		    if (Tools.Have(T_LADDER)) {
		        DisableAt(1.5f);
		    }

		    if (task.complete) {
		        m_animationInput.Show();
		        m_animationInput.Rewind(true);
		    }
		    else {
		        PlaySound(S_APPLY_POWER_BOX, false);
		        GameState.Set(GS_POWER_BOX_APPLAYED, true);
		        m_animationInput.ShowAndPlay();
		    }
		}, "25_apply_power_unit");
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// Disables only when the power box was already applied.
		if (tool.name == T_LADDER && GameState.Has(GS_POWER_BOX_APPLAYED))
			DisableAt(1.5f);
	}
}
