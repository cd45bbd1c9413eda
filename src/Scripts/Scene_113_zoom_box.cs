/*
 * Runs the box zoom as a chain of three steps: applying the nippers reveals the open-box trigger,
 * opening the box reveals the lamp, and finding the lamp disables the zoom after 1.5 seconds. Each
 * step shows the next zone. A fresh completion plays its animation behind the input blocker, while
 * a completed task jumps the animation to its last frame.
 */
using System;
using UnityEngine;

public class Scene_113_zoom_box : ZoomSceneWide
{
	private const string T_LAMP = "113_lamp";
	private const string T_NIPPERS = "113_nippers";

	private const string TIP_NIPPERS = "113_zoom_05_click_on_box";
	
	private const string GS_113_ZOOM_BOX_BOX_OPENED = "113_zoom_box_box_opened";

	private const string S_BOX_COVER_OPENING  = "113/113_zoom_box_cover_opening";
	private const string S_BOX_LAMP_TAKING  = "113/113_zoom_box_lamp_taking";
	private const string S_BOX_NIPPERS_CUT  = "113/113_zoom_box_nippers_cut";

	[SerializeField] private ActiveZone m_zoneApplyNippers;
	[SerializeField] private ActiveZone m_zoneFindLamp;
	[SerializeField] private ActiveZone m_zoneTriggerOpenBox;
	
	[SerializeField] private Sprite m_layerLamp;

	[SerializeField] private CompositionSequence m_animApplyingNippers;
	[SerializeField] private CompositionSequence m_animOpenBox;

	public override void Awake()
	{
		base.Awake();
		m_zoneFindLamp.Hide();
		m_zoneTriggerOpenBox.Hide();
		
		m_animApplyingNippers.Stop();
		m_animOpenBox.Stop();
	}
	
	public override void Start()
	{
		base.Start();
		
		AddApplyToolTask(T_NIPPERS, m_zoneApplyNippers, delegate(Task task) {
			m_zoneApplyNippers.Hide();
			if(!task.complete) {
				m_zoneTriggerOpenBox.Show();
				// Input stays blocked until the cut animation finishes.
				m_inputBlocker.Show();
				m_animApplyingNippers.onFinish += delegate(CompositionSequence anim) {
					m_inputBlocker.Hide();
				};
				m_animApplyingNippers.Play();
				PlaySound(S_BOX_NIPPERS_CUT);
			} else {
				m_animApplyingNippers.Rewind(true);
				m_zoneTriggerOpenBox.Show();
			}
		}, TIP_NIPPERS);
		
		AddTriggerTask(m_zoneTriggerOpenBox, delegate(Task task) {
			m_zoneTriggerOpenBox.Hide();
			// The nippers animation is hidden so only the opening box stays on screen.
			m_animApplyingNippers.Hide();
			if(!task.complete) {
				// The opened flag is set only on a fresh completion.
				GameState.Set(GS_113_ZOOM_BOX_BOX_OPENED, true);
				m_zoneFindLamp.Show();
				m_inputBlocker.Show();
				m_animOpenBox.onFinish += delegate(CompositionSequence anim) {
					m_inputBlocker.Hide();
				};
				m_animOpenBox.Play();
				PlaySound(S_BOX_COVER_OPENING);
			} else {
				m_animOpenBox.Rewind(true);
				m_zoneFindLamp.Show();
			}			
		}, Cursor.Type.HandAnimated);		
		
		AddFindToolTask(T_LAMP, m_layerLamp.gameObject, m_zoneFindLamp, delegate(Task task) {
			PlaySound(S_BOX_LAMP_TAKING);
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if(tool.name == T_LAMP) {
			// Only the lamp closes the zoom, 1.5 seconds after its found sequence ends.
			DisableAt(1.5f);
		}
	}
}
