/*
 * Sets up the bedroom scene. Awake creates its zoom, level and mini-game links and hides the
 * layers that depend on progress; Start adds the curtain trigger. ValidateLayers brings the layers
 * in line with GameState and the tool inventory. It runs at Start and again after every zoom
 * closes, so changes made inside a zoom show at once. The door opening, robot fall and mouse
 * animation play with effects only under a SetIfNot result or a ready flag; otherwise they jump
 * straight to their end state.
 */
using System.Collections.Generic;
using UnityEngine;

public class Scene_32_bedroom : QuestScene
{
	const string LVL_MG_RAT = "32_mg_rat_race";
	const string LVL_Z_GAP = "32_zoom_gap";
	const string LVL_Z_FORK = "32_zoom_fork";
	const string LVL_Z_DEVICE = "32_zoom_device";
	const string LVL_31_LORD_CHAMBERS = "31_lord_chambers";
	const string LVL_33_HALL = "33_hall";
	const string LVL_Z_BED = "32_zoom_bed";
	const string T_PASS = "32_pass";
	const string T_MECHANICAL_RAT = "32_mechanical_rat"; 
	const string T_REMOTE_COMTROL = "32_remote_control";
	const string T_BANANA = "31_banana";
	const string T_PIECE_OF_SCHEDULE = "32_piece_of_schedule";

	const string GS_DOOR_ALREADY_OPENED = "32_door_already_opened";
	const string GS_ROBOT_DESTROYING_READY_TO_PLAY = "32_robot_destroying_ready_to_play";
	const string GS_ROBOT_DESTROYED = "32_robot_destroyed";
	const string GS_MG_RAT_COMPLETE = "32_mg_rat_race_complete";
	const string GS_ANIM_MG_RAT_ALREADY_PLAYED = "32_anim_mg_rat_already_aplyed";
	const string GS_PILLOW_OPEN = "32_pillow_open";

	const string S_ROBOT_FALL_DOWN = "32/robot_falldown";
	const string S_OPEN_DOOR = "32/open_door";



	const string S_OPEN_BLIND = "32/open_blind";




	[SerializeField] ActiveZone m_portalBack;
	[SerializeField] ActiveZone m_portalHall;
	[SerializeField] ActiveZone m_zoneMgRat;
	[SerializeField] ActiveZone m_zoneTriggerOpenScreen;	
	[SerializeField] ActiveZone m_zoneZoomGap;
	[SerializeField] ActiveZone m_zoneZoomDevice;
	[SerializeField] ActiveZone m_zoneZoomFork;
	[SerializeField] ActiveZone m_zoneZoomBed;
	[SerializeField] Sprite m_layerDoor;	
	[SerializeField] Sprite m_layerDeviceCloseLight;
	[SerializeField] Sprite m_layerDeviceOpenLight;
	[SerializeField] Sprite m_layerPounchCard;
	[SerializeField] Sprite m_layerForkApplyed;
	[SerializeField] Sprite m_layerLampGreenOn;
	[SerializeField] Sprite m_layerLampRedOn;
	[SerializeField] Sprite m_layerSchedule;
	[SerializeField] Sprite m_layerPillowOpen;
	[SerializeField] CompositionSequence m_animRobotIdle;
	[SerializeField] CompositionSequence m_animFallRobot;
	[SerializeField] CompositionSequence m_animOpeningTheCurtains;
	[SerializeField] CompositionSequence m_animMgMouse;	

	public Scene_32_bedroom() 
	{
	}

	public override void Awake()
	{
		base.Awake();
        m_portalHall.Hide();
		m_zoneMgRat.Hide();
		m_animRobotIdle.Play();
		m_animOpeningTheCurtains.Stop();	
		m_layerDeviceOpenLight.Hide();
		m_layerLampGreenOn.Hide();
		m_layerLampRedOn.Show();
		m_layerForkApplyed.Hide();
		m_zoneZoomFork.Hide();
		m_animFallRobot.StopAndHide();
		m_animMgMouse.Stop();
		Scene_32_zoom_device.AnimateLight(m_layerDeviceCloseLight);

		// The return location is the lord chambers level, the same level the back portal leads to.
		m_returnLocationID = LVL_31_LORD_CHAMBERS;
		CreateZoomLink(m_zoneZoomGap, LVL_Z_GAP);
		CreateZoomLink(m_zoneZoomDevice, LVL_Z_DEVICE);
		CreateZoomLink(m_zoneZoomFork, LVL_Z_FORK);
		CreateLevelLink(m_portalBack, LVL_31_LORD_CHAMBERS, Cursor.Type.MoveDown);
		CreateLevelLink(m_portalHall, LVL_33_HALL, Cursor.Type.MoveUp);
		CreateMGLink(m_zoneMgRat, LVL_MG_RAT, Cursor.Type.Zoom); 
		CreateZoomLink(m_zoneZoomBed, LVL_Z_BED);		
	}

	public override void Start()
	{   base.Start();
		PlaySound("32/robot_idle", true);
        AudioSystem.StopMusic();
		AddTriggerTask(m_zoneTriggerOpenScreen, task => 
			{
				m_zoneTriggerOpenScreen.Hide();
				// The first trigger plays the blind opening; on the completed path the animation
				// is only rewound. Both branches expose the fork zoom zone.
				if(!task.complete)
				{   
					PlaySound(S_OPEN_BLIND);
					m_zoneZoomFork.Show();
					m_inputBlocker.Show();
					// Subscribed before Play, so the input blocker is lifted when the curtains
					// finish opening.
					m_animOpeningTheCurtains.onFinish += anim => m_inputBlocker.Hide();
					
					m_animOpeningTheCurtains.Play();
				}
				else
				{	
					m_zoneZoomFork.Show();
					m_animOpeningTheCurtains.Rewind();
				}
			}, Cursor.Type.HandAnimated);
        ValidateLayers();
	}

	public override void OnZoomClose(ZoomScene zoom)
	{	base.OnZoomClose(zoom);
        ValidateLayers();
	}
   
	private void ValidateLayers()
    {
        // The first-visit tip is shown only on the call where SetIfNot returns true.
        if (GameState.SetIfNot("32_first_visit", true))
         {
             ShowTip("32_first_visit");
         }

        m_layerPillowOpen.visible = GameState.Has(GS_PILLOW_OPEN);
        
        // The schedule layer is visible once the pillow is open, and only until the schedule piece
        // is held.
        m_layerSchedule.visible = !Tools.Have(T_PIECE_OF_SCHEDULE) && GameState.Has(GS_PILLOW_OPEN);

        // Using the pass switches the device light, shows the hall portal and moves the door.
        if (Tools.AlreadyBeenUsed(T_PASS))
		{			
			m_layerDeviceCloseLight.Hide();						
			m_layerDeviceOpenLight.Show();					
			m_portalHall.Show();

			// In the SetIfNot true branch, the door slides to local y 570 over 0.5 seconds with a
			// sound. Otherwise it is moved there with zero duration, so later calls show it
			// already open.
			if (GameState.SetIfNot(GS_DOOR_ALREADY_OPENED, true))
			{
				PlaySound(S_OPEN_DOOR);
				m_layerDoor.RunAction(Actions.LocalMoveTo.Create(0.5f, new Vector3(m_layerDoor.x, 570, m_layerDoor.z)));
			}
			else
				m_layerDoor.RunAction(Actions.LocalMoveTo.Create(0, new Vector3(m_layerDoor.x, 570, m_layerDoor.z)));
		}

		if (Tools.AlreadyBeenUsed(T_BANANA)) 
		{
			// While the ready flag is present, the fall plays with input blocked and
			// GS_ROBOT_DESTROYED is recorded at once. Half a second after the animation ends, the
			// ready flag is removed and the gap zoom opens.
			if (GameState.Has(GS_ROBOT_DESTROYING_READY_TO_PLAY))
			{   
				m_inputBlocker.Show();					
				GameState.Set(GS_ROBOT_DESTROYED, true);					
				m_animRobotIdle.Hide();
				m_animFallRobot.onFinish += a => AddTimer(0.5f, t => { GameState.Remove(GS_ROBOT_DESTROYING_READY_TO_PLAY); OpenZoom(LVL_Z_GAP); });
				PlaySound(S_ROBOT_FALL_DOWN);						
				StopSound("32/robot_idle");
				m_animFallRobot.ShowAndPlay();
			}
			else if (GameState.Has(GS_ROBOT_DESTROYED))
			{
				m_inputBlocker.Hide();					
	
				StopSound("32/robot_idle");
				m_animRobotIdle.Hide();
				m_animFallRobot.Show();
				m_animFallRobot.Rewind();
			}

			if (Tools.Have(T_PASS)) 
				m_layerPounchCard.Hide();						
		}

		// Once the fork zoom's disabled flag is set, the green lamp is lit, the fork is shown in
		// place and its zoom zone is hidden.
		if (GameState.Has("32_zoom_fork_disabled"))
		{
			m_zoneZoomFork.Hide();
			m_layerLampGreenOn.Show();
			m_layerLampRedOn.Hide();
			m_layerForkApplyed.Show();
			
			// The mouse animation plays once with input blocked; afterwards it is only rewound.
			if (GameState.SetIfNot(GS_ANIM_MG_RAT_ALREADY_PLAYED, true))
			{
				m_animMgMouse.onFinish += anim => m_inputBlocker.Hide();
				m_inputBlocker.Show();
				m_animMgMouse.Play();
			}
			else
			{
				m_animMgMouse.Rewind(false);
				m_animMgMouse.Rewind();
			}
		}

		// && binds tighter than ||, so the zone is hidden when the race is complete or when both
		// the rat and the remote are held. Otherwise it appears only after the fork stage.
		if (GameState.Has(GS_MG_RAT_COMPLETE) || Tools.Have(T_MECHANICAL_RAT) && Tools.Have(T_REMOTE_COMTROL))
            m_zoneMgRat.Hide();		
		else if (GameState.Has("32_zoom_fork_disabled"))
            m_zoneMgRat.Show();
				
	}
}
