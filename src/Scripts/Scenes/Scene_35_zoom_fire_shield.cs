/*
 * Runs the fire shield zoom as a three-step chain. Applying the coal helmet opens the leaves zone.
 * Applying the leaves starts the alarm and opens the grid to the axe zone. Taking the axe adds it
 * to the inventory and closes the zoom. Each step writes a GameState flag that the laboratory's
 * ValidateLayers reads: the helmet applied, the alarm running, the axe picked. Every handler has a
 * second branch for when task.complete is true. That branch snaps the visuals to their end state
 * without the one-time sounds.
 */
using UnityEngine;

/// ЛАБОРАТОРИЯ - ЩИТ С ОГНЕМ
public class Scene_35_zoom_fire_shield: ZoomSceneWide
{
	const string T_HELMET = "31_helmet_with_coal";
	const string T_LEAVES = "35_palm_leaves";
	const string T_AXE = "35_axe";
	
	const string GS_HELMET_APPLAYED = "35_helmet_applayed";
	const string GS_ALARM_RUN = "35_alarm_run";
	const string GS_AXE_PICKED = "35_axe_picked";
	
	const string TIP_HAT = "35_zoom_fire_shield_click_on_hat";
	const string TIP_AXE = "35_zoom_fire_shield_click_on_axe";
	const string TIP_ALARM = "35_zoom_fire_shield_click_on_alarm";
	
	const string S_INTERNOISE = "35/zoom_03_idle";
	const string S_TAKE_AXE = "35/zoom_03_axe";
	const string S_OPEN_GRID = "35/zoom_03_grid";
	const string S_APPLY_HELMET = "35/zoom_03_helmet";
	const string S_SMOKE = "35/zoom_03_smoke";
	const string S_FIRE = "35/fire";
	
	[SerializeField] ActiveZone m_zoneApplyHelmet;
	[SerializeField] ActiveZone m_zoneApplyLeaves;
	[SerializeField] ActiveZone m_zoneTakeAxe;
	
	[SerializeField] ActiveZone m_zoneTipAlarm;
	[SerializeField] ActiveZone m_zoneTipAxe;
	
	[SerializeField] CompositionSequence m_animationApplyHelmet;
	[SerializeField] CompositionSequence m_animationApplyLeaves;
	[SerializeField] CompositionSequence m_animationIdleSmoke;
	[SerializeField] CompositionSequence m_animationOpenGrid;
	[SerializeField] CompositionSequence m_animationTakeAx;
	
	public override void Awake()
	{
		base.Awake();	
		
		// Only the helmet zone starts active. The leaves and axe zones are opened by the steps
		// before them.
		m_zoneApplyLeaves.Hide();
		m_zoneTakeAxe.Hide();
		
		m_animationTakeAx.Stop();
		m_animationOpenGrid.Stop();
		
		m_animationIdleSmoke.StopAndHide();
		m_animationApplyLeaves.StopAndHide();
		m_animationApplyHelmet.StopAndHide();
	}
	
	public override void Start()
	{
		base.Start();
		
		PlayInternoise(S_INTERNOISE);
		
		ShowTipOnClick(m_zoneTipAlarm, TIP_ALARM);
		ShowTipOnClick(m_zoneTipAxe, TIP_AXE);
		
		AddApplyToolTask(T_HELMET, m_zoneApplyHelmet, (Task task) =>
		{
			m_zoneApplyHelmet.Hide();
			
			if (!task.complete)
			{
				GameState.Set(GS_HELMET_APPLAYED, true);
				PlaySound(S_APPLY_HELMET, false);
				m_animationApplyHelmet.ShowAndPlay();
				m_zoneApplyLeaves.Show();
				
				// Input is blocked for the length of the helmet animation. The fire loop begins
				// only once it ends.
				m_inputBlocker.Show();
				m_animationApplyHelmet.onFinish += (CompositionSequence sequence) => 
				{
					m_inputBlocker.Hide();
					PlaySound(S_FIRE, true);
				};
			}
			else
			{
				PlaySound(S_FIRE, true);
				m_animationApplyHelmet.Show();
				m_animationApplyHelmet.Rewind(true);
				m_zoneApplyLeaves.Show();
			}
		}, "35_fire_alarm", false);
		
		AddApplyToolTask(T_LEAVES, m_zoneApplyLeaves, (Task task) => 
		{
			// Both tip zones are removed here, because after the alarm they no longer match the
			// scene.
			m_zoneApplyLeaves.Hide();
			m_zoneTipAxe.Hide();
			m_zoneTipAlarm.Hide();
			
			if (!task.complete)
			{
				GameState.Set(GS_ALARM_RUN, true);
				m_animationApplyLeaves.ShowAndPlay();
				m_animationApplyLeaves.onFinish += (CompositionSequence sequence) => 
				{
					StopSound(S_FIRE);
					PlaySound(S_SMOKE, true);
					PlaySound(S_OPEN_GRID, false);
					m_zoneTakeAxe.Show();
					
					// The blocker covers the grid animation, so the newly shown axe zone cannot be
					// clicked until the grid has opened.
					m_inputBlocker.Show();
					m_animationApplyLeaves.StopAndHide();
					m_animationIdleSmoke.ShowAndPlay();
					m_animationOpenGrid.Play();
					m_animationOpenGrid.onFinish += (CompositionSequence compositionSequence) => 
					{
						m_inputBlocker.Hide();
					};
					
				};
			}
			else
			{
				StopSound(S_FIRE);
				PlaySound(S_SMOKE, true);
				m_animationIdleSmoke.ShowAndPlay();
				m_zoneTakeAxe.Show();
				m_animationOpenGrid.Rewind(true);
			}
		}, TIP_HAT, false);
		
		AddTriggerTask(m_zoneTakeAxe, (Task task) =>
		{
			m_zoneTakeAxe.Hide();
			
			if (!task.complete)
			{
				PlaySound(S_TAKE_AXE, false);
				GameState.Set(GS_AXE_PICKED, true);
				m_animationTakeAx.Play();
				m_animationTakeAx.onFinish += (CompositionSequence sequence) => 
				{
					// The zoom is disabled only after the found-tool screen finishes, via its
					// callback.
					ToolFoundScreen.Show(Tools.Add(T_AXE), (ToolFoundScreen tool) =>
					{
						DisableAt(1.5f);
					});
				};
			}
			else
			{
				m_animationTakeAx.StopAndHide();
				// The axe is added again only if it is not already held, so no duplicate is
				// created.
				if (!Tools.Have(T_AXE))
				{
					ToolFoundScreen.Show(Tools.Add(T_AXE), (ToolFoundScreen tool) =>
					{
						DisableAt(1.5f);
					});
				}
				else
				{
					DisableAt(1.5f);
				}
			}
		}, Cursor.Type.HandAnimated);
	}
}
