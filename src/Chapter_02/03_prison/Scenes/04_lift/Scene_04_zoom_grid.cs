/*
 * Drives the lift grid zoom. On the visit where GS_START_VIDEO gets set, it plays an intro movie
 * with voice and subtitles. Applying the circular saw to the grid runs a cutting animation, after
 * which the door zone and robot zone become usable. Clicking the door succeeds only while the
 * robot assistant is Active, which sets GS_OPEN_DOOR and closes the zoom.
 */
using UnityEngine;

public class Scene_04_zoom_grid : ZoomSceneWide
{
	const string GS_START_VIDEO = "04_zoom_grid_start_video";
	const string GS_GRID_BROKEN = "04_grid_broken";
	const string GS_OPEN_DOOR = "04_open_door";

	const string S_COMMANDOR = "04/comandor_4";
	const string M_COMMANDOR = "04_comandor";
	const float MT_COMMANDOR = 9f;
	const string ST_COMMANDOR = "04_comandor.srt";
	const string MV_COMMANDOR = "04/04_comandor_voice";

	const string TIP_AFTER_MOVIE = "04_zoom_grid_after_movie";
	const string TIP_GRID = "04_zoom_grid_grid";
	const string TIP_PANEL = "04_zoom_grid_panel";
	const string TIP_ON_FINISH_MOVIE = "04_on_finish_movie";

	const string T_CIRCULAR_SAW = "04_circular_saw";
	const string S_SAW = "04/saw";

	[SerializeField] ActiveZone m_zoneNotBrokenGrid;
	[SerializeField] ActiveZone m_zoneOpen;
	[SerializeField] ActiveZone m_zoneRobot;

	[SerializeField] CompositionSequence m_animationSaw;

	public override void Awake()
	{
		base.Awake();
		m_zoneOpen.Hide();
		m_animationSaw.Stop();
		// The robot zone stays unclickable until the grid is cut, in either branch of the saw
		// task.
		m_zoneRobot.ignoreMouse = true; 
	}
	public override void Start()
	{
		base.Start();
		m_zoneOpen.cursor = Cursor.Type.PunishIn;	 

		GlobalHint.RegisterMiniQuestInfo( this.name, m_zoneOpen.name, GS_OPEN_DOOR, false );

		// The intro block runs only when SetIfNot returns true for GS_START_VIDEO. Any held tool
		// is dropped first, and the journal page is added only if IngamePanel exists.
		if( GameState.SetIfNot( GS_START_VIDEO, true ) )
		{
			if( GenericPanel<InventoryPanel>.instance != null )
				GenericPanel<InventoryPanel>.instance.DropActiveTool(true,true);
			if( IngamePanel.instance != null )
				Profiles.current.journal.AddPage("Chapter_02/Story_02_04");
			PlayVoice(MV_COMMANDOR);
			PlaySound( S_COMMANDOR, false );
			// The movie runs for MT_COMMANDOR (9 s) with ST_COMMANDOR subtitles. Its finish
			// handler stops both the sound and the voice started just above.
			PlayMovie( M_COMMANDOR, MT_COMMANDOR, ST_COMMANDOR ).onFinish = () => 
            {
				ShowTip(TIP_AFTER_MOVIE);
              			StopSound( S_COMMANDOR);
              	StopVoice(MV_COMMANDOR);
};
		}

		// This handler is added with += alongside the tool task on the same zone, and hints only
		// when no tool is active.
		m_zoneNotBrokenGrid.onMouseClick += (obj) =>
		{
			if( GenericPanel<InventoryPanel>.instance.activeTool == null )
				ShowTip(TIP_GRID);
		};

		AddApplyToolTask( T_CIRCULAR_SAW, m_zoneNotBrokenGrid, delegate(Task task)
		{
			m_zoneNotBrokenGrid.Hide();
			m_animationSaw.Show();
			// When the task is not yet complete, the sound, flag and animation play out, and the
			// door and robot zones unlock in onFinish. Otherwise the animation is rewound, stopped
			// and the zones unlock at once.
			if( false == task.complete )
			{
				PlaySound( S_SAW, false );
				GameState.Set( GS_GRID_BROKEN, true );
				m_animationSaw.Play();
				m_animationSaw.onFinish = delegate ( CompositionSequence finish ) 
				{
					m_zoneRobot.ignoreMouse = false;
					m_zoneOpen.Show();
					m_animationSaw.Stop();
					RobotAssistant.ShowBackLightIfNeeded( this );
				};
			}
			else
			{
				m_zoneRobot.ignoreMouse = false;
				m_animationSaw.Rewind(true);
				m_animationSaw.Stop();
				m_zoneOpen.Show();
			}
		}, false );

		// Assigned with =, replacing any earlier click handler on the door zone. Robot states
		// other than Active and Deactive do nothing here.
		m_zoneOpen.onMouseClick = delegate(MouseResponder responder)
		{
			if( RobotAssistant.state == RobotAssistant.State.Active )
			{
				GameState.Set( GS_OPEN_DOOR, true );
				Disable();
			}
			else if( RobotAssistant.state == RobotAssistant.State.Deactive ) 
				ShowTip(TIP_PANEL);
		};

		AddRobotTriggerTask( m_zoneRobot );
		RobotAssistant.ShowBackLightIfNeeded( this );
	}
}
