/*
 * Runs the main mine scene: Awake wires the zoom links and the back portal, hides the zones that
 * appear later and sets the starting animation states, and Start registers the click tips and the
 * tasks (the robot lowering the bridge, placing the control wheel and the final movie trigger).
 * Most of the visible state is rebuilt from GameState flags and tool usage in ValidateLayers,
 * which runs at the end of Start and again whenever a zoom scene closes, so progress made inside
 * the zooms shows up here. One-time animations are played when SetIfNot sets their flag; on later
 * visits they are rewound to their last frame instead.
 */
using System;
using UnityEngine;

public class Scene_113_mine : QuestScene
{
	/// <summary>
	/// Picks the suffix of the character tip and flips on each click, so the tips alternate "_1",
	/// "_2", "_1" and so on.
	/// </summary>
	private bool FLAG_TIP_FLAG = true;
	
	private const string LVL_112_MINE_ENTRANCE = "112_mine_entrance";
	
	private const string LVL_Z_OVEN = "113_zoom_oven";
	private const string LVL_Z_CONTROL_WHEEL = "113_zoom_control_wheel";
	private const string LVL_Z_BOX = "113_zoom_box";
	private const string LVL_Z_SPOTLIGTH = "113_zoom_spotlight";
	private const string LVL_Z_TRAIN = "113_zoom_train";
	
	private const string T_CONTROL_WHEEL = "113_control_wheel";
	private const string T_EXTINGUISHER = "112_extinguisher";
	private const string T_LAMP = "113_lamp";
	private const string T_MATCHES = "102_matches";
	private const string T_NIPPERS = "113_nippers";

	private const string TIP_CONTROL_WHEEL = "113_click_on_wheel_place";
	private const string TIP_RIGHT_BRIDGE = "113_click_on_right_bridge";
	private const string TIP_BRIDGE_FORWARD_CREATED = "113_on_wheel_already_used";
	private const string TIP_LOCKED_ZONES = "113_click_on_locked_zones";
	private const string TIP_LOCKED_WHEEL = "113_click_on_wheel_if_bridge_upped_yet";
	private const string TIP_TRAIN = "113_click_on_train_in_dark";
	private const string TIP_BOX = "113_click_on_box_if_extinguisher_not_used_yet";
	private const string TIP_COLUMN = "113_click_on_collumn";
	private const string TIP_CHARACTER_TIP = "113_click_on_urfine";
	
	private const string TIP_ON_FIRST_VISIT = "113_on_first_visit";
	private const string TIP_ON_WHEEL_STOPPED = "113_wheel_stopped";
	private const string TIP_ON_HOTSPOT_ENABLED = "113_hotspot_enabled";
	
	private const string GS_113_BRIDGE_CREATED_TIP_SHOWED = "113_bridge_created_tip_showed";
	private const string GS_113_BRIDGE_OPENED = "113_bridge_opened";
	private const string GS_113_FINAL_MOVIE_READY_TO_PLAY = "113_final_movie_ready_to_play";
	private const string GS_113_FINAL_MOVIE_PLAYED = "113_final_movie_played";
	private const string GS_113_BRIDGE_CREATED = "113_bridge_created";
	private const string GS_113_SCOOP_STOP_ANIMATION_ALREADY_PLAYED  = "113_scoop_stop_animation_already_played";
	private const string GS_113_ZOOM_OVEN_OVEN_OPENED = "113_zoom_oven_oven_opened";

	private const string GS_LEFT_PANEL_COMPLETE  = "113_left_panel_complete";
	private const string GS_RIGHT_PANEL_COMPLETE = "113_right_panel_complete";


	/// <summary>
	/// Used twice: it is added to both scroll limits in Awake, and it is the scroll target
	/// (negated) and the restored limit in the robot sequence.
	/// </summary>
	private const  float SCROLL_DISTANCE = 240f;

	private const string M_FINAL_MOVIE = "113_outro_ce";
	private const float MT_FINAL_MOVIE = 32f;
	
	private const string S_INTERNISE =  "113/113_internoise";
	private const string S_MAIN_BRIDGE_FALL = "113/113_main_bridge_fall";
	private const string S_MAIN_COLLUMN_FALL = "113/113_main_column_fall";
	private const string S_MAIN_IDLE = "113/113_main_idle";
	private const string S_MAIN_SCOOP_STOP = "113/113_main_scoop_stop";
	private const string S_MAIN_TRAIN  = "113/113_main_train";
	private const string S_MAIN_PLATFORM_ACTION = "113/113_main_platform_action";

	[SerializeField] private ActiveZone m_portalBack;
	[SerializeField] private ActiveZone m_zoneApplyControlWheel;
	[SerializeField] private ActiveZone m_zoneApplyRobot;
	[SerializeField] private ActiveZone m_zoneCharacterTip;
	[SerializeField] private ActiveZone m_zonePlayFinalMovie;
	[SerializeField] private ActiveZone m_zoneTipBox;
	[SerializeField] private ActiveZone m_zoneTipColumn;
	[SerializeField] private ActiveZone m_zoneTipLockedWheel;
	[SerializeField] private ActiveZone m_zoneTipLockedZones1;
	[SerializeField] private ActiveZone m_zoneTipLockedZones2;
	[SerializeField] private ActiveZone m_zoneTipTrain;
	[SerializeField] private ActiveZone m_zoneZoomBox;
	[SerializeField] private ActiveZone m_zoneZoomControlWheel;
	[SerializeField] private ActiveZone m_zoneZoomOven;
	[SerializeField] private ActiveZone m_zoneZoomSpotlight;
	[SerializeField] private ActiveZone m_zoneZoomTrain;
	[SerializeField] private ActiveZone m_zoneRightWheelControl;
	[SerializeField] private ActiveZone m_zoneLeftWheelControl;
	
	[SerializeField] private Sprite m_layerBoxCoverClosed;
	[SerializeField] private Sprite m_layerBoxCoverOpened;
	[SerializeField] private Sprite m_layerStoneAtTrain;
	[SerializeField] private Sprite m_layerStoneShadow;
	[SerializeField] private Sprite m_layerTrain;
	[SerializeField] private Sprite m_layerTrainLight;
	[SerializeField] private Sprite m_layerTrainShadow;
	[SerializeField] private Sprite m_layerWheelOnTheFloor;
	[SerializeField] private Sprite m_layerWheelOnTheFloorShadow;
	[SerializeField] private Sprite m_layerWheelRight;
	[SerializeField] private Sprite m_layerWheelRightLight;
	[SerializeField] private Sprite m_layerWheelRightShadow;
	[SerializeField] private Sprite m_layerLampLight;
	[SerializeField] private Sprite m_layerCloseFurnace;
	
	[SerializeField] private CompositionSequence m_animBridgeMoveDown;
	[SerializeField] private CompositionSequence m_animColumnFall;
	[SerializeField] private CompositionSequence m_animFurnaceSmoke; 
	[SerializeField] private CompositionSequence m_animLamp;
	[SerializeField] private CompositionSequence m_animScoopStop;
	[SerializeField] private CompositionSequence m_animTrain;
	[SerializeField] private CompositionSequence m_animIdleScoopRotation;
	[SerializeField] private CompositionSequence m_animLinearLight;
	[SerializeField] private CompositionSequence m_animIdleFurnaceFire;
	[SerializeField] private CompositionSequence m_animGoBack;
	[SerializeField] private CompositionSequence m_animGoToBridge;

	public Action OnStartWheelRotate;
	public Action OnStopWheelRotate; 
	
	/// <summary>
	/// Guards the looping platform sound so repeated start events don't start it again, and a stop
	/// event only stops a sound that is playing.
	/// </summary>
	private bool m_WheelRotationSoundIsPlaying;

	public override void Awake()
	{
		base.Awake();
		scrolled = true;

		// Each limit is widened by 240 on top of whatever the base Awake set.
		m_scrollLeftDistance += SCROLL_DISTANCE;
		m_scrollRightDistance += SCROLL_DISTANCE;

		CreateZoomLink(m_zoneZoomOven, LVL_Z_OVEN);
		CreateZoomLink(m_zoneZoomControlWheel, LVL_Z_CONTROL_WHEEL);
		CreateZoomLink(m_zoneZoomBox, LVL_Z_BOX);
		CreateZoomLink(m_zoneZoomSpotlight, LVL_Z_SPOTLIGTH);
		CreateZoomLink(m_zoneZoomTrain, LVL_Z_TRAIN);
		
		CreateLevelLink(m_portalBack, LVL_112_MINE_ENTRANCE, Cursor.Type.MoveDown, true);
		
		// These zones stay hidden until ValidateLayers, CreateBridge or a task callback shows
		// them.
		m_zoneZoomControlWheel.Hide();
		m_zoneZoomOven.Hide();
		m_zoneZoomSpotlight.Hide();
		m_zoneZoomBox.Hide();
		m_zoneZoomTrain.Hide();
		m_zonePlayFinalMovie.Hide();
		m_zoneTipBox.Hide();
		m_zoneTipTrain.Hide();
		
		m_animBridgeMoveDown.Stop();
		m_animColumnFall.Stop();
		m_animLamp.Play();
		m_animScoopStop.StopAndHide();
		m_animTrain.StopAndHide();

		m_zoneRightWheelControl.Hide();
		
		m_animGoBack.StopAndHide();
		// Parks the hidden go-back sequence at a fixed time offset before the robot sequence uses
		// it.
		m_animGoBack.Rewind(2.633f);
		
		m_animGoToBridge.StopAndHide();
	}

	public override void Start()
	{
		// The visited check runs before base.Start, and the tip waits 0.5 seconds on a timer.
		if(!GameState.Has(name + "_visited")){
			AddTimer(0.5f, (t)=>{
				ShowTip(TIP_ON_FIRST_VISIT);
			});
		}
		
		base.Start();
		// Ties each zone or sprite name to the flag that marks its mini-quest done, for the global
		// hint system.
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneApplyRobot.name, GS_113_BRIDGE_OPENED);
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneLeftWheelControl.name, GS_LEFT_PANEL_COMPLETE);
		GlobalHint.RegisterMiniQuestInfo(name, m_layerWheelRight.name, GS_RIGHT_PANEL_COMPLETE);

		AudioSystem.PlayInternoise(S_INTERNISE);
		AudioSystem.PlayMusic("robocop_1");
		PlaySound(S_MAIN_IDLE, true);


		OnStartWheelRotate += delegate {
			if (!m_WheelRotationSoundIsPlaying) {
				PlaySound(S_MAIN_PLATFORM_ACTION, true);
				m_WheelRotationSoundIsPlaying = true;
			}
		};
		
		OnStopWheelRotate += delegate {
			if (m_WheelRotationSoundIsPlaying) {
				m_WheelRotationSoundIsPlaying = false;
				StopSound(S_MAIN_PLATFORM_ACTION);
			}				
		}; 

		Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_16");

		ShowTipOnClick(m_zoneApplyRobot, TIP_RIGHT_BRIDGE);
		ShowTipOnClick(m_zoneTipLockedZones1, TIP_LOCKED_ZONES);
		ShowTipOnClick(m_zoneTipLockedZones2, TIP_LOCKED_ZONES);
		ShowTipOnClick(m_zoneTipLockedWheel, TIP_LOCKED_WHEEL);
		ShowTipOnClick(m_zoneTipTrain, TIP_TRAIN);
		ShowTipOnClick(m_zoneTipBox, TIP_BOX);
		ShowTipOnClick(m_zoneTipColumn, TIP_COLUMN);

		// With FLAG_TIP_FLAG true, the first click shows "113_click_on_urfine_1" and sets the flag
		// false, so the next click shows "_2".
		m_zoneCharacterTip.onMouseClick +=   delegate(MouseResponder a) {
			ShowTip(TIP_CHARACTER_TIP + (FLAG_TIP_FLAG ? "_1" : "_2"));
			FLAG_TIP_FLAG = !FLAG_TIP_FLAG;
		};

		// The first callback applies the result: a fresh completion plays the bridge animation,
		// and a completed task snaps it to the end; both paths show the control-wheel zoom. The
		// two animations and the start and end callbacks frame the robot sequence.
		m_zoneApplyRobot.cursor = Cursor.Type.PunishIn;
		AddRobotTriggerTask(m_zoneApplyRobot, delegate(Task task) {
			m_zoneApplyRobot.Hide();
			m_zoneTipLockedWheel.Hide();
			
			GameState.Set(GS_113_BRIDGE_OPENED, true);
			if(!task.complete) {
				// The handler is attached before Play so the control-wheel zoom appears only once
				// the bridge is down.
				m_animBridgeMoveDown.onFinish += delegate(CompositionSequence anim) {
					m_zoneZoomControlWheel.Show();
				};
				m_animBridgeMoveDown.Play();
				PlaySound(S_MAIN_BRIDGE_FALL);
			} else {
				m_animBridgeMoveDown.Rewind();
				m_animBridgeMoveDown.Rewind(true); // set to last frame
				m_zoneZoomControlWheel.Show();
			}
			
		}, 
		m_animGoToBridge, m_animGoBack, 
		delegate() {
			PlaySound("113/113_jimmy");
			m_animGoToBridge.Detach();
			// After Detach, each x is offset by the scene's x; for example, an animation at x 500
			// in a scene at x 240 moves to x 260.
			m_animGoToBridge.pos = new Vector2(m_animGoToBridge.pos.x - pos.x, m_animGoToBridge.pos.y);
			
			m_animGoBack.Detach();
			m_animGoBack.pos = new Vector2(m_animGoBack.pos.x - pos.x, m_animGoBack.pos.y);
			
			// Input is blocked and scrolling is turned off while the view scrolls to -240 over 0.7
			// seconds.
			m_inputBlocker.Show();
			
			scrolled = false;
			m_scrollLeftDistance = 0;
			m_scrollLeftDistance = 0;
			
			ScrollTo(-SCROLL_DISTANCE, 0.7f);
		}, delegate() {
			scrolled = true;
			
			// The limits are set, not added, so afterwards each is exactly 240 whatever the base
			// values were.
			m_scrollLeftDistance = SCROLL_DISTANCE;
			m_scrollRightDistance = SCROLL_DISTANCE;
			
			m_inputBlocker.Hide();
			
			// Both robot animations are destroyed once the sequence ends.
			m_animGoToBridge.Destroy();
			m_animGoBack.Destroy();
		});
		
		// Placing the wheel shows its three right-side sprites; the right wheel control zone is
		// offered only while the right panel flag is unset.
		AddApplyToolTask(T_CONTROL_WHEEL, m_zoneApplyControlWheel, delegate(Task task) {
			m_zoneApplyControlWheel.Hide();
			m_layerWheelRight.Show();
			m_layerWheelRightLight.Show();
			m_layerWheelRightShadow.Show();

			if(!GameState.Has(GS_RIGHT_PANEL_COMPLETE)){
				m_zoneRightWheelControl.Show();
			}
		}, TIP_CONTROL_WHEEL);
	
		AddTriggerTask(m_zonePlayFinalMovie, delegate(Task task) {
			m_zonePlayFinalMovie.Hide();
			// The played flag is set before the check; only a fresh completion marks the game
			// complete and loads the outro, while a revisit is left to ValidateLayers.
			GameState.Set(GS_113_FINAL_MOVIE_PLAYED, true);
			if(!task.complete) {
				GameState.Set("COLLECTORS_GAME_HAS_COMPLETE", true);
				App.LoadLevel("177_outro");
			}
		}, Cursor.Type.Zoom);
		
		RobotAssistant.ShowBackLightIfNeeded(this);

		
		// Runs last so the layers reflect the saved progress after every task is registered.
		ValidateLayers();
	}
	
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
		
		// The hotspot tip follows only the spotlight zoom, and only once the lamp has been used.
		if(zoom.name == LVL_Z_SPOTLIGTH && Tools.AlreadyBeenUsed(T_LAMP)){
			ShowTip(TIP_ON_HOTSPOT_ENABLED);
		}
	}
	
	public void ValidateLayers()
	{
		// The bridge is built only when both panel flags are set; otherwise the spotlight and oven
		// zooms stay hidden.
		if(GameState.Has(GS_LEFT_PANEL_COMPLETE) && GameState.Has(GS_RIGHT_PANEL_COMPLETE)) {
			CreateBridge();
		} else {	
			m_zoneZoomSpotlight.Hide();
			m_zoneZoomOven.Hide();
		}
		
		if(Tools.AlreadyBeenUsed(T_EXTINGUISHER)) {
			
			// The first branch runs when SetIfNot sets the flag. Turning off cyclic lets the idle
			// scoop finish its current loop; its finish handler then hides it, plays the stop
			// animation with its sound and shows the wheel-stopped tip when that ends.
			if(GameState.SetIfNot(GS_113_SCOOP_STOP_ANIMATION_ALREADY_PLAYED, true)){
				m_animIdleScoopRotation.cyclic = false;
				m_animIdleScoopRotation.onFinish += delegate(CompositionSequence a) {
					m_animIdleScoopRotation.Hide();
					m_animScoopStop.onFinish += delegate(CompositionSequence anim) {
						ShowTip(TIP_ON_WHEEL_STOPPED);
					};
					m_animScoopStop.ShowAndPlay();
					
					StopSound(S_MAIN_IDLE);
					PlaySound(S_MAIN_SCOOP_STOP);
				};
			}else{
				// On later visits the stop animation is shown frozen on its last frame and the
				// idle sound is silenced.
				m_animIdleScoopRotation.Hide();
				m_animScoopStop.Show();
				m_animScoopStop.Rewind();
				m_animScoopStop.Rewind(true);
				
				StopSound(S_MAIN_IDLE);
			}
		}
		

		if(Tools.AlreadyBeenUsed(T_MATCHES)) {
			
			// On the first pass the train plays at once, the column falls after 1.5 seconds, and
			// the final movie zone appears when the fall finishes.
			if(GameState.SetIfNot(GS_113_FINAL_MOVIE_READY_TO_PLAY, true)){
				m_animColumnFall.onFinish += delegate(CompositionSequence a) {
					m_zonePlayFinalMovie.Show();
				};

				AddTimer(1.5f, delegate(Timer t) {
					m_animColumnFall.Play();
					PlaySound(S_MAIN_COLLUMN_FALL);
				});
				
				m_animTrain.ShowAndPlay();
				PlaySound(S_MAIN_TRAIN);

			} else {	
				m_animColumnFall.Rewind();
				m_animColumnFall.Rewind(true);
				
				m_animTrain.Show();
				m_animTrain.Rewind();
				m_animTrain.Rewind(true); // set to last frame

				// If the movie has already played, the outro loads directly instead of offering
				// the zone.
				if(!GameState.Has(GS_113_FINAL_MOVIE_PLAYED)) {	
					m_zonePlayFinalMovie.Show();
				} else {	
					App.LoadLevel("177_outro");
				}
			}
		}
		
		
		// For example, after the extinguisher is used and before the lamp is held, the box zoom
		// shows; once the lamp is held, it hides.
		m_zoneZoomBox.visible = Tools.AlreadyBeenUsed(T_EXTINGUISHER) && !Tools.Have(T_LAMP);
		// The box tip shows only after the control wheel is used and before the extinguisher is
		// used.
		m_zoneTipBox.visible = !Tools.AlreadyBeenUsed(T_EXTINGUISHER) && Tools.AlreadyBeenUsed(T_CONTROL_WHEEL);
		// The train zoom needs the lamp used and no "113_zoom_train_disabled" flag.
		m_zoneZoomTrain.visible = Tools.AlreadyBeenUsed(T_LAMP) && !GameState.Has("113_zoom_train_disabled");		
		m_zoneTipTrain.visible = !Tools.AlreadyBeenUsed(T_LAMP) && Tools.AlreadyBeenUsed(T_CONTROL_WHEEL);
		m_zoneTipColumn.visible = !Tools.AlreadyBeenUsed(T_MATCHES);
		m_zoneCharacterTip.visible = !Tools.AlreadyBeenUsed(T_MATCHES);
		
		// The floor wheel sprites are the negation of holding the wheel.
		m_layerWheelOnTheFloor.visible = !Tools.Have(T_CONTROL_WHEEL) ;
		m_layerWheelOnTheFloorShadow.visible = !Tools.Have(T_CONTROL_WHEEL);

		m_layerWheelRight.visible = Tools.AlreadyBeenUsed(T_CONTROL_WHEEL);
		m_layerWheelRightLight.visible = Tools.AlreadyBeenUsed(T_CONTROL_WHEEL);
		m_layerWheelRightShadow.visible = Tools.AlreadyBeenUsed(T_CONTROL_WHEEL);
				
		m_layerBoxCoverClosed.visible = !Tools.AlreadyBeenUsed(T_NIPPERS);
		m_layerBoxCoverOpened.visible = Tools.AlreadyBeenUsed(T_NIPPERS);
		m_layerLampLight.visible = Tools.AlreadyBeenUsed(T_LAMP);
		m_layerStoneAtTrain.visible = !Tools.AlreadyBeenUsed(T_MATCHES);
		m_layerStoneShadow.visible = !Tools.AlreadyBeenUsed(T_MATCHES);
		m_layerTrain.visible = !Tools.AlreadyBeenUsed(T_MATCHES);
		m_layerTrainLight.visible = !Tools.AlreadyBeenUsed(T_MATCHES);
		m_layerTrainShadow.visible = !Tools.AlreadyBeenUsed(T_MATCHES);
		// The furnace cover follows the flag that the oven zoom sets when the oven is opened.
		m_layerCloseFurnace.visible = !GameState.Has(GS_113_ZOOM_OVEN_OVEN_OPENED);
		
		m_animLinearLight.visible = Tools.AlreadyBeenUsed(T_LAMP);
		m_animFurnaceSmoke.visible = !Tools.AlreadyBeenUsed(T_EXTINGUISHER);
		m_animIdleFurnaceFire.visible = !Tools.AlreadyBeenUsed(T_EXTINGUISHER);
		
	}
	
	private void CreateBridge()
	{
		m_zoneTipLockedZones1.Hide();
		m_zoneTipLockedZones2.Hide();
		m_zoneTipBox.Show();
		m_zoneTipTrain.Show();
		// The spotlight zoom shows until the lamp is used; the oven zoom shows until its disabled
		// flag is set.
		m_zoneZoomSpotlight.visible = !Tools.AlreadyBeenUsed(T_LAMP);	
		m_zoneZoomOven.visible = !GameState.Has("113_zoom_oven_disabled");
	}
	
	/// <summary>
	/// Chains three sequences: the looping start idle is made non-cyclic so it ends, the action
	/// plays after it, and the end idle follows the action. The bridge tip shows at most once,
	/// guarded by its flag.
	/// </summary>
	private void MovePlatform(CompositionSequence animIdleBegin, CompositionSequence animAction, CompositionSequence animIdleEnd)
    {
        animIdleBegin.cyclic = false;
        animIdleBegin.onFinish += delegate(CompositionSequence a) {
            animIdleBegin.Hide();
            animAction.onFinish += delegate(CompositionSequence b) {
				if(GameState.SetIfNot(GS_113_BRIDGE_CREATED_TIP_SHOWED, true)){
					ShowTip(TIP_BRIDGE_FORWARD_CREATED);
				}
                animAction.Hide();
                animIdleEnd.ShowAndPlay();
            };
            animAction.ShowAndPlay();
        };
    }
}
