/*
 * Handles the manhole zoom where a coin unscrews two bolts to open a grid over the robot. Applying
 * the coin chains three animations: left bolt, right bolt, then the hatch opening. Only after the
 * hatch finishes does the robot zone appear. Taking the robot sets GS_ROBOT_TAKED, switches
 * RobotAssistant to Deactivation and closes the zoom. Clicking the robot-tip zone or bolt zone
 * with no tool, or with two specific wrong tools, shows hints.
 */
using UnityEngine;

public class Scene_04_zoom_manhole : ZoomSceneWide
{
	const string GS_ROBOT_TAKED = "04_robot_taked";
	const string GS_GRID_OPEN = "04_grid_open";

	const string TIP_ROBOT_UNDER_GRID_1 = "04_zoom_manhole_robot_under_grid";
	const string TIP_ROBOT_UNDER_GRID_2 = "04_zoom_manhole_robot_under_grid1";
	const string TIP_MANHOLE = "04_zoom_manhole";

	const string CT_NAME = "04_manhole_bol";
	const string T_COIN = "04_coin";

	[SerializeField] ActiveZone m_zoneBolt;
	[SerializeField] ActiveZone m_zoneTipRobot;
	[SerializeField] ActiveZone m_zoneRobot;

	[SerializeField] Sprite m_layerGridOpen;
	[SerializeField] Sprite m_layerGridClose;
	[SerializeField] Sprite m_layerBolt1;
	[SerializeField] Sprite m_layerBolt1Shadow;
	[SerializeField] Sprite m_layerBolt2;
	[SerializeField] Sprite m_layerBolt2Shadow;

	[SerializeField] CompositionSequence m_animationLeftBolt;
	[SerializeField] CompositionSequence m_animationRightBolt;
	[SerializeField] CompositionSequence m_animationOpeningManhole;
	[SerializeField] CompositionSequence m_animationRobot;

	public override void Awake()
	{
		base.Awake();
		m_layerGridOpen.Hide();
		m_animationLeftBolt.Hide();
		m_animationRightBolt.Hide();
		m_animationOpeningManhole.Hide();
		// If the grid was opened on an earlier visit, the robot animation is stopped and hidden up
		// front. The restore branch of the coin task replays it with ShowAndPlay.
		if((bool) GameState.Get( GS_GRID_OPEN, false ) )
			m_animationRobot.StopAndHide();
		m_zoneRobot.Hide(); 
	}
	public override void Start()
	{
		base.Start();
		// Two tip ids are passed for the same zone. The extra += handler below adds tool-specific
		// hints only when a tool is active and its name matches one of the two checked.
		ShowTipOnClick(m_zoneTipRobot, TIP_ROBOT_UNDER_GRID_1, TIP_ROBOT_UNDER_GRID_2);
		m_zoneTipRobot.onMouseClick += (MouseResponder responder)=>
		{
			if( GenericPanel<InventoryPanel>.instance.activeTool != null )
			{
				if( GenericPanel<InventoryPanel>.instance.activeTool.name == "10_tweezers" )
					ShowTip("04_wrong_tool_to_robot");
				else if( GenericPanel<InventoryPanel>.instance.activeTool.name == "08_arrow_compass" )
					ShowTip("04_wrong_tool_to_robot_2");	
			}
			
		};
		m_zoneBolt.onMouseClick += (MouseResponder a)=>
		{
			if( GenericPanel<InventoryPanel>.instance.activeTool == null )
				ShowTip( TIP_MANHOLE );
		};
		AddApplyToolTask( T_COIN, m_zoneBolt, delegate(Task task)
		{
			m_zoneBolt.Hide();
			m_layerBolt1.Hide();
			m_layerBolt1Shadow.Hide();
			// When the task is not yet complete, GS_GRID_OPEN is set before any animation runs, so
			// leaving mid-sequence still restores the opened state next time.
			if( false == task.complete )
			{
				GameState.Set( GS_GRID_OPEN, true );
				PlaySound( "04/remove_bolt", false );
				// m_inputBlocker is shown for each bolt animation and hidden in its onFinish.
				m_inputBlocker.Show();
				m_animationLeftBolt.Show();
				m_animationLeftBolt.Play();
				m_animationLeftBolt.onFinish = delegate ( CompositionSequence finish ) 
				{
					m_inputBlocker.Hide();
					m_layerBolt2.Hide();
					m_layerBolt2Shadow.Hide();
					PlaySound( "04/remove_bolt", false);
					m_inputBlocker.Show();
					m_animationRightBolt.Show();
					m_animationRightBolt.Play();
					m_animationRightBolt.onFinish = delegate( CompositionSequence f ) 
					{ 
						// The blocker is hidden before the hatch step, so input is not blocked
						// while the hatch plays. Both the hatch sound and PlayAt use a 1.2 s delay
						// so they start together.
						m_inputBlocker.Hide();
						m_animationRightBolt.Hide();
						m_layerGridClose.Hide();
						m_zoneTipRobot.Hide();
						PlaySoundAt( "04/opening_hatch", 1.2f );
						m_animationOpeningManhole.Show();
						m_animationOpeningManhole.PlayAt(1.2f);
						m_animationOpeningManhole.onFinish = delegate(CompositionSequence fin)
						{
							m_zoneRobot.Show();
							m_animationOpeningManhole.Hide();
							m_layerGridOpen.Show();
						};
					};
				};
			}
			else
			{
				// The restore path sets the final look directly: grid open, both bolts and the tip
				// zone hidden, robot zone shown and robot animation playing.
				m_animationLeftBolt.Hide();
				m_animationOpeningManhole.Hide();
				m_zoneRobot.Show();
				m_layerGridOpen.Show();
				m_layerBolt2.Hide();
				m_layerBolt2Shadow.Hide();
				m_animationOpeningManhole.Hide();
				m_layerGridClose.Hide();
				m_zoneTipRobot.Hide();
				m_animationRobot.ShowAndPlay();
			}
			
		}, false );
		AddTriggerTask(  m_zoneRobot, delegate(Task task)
        {
			m_zoneRobot.Hide(); 
			// The flag, state change and Disable happen only when task.complete is false.
			// Otherwise the callback just hides the zone.
			if(!task.complete)
			{
				GameState.Set( GS_ROBOT_TAKED, true );
				RobotAssistant.SetState( RobotAssistant.State.Deactivation );
				Disable();
			}
        }, Cursor.Type.HandAnimated ); 
	}
}
