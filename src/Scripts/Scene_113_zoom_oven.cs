/*
 * Runs the oven zoom: the nippers can be found at any time, opening the oven plays a chained lever
 * and furnace sequence, and the extinguisher can then be applied to the open fire. The looping
 * sound moves from idle 1 to idle 2 to idle 3 as the oven opens and is put out. The zoom closes
 * itself after 1.5 seconds once both the nippers are found and the extinguisher is used, in either
 * order: from the extinguisher's finish when the nippers are held, or from OnToolFoundFinish when
 * the extinguisher was already used.
 */
using System;
using UnityEngine;

public class Scene_113_zoom_oven : ZoomSceneWide
{
	private const string T_NIPPERS = "113_nippers";
	private const string T_EXTINGUISHER = "112_extinguisher";

	private const string TIP_EXTINGUISHER = "113_zoom_01_click_on_fire_place_opened";
	
	private const string GS_113_ZOOM_OVEN_OVEN_OPENED = "113_zoom_oven_oven_opened";
	
	private const string S_OVEN_EXTINGUSHING = "113/113_zoom_oven_extinguishing";
	private const string S_OVEN_FURNACE_OPENING = "113/113_zoom_oven_furnace_opening";
	private const string S_OVEN_IDLE_1 = "113/113_zoom_oven_idle_1";
	private const string S_OVEN_IDLE_2 = "113/113_zoom_oven_idle_2";
	private const string S_OVEN_IDLE_3 = "113/113_zoom_oven_idle_3";
	private const string S_OVEN_LEVER  = "113/113_zoom_oven_lever";
	private const string S_OVEN_NIPPERS  = "113/113_zoom_oven_nippers";
	
	[SerializeField] private ActiveZone m_zoneApplyExtinguisher;
	[SerializeField] private ActiveZone m_zoneFindNippers;
	[SerializeField] private ActiveZone m_zoneTriggerOpenOven;

	[SerializeField] private Sprite m_layerNippers;
	
	[SerializeField] private CompositionSequence m_animApplyExtinguisher;
	[SerializeField] private CompositionSequence m_animFurnaceClosedIdle;
	[SerializeField] private CompositionSequence m_animFurnaceFinalIdle;
	[SerializeField] private CompositionSequence m_animFurnaceOpenedIdle;
	[SerializeField] private CompositionSequence m_animFurnaceOpening;
	[SerializeField] private CompositionSequence m_animLever;

	public override void Awake()
	{
		base.Awake();
		
		m_animApplyExtinguisher.StopAndHide();
		m_zoneApplyExtinguisher.Hide();
		
		m_animFurnaceClosedIdle.Play();
		m_animLever.Stop();
		m_animFurnaceOpening.StopAndHide();
		m_animFurnaceOpenedIdle.StopAndHide();
		m_animFurnaceFinalIdle.StopAndHide();
		
	}
	
	public override void Start()
	{
		base.Start();
		PlaySound(S_OVEN_IDLE_1, true);
		
		AddFindToolTask(T_NIPPERS, m_layerNippers.gameObject, m_zoneFindNippers, delegate(Task task) {
			PlaySound(S_OVEN_NIPPERS);
		});
		
		AddTriggerTask(m_zoneTriggerOpenOven, delegate(Task task) {
			m_zoneTriggerOpenOven.Hide();
			
			// The opened flag is set on both paths, so the mine scene hides its furnace cover
			// either way.
			GameState.Set(GS_113_ZOOM_OVEN_OVEN_OPENED, true);
			
			if(!task.complete) {
				// The extinguisher zone is shown at once, but the input blocker covers it until
				// the opening sequence ends.
				m_zoneApplyExtinguisher.Show();
				m_inputBlocker.Show();
				
				// The closed idle is made non-cyclic so it ends its current loop; then the lever
				// plays, then the opening, and the opened idle loops after that.
				m_animFurnaceClosedIdle.cyclic = false;
				m_animFurnaceClosedIdle.onFinish += delegate(CompositionSequence animClosedIdle) {
					m_animLever.onFinish += delegate(CompositionSequence animLever) {
						m_animFurnaceClosedIdle.Hide();
						m_animFurnaceOpening.onFinish += delegate(CompositionSequence animOpening) {
							ShowTip(TIP_EXTINGUISHER);
							m_animFurnaceOpening.Hide();
							m_animFurnaceOpenedIdle.ShowAndPlay();
							m_inputBlocker.Hide();
							StopSound(S_OVEN_IDLE_1);
							PlaySound(S_OVEN_IDLE_2, true);
						};
						m_animFurnaceOpening.ShowAndPlay();
						PlaySound(S_OVEN_FURNACE_OPENING);
					};
					m_animLever.Play();
					PlaySound(S_OVEN_LEVER);
				};
			} else {
				// On revisit the sequence is skipped, leaving the lever at its last frame and the
				// opened idle looping.
				StopSound(S_OVEN_IDLE_1);
				PlaySound(S_OVEN_IDLE_2, true);
				
				m_animLever.Rewind(true);
				m_animFurnaceClosedIdle.StopAndHide();
				m_animFurnaceOpenedIdle.ShowAndPlay();
				m_zoneApplyExtinguisher.Show();
			}
		}, Cursor.Type.HandAnimated);
		
		AddApplyToolTask(T_EXTINGUISHER, m_zoneApplyExtinguisher, delegate(Task task) {
			m_zoneApplyExtinguisher.Hide();
			if(!task.complete) {
				
				// The opened idle finishes its loop before the extinguishing animation plays.
				m_animFurnaceOpenedIdle.cyclic = false;
				m_animFurnaceOpenedIdle.onFinish += delegate(CompositionSequence animOpenedIdle) {
					m_animFurnaceOpenedIdle.Hide();
					
					m_animApplyExtinguisher.onFinish += delegate(CompositionSequence anim) {
						StopSound(S_OVEN_IDLE_2);
						PlaySound(S_OVEN_IDLE_3, true);
						
						// Holding the nippers means both goals are done, so the zoom closes;
						// otherwise the final idle loops.
						if(Tools.Have(T_NIPPERS)) {
							DisableAt(1.5f);
						} else {
							m_animApplyExtinguisher.Hide();
							m_animFurnaceFinalIdle.ShowAndPlay();
						}
					};
					m_animApplyExtinguisher.ShowAndPlay();
					PlaySound(S_OVEN_EXTINGUSHING);
				};
				
			} else {
				
				StopSound(S_OVEN_IDLE_2);
				PlaySound(S_OVEN_IDLE_3, true);
				
				
				m_animFurnaceOpenedIdle.Hide();
				m_animApplyExtinguisher.Hide();
				m_animFurnaceFinalIdle.ShowAndPlay();
				
				if(Tools.Have(T_NIPPERS)) {
					DisableAt(1.5f);
				}
			}
		}, TIP_EXTINGUISHER);
	}
	
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		// This covers finding the nippers after the fire is already out.
		if(tool.name == T_NIPPERS && Tools.AlreadyBeenUsed(T_EXTINGUISHER)) {
			DisableAt(1.5f);
		}
	}
} 
