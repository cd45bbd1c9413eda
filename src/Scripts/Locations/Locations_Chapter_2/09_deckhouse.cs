/*
 * Drives the deckhouse location. Awake links zones to zooms, minigames and neighbouring levels and
 * hides the layers whose visibility depends on progress. Start adds the commander movie trigger,
 * the bathyscaf pickup and the captain-key click handler, and ValidateLayers then matches the
 * scene to GameState. ValidateLayers runs again whenever a zoom closes, so results from zooms and
 * minigames appear on return. The door, lift and glass each play their opening animation when
 * their win flag is first seen and set a second flag, so later calls show the end state directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scene_09_deckhouse : QuestScene
{
	// Game state keys
    private const string	GS_CAPITAN_KEY = "05_mg_capitan_key_from_5_loc";
	private const string	GS_VISITED = "09_visited";
	private const string	GS_PERISCOPE_UP = "09_periscope_up";
	private const string	GS_HOOK_APPLAYED = "09_hook_applayed";
	private const string	GS_SCREEN_DONE = "09_screen_done";
    private const string    GS_LABIRINT_WIN = "09_labirint_win";
    private const string    GS_DOOR_OPEN = "09_door_open";
    private const string    GS_MG_CAPITAN_KEY_COMPLETE = "09_mg_capitan_key_complete";
    private const string    GS_LIFT_UP = "09_lift_up";
    private const string    GS_PROPELLER_WIN = "09_propeller_win";
    private const string    GS_BATHYSCAF_OPEN = "09_bathyscaf_open";
    private const string	GS_SPYGLASS_PLACED = "09_spyglass_placed";

    // Level links
    private const string    LVL_Z_WHEEL = "09_zoom_wheel";
    private const string    LVL_Z_PERISCOPE = "09_zoom_periscope";
    private const string    LVL_Z_BALCONY = "09_zoom_balcony";
    private const string    LVL_MG_PROPELLER = "09_mg_propeller";
    private const string    LVL_06_SEQURITY_ROOM = "06_security_room";
    private const string    LVL_08_CABIN = "08_cabin";
    private const string    LVL_MG_LABIRINT = "09_mg_labirinth";
    private const string    LVL_MG_CAPITAN_KEY = "09_mg_capitan_key";
    
	// Movies
	private const string 	M_COMANDOR_START 	= "09_comandor_start";
	private const float 	MT_COMMANDOR_START 	= 26f;
    private const string    ST_COMMANDOR_START  = "09_comandor.srt";

    // Voices
    private const string    MV_COMANDOR_START = "09/09_comandor_start_voice";

    // Tools
    private const string    T_BATHYSCAF = "09_bathyscaf";

    // Sounds
    private const string    S_DOOR_OPEN = "09/open_door";
    private const string    S_OPEN_GLASS = "09/open_glass";
    private const string    S_COMMANDOR = "09/comandor_9";

    // Music
    private const string S_IDLE = "music/09_idle";

    [SerializeField] ActiveZone m_zoneWheel;
    [SerializeField] ActiveZone m_mgLabirint;
    [SerializeField] ActiveZone m_zonePeriscope;
    [SerializeField] ActiveZone m_portalCabin;
    [SerializeField] ActiveZone m_zoomSpyglass;
    [SerializeField] ActiveZone m_zoneBathyscaf;
    [SerializeField] ActiveZone m_zonePlayMovie;
    [SerializeField] ActiveZone m_zoneMGPropeller;
    [SerializeField] ActiveZone m_portalSecurityRoom;
    [SerializeField] ActiveZone m_mgCapitanKey;

    [SerializeField] Sprite m_layerScreen;

	[SerializeField] Sprite m_layerPeriscopeDown;
	[SerializeField] Sprite m_layerPeriscopeUp;

	[SerializeField] Sprite m_layerWinchUp;
	[SerializeField] Sprite m_layerWinchWithoutHook;

    [SerializeField] Sprite m_layerGlassOpen;
	[SerializeField] Sprite m_layerGlassClose;

	[SerializeField] Sprite m_layerDoorClose;

    [SerializeField] Sprite m_layerBathyscaf;
    [SerializeField] Sprite m_layerSpyglass;
	[SerializeField] Sprite m_layerCommandor;

    [SerializeField] CompositionSequence m_animationDoorOpening;
    [SerializeField] CompositionSequence m_animationGlassOpening;
    [SerializeField] Sprite m_animationLift;

	override public void Awake()
	{
		base.Awake();

		m_returnLocationID = LVL_08_CABIN;

        // wheel zoom
        CreateFSZoomLink(m_zoneWheel, LVL_Z_WHEEL);

        // periscope zoom
        CreateZoomLink(m_zonePeriscope, LVL_Z_PERISCOPE);

        // spyglass
        CreateZoomLink(m_zoomSpyglass, LVL_Z_BALCONY);

        CreateMGLink(m_zoneMGPropeller, LVL_MG_PROPELLER, Cursor.Type.Zoom);
        CreateLevelLink(m_portalSecurityRoom, LVL_06_SEQURITY_ROOM, Cursor.Type.MoveDown);
        CreateLevelLink(m_portalCabin, LVL_08_CABIN, Cursor.Type.MoveDown);
        CreateMGLink(m_mgLabirint, LVL_MG_LABIRINT, Cursor.Type.Zoom);
        CreateMGLink(m_mgCapitanKey, LVL_MG_CAPITAN_KEY, Cursor.Type.Zoom);

		// These start hidden; ValidateLayers shows them when GameState calls for them.
		m_layerPeriscopeUp.Hide();
		
		m_zoomSpyglass.Hide();

        m_animationDoorOpening.Hide();
        m_animationGlassOpening.Hide();
        m_layerGlassOpen.Hide();
		m_zoneBathyscaf.Hide();
        m_portalSecurityRoom.Hide();
        m_layerSpyglass.Hide();
        m_layerWinchUp.Hide();
        // Stopped here; ValidateLayers either plays the lift once or jumps it to its last frame.
        m_animationLift.StopAnimation();
	}
    	
	override public void Start()
	{
		base.Start();
        Profiles.current.journal.AddPage("Chapter_02/Story_02_14");

        AudioSystem.PlayMusic("turma");
        AudioSystem.PlayInternoise("09/internoise");

		if(!GameState.Has(GS_VISITED))
		{
			GameState.Set(GS_VISITED, true);
		}

        // The callback tests task.complete. When false, it adds journal pages and a goal and plays
        // the commander movie with voice and sound; when true, it only ends the demo in demo
        // builds. The trigger zone and commander layer are hidden in both cases.
        AddTriggerTask(m_zonePlayMovie, (Task task) =>
		{
            m_zonePlayMovie.Hide();
			m_layerCommandor.Hide();
			if(!task.complete)
			{
                Profiles.current.journal.AddPage("Chapter_02/Story_02_15");
                Profiles.current.journal.GoalsAdd("wiki/viki_12");

                PlayVoice(MV_COMANDOR_START);


                PlaySound(S_COMMANDOR);
                // When the movie finishes, the after-movie tip is shown and the voice and sound
                // started with the movie are stopped; demo builds end here.
                PlayMovie(M_COMANDOR_START, MT_COMMANDOR_START, ST_COMMANDOR_START)
                .onFinish = () =>
                            {
                                ShowTip("09_after_movie_with_lord");

                                StopSound(S_COMMANDOR);
                                StopVoice(MV_COMANDOR_START);

                                if (App.DEMO)
                                {
                                    ShowEndDemo();
                                }
                            };
			}
            else
            {
                if (App.DEMO)
                {
                    ShowEndDemo();
                }
            }
		});

        // ValidateLayers shows the bathyscaf zone after the glass opens; finding the tool hides
        // it.
        AddFindToolTask(T_BATHYSCAF, m_layerBathyscaf.gameObject, m_zoneBathyscaf, (Task task) =>
        {
            m_zoneBathyscaf.Hide();
        });

        // Added with +=, so any handlers already on the zone keep running; the captain key flag is
        // swapped on each click.
        m_mgCapitanKey.onMouseClick += (responder => 
        {
            GameState.Remove(GS_CAPITAN_KEY);
            GameState.Set("09_kapitan_key_from_09", true);
        });

		ValidateLayers();
	}

    /// <summary>
    /// DEMO_COMPLETE is set first, then input is blocked for the 3 s before the demo screen loads.
    /// </summary>
    private void ShowEndDemo()
    {
        GameState.Set("DEMO_COMPLETE", true);
        m_inputBlocker.Show();

        AddTimer(3, a =>
        {
            App.LoadScreen("demo_screen");
        });
    }
	
	override public void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);

		ValidateLayers();
	}

	private void ValidateLayers()
	{
        if (GameState.SetIfNot("09_first_visit", true))
        {
            ShowTip("09_first_visit");
        }

		if((bool)GameState.Get(GS_PERISCOPE_UP, false))
		{
			m_layerPeriscopeUp.Show();
			m_layerPeriscopeDown.Hide();
		}
		else
		{
			m_layerPeriscopeDown.Show();
			m_layerPeriscopeUp.Hide();
		}

		// Exactly one of the two winch layers is visible: the raised winch once the hook is
		// applied, otherwise the winch without hook.
		if(GameState.Has(GS_HOOK_APPLAYED))
		{
			m_layerWinchWithoutHook.Hide();
			m_layerWinchUp.Show();
		}
		else
		{
			m_layerWinchWithoutHook.Show();
			m_layerWinchUp.Hide();
		}

		if(GameState.Has(GS_SCREEN_DONE))
		{
			m_layerScreen.Hide();
		}

        // GS_DOOR_OPEN is set before the animation plays, so a later call, such as on the next
        // zoom close, takes the else branch and only hides the closed door instead of replaying
        // the sound and animation. The spyglass zoom appears when the animation ends, or at once
        // on later calls unless 09_sky_take_left is set.
        if(GameState.Has(GS_LABIRINT_WIN))
        {
            if(!GameState.Has(GS_DOOR_OPEN))
            {
                PlaySound(S_DOOR_OPEN);

                GameState.Set(GS_DOOR_OPEN, true);

                m_animationDoorOpening.Rewind(false);
                m_layerDoorClose.Hide();
                m_animationDoorOpening.ShowAndPlay();
                m_animationDoorOpening.onFinish = (CompositionSequence finish) => 
                {
                    m_animationDoorOpening.Hide();
                    m_zoomSpyglass.Show();
                };
            }
            else
            {
                if (!GameState.Has("09_sky_take_left"))
                {
                    m_zoomSpyglass.Show();
                }

                m_animationDoorOpening.Hide();
                m_layerDoorClose.Hide();
            }

            // Once the labyrinth is won, its minigame zone is no longer offered.
            m_mgLabirint.Hide();
        }

        if (GameState.Has(GS_MG_CAPITAN_KEY_COMPLETE))
        {
            // On the first call, the flag and the portal are set at once while input is blocked.
            // After 0.5 s input returns, the tip and sound play, and the lift animates from start
            // to end. Later calls jump straight to the last frame, framesCount - 1.
            if (!GameState.Has(GS_LIFT_UP))
            {
                m_inputBlocker.Show();
                GameState.Set(GS_LIFT_UP, true);
                m_portalSecurityRoom.Show();
                m_mgCapitanKey.Hide();

                AddTimer(0.5f, (Timer timer) => 
                {
                    m_inputBlocker.Hide();
                    ShowTip("09_capitan_key_complete");
                    PlaySound("09/lift_up");
                    m_animationLift.PlayAnimation(ChangeType.StartToEnd);
                });
            }
            else
            {
                m_mgCapitanKey.Hide();
                m_portalSecurityRoom.Show();
                m_animationLift.frame = m_animationLift.framesCount - 1;
            }
        }

        if (GameState.Has(GS_PROPELLER_WIN))
        {
            m_zoneMGPropeller.Hide();
            // Unlike the door, GS_BATHYSCAF_OPEN is set inside the 0.5 s timer. The bathyscaf zone
            // appears when the glass animation ends, and on later calls only while the tool is not
            // in the inventory.
            if(!GameState.Has(GS_BATHYSCAF_OPEN))
            {
                AddTimer(0.5f, (Timer timer) => {
                    PlaySound(S_OPEN_GLASS);

                    GameState.Set(GS_BATHYSCAF_OPEN, true);

                    m_layerGlassClose.Hide();
                    m_animationGlassOpening.Rewind(false);
                    m_animationGlassOpening.ShowAndPlay();
                    m_animationGlassOpening.onFinish = (CompositionSequence finish) => 
                    {
                        m_animationGlassOpening.Hide();
                        m_layerGlassOpen.Show();
                        m_zoneBathyscaf.Show();
                    };

                });
            }
            else
            {
                m_layerGlassClose.Hide();
                m_layerGlassOpen.Show();
                if(!Tools.Have(T_BATHYSCAF))
                {
                    m_zoneBathyscaf.Show();
                }
            }
        }

        // Scene_09_zoom_balcony sets this flag when the spyglass is placed on the tripod.
        if (GameState.Has(GS_SPYGLASS_PLACED))
        {
            m_layerSpyglass.Show();
        }

        // Checked on every call, so the spyglass zoom stays hidden once this flag appears on
        // return from a zoom.
        if (GameState.Has("09_sky_take_left"))
        {
            m_zoomSpyglass.Hide();
        }
	}
}
