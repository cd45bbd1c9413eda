/*
 * Drives one room scene and its balloon zoom. The scene rebuilds which sprites, animations and
 * clickable zones are visible from saved game-state flags and tool records. The room's Awake sets
 * a default layout, choosing lock zones or real zoom zones by whether the robot-destroyed flag is
 * set. Start wires the click handlers and the looping ambient animations, then calls
 * ValidateLayers, which runs again whenever a zoom closes so changes made inside a zoom appear in
 * the room. Several one-time events set their flag before they play, so later rebuilds skip them.
 * The balloon zoom chains tool steps (burner, hose, valve, take the full burner), each step
 * revealing the zone for the next, and its filling step sets the flag the room reads to show the
 * progress layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Room scene whose visible state is derived from GameState flags, the Tools inventory and usage
/// records rather than kept in fields, so any rebuild from the same flags gives the same layout.
/// </summary>
public class Scene_06_security_room : QuestScene {
	/// <summary>
	/// GameState keys read or written by this scene; several are also set from the zoom scenes
	/// linked below.
	/// </summary>
	const string GS_CLEANER_STOPED      = "06_cleaner_stoped";
	const string GS_CODE_SHOWS          = "06_code_shows";
	const string GS_LIFT_DOWN           = "06_lift_down";
	const string GS_ROBOT_DESTROYED     = "06_robot_destroyd";
	const string GS_9_SCREEN_COMPLETE   = "09_screen_done";
	const string GS_DIRT_IN_ROOM        = "06_dirt_in_the_room";
	const string GS_CLEANER_TAKEN       = "06_cleaner_is_taken";
	const string GS_PROPPELER_STOPED    = "06_propeller_stopped";
	const string GS_ACORN_DROPED        = "06_acorn_droped";
	const string GS_SAFE_OPEN           = "06_safe_open";
	const string GS_TNT_ON_SAFE_FOUND   = "06_red_tnt_pickde";
	const string GS_PAINT_USED          = "06_zoom_dynamite_push_brushes";
	const string GS_TNT_USED            = "06_zoom_dynamite_tnt_applyed";
	/// <summary>
	/// Holds the same key string as GS_PAINT_USED, so both constants name one flag.
	/// </summary>
	const string GS_TNT_COLORED         = "06_zoom_dynamite_push_brushes";
	const string GS_TNT_TAKED           = "06_zoom_dynamite_colored_tnt_taked";
	const string GS_HANDLE_FOUND        = "06_handle_found";
	const string GS_KEY_PICKED          = "06_key_picked";
	const string GS_HEAD_OPEN           = "06_head_open";
	const string GS_GEAR_FOUND          = "06_gear_found";
	const string GS_PLATES_APPLAYED     = "06_plates_applayed";
	const string GS_FIRST_VISIT         = "06_first_visit";
	const string GS_PROPELLER_STOPING   = "06_propeller_stoping";
	const string GS_ACORN_PLAYED        = "06_acorn_played";
	const string GS_GRID_OPEN           = "06_grid_open";
	const string GS_BURNER_FULL         = "06_burner_full";
	
	/// <summary>
	/// Zoom level names passed to CreateZoomLink and its variants in Awake.
	/// </summary>
	const string LVL_Z_PANEL = "06_zoom_panel";
	const string LVL_Z_PIPES = "06_zoom_pipes";
	const string LVL_Z_SHREDER = "06_zoom_shredder";
	const string LVL_Z_CLEANER = "06_zoom_cleaner";
	const string LVL_Z_WHEEL = "06_zoom_wheel";
	const string LVL_Z_CHS = "06_zoom_chs";

	/// <summary>
	/// Target levels for the two exit portals.
	/// </summary>
	const string LVL_7_ORANGERY = "07_orangery";
	const string LVL_5_CORRIDOR = "05_corridor";
	const string LVL_Z_BALLOON = "06_zoom_balloon";

    #region Sounds
    /// <summary>
    /// Sound paths passed to PlaySound, PlayInternoise and StopSound.
    /// </summary>
    private const string S_IDLE = "06/06_idle";
    private const string S_BULB = "06/bulb";

    private const string S_STREAM_5 = "06/steam_5";
    private const string S_STREAM_4 = "06/steam_4";
    private const string S_STREAM_3 = "06/steam_3";
    private const string S_STREAM_1 = "06/steam";
    private const string S_STREAM_2 = "06/steam_2";

    private const string S_CLEANER_COME = "06/cleaner_come";
    private const string S_CLEANER_WORK = "06/cleaner_work";
    private const string S_CLEANER_HIDE = "06/cleaner_hide";

    private const string S_VANE = "06/vane";
    private const string S_VANE_STOPPING = "06/vane_stopping";
    #endregion

	//---------------
	const string TIP_ROBOT_LOOK         = "06_robot_look";
	const string TIP_ROBOT_LOOK2        = "06_robot_look2";
	const string TIP_PROPELLER          = "06_propeller";
	const string TIP_FIRST_VISIT        = "06_first_visit";
	const string TIP_PORTAL_CHS1        = "06_portal_chs1";
	const string TIP_PORTAL_CHS2        = "06_portal_chs2";
	
	/// <summary>
	/// Tip shown by AddTipOnZones handlers when a wired zone is clicked before the robot-destroyed
	/// flag is set.
	/// </summary>
	const string TIP_WHILE_ROBOT_ALIVE  = "06_on_active_zones_click_in_dark";
	
	
	//------------------
	const string T_ACORN                = "06_acorn" ;
	const string T_VACUUM_CLEANER       = "06_vacuum_cleaner" ; 
	const string T_HOSE                 = "05_hose" ; 
	const string T_FULL_BURNER          = "06_full_gas_burner" ; 
	const string T_EMPTY_GAS_BURNER     = "10_empty_gas_burner" ;       
	
	//---------------
	const string M_ACORN                = "06_squirrel_appear" ; 
	/// <summary>
	/// Each movie name is paired with its float argument in the PlayMovie calls in ValidateLayers.
	/// </summary>
	const float  TIME_ACORN_MOVIE       = 15f ; 
	const string M_FAN_STOP             = "06_fanstop_squirell" ;
	const float  MT_FAN_STOP            = 9f   ;
	
	/// <summary>
	/// Zones that open zooms; the four panel, pipes, shredder and wheel zooms, plus the balloon
	/// zoom, are only shown once the robot is destroyed.
	/// </summary>
	[SerializeField] private ActiveZone m_zoomPanel;
	[SerializeField] private ActiveZone m_zoomPipes;
	[SerializeField] private ActiveZone m_zoomShredder;
	[SerializeField] private ActiveZone m_zoomCleaner;
	[SerializeField] private ActiveZone m_zoomWheel;
	[SerializeField] private ActiveZone m_zoomCHS;
	[SerializeField] private ActiveZone m_portalCorridor;
	[SerializeField] private ActiveZone m_portalOrangery;

	/// <summary>
	/// Lock zones take the place of the zoom zones while the robot is alive; clicking them only
	/// shows robot tips.
	/// </summary>
	[SerializeField] private ActiveZone m_zoneShrederLock;
	[SerializeField] private ActiveZone m_zonePipesLock;
	[SerializeField] private ActiveZone m_zoneWheelLock;
	[SerializeField] private ActiveZone m_zonePanelLock;
	[SerializeField] private ActiveZone m_zonePortalTips;

	[SerializeField] private ActiveZone m_zoneLamp;
	
	[SerializeField] private ActiveZone m_zoneZoomBalloon;
    [SerializeField] private ActiveZone m_zoneZoomBalloonLock;

    //---------------------
    [SerializeField] private Sprite m_animAthmosphere1;
	/// <summary>
	/// Ambient sprites, each looped at random intervals by PlayAnimationRandom with its own steam
	/// sound.
	/// </summary>
	[SerializeField] private Sprite m_animAthmosphere2;
	[SerializeField] private Sprite m_animAthmosphere3;
	[SerializeField] private Sprite m_animGraySmoke;
	[SerializeField] private Sprite m_animGraySmoke2;
	//------------------------
	[SerializeField] private Sprite m_layerRedTnt;
	/// <summary>
	/// Static layers that ValidateLayers shows or hides from flags.
	/// </summary>
	[SerializeField] private Sprite m_layerWhiteTnt;
	[SerializeField] private Sprite m_layerKey;
	[SerializeField] private Sprite m_layerPaints;
	[SerializeField] private Sprite m_layerSafeOpen;
	[SerializeField] private Sprite m_layerSafeClose;
	[SerializeField] private Sprite m_layerTntOnSafe;
	[SerializeField] private Sprite m_layerDisk;
	[SerializeField] private Sprite m_layerHead;
	[SerializeField] private Sprite m_layerHeadOpen;
	[SerializeField] private Sprite m_layerHand;
	[SerializeField] private Sprite m_layerGear;
	[SerializeField] private Sprite m_layerNumber1;
	[SerializeField] private Sprite m_layerNumber2;
	[SerializeField] private Sprite m_layerNumber3;
	[SerializeField] private Sprite m_layerFocus;
	[SerializeField] private Sprite m_layerOpenGrid;
	[SerializeField] private Sprite m_layerVacuumCleanerCoverOpened;
	[SerializeField] private Sprite m_layerBurner;
	[SerializeField] private Sprite m_layerHose;
	[SerializeField] private Sprite m_layerProgress;
	[SerializeField] private Sprite m_layerShredderPaperAll;
	[SerializeField] private Sprite m_layerShredderPaperLeaf;
	
	//---------------------
	[SerializeField] private CompositionSequence m_animationLamp;
	/// <summary>
	/// Sequences, most of them hidden in Awake and started from ValidateLayers or click handlers.
	/// </summary>
	[SerializeField] private CompositionSequence m_animationFan;
	[SerializeField] private CompositionSequence m_animationRobotAssistant;
    [SerializeField] private CompositionSequence m_animationRobot;
    [SerializeField] private CompositionSequence m_animationCleanerCome;
	[SerializeField] private CompositionSequence m_animationCleanerWork;
	[SerializeField] private CompositionSequence m_animationCleanerHide;
	[SerializeField] private CompositionSequence m_animationDoorClose;
	[SerializeField] private CompositionSequence m_animationFanStop;
	[SerializeField] private CompositionSequence m_animationLift;
	
	[SerializeField] private CompositionSequence m_animationSquirrelIdle;
	[SerializeField] private CompositionSequence m_animationSquirrelRun;
	
	/// <summary>
	/// Hidden once the acorn tool has been used, shown otherwise.
	/// </summary>
	[SerializeField] private DreamscopeRegion m_regionDreamscopeWheel;

    /// <summary>
    /// Index of the next tip in the CHS zone's cycle: 0, 1, 2, then back to 0.
    /// </summary>
    int m_tipsCounter;

    /// <summary>
    /// Puts every layer and zone into its default state and creates the navigation links;
    /// ValidateLayers later reveals what the flags call for.
    /// </summary>
    public override void Awake() {
		base.Awake();
		
		// Clicks on the input blocker, shown while the robot is alive, produce the robot-alive
		// tip.
		AddTipOnZones(m_inputBlocker);
		
		m_zoneLamp.cursor = Cursor.Type.HandAnimated;
		m_portalOrangery.Hide();

		m_zoomCleaner.Hide();
		m_layerOpenGrid.Hide();
		
		// The locks and the real zoom zones are mutually exclusive: exactly one of each pair is
		// visible, chosen by the robot-destroyed flag.
		if (GameState.Has(GS_ROBOT_DESTROYED)) {
			m_zoneShrederLock.Hide();
			m_zonePipesLock.Hide();
			m_zoneWheelLock.Hide();
			m_zonePanelLock.Hide();
            m_zoneZoomBalloonLock.Hide();

            m_zoomPanel.Show();
			m_zoomPipes.Show();
			m_zoomShredder.Show();
			m_zoomWheel.Show();
            m_zoneZoomBalloon.Show();
		}
		else {
			m_zoneShrederLock.Show();
			m_zonePipesLock.Show();
			m_zoneWheelLock.Show();
			m_zonePanelLock.Show();
            m_zoneZoomBalloonLock.Show();

            m_zoomPanel.Hide();
			m_zoomPipes.Hide();
			m_zoomShredder.Hide();
			m_zoomWheel.Hide();
            m_zoneZoomBalloon.Hide();
        }

			// Links are created for every zoom zone whatever its visibility; the Show/Hide calls
			// above and in ValidateLayers decide which ones the player sees.
			CreateZoomLink(m_zoomPanel, LVL_Z_PANEL);
			CreateZoomLink(m_zoomPipes, LVL_Z_PIPES);
			CreateZoomLink(m_zoomShredder, LVL_Z_SHREDER); 
			CreateZoomLink(m_zoomCleaner, LVL_Z_CLEANER); 	
			CreateZoomLink(m_zoomWheel, LVL_Z_WHEEL);	
		CreateZoomLink(m_zoneZoomBalloon, LVL_Z_BALLOON);
		// While the robot is alive, the CHS zone is a robot-interactive link using the assistant
		// animation and the PunishIn cursor; afterwards it becomes a plain FS zoom link.
		if (!GameState.Has(GS_ROBOT_DESTROYED)) {
			CreateRobotInteractivesLink(m_zoomCHS, LVL_Z_CHS, m_animationRobotAssistant, Cursor.Type.PunishIn);		
		}
		else {
			CreateFSZoomLink(m_zoomCHS, LVL_Z_CHS);
		}

		CreateLevelLink(m_portalOrangery, LVL_7_ORANGERY, Cursor.Type.MoveUp);
		CreateLevelLink(m_portalCorridor, LVL_5_CORRIDOR, Cursor.Type.MoveDown,true);
		
		ShowTipOnClick(m_zonePortalTips, TIP_PROPELLER);
		
		// Horizontal scroll range of 240 each way; ValidateLayers turns scrolling off again while
		// the robot is alive.
		m_scrollLeftDistance = 240.0f;
		m_scrollRightDistance = 240.0f;
		scrolled = true;

		
		// Everything below starts hidden or stopped so that ValidateLayers alone decides what
		// appears.
		m_animationRobotAssistant.StopAndHide();
		
		m_layerBurner.Hide();
		m_layerHose.Hide();
		m_layerProgress.Hide();
		m_layerSafeOpen.Hide();
		m_layerPaints.Hide();
		m_layerRedTnt.Hide();
		m_layerWhiteTnt.Hide();
		m_layerHead.Hide();
		m_layerHeadOpen.Hide();
		m_layerHand.Hide();
		m_layerGear.Hide();
		m_layerNumber1.Hide();
		m_layerNumber2.Hide();
		
		m_animationFanStop.StopAndHide();
		m_animationLift.StopAndHide();

		m_animationSquirrelIdle.StopAndHide();
		m_animationSquirrelRun.StopAndHide();

		m_animationCleanerCome.StopAndHide();
		// The cleaner-hide and door-close sequences are rewound and stopped but left visible, so
		// they hold a still frame until ValidateLayers replays them.
		m_animationCleanerHide.Rewind(true);
		m_animationCleanerHide.Stop();
		m_animationDoorClose.Rewind(true);
		m_animationDoorClose.Stop();
		m_animationCleanerWork.StopAndHide();

		m_layerFocus.Hide();

		m_layerShredderPaperAll.Hide();
		m_layerShredderPaperLeaf.Hide();
	}

	/// <summary>
	/// Starts the idle ambience, stops the music, attaches click handlers, starts the ambient
	/// loops, and finally applies the flag-driven layout.
	/// </summary>
	public override void Start() 
	{
		base.Start();
        AudioSystem.PlayInternoise(S_IDLE);
        AudioSystem.StopMusic();

        // First of two handlers on the CHS zone: while the robot is alive, active and away from
        // its start position, it plays the robot_to_chs sound.
        m_zoomCHS.onMouseClick += responder => {
			if (!GameState.Has(GS_ROBOT_DESTROYED)) {
				if ((RobotAssistant.state == RobotAssistant.State.Active) &&(!RobotAssistant.inStartPosition)) {
					PlaySound("06/robot_to_chs", false);
				}
			}
		};

			m_zonePortalTips.onMouseClick+= responder => {
				Profiles.current.journal.AddPage("Chapter_02/Story_02_08");
			};
			
		// The lamp zone hides for the length of its animation so it cannot be clicked again
		// mid-play; onFinish is reassigned on each click and shows it again.
		m_zoneLamp.onMouseClick+= responder => 
		{
			PlaySound(S_BULB, false);
			m_zoneLamp.Hide();
			m_animationLamp.Play();
			m_animationLamp.onFinish = (x) => {
				m_zoneLamp.Show();
			};
		};

		// Second CHS handler, which also runs on every click. With the robot active at its start
		// position it cycles three tips: the first click shows CHS1 and sets the counter to 1, the
		// second shows CHS2 and sets it to 2, and the third shows the first-visit tip and resets
		// it to 0. Otherwise, while the robot is alive and active or activating, it plays the
		// fly_to_robot sound.
		m_zoomCHS.onMouseClick += responder => {
			if ((!GameState.Has(GS_ROBOT_DESTROYED)) &&
				(RobotAssistant.state == RobotAssistant.State.Active) &&(RobotAssistant.inStartPosition))  {
				switch(m_tipsCounter) {
					case 0: ShowTip(TIP_PORTAL_CHS1); break;
					case 1: ShowTip(TIP_PORTAL_CHS2); break;
					case 2: ShowTip( TIP_FIRST_VISIT); break;
				}

				if (m_tipsCounter < 2) {
					m_tipsCounter++;
				} else {
					m_tipsCounter = 0;
				}
			}
			else {
				
				if (!GameState.Has(GS_ROBOT_DESTROYED)) {
				if ((RobotAssistant.state == RobotAssistant.State.Active) || (RobotAssistant.state == RobotAssistant.State.Activation)) {
					PlaySound("06/fly_to_robot", false);
				}
			}
			}
		};
		
		//---------------------
		PlayAnimationRandom(m_animAthmosphere1, 3f, 5f,S_STREAM_5);
		// Each of the five ambient sprites runs its own independent loop with a delay drawn
		// between 3 and 5.
		PlayAnimationRandom(m_animAthmosphere2, 3f, 5f,S_STREAM_4);
		PlayAnimationRandom(m_animAthmosphere3, 3f, 5f,S_STREAM_3);
		PlayAnimationRandom(m_animGraySmoke,  3f, 5f,S_STREAM_1);
		PlayAnimationRandom(m_animGraySmoke2, 3f, 5f,S_STREAM_2);
		
		//---------------------
		ShowTipOnClick(m_zoneShrederLock, TIP_ROBOT_LOOK, TIP_ROBOT_LOOK2);
		// Lock zones answer clicks with the two robot-look tips.
		ShowTipOnClick(m_zonePipesLock, TIP_ROBOT_LOOK, TIP_ROBOT_LOOK2);
		ShowTipOnClick(m_zoneWheelLock, TIP_ROBOT_LOOK, TIP_ROBOT_LOOK2);
		ShowTipOnClick(m_zonePanelLock, TIP_ROBOT_LOOK, TIP_ROBOT_LOOK2);
        ShowTipOnClick(m_zoneZoomBalloonLock, TIP_ROBOT_LOOK, TIP_ROBOT_LOOK2);
            // Lock zones show a zoom cursor even though clicking them only shows a tip.
            m_zoneShrederLock.cursor = Cursor.Type.Zoom;
			m_zonePipesLock.cursor = Cursor.Type.Zoom;
			m_zoneWheelLock.cursor = Cursor.Type.Zoom;
			m_zonePanelLock.cursor = Cursor.Type.Zoom;

		//---------------------
		ValidateLayers();
	} 
	
	/// <summary>
	/// Hides the sprite, waits a random delay in [min, max], plays the optional sound, then plays
	/// the sprite once. Its finish callback calls this method again, so the sprite loops for the
	/// scene's life and stays hidden between plays.
	/// </summary>
	private void PlayAnimationRandom(Sprite anim, float min, float max, string sound = null) 
	{
		anim.Hide();
		
		AddTimer(Randomizer.Float(min, max), (timer) => 
		{
			if (sound != null) {
				PlaySound(sound, false);
			}
			anim.Show();
			anim.PlayAnimation(ChangeType.StartToEnd).onFinish = () => {
				PlayAnimationRandom(anim, min , max, sound);	
			};
		});
	}
	
	/// <summary>
	/// Re-runs the layout after any zoom closes so that flags and tools changed inside the zoom
	/// take effect in the room.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom) 
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	/// <summary>
	/// Rebuilds the room from the current flags and tools. It runs at Start and after every zoom
	/// close, so each branch must give the same result when repeated; one-time animations guard
	/// themselves with a flag that is set before they play.
	/// </summary>
	private void ValidateLayers() {
		//--------------------
        if (Tools.AlreadyBeenUsed(T_ACORN)) {
			m_regionDreamscopeWheel.Hide();
		}
		else {
			m_regionDreamscopeWheel.Show();
		}


		// Once the cleaner is stopped, the shredder zoom gives way to the cleaner zoom, and the
		// work animation is shown frozen on a rewound frame.
		if (GameState.Has(GS_CLEANER_STOPED)) {
			m_zoomShredder.Hide();
			m_zoomCleaner.Show();
			m_animationCleanerWork.StopAndHide();
			m_animationCleanerWork.Show();
			m_animationCleanerWork.Rewind(false);
		}
		
		if (GameState.Has(GS_KEY_PICKED)) {
			m_layerKey.Hide();
		}
		
		if (GameState.Has(GS_HANDLE_FOUND)) {
			m_layerDisk.Hide();
		}
		
		// The order matters because later checks override earlier ones. With both the TNT-used and
		// paint flags set, the red layer is shown, then hidden, and the white layer shown; once
		// the taken flag is set, both are hidden.
		if (GameState.Has(GS_TNT_USED)) 
		{
			m_layerRedTnt.Show();
		}

		if (GameState.Has(GS_PAINT_USED))
		{
			m_layerRedTnt.Hide();
			m_layerWhiteTnt.Show();
		}
		
		if (GameState.Has(GS_TNT_TAKED))
		{
			m_layerRedTnt.Hide();
			m_layerWhiteTnt.Hide();
		}
		
		if (GameState.Has(GS_PAINT_USED))
		{
			m_layerPaints.Show();
		}
		
		// Opening the safe swaps the closed layer for the open one; the TNT on the safe is hidden
		// only after it has been picked up.
		if (GameState.Has(GS_SAFE_OPEN))
		{
			m_layerSafeClose.Hide();
			m_layerSafeOpen.Show();
			if (GameState.Has(GS_TNT_ON_SAFE_FOUND))
			{
				m_layerTntOnSafe.Hide();
			}
		}
		
		if (GameState.Has("06_put_paper_all"))
		{
				m_layerShredderPaperAll.Show();
		}
			if (GameState.Has("06_put_paper_leaf"))
			{
				m_layerShredderPaperLeaf.Show();
			}
				
		// The dirt flag is consumed at once, so a later rebuild does not replay this chain. The
		// chain runs come, then work, then hide: come reveals the cleaner zoom and starts the
		// looping work sound, work finishing sends the cleaner away, and hide finishing shows a
		// random tip, closes the door and restores the shredder zoom.
		if ((bool) GameState.Get(GS_DIRT_IN_ROOM, false))
		{
			m_layerShredderPaperLeaf.Hide();
			m_zoomShredder.Hide();
			PlaySound(S_CLEANER_COME, false);
			m_animationCleanerHide.Hide();
			m_animationCleanerHide.Rewind(false);
			
			GameState.Remove(GS_DIRT_IN_ROOM);
			
			m_animationDoorClose.StopAndHide();
			m_animationCleanerCome.ShowAndPlay();
			m_animationCleanerCome.onFinish = (sequence) =>
			{
				GameState.Remove(GS_DIRT_IN_ROOM);
				m_animationCleanerCome.Hide();
				m_zoomCleaner.Show();
				m_animationCleanerWork.ShowAndPlay();
				PlaySound(S_CLEANER_WORK, true);
			};
			// If the cleaner was stopped while working, the chain ends here and the cleaner stays,
			// matching the stopped-cleaner branch above.
			m_animationCleanerWork.onFinish = (sequence) =>
			{
				if (!GameState.Has(GS_CLEANER_STOPED))
				{
					StopSound(S_CLEANER_WORK);
					m_zoomCleaner.Hide();
					m_animationCleanerHide.ShowAndPlay();
					PlaySound(S_CLEANER_HIDE, false);
				}
			};
			m_animationCleanerHide.onFinish = (sequence) =>
			{
				ShowTip(Randomizer.Bool() ? "06_cleaner_hide_1" : "06_cleaner_hide_2");
				m_animationDoorClose.Rewind(false);
				m_animationDoorClose.ShowAndPlay();
                m_zoomShredder.Show();
			};
		}

		// Taking the cleaner removes its zoom and animation, even when the stopped-cleaner branch
		// has just shown them.
		if ((bool) GameState.Get(GS_CLEANER_TAKEN, false))
		{
			m_zoomCleaner.Hide();
			m_animationCleanerWork.StopAndHide();
		}
		
		if (GameState.Has(GS_PLATES_APPLAYED)) {
			m_layerNumber1.Show();
			m_layerNumber2.Show();
		}
			
		// The acorn movie plays only once because its flag is set before PlayMovie; the squirrel
		// SFX is stopped when the movie ends.
		if (GameState.Has(GS_ROBOT_DESTROYED)) 
		{
			if (!GameState.Has(GS_ACORN_PLAYED)) {
				PlaySound("06/squirrel_appear_sfx", false);
				GameState.Set(GS_ACORN_PLAYED, true);
				var movie = PlayMovie(M_ACORN, TIME_ACORN_MOVIE);	
				movie.onFinish += () => {
					StopSound("06/squirrel_appear_sfx");
				};
			}
			m_animationRobot.Hide();
			m_layerHand.Show();
			if (GameState.Has(GS_HEAD_OPEN)) {
				m_layerHeadOpen.Show();
			}
			else {
				m_layerHead.Show();
			}
			
			if (!GameState.Has(GS_GEAR_FOUND)) {
				m_layerGear.Show();
			}
			
			
			// Once the code shows, the number layers are hidden and the squirrel switches from
			// idle to running; the propeller branch below shows the numbers again.
			if (!GameState.Has(GS_CODE_SHOWS)) 
			{
				m_animationSquirrelIdle.ShowAndPlay();
			}
			else 
			{
				m_layerNumber1.Hide();
				m_layerNumber2.Hide();
				m_layerNumber3.Hide();
				m_animationSquirrelIdle.StopAndHide();
				m_animationSquirrelRun.ShowAndPlay();				
			}
		}
		else {
			
			// While the robot is alive this runs on every rebuild, including after each zoom
			// close. Scrolling is disabled, the focus layer fades in over 1.5 and then the
			// first-visit tip appears, and the input blocker catches clicks for the robot-alive
			// tip.
			scrolled = false;
			m_layerFocus.opacity = 0.0f;
			m_layerFocus.Show();
			var fadeInSeq = Actions.Sequence.Create(
				Actions.FadeIn.Create(1.5f),
				Actions.CallFunc.Create(()=>{
					ShowTip(TIP_FIRST_VISIT);	
				})
			);
			m_layerFocus.RunAction(fadeInSeq);
			m_inputBlocker.Show();
		}
		
		// The first time the propeller flag is seen, the stopping flag is set and the fan-stop
		// movie plays; its finish applies the stopped end state. Later rebuilds apply that same
		// end state directly, without the movie.
		if ((bool) GameState.Get(GS_PROPPELER_STOPED, false))
		{
			if (!GameState.Has(GS_PROPELLER_STOPING))
			{
				GameState.Set(GS_PROPELLER_STOPING, true);
				StopSound(S_VANE);
				PlaySound(S_VANE_STOPPING, false);
				var movie = PlayMovie(M_FAN_STOP, MT_FAN_STOP);
				movie.onFinish += () => 
				{
					StopSound(S_VANE_STOPPING);
					m_portalOrangery.Show();
					m_animationFan.Stop();
					m_animationFan.Rewind(true);
					m_animationFan.Rewind(false);
					ShowTip("06_fan_stop");
					m_animationSquirrelRun.StopAndHide();
					m_layerNumber1.Show();
					m_layerNumber2.Show();
					m_layerNumber3.Show();
				};
			}
			else
			{
				m_portalOrangery.Show();
				m_animationFan.Stop();
				m_animationFan.Rewind(true);
				m_animationFan.Rewind(false);
				m_animationSquirrelRun.StopAndHide();
				m_layerNumber1.Show();
				m_layerNumber2.Show();
				m_layerNumber3.Show();
			}
			// In both cases the panel zoom and the portal tip zone are removed once the propeller
			// has stopped.
			m_zoomPanel.Hide();
			m_zonePortalTips.Hide();
		}
		else
		{
			PlaySound(S_VANE, true);
		}
		
		// Checked after the propeller block, so it hides the orangery portal shown there and
		// restarts the fan. The lift animation plays once, guarded by the lift flag.
		if ((bool)GameState.Has(GS_9_SCREEN_COMPLETE))
		{
			if (!GameState.Has(GS_LIFT_DOWN))
			{
				GameState.Set(GS_LIFT_DOWN, true);
				m_animationLift.ShowAndPlay();
			}
			m_portalOrangery.Hide();
			m_zonePortalTips.Hide();
			m_animationFan.Play();
		}
		
		if ((bool)GameState.Has(GS_GRID_OPEN))
		{
			m_layerOpenGrid.Show();
		}
		
		if (GameState.Has(GS_PROPPELER_STOPED))
		{
			m_zoomWheel.Hide();
		}
        
        //-------------------------------cleaner
        m_layerVacuumCleanerCoverOpened.visible = GameState.Has("06_zoom_cleaner_vacuum_cleaner_opened") && !Tools.Have(T_VACUUM_CLEANER); 
        
        
        //-------------------------------------------------------
        if (!Tools.Have(T_FULL_BURNER)) {
			// Until the full burner is taken, these layers mirror progress in the balloon zoom:
			// the burner appears after the empty burner is used, the hose after the hose is used,
			// and progress after the filling flag is set. Once the full burner is held, all three
			// are hidden.
			m_layerBurner.visible = Tools.AlreadyBeenUsed(T_EMPTY_GAS_BURNER);
			m_layerHose.visible = Tools.AlreadyBeenUsed(T_HOSE);
			m_layerProgress.visible = GameState.Has(GS_BURNER_FULL);
		}
		else {
			m_layerBurner.Hide();
			m_layerHose.Hide();
			m_layerProgress.Hide();
		}
		
		//------------------------------------------
		
		if ((bool) GameState.Has(GS_CLEANER_STOPED)) {
			// Stops the looping work sound that the dirt chain may have started before the cleaner
			// was stopped.
			StopSound(S_CLEANER_WORK);
		}
	}
	
		/// <summary>
		/// Attaches to each zone a click handler that shows the robot-alive tip only while the
		/// robot-destroyed flag is unset.
		/// </summary>
		private void AddTipOnZones(params ActiveZone[] zones)
	{
		foreach (var zone in zones)
		{
			zone.onMouseClick += _ =>
			{
				if (!GameState.Has(GS_ROBOT_DESTROYED))
				{
					ShowTip(TIP_WHILE_ROBOT_ALIVE);
				}
			};
		}
	}
	
}

/// <summary>
/// Zoom where the empty burner is fitted, the hose attached and the valve turned to fill it, after
/// which the full burner can be taken.
/// </summary>
public class Scene_06_zoom_balloon : ZoomSceneTall {

	/// <summary>
	/// Same key the room reads to show its progress layer.
	/// </summary>
	const string GS_BURNER_FULL = "06_burner_full" ;
	
	const string T_HOSE                 = "05_hose" ; 
	const string T_FULL_BURNER          = "06_full_gas_burner" ; 
	const string T_EMPTY_GAS_BURNER     = "10_empty_gas_burner" ;	
	
	[SerializeField] private ActiveZone m_zoneApplyBurner;
	[SerializeField] private ActiveZone m_zoneApplyHose;
	[SerializeField] private ActiveZone m_zoneTakeBurner;
	[SerializeField] private ActiveZone m_zoneTurnValve;
	[SerializeField] private ActiveZone m_zoneWrongTurnValve;
	
	[SerializeField] private Sprite m_laeyrValve;
	[SerializeField] private GameContainer m_layerArrow;
	[SerializeField] private GameContainer m_layerCylinderSmall;
	
	[SerializeField] private CompositionSequence m_animationApplyHose;
	[SerializeField] private CompositionSequence m_animationBalloonFilling;
	[SerializeField] private CompositionSequence m_animationInsertBalloon;
	[SerializeField] private CompositionSequence m_animationWrongTry;
		
	
	/// <summary>
	/// Only the apply-burner and wrong-valve zones start active; the hose, valve and take zones
	/// appear one at a time as each step completes.
	/// </summary>
	public override void Awake() {
		base.Awake();
	
		m_zoneApplyHose.Hide();
		m_zoneTakeBurner.Hide();
		m_zoneTurnValve.Hide();
		
		m_animationApplyHose.StopAndHide();
		m_animationBalloonFilling.StopAndHide();
		m_animationInsertBalloon.StopAndHide();
		m_animationWrongTry.StopAndHide();
		
		m_layerCylinderSmall.Hide();
		
		m_zoneWrongTurnValve.cursor = Cursor.Type.HandAnimated;
	}
	
	public override void Start() {
		base.Start();
		
		// Before the hose is attached, turning the valve plays a failed attempt and then restores
		// the valve and arrow. The zone re-enables itself only while the hose has not been used.
		AddTrigger(m_zoneWrongTurnValve, (responder) => {
			PlaySound("06/push_steam", false);
			m_layerArrow.Hide();
			m_zoneWrongTurnValve.Hide();
			m_laeyrValve.Hide();
				m_animationWrongTry.ShowAndPlay();
				m_animationWrongTry.onFinish += (sequence) => {
					m_animationWrongTry.StopAndHide();
					m_laeyrValve.Show();
					m_layerArrow.Show();
					if (!Tools.AlreadyBeenUsed(T_HOSE)) {
						m_zoneWrongTurnValve.Show();
					}
				};
		});
		
		// On a fresh completion, the insert animation plays with input blocked and then shows the
		// small cylinder. When task.complete is already true, the end state is set directly
		// without sound or animation; either way the hose zone is revealed next.
		AddApplyToolTask(T_EMPTY_GAS_BURNER, m_zoneApplyBurner,task => {
			m_zoneApplyBurner.Hide();
			if (!task.complete) {
				PlaySound("06/apply_burner", false);
				m_animationInsertBalloon.ShowAndPlay();
				m_zoneApplyHose.Show();
				m_inputBlocker.Show();
				m_animationInsertBalloon.onFinish += (sequence) => { 
					m_animationInsertBalloon.StopAndHide();
					m_layerCylinderSmall.Show();
					m_inputBlocker.Hide();
				};
			}
			else {
				m_zoneApplyHose.Show();
				m_layerCylinderSmall.Show();
			}
		},"06_apply_balloon", false);
		
		// Attaching the hose also removes the wrong-valve zone, leaving only the real valve. The
		// completed case shows the hose animation rewound as a still frame.
		AddApplyToolTask(T_HOSE, m_zoneApplyHose, task => {
			m_zoneApplyHose.Hide();
			m_zoneWrongTurnValve.Hide();

			if (!task.complete) {
				PlaySound("06/apply_hose", false);
				m_animationApplyHose.ShowAndPlay();
				m_zoneTurnValve.Show();
				m_inputBlocker.Show();
				m_animationApplyHose.onFinish += (sequence) => { 
					m_inputBlocker.Hide();
				};
			}
			else {
				m_zoneTurnValve.Show();
				m_animationApplyHose.Show();
				m_animationApplyHose.Rewind(true);
			}
		},"06_apply_hose", false);
		
		// Turning the valve sets the burner-full flag, which the room's ValidateLayers reads after
		// this zoom closes to show its progress layer.
		AddTriggerTask(m_zoneTurnValve, task => {
			m_zoneTurnValve.Hide();
			m_animationApplyHose.StopAndHide();
			
			m_laeyrValve.Hide();
			m_layerArrow.Hide();
			if (!task.complete) {
				PlaySound("06/filling", false);
				
				GameState.Set(GS_BURNER_FULL, true);
				m_animationBalloonFilling.ShowAndPlay();
				m_zoneTakeBurner.Show();
				m_inputBlocker.Show();
				m_animationBalloonFilling.onFinish += (sequence) => { 
					m_inputBlocker.Hide();
				};
			}
			else {
				m_animationBalloonFilling.Show();
				m_animationBalloonFilling.Rewind(true);
				m_zoneTakeBurner.Show();
			}
		}, Cursor.Type.HandAnimated);
		
		// Taking the full burner from the cylinder object via the take zone ends the chain; the
		// zoom then disables itself.
		AddFindToolTask(T_FULL_BURNER, m_layerCylinderSmall.gameObject, m_zoneTakeBurner, task =>{
			m_animationBalloonFilling.StopAndHide();
			Disable();
		});
	}
	
	
}
