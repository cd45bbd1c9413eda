/*
 * Runs the orangery location and its puzzle state. Awake wires the zoom, mini-game and level links
 * and hides nearly every layer. Start registers click handlers and tasks. ValidateLayers runs at
 * the end of Start and after each zoom closes, and rebuilds what is visible from GameState flags.
 * MoveTrolleyRight and MoveTrolleyLeft chain animation onFinish callbacks, keep
 * m_trolleyInPosition false while a move runs, and record the trolley's side in two GameState keys
 * that ValidateLayers reads back. A robot patrols through StartAlarmRobotFromLeft and
 * StartAlarmRobotFromRight until the flycatcher flag is set; setting that flag hides the robot and
 * opens the portal to the cabin.
 */
using UnityEngine;

/**
 * Original: Внутренняя оранжерея (подземка).
 **/

public class Scene_07_orangery: QuestScene
{
    // GameState
    private const string GS_GRID_COMPLETE = "07_grid_complete";
	private const string GS_KEY_FOUND = "07_key_found";
	private const string GS_RAIL_ROTATED = "07_rail_rotated";
	private const string GS_TROLLEY_RUN = "07_trolley_run";
	/// <summary>
	/// The side keys are read with defaults, LEFT as true and RIGHT as false, so a fresh game
	/// counts as "left". The trolley counts as right only when LEFT is explicitly false and RIGHT
	/// is true.
	/// </summary>
	private const string GS_TROLLEY_RIGHT = "07_trolley_right";
	/// <summary>
	/// Always read with a default of true, so an unset flag counts as a placed flask. Only an
	/// explicit false hides the tank layers and sends the trolley back from the right.
	/// </summary>
	private const string GS_FLASK_PLACED = "07_flask_placed";
	private const string GS_TROLLEY_TOP_ROTATED = "07_trolley_top_rotated";
	private const string GS_FLOWERS_DONE = "07_flowers_done";
	/// <summary>
	/// A one-shot request that ValidateLayers consumes: it removes the key, plays the water and
	/// palm sequence, and sets GS_TROLLEY_TOP_ROTATED.
	/// </summary>
	private const string GS_TROLLEY_FIRST_ACTION = "07_trolley_first_action_begin";
	private const string GS_UV_LAMP_TAKED = "07_zoom_lamp_uv_lamp_taked";
	private const string GS_TROLLEY_OPEN = "07_trolley_open";
	private const string GS_GRID_OPEN = "07_grid_open";
	private const string GS_GRASS_CLEAR = "07_grass_clear";
	private const string GS_TROLLEY_LEFT = "07_trolley_left";
	private const string GS_TROLLEY_SECOND_ACTION = "07_trolley_second_action_begin";
	/// <summary>
	/// This key is also passed to ShowTip as a tip ID once the robot signal movie ends.
	/// </summary>
	private const string GS_FLYCATCHER_DONE = "07_flycatcher_done";
    private const string GS_MG_ALCHEMY_WIN = "07_mg_chemistry_complete";
    private const string GS_PALM_DONE = "07_palm_done";
    private const string GS_GATE_UP = "07_gate_up";
    /// <summary>
    /// Set on another location. Until it is set, Awake routes the return to the security room; once
    /// it is set, ValidateLayers hides that portal and shows the grid layer.
    /// </summary>
    private const string GS_9_SCREEN_COMPLETE = "09_screen_done";
    /// <summary>
    /// A flask that is placed but empty still makes the trolley run back left after reaching the
    /// right.
    /// </summary>
    private const string GS_FLASK_EMPTY = "07_flask_empty";

    // locations ID
    private const string LVL_Z_FLOWERS = "07_zoom_flowers";
	private const string LVL_Z_FLYCATCHER = "07_zoom_flycatcher";
	private const string LVL_Z_GRID = "07_zoom_grid";
	private const string LVL_Z_LAMP = "07_zoom_lamp";
	private const string LVL_Z_ROBOT = "07_zoom_robot";
	private const string LVL_Z_TROLLEY = "07_zoom_trolley";
    private const string LVL_06_SECURITY_ROOM = "06_security_room";
    private const string LVL_08_CABIN = "08_cabin";
	private const string LVL_MG_ALCHEMY = "07_mg_chemistry";

	// sound IDs
	private const string S_MUSIC = "07/07_idle";
	private const string S_SIGNAL_ROBOT = "07/broken_robot";
	private const string S_PALM = "07/palm";
	private const string S_RUN_TROLLEY = "07/run_trolley";
	private const string S_ROTATE_TROLLEY = "07/rotate_trolley";
	private const string S_FLYCATCHER = "07/flycatcher";
	private const string S_ROTATE_RAIL = "07/rotate_rail";
	private const string S_OPEN_GRID = "07/open_grid";

	// tool IDs
	private const string T_UV_LAMP = "07_uv_lamp";
    private const string T_PANEL_HANDLE = "06_disk";
	private const string T_BOOK = "07_book#1";

    // tips
    private const string TIP_GRID_UP = "07_grid_up";
    private const string TIP_HANDLE = "07_handle";
    private const string TIP_HANDLE2 = "07_handle2";
    private const string TIP_GRID_ON_LOCATION = "07_grid_on_location";

    // movie
    private const string M_SIGNAL_ROBOT = "07_signal_robot";

    /// <summary>
    /// Seconds the trolley runs forward before the run is reversed, used only when the rail has not
    /// been rotated.
    /// </summary>
    private const float TIME_TO_RAIL = 0.3f;
	/// <summary>
	/// Duration passed to PlayMovie for the robot signal movie.
	/// </summary>
	private const float TIME_ROBOT_SIGNAL = 12.0f;

	#region Variables
	
	[SerializeField] private ActiveZone m_zoneFlowers;
	[SerializeField] private ActiveZone m_zoneFlycatcher;
	[SerializeField] private ActiveZone m_zoneGrid;
	[SerializeField] private ActiveZone m_zoneLamp;
	[SerializeField] private ActiveZone m_zoneRobot;
	[SerializeField] private ActiveZone m_zoneTrolley;
	[SerializeField] private ActiveZone m_zoneMGAlchemy;
    [SerializeField] private ActiveZone m_zoneGridTip;
    
    [SerializeField] private ActiveZone m_portalSecurityRoom;
    [SerializeField] private ActiveZone m_portalCabin;
    
    [SerializeField] private ActiveZone m_zoneTakeGate;
	[SerializeField] private ActiveZone m_zoneRotatePanelHandle;
    [SerializeField] private ActiveZone m_zoneApplyPanelHandle;
    [SerializeField] private ActiveZone m_zoneButtonLeft;
    [SerializeField] private ActiveZone m_zoneButtonRight;
    [SerializeField] private ActiveZone m_zonePickedBook;
    [SerializeField] private ActiveZone m_zoneOpenTrolley;
    [SerializeField] private ActiveZone m_zoneTipPortalBack;
	
	/// <summary>
	/// Shown and looped by ValidateLayers only while the trolley is running and on the left. Every
	/// trolley move hides these sprites and shows them again on return.
	/// </summary>
	[SerializeField] private Sprite[] m_layersAtmosphere;
	[SerializeField] private Sprite m_layerCoverOpen;
	[SerializeField] private Sprite m_layerCoverClose;
	[SerializeField] private Sprite m_layerFlask;
	[SerializeField] private Sprite m_layerTrolleyTopLeft;
	[SerializeField] private Sprite m_layerTrolleyTopRight;
	[SerializeField] private Sprite m_layerGrass;
	[SerializeField] private Sprite m_layerGridOpen;
    [SerializeField] private Sprite m_layerGridClose;
    [SerializeField] private Sprite m_layerPanelHandleDown;
	[SerializeField] private Sprite m_layerPanelHandleUp;
	[SerializeField] private Sprite m_layerTrolleyTopToLeft;
	[SerializeField] private Sprite m_layerTrolleyTopToRight;
	[SerializeField] private Sprite m_layerPalm;
	[SerializeField] private Sprite m_layerBook;
	[SerializeField] private Sprite m_layerButtonLeft;
	[SerializeField] private Sprite m_layerButtonRight;
	[SerializeField] private Sprite m_layerBailerTankLeft;
    [SerializeField] private Sprite m_layerBailerTankRight;
    [SerializeField] private Sprite m_layerBailerTankRightIdle;
    [SerializeField] private Sprite m_layerPalmFlower1;
	[SerializeField] private Sprite m_layerPalmFlower2;
	[SerializeField] private Sprite m_layerPalmFlower3;
	[SerializeField] private GameContainer m_layerGrid;
	[SerializeField] private Sprite m_layerBottleEmpty;
	[SerializeField] private Sprite m_layerBottleFull;

    // animations

    [SerializeField] private CompositionSequence m_animationShadowCloud;
	[SerializeField] private CompositionSequence m_animationSwans;
	[SerializeField] private CompositionSequence m_animationGate;
	[SerializeField] private CompositionSequence m_animationWaterStream;
	[SerializeField] private CompositionSequence m_animationBailerIdleLeft;
	[SerializeField] private CompositionSequence m_animationBailerIdleRight;
	[SerializeField] private CompositionSequence m_animationPalm;
	[SerializeField] private CompositionSequence m_animationRail;
	[SerializeField] private CompositionSequence m_animationBailerMoveToRight;
	[SerializeField] private CompositionSequence m_animationBailerMoveToLeft;
	[SerializeField] private CompositionSequence m_animationTrolleyTopRotationRight;
	[SerializeField] private CompositionSequence m_animationTrolleyTopRotationLeft;
	[SerializeField] private CompositionSequence m_animationBrokenRobot;
	[SerializeField] private CompositionSequence m_animationFlycatcher;
	[SerializeField] private CompositionSequence m_animationFlyCatcherSmall;
	[SerializeField] private CompositionSequence m_animationLamp;
	[SerializeField] private CompositionSequence m_animationRobotAlarmLeft;
	[SerializeField] private CompositionSequence m_animationRobotAlarmRight;
	[SerializeField] private CompositionSequence m_animationRobotGoesLeft;
	[SerializeField] private CompositionSequence m_animationRobotGoesRight;
	[SerializeField] private CompositionSequence m_animationRobotHoldLeft;
	[SerializeField] private CompositionSequence m_animationRobotHoldRight;

	/// <summary>
	/// Alarm request raised while the robot is walking. The next hold animation's onFinish consumes
	/// it and calls AlarmRobot again.
	/// </summary>
	private bool m_alarm = false;
	/// <summary>
	/// Timer that lowers the gate. A click on the gate while it is visible sets this timer's
	/// timeToFire back to 2.0.
	/// </summary>
	private Timer m_timer;
	/// <summary>
	/// False while a trolley move is in progress. Both move methods refuse to start unless this is
	/// true, which blocks overlapping moves.
	/// </summary>
	private bool m_trolleyInPosition = true;
	#endregion
	#region Mono

	public override void Awake()
	{
		base.Awake();

        // The return location is overridden to the security room until the other location's flag
        // exists.
        if (!GameState.Has(GS_9_SCREEN_COMPLETE))
        {
            m_returnLocationID = LVL_06_SECURITY_ROOM;
        }
        
        CreateZoomLink(m_zoneFlowers, LVL_Z_FLOWERS);
		CreateZoomLink(m_zoneFlycatcher, LVL_Z_FLYCATCHER);
		CreateZoomLink(m_zoneGrid, LVL_Z_GRID);
		CreateZoomLink(m_zoneLamp, LVL_Z_LAMP);
		CreateMGLink(m_zoneMGAlchemy, LVL_MG_ALCHEMY, Cursor.Type.Zoom);
		CreateZoomLink(m_zoneRobot, LVL_Z_ROBOT);
		CreateZoomLink(m_zoneTrolley, LVL_Z_TROLLEY);
        CreateLevelLink(m_portalSecurityRoom, LVL_06_SECURITY_ROOM, Cursor.Type.MoveDown);
        CreateLevelLink(m_portalCabin, LVL_08_CABIN, Cursor.Type.MoveUp);
        // The cabin portal stays hidden until the flycatcher is done. ValidateLayers or the
        // trolley sequence shows it.
        m_portalCabin.Hide();

        //animations
        m_animationGate.StopAndHide();
        m_animationWaterStream.StopAndHide();
        m_animationTrolleyTopRotationLeft.StopAndHide();
        m_animationTrolleyTopRotationRight.StopAndHide();
        m_layerTrolleyTopRight.Hide();
        m_layerTrolleyTopLeft.Show();
        m_animationPalm.StopAndHide();

        //zones
        m_zoneFlowers.Hide();
        m_zoneRobot.Hide();
        m_zoneTipPortalBack.Hide();

        //layers
        m_layerTrolleyTopToLeft.Hide();
		m_layerTrolleyTopToRight.Hide();
        m_layerGrid.Hide();

        //animation
        m_animationRail.Stop();
        m_layerPanelHandleDown.Hide();
		m_layerPanelHandleUp.Hide();
		m_zoneRotatePanelHandle.Hide();
		m_animationBailerMoveToRight.StopAndHide();
		m_animationBailerMoveToLeft.Hide();
		m_layerButtonLeft.Hide();
		m_layerButtonRight.Hide();
		m_animationBailerIdleRight.StopAndHide();
		m_animationBrokenRobot.StopAndHide();
		m_animationFlycatcher.StopAndHide();
		m_animationRobotAlarmLeft.StopAndHide();
		m_animationRobotAlarmRight.StopAndHide();
		m_animationRobotGoesLeft.StopAndHide();
		m_animationRobotGoesRight.StopAndHide();
		m_animationRobotHoldLeft.StopAndHide();
		m_animationRobotHoldRight.StopAndHide();
		m_layerCoverOpen.Hide();
        m_zoneButtonRight.Hide();
        m_zoneGrid.Hide();
        // Before the palm is done, clicks on the grid area show a tip. The real grid zoom zone is
        // shown later by ValidateLayers.
        ShowTipOnClick(m_zoneGridTip, TIP_GRID_ON_LOCATION);
        foreach (Sprite sprite in m_layersAtmosphere)
        {
            sprite.Hide();
        }
        m_layerBottleEmpty.Hide();
        m_layerBottleFull.Hide();
	}

	public override void Start()
	{
		base.Start();

		AudioSystem.PlayInternoise(S_MUSIC);
		AudioSystem.PlayMusic("roboti_zamok_1");
        // Registers the right button zone for the global hint under the "07_handle_ready_to_hint"
        // key. The flycatcher sequence later sets that key to false.
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneButtonRight.name, "07_handle_ready_to_hint", true);

        ShowTipOnClick(m_zoneTipPortalBack, "07_portal_back");

        // The journal page is added only when the in-game panel instance exists.
        if (IngamePanel.instance != null)
            Profiles.current.journal.AddPage("Chapter_02/Story_02_09");

		//disk
		m_zoneApplyPanelHandle.onMouseClick += responder => 
		{
      // Clicking the handle slot with no tool selected picks one of two handle tips at random.
      if (GenericPanel<InventoryPanel>.instance.activeTool == null)
			   ShowTip(Randomizer.Bool()?TIP_HANDLE:TIP_HANDLE2);
		};

        //swans and shadows
        PlayAnimationRandom (m_animationShadowCloud, 10, 20);
		// The shadow clouds and swans loop forever, each play delayed randomly within its range
		// (10–20 and 15–25).
		PlayAnimationRandom (m_animationSwans, 15, 25);

		//buttons
		m_zoneButtonRight.onMouseClick = responder => 
		{
			// The right button zone stays hidden from Awake until the handle is applied. The left
			// button zone has no such gate.
			MoveTrolleyRight();
		};
		
		m_zoneButtonLeft.onMouseClick = responder => 
		{
			MoveTrolleyLeft();
		};
		
		//task for disk
		AddApplyToolTask(T_PANEL_HANDLE, m_zoneApplyPanelHandle, task =>
		{
			// Applying the handle swaps the slot for the rotate zone and reveals the handle layer
			// and the right button. The sound plays only when task.complete is false, so restoring
			// an already completed task stays silent.
			m_zoneApplyPanelHandle.Hide();
			m_zoneRotatePanelHandle.Show();
			m_layerPanelHandleDown.Show();
			m_zoneButtonRight.Show();

			if (!task.complete) PlaySound("07/apply_handle");
		}, false);
			
		//task for trolley's top
		AddTriggerTask(m_zoneOpenTrolley, task => 
		{
			m_zoneOpenTrolley.Hide();
			// The cover opens only when the trolley counts as left (see the side keys). When it is
			// on the right, the cover layers stay as they are.
			if (((bool)GameState.Get(GS_TROLLEY_LEFT, true) == true) || ((bool)GameState.Get(GS_TROLLEY_RIGHT, false) == false))
			{
				m_layerCoverClose.Hide();
				m_layerCoverOpen.Show();
			}

			if (!task.complete) PlaySound("07/open_door_of_trolley");

        }, Cursor.Type.HandAnimated);

		//task for lattice
		m_zoneTakeGate.cursor = Cursor.Type.Zoom;
		m_zoneTakeGate.onMouseClick += responder =>
		{
            Profiles.current.journal.AddPage("Chapter_02/Story_02_10");
            // A new rise starts only when the gate animation is hidden; its onFinish hides it
            // again at the end.
            if (!m_animationGate.visible)
			{
                PlaySound("07/robot_alarm");
				AlarmRobot();

				ShowTip(TIP_GRID_UP);

				// After 1.2 s the rise is frozen. Two seconds later the gate is rewound and played
				// backwards to lower it, and the onFinish set below then hides it.
				AddTimer (1.2f, (Timer timer) => 
				{
					m_animationGate.Stop ();

					m_timer = AddTimer (2.0f, (Timer t) => 
                    {
                            PlaySound("07/show_hide_spires");
                            m_animationGate.Rewind (1.233f);
                            m_animationGate.PlayBackwards ();
                    });
				});

				PlaySound("07/show_hide_spires");
				m_animationGate.ShowAndPlay ();
				m_animationGate.onFinish = finish => { m_animationGate.Hide (); };
			}
			else if (m_timer!=null)
			{
				// A click while the gate is still visible starts no second rise. It only resets
				// the stored lowering timer.
				m_timer.timeToFire = 2.0f;
			}
		};

		// task for balancer
		AddTriggerTask(m_zoneRotatePanelHandle, task => 
		{
			m_zoneRotatePanelHandle.Hide();
            // On first completion the rail animates, the rail flag is stored, and the handle fades
            // to the up layer. On restore, the else branch rewinds the rail to its ends and swaps
            // the handle layers directly.
            if (!task.complete)
            {
                PlaySound(S_ROTATE_RAIL);
                m_animationRail.Play ();
                GameState.Set (GS_RAIL_ROTATED, true);
                m_layerPanelHandleDown.FadeOutAndHide();
                m_layerPanelHandleUp.ShowAndFadeIn(); 
            }
            else
            {
				m_animationRail.Rewind(false);
				m_animationRail.Rewind(true);
				m_layerPanelHandleDown.Hide();
				m_layerPanelHandleUp.Show(); 
			}
		}, Cursor.Type.HandAnimated);
			
		//task for take book
		AddFindToolTask(T_BOOK, m_layerBook.gameObject, m_zonePickedBook, task =>
		{
        });

		// The robot patrols only until the flycatcher is done; after that, ValidateLayers shows
		// the broken robot instead.
		if(!GameState.Has(GS_FLYCATCHER_DONE))
		{
			StartAlarmRobotFromLeft();
		}

		// Called last so the state-driven layers override the defaults set in Awake and in the
		// task callbacks above.
		ValidateLayers ();
	}
	
	void MoveTrolleyRight()
	{
		// A right move needs the trolley running, no move in progress, and the trolley on the
		// left. The left flag is cleared at once, so a second click is rejected even before any
		// animation ends.
		if ((GameState.Has(GS_TROLLEY_RUN)) && (m_trolleyInPosition) && ((bool)GameState.Get(GS_TROLLEY_LEFT, true) == true))
		{
			m_inputBlocker.Show();
			m_layerCoverOpen.Hide();
			m_layerTrolleyTopLeft.Hide();
			m_layerFlask.Hide();
			m_layerTrolleyTopToRight.Show();
			GameState.Set(GS_TROLLEY_LEFT, false);
			foreach(Sprite sprite in m_layersAtmosphere)
			{
				sprite.Hide();
			}
			m_trolleyInPosition = false;
			
			// With the rail rotated, the trolley travels all the way right. Otherwise, the else
			// branch only bumps it forward and back.
			if(GameState.Has(GS_RAIL_ROTATED))
			{
				PlaySound(S_RUN_TROLLEY);
				m_animationBailerIdleLeft.Hide();
				m_zoneTrolley.Hide();
				m_animationBailerMoveToRight.ShowAndPlay();
				
				if ((bool)GameState.Get(GS_FLASK_PLACED, true) != true)
				{
					m_layerBailerTankLeft.Hide();
				}
				
				m_layerButtonRight.Show();
				
				// Three nested callbacks: the run finishes, the top rotates right, then the
				// destination logic runs. m_trolleyInPosition turns true at the end of the run,
				// before the rotation.
				m_animationBailerMoveToRight.onFinish = finish =>
				{
					m_animationBailerMoveToRight.Hide();
					m_layerTrolleyTopToRight.Hide();
					m_animationBailerIdleRight.ShowAndPlay();
					m_trolleyInPosition = true;

					m_layerButtonRight.Hide();
					
					PlaySound(S_ROTATE_TROLLEY);
					
					if ((bool)GameState.Get(GS_FLASK_PLACED, true) != true)
					{
						m_layerBailerTankRightIdle.Hide();
					}
					
					m_animationTrolleyTopRotationRight.Rewind(false);
					m_animationTrolleyTopRotationRight.ShowAndPlay();
					m_animationTrolleyTopRotationRight.onFinish = rotationFinish =>
					{
						// GS_TROLLEY_RIGHT is set only here, after the top has fully turned, and
						// the input blocker is released at the same point.
						GameState.Set(GS_TROLLEY_RIGHT, true);
						m_animationTrolleyTopRotationRight.Hide();
						m_layerTrolleyTopRight.Show();
						HideTrolleyZoneIfNotNeeded();
						m_inputBlocker.Hide();

						if ((bool)GameState.Get(GS_FLASK_PLACED, true) != true)
						{
							m_layerBailerTankRightIdle.Hide();
						}

						// With no flask, or an empty one, the trolley turns straight back.
						// MoveTrolleyLeft passes its checks because m_trolleyInPosition and
						// GS_TROLLEY_RIGHT are both already true at this point.
						if (((bool)GameState.Get(GS_FLASK_PLACED, true) != true) || ((bool)GameState.Get(GS_FLASK_EMPTY, false) == true)) 
                        {
							MoveTrolleyLeft();
                            ShowTip("07_trolley_return_flask_empty");
                        }
						else if (!GameState.Has(GS_FLYCATCHER_DONE)) 
                        {
                            // The first arrival with a usable flask plays the robot signal movie
                            // and sets the flycatcher flag. It also shows the broken robot and
                            // flycatcher and opens the cabin portal, the same end state that
                            // ValidateLayers rebuilds on later visits.
                            HideRobot();
                            GameState.Set("07_handle_ready_to_hint", false);
                            PlaySound("07/signal_robot_sfx");
                            Movie movie = PlayMovie(M_SIGNAL_ROBOT, TIME_ROBOT_SIGNAL);
                            movie.onFinish += delegate()
                            {
                                StopSound("07/signal_robot_sfx");
                                ShowTip (GS_FLYCATCHER_DONE);
                            };
                            GameState.Set(GS_FLYCATCHER_DONE, true);
                            m_animationBrokenRobot.ShowAndPlay();
                            m_animationFlycatcher.ShowAndPlay();
                            if (!GameState.Has(GS_KEY_FOUND))
                                m_zoneRobot.Show();
                            m_animationFlyCatcherSmall.StopAndHide();
                            m_zoneFlycatcher.Hide();
                            // If the gate was up, it is rewound to a later point and played on.
                            // The gate zone is then removed for good.
                            if(GameState.Has(GS_GATE_UP)) 
                            {
                                m_animationGate.Rewind(4.233f);
                                m_animationGate.ShowAndPlay();
                            }
                            m_zoneTakeGate.Hide();
                            m_portalCabin.Show();
						}
					};
				};
			}
			else
			{
				// Rail not rotated: the trolley runs forward, and the timer reverses it after
				// TIME_TO_RAIL seconds. When the backwards run ends, onFinish restores the left
				// state and sets GS_TROLLEY_LEFT true again.
				PlaySound(S_RUN_TROLLEY);
				m_animationBailerIdleLeft.Hide();
				m_layerButtonRight.Show();
				m_animationBailerMoveToRight.ShowAndPlay();
				
				if ((bool)GameState.Get(GS_FLASK_PLACED, true) != true)
				{
					m_layerBailerTankLeft.Hide();
				}
				
				AddTimer (TIME_TO_RAIL, (Timer timer) =>
				{
					m_animationBailerMoveToRight.PlayBackwards();
					m_layerButtonRight.Hide();
				});
				
				m_animationBailerMoveToRight.onFinish = finish =>
				{
					m_inputBlocker.Hide();
					
					StopSound(S_RUN_TROLLEY);
					m_animationBailerIdleLeft.Show();
					m_animationBailerMoveToRight.Hide();
					m_trolleyInPosition = true;
					
					m_layerCoverOpen.Show();
					m_layerTrolleyTopLeft.Show();
					m_layerTrolleyTopToRight.Hide();
					GameState.Set(GS_TROLLEY_LEFT, true);
					HideTrolleyZoneIfNotNeeded();
					
					if((bool)GameState.Get(GS_FLASK_PLACED, true) == true) 
                    { 
						m_layerFlask.Show(); 
					}
					
					foreach(Sprite sprite in m_layersAtmosphere)
					{
						sprite.Show();
					}
				};
			}
		}
	}
	
	/// <summary>
	/// Once both the palm and the flycatcher are done, the trolley has nothing left to do, so its
	/// zoom zone is hidden. This overrides any Show calls made earlier in the same update.
	/// </summary>
	void HideTrolleyZoneIfNotNeeded()
	{
		if ((GameState.Has(GS_PALM_DONE)) && (GameState.Has(GS_FLYCATCHER_DONE)))
		{
			m_zoneTrolley.Hide();
		}
	}
	
	void MoveTrolleyLeft()
	{
		// Mirrors MoveTrolleyRight: it needs the trolley running, no move in progress, and
		// GS_TROLLEY_RIGHT true. The rotation animation is stopped first in case it was left
		// showing.
		if ((GameState.Has(GS_TROLLEY_RUN)) && (m_trolleyInPosition) && ((bool)GameState.Get(GS_TROLLEY_RIGHT, false) == true))
		{
			m_inputBlocker.Show();
			m_animationTrolleyTopRotationLeft.StopAndHide();
			m_layerTrolleyTopRight.Hide();
			m_layerTrolleyTopToLeft.Show();
			m_trolleyInPosition = false;
			
			if (GameState.Has(GS_RAIL_ROTATED))
			{
				PlaySound(S_RUN_TROLLEY);
				// GS_TROLLEY_RIGHT is cleared at the start of the run, but GS_TROLLEY_LEFT is set
				// only when the top has turned back, so for the whole trip neither side key is
				// true.
				GameState.Set(GS_TROLLEY_RIGHT, false);
				m_animationBailerIdleRight.Hide();
				m_animationBailerMoveToLeft.ShowAndPlay();
				
				if ((bool)GameState.Get(GS_FLASK_PLACED, true) != true)
				{
					m_layerBailerTankRight.Hide();
				}
				
				m_layerButtonLeft.Show();
				
				m_animationBailerMoveToLeft.onFinish = finish =>
				{
					m_animationBailerMoveToLeft.Hide();
					m_animationBailerIdleLeft.ShowAndPlay();
					m_trolleyInPosition = true;
					
					m_layerCoverOpen.Show();
					m_layerTrolleyTopToLeft.Hide();
					m_layerButtonLeft.Hide();
					
					PlaySound(S_ROTATE_TROLLEY);
					
					// The left turn reuses the rotation played in reverse: the animation is
					// rewound and then played backwards.
					m_animationTrolleyTopRotationLeft.Rewind(true);
					m_animationTrolleyTopRotationLeft.Show();
					m_animationTrolleyTopRotationLeft.PlayBackwards();
					
					// Input stays blocked until the top has finished turning. Only then is the
					// trolley zone shown and the left flag stored.
					m_animationTrolleyTopRotationLeft.onFinish = topFinish =>
					{
						m_inputBlocker.Hide();
						m_zoneTrolley.Show();
						GameState.Set(GS_TROLLEY_LEFT, true);
						m_animationTrolleyTopRotationLeft.Hide();
						m_layerTrolleyTopLeft.Show();
						HideTrolleyZoneIfNotNeeded();
					};
					
					if((bool)GameState.Get(GS_FLASK_PLACED, true) == true) 
                    { 
						m_layerFlask.Show(); 
					}
					
					foreach(Sprite sprite in m_layersAtmosphere)
					{
						sprite.Show();
					}
				};
			}
            else
			{
				// Rail not rotated: a short bump toward the left that reverses after TIME_TO_RAIL.
				// The side keys are not touched, so the trolley stays recorded on the right.
				PlaySound(S_RUN_TROLLEY);
				m_animationBailerIdleRight.Hide();
				m_layerButtonLeft.Show();
				m_animationBailerMoveToLeft.ShowAndPlay();
				
				if ((bool)GameState.Get(GS_FLASK_PLACED, true) != true)
				{
					m_layerBailerTankRight.Hide();
				}
				
				AddTimer (TIME_TO_RAIL, (Timer timer) =>
				{
					m_animationBailerMoveToLeft.PlayBackwards();
					m_layerButtonLeft.Hide();
				});
				
				m_animationBailerMoveToLeft.onFinish = finish =>
				{
					m_inputBlocker.Hide();
					
					StopSound(S_RUN_TROLLEY);
					m_animationBailerIdleRight.Show();
					m_animationBailerMoveToLeft.Hide();
					m_layerTrolleyTopToLeft.Hide();
					m_trolleyInPosition = true;
					
					HideTrolleyZoneIfNotNeeded();
				};
			}
		}
	}

	// для ручного воспроизведения файлов анимации в случайные вермя в каких-то пределах и много раз
	void PlayAnimationRandom (CompositionSequence anim, float min, float max)
	{
		// Schedules a play after a random delay between min and max, then re-schedules from
		// onFinish, so the animation repeats indefinitely. For example, the swans at 15–25 replay
		// after a random 15 to 25 second wait each time. Assigning onFinish replaces any earlier
		// handler on that sequence.
		anim.PlayAt(Randomizer.Float(min, max));
		anim.onFinish = finish => 
		{
			PlayAnimationRandom (anim, min, max);
		};
	}

	#endregion
	#region Custom methods

	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		// Zoom screens can change GameState, so the location is rebuilt after each one closes.
		ValidateLayers ();
	}

	void FlowersHideShow()
	{
		// A flower is visible only after the palm is done and until that flower's own picked flag
		// is set.
		m_layerPalmFlower1.visible = !GameState.Has ("07_flower_1_picked") && GameState.Has (GS_PALM_DONE);
		m_layerPalmFlower2.visible = !GameState.Has ("07_flower_2_picked") && GameState.Has (GS_PALM_DONE);
		m_layerPalmFlower3.visible = !GameState.Has ("07_flower_3_picked") && GameState.Has (GS_PALM_DONE);
	}

	void ValidateLayers()
	{
        // The first-visit tip shows only on the call where SetIfNot reports it stored the flag.
        if (GameState.SetIfNot("07_first_visit", true))
        {
    	    ShowTip("07_first_visit");
        }

		if (GameState.Has(GS_UV_LAMP_TAKED))
		{
			m_animationLamp.Hide();
		}

		// The same left test as elsewhere. A game with neither key set takes this branch, and the
		// branch writes GS_TROLLEY_LEFT true to make the default explicit.
		if (((bool)GameState.Get(GS_TROLLEY_LEFT, true) == true) || ((bool)GameState.Get(GS_TROLLEY_RIGHT, false) == false)) 
        {
			m_animationBailerIdleRight.Hide();
			m_animationBailerMoveToLeft.Hide();
			m_zoneTrolley.Show();
			m_trolleyInPosition = true;
			m_layerTrolleyTopToLeft.Hide();
			GameState.Set(GS_TROLLEY_LEFT, true);
			m_animationTrolleyTopRotationLeft.Hide();
			m_layerTrolleyTopLeft.Show();
			if ((bool)GameState.Get(GS_FLASK_PLACED, true) == true) { m_layerFlask.Show(); }
			foreach (Sprite sprite in m_layersAtmosphere)
			{
				sprite.Show();
			}
		}
        else 
        {
			// Right-side state: both covers and the flask are hidden, and the right idle animation
			// and top layer are shown. The trolley zone is hidden until the trolley moves back.
			m_layerCoverOpen.Hide();
			m_layerCoverClose.Hide();
			m_layerTrolleyTopLeft.Hide();
			m_layerFlask.Hide();
			m_animationBailerIdleRight.ShowAndPlay();
			m_animationBailerIdleLeft.Hide();
			m_zoneTrolley.Hide();
			m_layerTrolleyTopRight.Show();
			m_animationBailerMoveToRight.Hide();
			m_trolleyInPosition = true;
			m_animationTrolleyTopRotationRight.StopAndHide();
			foreach (Sprite sprite in m_layersAtmosphere)
			{
				sprite.Hide();
			}
		}

		if (GameState.Has(GS_RAIL_ROTATED))
		{
			m_animationRail.Rewind(true);
		}

		// The palm already turned on an earlier visit, so the palm animation is snapped to its
		// rewound end state with no water stream.
		if ((bool)GameState.Get(GS_TROLLEY_TOP_ROTATED, false) == true) 
        {
			m_animationPalm.Rewind(false);
			m_animationPalm.Rewind(true);
			m_animationPalm.Show();
			m_layerPalm.Hide();
			m_animationWaterStream.Hide();
			if (!GameState.Has(GS_FLOWERS_DONE))
			{
				m_zoneFlowers.Show();
			}
			FlowersHideShow();
        } 
        else 
        {
         	m_animationPalm.Hide();
        }

		// The first trolley action is consumed here. Removing the key before the sequence starts
		// prevents a replay on the next zoom close. GS_TROLLEY_TOP_ROTATED makes later calls take
		// the static palm branch above.
		if (GameState.Has(GS_TROLLEY_FIRST_ACTION)) 
        {
			m_inputBlocker.Show();
			// The blocker is raised to z -800 so it covers the whole location during the water and
			// palm sequence.
			m_inputBlocker.z = -800;
			GameState.Remove(GS_TROLLEY_FIRST_ACTION);
			GameState.Set(GS_TROLLEY_TOP_ROTATED, true);
			PlaySound("07/water_stream");
			m_animationWaterStream.Rewind(false);
			m_animationWaterStream.ShowAndPlay();
            
			// The palm starts 2.9 s into the water stream. Its onFinish releases input and then
			// loads the trolley zoom screen.
			AddTimer(2.9f,
            (Timer timer) => 
            {
                m_layerPalm.Hide();
				PlaySound(S_PALM);
				m_animationPalm.ShowAndPlay();
				m_animationPalm.onFinish = palmF =>
				{
					ShowTip("07_palm_complete_3");
					FlowersHideShow();
					m_zoneFlowers.Show();
					m_inputBlocker.Hide();
					App.LoadScreen(LVL_Z_TROLLEY);
				};
			}); 
			
			m_animationWaterStream.onFinish = finish =>
			{
				m_animationWaterStream.Hide();
			};
		}

		// After the flycatcher, the robot patrol animations are stopped and the broken robot,
		// flycatcher and cabin portal are shown. The robot zoom stays available until the key is
		// found.
		if (GameState.Has(GS_FLYCATCHER_DONE)) 
        {
            HideRobot();
            PlaySound(S_FLYCATCHER, true);
			m_animationBrokenRobot.ShowAndPlay();
			m_animationFlycatcher.ShowAndPlay();
			m_animationGate.Hide();
            if (!GameState.Has(GS_KEY_FOUND))
                m_zoneRobot.Show();
            m_animationFlyCatcherSmall.StopAndHide();
			m_zoneFlycatcher.Hide();
            m_zoneTakeGate.Hide();
            m_portalCabin.Show();
        } 
        else 
        {
         	m_animationFlyCatcherSmall.Show();
        }
		
		// If the lamp flag is set but the tool is not in the inventory yet, the lamp zone is
		// hidden and, one second later, the tool is added and its found screen is shown.
		if (GameState.Has(GS_UV_LAMP_TAKED) && !Tools.Have(T_UV_LAMP))
		{
            m_zoneLamp.Hide();
            AddTimer(1, a => ToolFoundScreen.Show(Tools.Add (T_UV_LAMP)));
		}
		
		// The flask layer is visible only with the flask placed (an unset flag counts as placed)
		// and the trolley on the left.
		if (((bool)GameState.Get(GS_FLASK_PLACED, true) == true) && ((bool)GameState.Get(GS_TROLLEY_LEFT, true) == true))
		{
			m_layerFlask.Show();
		}
		else
		{
			m_layerFlask.Hide();
		}

		// The left idle animation and the cycling atmosphere sprites run only while the trolley is
		// running and on the left. Any other state stops or hides them.
		if ((GameState.Has(GS_TROLLEY_RUN)) && ((bool)GameState.Get(GS_TROLLEY_LEFT, true) == true))
		{
			m_animationBailerIdleLeft.Play();
			foreach(Sprite sprite in m_layersAtmosphere)
			{
				sprite.Show();
				sprite.PlayAnimation(ChangeType.StartToEndCycled);
			}
		}
		else
		{
			m_animationBailerIdleLeft.Stop();
			foreach(Sprite sprite in m_layersAtmosphere)
			{
				sprite.Hide();
			}
		}

		if (GameState.Has(GS_GRID_OPEN))
		{
			m_layerGridClose.Hide();
			m_layerGridOpen.Show();
		}
		else
		{
			m_layerGridClose.Show();
			m_layerGridOpen.Hide();
		}

		if (GameState.Has(GS_GRASS_CLEAR))
		{
			m_layerGrass.Hide();
		}
		else
		{
			m_layerGrass.Show();
		}
		
		if (GameState.Has(GS_MG_ALCHEMY_WIN))
		{
			m_zoneMGAlchemy.Hide();
		}

        // Once the other location's flag is set, the way back becomes a tip zone instead of a
        // portal.
        if (GameState.Has(GS_9_SCREEN_COMPLETE))
        {
            m_portalSecurityRoom.Hide();
            m_zoneTipPortalBack.Show();
            m_layerGrid.Show();
        }

        // The palm being done replaces the grid tip with the grid zoom. The zoom stays available
        // until the grid is complete.
        if (GameState.Has(GS_PALM_DONE))
        {
            m_zoneGridTip.Hide();
            if (!GameState.Has(GS_GRID_COMPLETE))
			{
               m_zoneGrid.Show ();
			}
        }

        // The right tank layer is shown only when a flask is placed and the trolley is on the
        // right.
        if ((bool)GameState.Get(GS_FLASK_PLACED, true) != true)
		{
			m_layerBailerTankRightIdle.Hide();
		}
        else if ((bool)GameState.Get(GS_TROLLEY_RIGHT, false) == true)
		{
			m_layerBailerTankRightIdle.Show();
		}
		
		// These checks run in order, so a later flag wins: the inserted bulb shows the empty
		// bottle, the created fluid swaps it for the full bottle, and taking the bottle hides the
		// full bottle.
		if (GameState.Has("07_bulbe_inserted"))
		{
			m_layerBottleEmpty.Show();
		}
		
		if (GameState.Has("07_mg_chemistry_green_fluid_created"))
		{
			m_layerBottleEmpty.Hide();
			m_layerBottleFull.Show();
		}
		
		if (GameState.Has("07_take_bottle_full"))
		{
			m_layerBottleFull.Hide();
		}
		
		// Runs last so that its Hide overrides the trolley zone Show calls earlier in this method.
		HideTrolleyZoneIfNotNeeded();
	}
	
	void HideRobot()
	{
        // Stops and hides all six patrol animations, whichever one is currently playing.
        m_animationRobotAlarmLeft.StopAndHide();
		m_animationRobotAlarmRight.StopAndHide();
		m_animationRobotGoesLeft.StopAndHide();
		m_animationRobotGoesRight.StopAndHide();
		m_animationRobotHoldLeft.StopAndHide();
		m_animationRobotHoldRight.StopAndHide();
	}

	void StartAlarmRobotFromLeft()
	{
		// Patrol loop: hold left, walk right, hold right, walk left, and back to the start. Each
		// step is started from the previous step's onFinish.
		m_animationRobotHoldLeft.ShowAndPlay();
		m_animationRobotHoldLeft.onFinish = sequence =>
		{
			// A pending alarm is handled when the hold ends. AlarmRobot still finds the left hold
			// visible at that point, so the left alarm plays and the patrol resumes from the left
			// afterwards.
			if (m_alarm)
			{
				m_alarm = false;
				AlarmRobot();
			}
			else
			{
				m_animationRobotHoldLeft.StopAndHide();
				
				m_animationRobotGoesRight.ShowAndPlay();
				m_animationRobotGoesRight.onFinish = sequenc =>
				{
					m_animationRobotGoesRight.StopAndHide();
					StartAlarmRobotFromRight();
				};
			}
		};
	}
	
	void StartAlarmRobotFromRight()
	{
		// Mirror of StartAlarmRobotFromLeft for the right side, returning through the left walk.
		m_animationRobotHoldRight.ShowAndPlay();
		m_animationRobotHoldRight.onFinish = sequence =>
		{
			if (m_alarm)
			{
				m_alarm = false;
				AlarmRobot();
			}
			else
			{
				m_animationRobotHoldRight.StopAndHide();
				
				m_animationRobotGoesLeft.ShowAndPlay();
				m_animationRobotGoesLeft.onFinish = sequenc =>
				{
					m_animationRobotGoesLeft.StopAndHide();
					StartAlarmRobotFromLeft();
				};
			}
		};
	}
	
	void AlarmRobot()
	{
		// The robot alarms immediately when it is holding at either side, then resumes the patrol
		// from that side.
		if (m_animationRobotHoldRight.visible)
		{
			m_animationRobotHoldRight.StopAndHide();
			m_animationRobotAlarmRight.ShowAndPlay();
			m_animationRobotAlarmRight.onFinish = sequence =>
			{
				m_animationRobotAlarmRight.StopAndHide();
				StartAlarmRobotFromRight();
			};
		}
		else if (m_animationRobotHoldLeft.visible)
		{
			m_animationRobotHoldLeft.StopAndHide();
			m_animationRobotAlarmLeft.ShowAndPlay();
			m_animationRobotAlarmLeft.onFinish = sequence =>
			{
				m_animationRobotAlarmLeft.StopAndHide();
				StartAlarmRobotFromLeft();
			};
		}
		else
		{
			// While the robot is walking, no alarm animation fits, so the request is stored. The
			// next hold's onFinish clears it and calls AlarmRobot again.
			m_alarm = true;
		}
	}

	#endregion
}
