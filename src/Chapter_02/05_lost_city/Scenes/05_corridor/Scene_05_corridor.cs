/*
 * Controls the corridor hub scene, which links to other levels, zooms and mini-games and mirrors
 * GameState flags in its layers. Awake wires every link and starts the ambient animations. Start
 * adds music and click handlers, then calls ValidateLayers. ValidateLayers runs again after each
 * zoom closes, so flags set inside zooms, such as GS_GRID_OPEN or the vacuum cleaner flags, show
 * up as soon as the player returns. ValidateLayers also plays one-time events the first time their
 * flag is found: the cutscene after GS_9_SCREEN_COMPLETE and the round door opening after
 * GS_MG_CAPITAN_KEY_COMPLETED.
 */
using UnityEngine;

public class Scene_05_corridor : QuestScene
{
	const string GS_CAPITAN_KEY = "05_mg_capitan_key_from_5_loc";
	const string GS_MG_LIGHTS_COMPLETE = "05_mg_lights_complite";
	const string GS_VIDEO_PALYED = "05_video_played";
	const string GS_9_SCREEN_COMPLETE = "09_screen_done";
	const string GS_MG_CAPITAN_KEY_COMPLETE = "05_mg_capitan_key_complete";
	const string GS_AEROSTAT_PICKED = "05_aerostat_picked";
	const string GS_LAMPS_PICKED = "05_lights_picked";
	const string GS_GRID_OPEN = "05_grid_open";
	const string GS_LIGHT_STAR_INPUT = "06_light_star_input";
	const string GS_VACUUM_CLEANER_PLACED = "05_vacuum_cleaner_placed";
	const string GS_VACUUM_CLEANER_ON = "05_vacuum_cleaner_on";
	const string GS_MG_CAPITAN_KEY_COMPLETED = "05_mg_capitan_key_completed";
	const string GS_BIG_DOOR_OPEN = "05_big_door_open";

	const string LVL_04_PRISON = "04_prison";
	const string LVL_06_SECURITY_ROOM = "06_security_room";
	const string LVL_Z_GRID = "05_zoom_grid";
	const string LVL_Z_PIPE = "05_zoom_pipe";
	const string LVL_MG_CAPITAN_KEY = "05_mg_capitan_key";
	const string LVL_MG_LIGHTS = "05_mg_lights";
	const string LVL_Z_CHAMBER = "05_zoom_chamber";
	const string LVL_10_STATION = "10_station";

	const string S_IDLE = "music/05_idle";
	const string S_OPEN_DOOR = "05/open_door";
	const string S_CLEANER_WORK = "05/cleaner_work";

	const string M_CATSCENE = "05_catscene_comandor";
	const float MT_CATSCENE = 11f;

	const string T_HOSE = "05_hose";

	const string D_DAVINCHINO_IN_PRISON = "05_davinchino_in_prison";
	const float DT_DAVINCHINO_IN_PRISON = 6f;
	const string DV_DAVINCHINO_IN_PRISON = "05/05_davinchino_in_prison_voice";

	[SerializeField] ActiveZone m_zoomGrid;
	[SerializeField] ActiveZone m_zoomPipe;
	[SerializeField] ActiveZone m_mgLights;
	[SerializeField] ActiveZone m_portalPrison;
	[SerializeField] ActiveZone m_portalSecurityRoom;
	[SerializeField] ActiveZone m_zoneZoomChamber;
	[SerializeField] ActiveZone m_zoneMgCapitanKey;
	[SerializeField] ActiveZone m_portal10;
	[SerializeField] ActiveZone m_zoneRoundDoorTip;
	[SerializeField] ActiveZone m_zoneDialogInPrison;

	[SerializeField] Sprite m_layerOpenGrid;
	[SerializeField] Sprite m_layerCloseGrid;
	[SerializeField] Sprite m_layerVacuumCleaner;
	[SerializeField] Sprite m_layerWrench;
	[SerializeField] Sprite m_layerGear;
	[SerializeField] Sprite m_layerDoorOpen;
	[SerializeField] Sprite m_layerDoorClose;
	[SerializeField] Sprite m_layerVacuumCleanerOpened;

	[SerializeField] CompositionElement m_animationFireCracker;
	[SerializeField] CompositionElement m_animationGraySmoke;
	[SerializeField] CompositionElement m_animationPuffySmoke1;
	[SerializeField] CompositionElement m_animationPuffySmoke2;

	[SerializeField] CompositionSequence m_animationPointer1;
	[SerializeField] CompositionSequence m_animationPointer2;
	[SerializeField] CompositionSequence m_animationRat;
	[SerializeField] CompositionSequence m_animationRoundDoor;
	[SerializeField] CompositionSequence m_animationWater;
	[SerializeField] CompositionSequence m_animationCleaner;

	public override void Awake()
	{
		base.Awake();
		// The return location is set to the prison, the same level the downward portal leads to.
		m_returnLocationID = LVL_04_PRISON;
		CreateLevelLink( m_portalPrison, LVL_04_PRISON, Cursor.Type.MoveDown);
		CreateLevelLink( m_portalSecurityRoom, LVL_06_SECURITY_ROOM, Cursor.Type.MoveUp);
		CreateZoomLink( m_zoomGrid, LVL_Z_GRID);
		CreateZoomLink( m_zoomPipe, LVL_Z_PIPE);
		CreateMGLink( m_zoneMgCapitanKey, LVL_MG_CAPITAN_KEY, Cursor.Type.Zoom);
		CreateMGLink( m_mgLights, LVL_MG_LIGHTS, Cursor.Type.Zoom);
		CreateZoomLink( m_zoneZoomChamber, LVL_Z_CHAMBER );
		CreateLevelLink( m_portal10, LVL_10_STATION );
		m_layerOpenGrid.Hide();
		m_layerVacuumCleaner.Hide();
		m_animationCleaner.Hide();
		// The two puffy smoke elements loop continuously via StartToEndCycled. The fire cracker
		// and grey smoke are driven by the timers in StartRandomAnimation.
		m_animationPuffySmoke1.PlayAnimation(ChangeType.StartToEndCycled);
		m_animationPuffySmoke2.PlayAnimation(ChangeType.StartToEndCycled);
		StartRandomAnimation();
		m_zoneZoomChamber.Hide();
		m_layerDoorOpen.Hide();
		m_animationRoundDoor.Stop();
		// The chamber zoom and level 10 portal start hidden; ValidateLayers decides when to show
		// them.
		m_portal10.Hide();
	}
	public override void Start()
	{
		base.Start();
		ShowTipOnClick(m_zoneRoundDoorTip, "05_round_door" );
		AudioSystem.PlayMusic("turma");
		AudioSystem.PlayInternoise("05/internoise");
		// The lights mini-game zone is hidden once GS_MG_LIGHTS_COMPLETE is set.
		if(GameState.Has(GS_MG_LIGHTS_COMPLETE))
			m_mgLights.Hide();
		// Each click adds the journal page and plays the dialog movie again. ValidateLayers hides
		// this zone once GS_9_SCREEN_COMPLETE is set.
		m_zoneDialogInPrison.onMouseClick = delegate (MouseResponder a) 
        {
            Profiles.current.journal.AddPage("Chapter_02/Story_02_05");
            CreateMasterDialog(D_DAVINCHINO_IN_PRISON, D_DAVINCHINO_IN_PRISON, DV_DAVINCHINO_IN_PRISON, DT_DAVINCHINO_IN_PRISON, () => 
            {
                ShowTip("05_after_dialogue");
            });
        };
		m_zoneMgCapitanKey.onMouseClick += delegate( MouseResponder responder)
		{
			// SetIfNot records GS_CAPITAN_KEY on the first click into the key mini-game. Repeat
			// clicks leave it unchanged.
			GameState.SetIfNot( GS_CAPITAN_KEY, true );
		};
		ValidateLayers();
	}
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose( zoom );
		// Re-checks every flag after any zoom closes, because zooms change GameState while this
		// scene stays loaded.
		ValidateLayers();
	}
	void StartRandomAnimation()
	{
		// Each time the 0.7 s timer fires, the fire cracker plays once only if
		// Randomizer.Int(0,10) returns 1. On any other draw it is hidden. The grey smoke works the
		// same way on a 1.3 s timer.
		m_animationFireCracker.AddTimer(0.7f, delegate(Timer timer){if(Randomizer.Int(0,10) == 1)
		{
			m_animationFireCracker.Show();
			m_animationFireCracker.PlayAnimation(ChangeType.StartToEnd);
		}
		else
			m_animationFireCracker.Hide();}, true );
		m_animationGraySmoke.AddTimer(1.3f, delegate(Timer timer){if(Randomizer.Int(0,10) == 1)
		{
			m_animationGraySmoke.Show();
			m_animationGraySmoke.PlayAnimation(ChangeType.StartToEnd);
		}
		else
			m_animationGraySmoke.Hide();}, true );
		// Each of these sequences reschedules itself on finish with a random delay: 10–25 s for
		// the rat, 0–13 s for the pointers and 0–8 s for the water.
		m_animationRat.onFinish += delegate(CompositionSequence a){ m_animationRat.PlayAt(Randomizer.Float(10,25));	};
		m_animationPointer1.onFinish += delegate(CompositionSequence a){ m_animationPointer1.PlayAt(Randomizer.Float(0,13));};
		m_animationPointer2.onFinish += delegate(CompositionSequence a){ m_animationPointer2.PlayAt(Randomizer.Float(0,13));};
		m_animationWater.onFinish += delegate(CompositionSequence a){ m_animationWater.PlayAt(Randomizer.Float(0,8));};
	}
	void ValidateLayers()
	{
		if(GameState.Has( GS_9_SCREEN_COMPLETE ))
		{
			if(!GameState.Has(GS_VIDEO_PALYED))
			{
				// GS_VIDEO_PALYED is set before the movie starts, so a later ValidateLayers call
				// during or after playback does not start it twice.
				GameState.Set( GS_VIDEO_PALYED, true );
				PlaySound("05/05_comandor",false);
				Movie movie = PlayMovie(M_CATSCENE, MT_CATSCENE );
				movie.onFinish += delegate() { StopSound("05/05_comandor"); };
				Profiles.current.journal.AddPage("Chapter_02/Story_02_18");
			}
			m_layerDoorOpen.Show();
			m_layerDoorClose.Hide();
			// The chamber zoom stays available until both the hose is held and the lamps flag is
			// set. For example, holding the hose without the lamps flag keeps it shown. The
			// chamber zoom closes itself on the same pair of conditions.
			if(!(Tools.Have(T_HOSE) && GameState.Has(GS_LAMPS_PICKED)) && GameState.Has(GS_9_SCREEN_COMPLETE))
				m_zoneZoomChamber.Show();
			else 
				m_zoneZoomChamber.Hide();		
		}
		if(GameState.Has(GS_9_SCREEN_COMPLETE))
			m_zoneDialogInPrison.Hide();
		// GS_GRID_OPEN is written by the bolt zoom's move trigger. Get with a false default keeps
		// the closed grid showing until then.
		if((bool) GameState.Get( GS_GRID_OPEN, false))
		{
			m_layerOpenGrid.Show();
			m_layerCloseGrid.Hide();
		}	
		else
		{
			m_layerOpenGrid.Hide();
			m_layerCloseGrid.Show();
		}
		if(GameState.Has(GS_MG_LIGHTS_COMPLETE))
			m_layerWrench.Hide();
		if(GameState.Has(GS_LIGHT_STAR_INPUT))
			m_layerGear.Hide();
		else
			m_layerGear.Show();

		if(GameState.Has(GS_VACUUM_CLEANER_PLACED))
		{
			// Once the cleaner is placed, exactly one of the static layer and the running
			// animation is visible, depending on GS_VACUUM_CLEANER_ON.
			if(!(bool)GameState.Get(GS_VACUUM_CLEANER_ON,false))
			{
				m_layerVacuumCleaner.Show();
				m_animationCleaner.Hide();
			}
			else
			{
				m_animationCleaner.ShowAndPlay(); 
				m_layerVacuumCleaner.Hide();
			}
		}
		// The work sound follows GS_VACUUM_CLEANER_ON on every validation, so it stops here after
		// the flag is cleared.
		if((bool)GameState.Get(GS_VACUUM_CLEANER_ON,false))
		 	PlaySound( S_CLEANER_WORK, true);
		else 
			StopSound(S_CLEANER_WORK);
		if(GameState.Has(GS_MG_CAPITAN_KEY_COMPLETED))
		{
			m_zoneRoundDoorTip.Hide();
			m_zoneMgCapitanKey.Hide();
			// The first pass after the key mini-game sets GS_BIG_DOOR_OPEN, plays the door
			// animation and sound, and reveals the level 10 portal only when the animation
			// finishes. Later passes show the door via Rewind(true) and the portal straight away.
			if(!GameState.Has(GS_BIG_DOOR_OPEN))
			{
				PlaySound(S_OPEN_DOOR, false);
				GameState.Set( GS_BIG_DOOR_OPEN, true );
				m_animationRoundDoor.ShowAndPlay();
				m_animationRoundDoor.onFinish = delegate(CompositionSequence finish){			
					m_portal10.Show();
				};
			}
			else
			{
				m_animationRoundDoor.Show();
				m_animationRoundDoor.Rewind(true);
				m_portal10.Show();
			}
		}
		
		// Visibility is assigned directly from the flag, so the layer can also be hidden again
		// here.
		m_layerVacuumCleanerOpened.visible = GameState.Has("05_zoom_grid_vacuum_cleaner_opened");
	}
    void CreateMasterDialog( string movieName, string dialogName, string voice, float duration, System.Action onFinish )
    {
        PlayVoice(voice);
        // Subtitles come from dialogName plus ".srt", for example "05_davinchino_in_prison.srt".
        // The voice is stopped after the caller's onFinish runs, and a null onFinish is skipped.
        Movie movie =  PlayMovie(movieName,  duration, dialogName+".srt");
        movie.onFinish += delegate ()
        {
            if(onFinish != null)
                    onFinish();
            StopVoice(voice);
        };
	}
}
