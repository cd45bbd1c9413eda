/*
 * Runs one room scene: clickable zones lead to zooms, minigames, dialogs and the next location,
 * and trigger tasks open boxes, the cabinet door and the umbrella. Awake hides almost every zone,
 * layer and animation. ValidateLayers then shows what the GameState flags call for, both at Start
 * and after every zoom closes. Some flags are one-shot and are removed or turned into other flags
 * once used, so playing the scene again does not repeat their movie or animation. A tutorial built
 * by AddTutorial, 0.5 s after Start, registers steps with Tutorial2 and passes them clicks, scroll
 * ends and tool-found events from this scene.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene for the first room, built on QuestScene, whose helpers (AddTriggerTask, AddTimer,
/// PlaySound, PlayMovie and others) this class relies on throughout.
/// </summary>
public class Scene_01_room : QuestScene 
{
    /// <summary>
    /// GameState keys read and written by this scene. GS_CABINET_OPEN and
    /// GS_CELLAR_CABINET_DOWN_OPENED hold the same string, so both names test one flag.
    /// </summary>
    const string GS_APPLY_UMBRELLA = "01_apply_umbrella";
    const string GS_MASTER_DIALOG_IN_ROOM = "01_master_dialog_in_room";
    const string GS_MASTER_IN_ROOM = "01_master_in_room";
    const string GS_OILER_HANDLED = "01_oiler_handed";
    const string GS_OPEN_DOOR = "01_open_door";
    const string GS_DOOR_OPENING = "01_door_opening";
    const string GS_ROBOT_APLAYED = "01_robot_appied";
    const string GS_SQUIRREL_JUMP = "01_squirrel_jump";
    const string GS_CELLAR_CABINET_DOWN_OPENED = "01_cellar_cabinet_down_opened";
    const string GS_HANDLE_ON = "01_handle_on";
    const string GS_BOX2_OPEN = "01_box2_open";
    const string GS_CASKET_OPENED = "01_casket_opened";
    const string GS_BOX2_CLOSE = "01_box2_close";
    const string GS_BOX3_CLOSE = "01_box3_close";
    const string GS_BOX3_CLOSING = "01_box3_closing";
    const string GS_MG_NAMARIEL_COMPLETE = "01_mg_namriel_complete";
    const string GS_BOX1_CLOSE = "01_box1_close";
    const string GS_BOX1_CLOSING = "01_box1_closing";
    const string GS_CELLAR_CABINET_DOWN = "01_cellar_cabinet_down";
    const string GS_CELLAR_CABINET_DOWN_CLOSED = "01_cellar_cabinet_down_closed";
    const string GS_OILER_PICKED = "01_oiler_picked";
    const string GS_KETTLE_PICKED = "01_kettle_picked";
    const string GS_AEROSTAT_PICKED = "01_aerostat_picked";
    const string GS_BULBS_DONE = "01_bulbs_done";
    const string GS_BIRD_PICKED = "01_bird_picked";
    const string GS_VALVE_PICKED = "01_valve_picked";
    const string GS_BOLT_APPLIED = "01_bolt_applied";
    const string GS_TALK_DONE = "01_talk_done";
    const string GS_VISITED = "01_master_visited";
    const string GS_BRACKET_PICKED = "01_scope_picked";
    const string GS_SCOPE_COMPLETE = "01_mg_mysleskop_complete";
    const string GS_CABINET_OPEN = "01_cellar_cabinet_down_opened";

    /// <summary>
    /// Tool names passed to Tools and AddFindToolTask.
    /// </summary>
    const string T_BALOON = "01_balloon";
    const string T_UMBRELLA = "01_umbrella";
    const string T_BRACKER_PART_4 = "01_bracket#4";

    /// <summary>
    /// Level names for the minigame, zoom, full-screen zoom and location links made in Awake.
    /// </summary>
    const string LVL_MG_NAMARIEL = "01_mg_namriel";
    const string LVL_MG_SCOPE = "01_mg_mysleskop";
    const string LVL_Z_BULBS = "01_zoom_bulbs";
    const string LVL_Z_CABINET_OILER = "01_zoom_cabinet_oiler";
    const string LVL_Z_CABINET_BRACKET = "01_zoom_cabinet_bracket";
    const string LVL_Z_BALOON = "01_zoom_balloon";
    const string LVL_Z_DRAWER = "01_zoom_drawer";
    const string LVL_Z_BOX_1 = "01_zoom_box1";
    const string LVL_Z_BOX_3 = "01_zoom_box3";
    const string LVL_Z_MASTER = "01_zoom_master";
    const string LVL_02_HOME_OUTSIDE = "02_home_outside";

    /// <summary>
    /// Tip text ids passed to ShowTipOnClick and ShowTip.
    /// </summary>
    const string TIP_DOOR_BEFORE_TALK = "01_door_before_talk";
    const string TIP_DOOR_BEFORE_ROBOT = "01_door_before_robot";
    const string TIP_SQUIRREL = "01_squirrel";

    /// <summary>
    /// Audio paths for PlaySound, StopSound and PlayVoice.
    /// </summary>
    const string S_IDLE = "music/robots_castle_1";
    const string S_CLOSE_UMBRELLA = "01/close_umbrella";
    const string S_SQUIRREL_IDLE = "01/squirrel_idle";
    const string S_PUSH_SQUIRREL = "01/push_squirrel";
    const string S_MASTER_WITH_OILER = "01/master_with_oiler";
    const string S_BOX_CLOSE = "01/box_close";
    const string S_MASTER_WINH_OILER_VOICE = "01/01_master_with_oiler_voice";

    const string D_APPLY_ROBOT = "01_click_apply_robot3";
    const string D_MASTER_WITH_OILER = "01_master_with_oiler";

    /// <summary>
    /// Movie shown when the master arrives with the oiler; MT_WITH_OILER is the display time passed
    /// to PlayMovie with it.
    /// </summary>
    const string M_WITH_OILER = "01_with_oiler";
    const float MT_WITH_OILER = 19f;

	/// <summary>
	/// Dialog movie, its display time and its voice track, always passed together to
	/// CreateMasterDialog.
	/// </summary>
	const string M_UNCLE_DIALOG = "01_davinchino_dialog_2";
	const float MT_UNCLE_DIALOG = 5.0f;
	const string MV_UNCLE_DIALOG = "01/01_davinchino_dialog_2_voice";

    // Zones
    [SerializeField]
    ActiveZone m_portalMgCasket,
        m_portalHomeOutside,
        m_zoomBulbs,
        m_zoomCabinetOiler,
        m_zoomBallon,
        m_zoomCabinetBracket,
        m_zoomDrawer,
        m_zoomMaster,
        m_zoneZoomBox1,
        m_zoneZoomBox3,
        m_zoneCabinetOpenDoor,
        m_zoneSquirrel,
        m_zoneBox1,
        m_zoneBox3,
        m_zoneCloseUmbrella,
        m_zoneTakeUmbrella,
        m_tipDoorBeforeTalk,
        m_tipDoorBeforeRobot,
        m_portalMgScope,
        m_zoneSquirrelGoOut,
        m_zoneMaster,
        m_zoneTipHands
        ;

    // Regions
    [SerializeField]
    DreamscopeRegion m_regionRobot,
        m_regionOiler,
        m_regionDoor,
        m_regioTail
        ;

    // Layers
    [SerializeField]
    Sprite m_layerScope,
        m_layerBracer,
        m_layerCellarCabinet,
        m_layerCellarCabinetDown,
        m_layerBox,
        m_layerHandleUp,
        m_layerHandleDown,
        m_layerWing,
        m_layerOiler,
        m_layerKettle,
        m_layerAerostat,
        m_layerCabinetOpen,
        m_layerWater,
        m_layerValve,
        m_layerWing2,
        m_layerBird,
        m_layerCasketOpen,
        m_layerCasketClose,
        m_layerCellarCabinetClosed,
        m_layerCellarCabinetUmbrella,
        m_layerBolt,
        m_layerBolt2,
        m_layerMaster,
        m_layerMasterWithRobot,
        m_layerBirdInBulb
        ;

    /// <summary>
    /// Squirrel sprites: the idle pose and the click reaction are swapped by the squirrel trigger
    /// in Start.
    /// </summary>
    [SerializeField]
    Sprite m_animationSquirrelIdle,
        m_animationSquirrelClick;
    /// <summary>
    /// Squirrel pose inside the shelf, shown by ValidateLayers when the lower cellar cabinet is
    /// open and the door is not yet opening.
    /// </summary>
    [SerializeField]
    Sprite m_animationSquirrelInShelfIdle;

    /// <summary>
    /// Master idle animation, shown once GS_MASTER_IN_ROOM is set, in place of the static master
    /// layer.
    /// </summary>
    [SerializeField]
    CompositionSequence m_animationMasterIdle;

    /// <summary>
    /// Box, door, umbrella and projector animations. Awake stops most of them, and the trigger
    /// tasks and ValidateLayers later play or rewind them.
    /// </summary>
    [SerializeField]
    CompositionSequence m_animBoxesCtr,
        m_animDoorOpen,
        m_animUmbrellaClose,
        m_animProektor,
        m_animBoxOpen1,
        m_animBoxOpen3,
        m_animBoxClose1,
        m_animBoxClose3;

    /// <summary>
    /// The cabinet shake animation is driven by RandomShakeCabinet. Awake hides the squirrel jump
    /// animation.
    /// </summary>
    [SerializeField]
    CompositionSequence m_animationSquirrelJump,
        m_animationCabinetShake;

    /// <summary>
    /// Animation played on a first visit while input is blocked; ValidateLayers starts or hides it.
    /// </summary>
    [SerializeField]
    CompositionSequence m_animationZTM;

    /// <summary>
    /// Ids of sparkle objects; ValidateSparcles looks each up as "sparcle_" + id.
    /// </summary>
    string[] m_sparclesList;

    ScrolledView scrolledView;
    Vector2 oldpos;

    /// <summary>
    /// Runs before Start. It registers links and tips and puts every optional element into its
    /// hidden or stopped state, which ValidateLayers then changes to match GameState.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_sparclesList = new string[]{
            "portal_mg_casket",
            "zone_box1",
            "zone_box3",
            "zone_cabinet_open_door",
            "zone_chest_open",
            "zone_close_umbrella",
            "zone_squirrel_go_out",
            "zone_take_umbrella",
            "zone_zoom_balloon",
            "zone_zoom_box1",
            "zone_zoom_box3",
            "zone_zoom_bulbs",
            "zone_zoom_cabinet_bracket",
            "zone_zoom_cabinet_oiler",
            "zone_zoom_chest",
            "zone_zoom_drawer",
            "zone_zoom_table"
        };

        // Each link joins a zone to a level name and a cursor type: two minigames, seven zooms,
        // one full-screen zoom for the master and the exit to the next location.
        CreateMGLink(m_portalMgScope, LVL_MG_SCOPE, Cursor.Type.Zoom);
        CreateMGLink(m_portalMgCasket, LVL_MG_NAMARIEL, Cursor.Type.Zoom);
        CreateZoomLink(m_zoomBulbs, LVL_Z_BULBS);
        CreateZoomLink(m_zoomCabinetOiler, LVL_Z_CABINET_OILER);
        CreateZoomLink(m_zoomCabinetBracket, LVL_Z_CABINET_BRACKET);
        CreateZoomLink(m_zoomBallon, LVL_Z_BALOON);
        CreateZoomLink(m_zoomDrawer, LVL_Z_DRAWER);
        CreateZoomLink(m_zoneZoomBox1, LVL_Z_BOX_1);
		CreateZoomLink(m_zoneZoomBox3, LVL_Z_BOX_3);
        CreateFSZoomLink(m_zoomMaster, LVL_Z_MASTER, Cursor.Type.MoveUp);
        CreateLevelLink(m_portalHomeOutside, LVL_02_HOME_OUTSIDE, Cursor.Type.MoveRightUp);

        // create tips
        ShowTipOnClick(m_tipDoorBeforeTalk, TIP_DOOR_BEFORE_TALK);
        ShowTipOnClick(m_tipDoorBeforeRobot, TIP_DOOR_BEFORE_ROBOT);

        // scrolling left and right tips margin
        m_scrollLeftDistance += 240.0f;
        m_scrollRightDistance += 240.0f;

        // animations
        m_animBoxesCtr.StopAndHide();
        m_animDoorOpen.Stop();
        m_animUmbrellaClose.Stop();
        m_animProektor.Stop();
        m_animBoxOpen1.StopAndHide();
        m_animBoxClose1.StopAndHide();
        m_animBoxOpen3.StopAndHide();

        // objects preset
        m_portalHomeOutside.Hide();
        m_zoneTakeUmbrella.Hide();
        m_zoneZoomBox1.Hide();
        m_zoneZoomBox3.Hide();
        m_zoomCabinetBracket.Hide();
        m_zoneSquirrelGoOut.Hide();

        // Layers that depend on progress start hidden; ValidateLayers shows the ones whose flags
        // are set.
        m_layerCellarCabinetUmbrella.Hide();
        m_layerCellarCabinetDown.Hide();
        m_layerBox.Hide();
        m_layerHandleDown.Hide();
        m_layerHandleUp.Hide();
        m_layerWing.Hide();
        m_layerOiler.Hide();
        m_layerCasketOpen.Hide();
        m_layerCabinetOpen.Hide();
        m_layerWater.Hide();
        m_layerBird.Hide();

        m_tipDoorBeforeRobot.Hide();
        m_layerMasterWithRobot.Hide();

        // squirrel
        m_zoneSquirrel.Hide();
        m_animationSquirrelClick.Hide();
        m_animationSquirrelIdle.Hide();
        m_animationSquirrelJump.StopAndHide();
        m_layerCellarCabinetClosed.Hide();
        m_animationSquirrelInShelfIdle.Hide();
        m_animationCabinetShake.Hide();

        // bolt
        m_layerBolt2.Hide();
        m_layerBolt.Hide();

        m_animationMasterIdle.Hide();

        m_regionRobot.Hide();
        m_zoneMaster.Hide();

        m_regionDoor.Hide();
        m_regioTail.Hide();
    }

    /// <summary>
    /// Starts audio, adds journal goals and pages, registers the trigger tasks and click triggers,
    /// starts the cabinet shake loop, brings the layers up to date, and schedules the tutorial.
    /// </summary>
    public override void Start()
    {
        base.Start();

        AudioSystem.PlayMusic("roboti_zamok_1");

        ShowTipOnClick(m_zoneTipHands, "01_hands_tip_1", "01_hands_tip_2");
       
        Profiles.current.journal.GoalsAdd("wiki/viki_07");
        Profiles.current.journal.GoalsAdd("wiki/viki_08");
        Profiles.current.journal.GoalsAdd("wiki/viki_09");
        Profiles.current.journal.AddPage("Chapter_01/Story_01_01");
        Profiles.current.journal.AddPage("Chapter_01/Story_01_02");

        // Trigger tasks are registered before DestroyUsedZones and ValidateLayers, so those calls
        // can hide or replace the zones the tasks just set up.
        AddOpenDoorsTriggerTask();
        AddBoxesTriggerTask();

        AudioSystem.PlayInternoise("01/internoise");
        // Closing the umbrella swaps the close zone for the take zone. A completed task means the
        // scene is being restored, so the animation is rewound with no sound instead of played.
        AddTriggerTask(m_zoneCloseUmbrella, delegate(Task task)
        {
            m_zoneCloseUmbrella.Hide();
            m_zoneTakeUmbrella.Show();

            if (!task.complete)
            {
                PlaySound(S_CLOSE_UMBRELLA);
                m_animUmbrellaClose.Play();
            }
            else
            {
                m_animUmbrellaClose.Rewind();
                m_animUmbrellaClose.Rewind(true);
            }
        },
        Cursor.Type.HandAnimated);

        // Picking up the umbrella adds the tool. While the tutorial runs, step8 is told about the
        // cabinet door zone and input is blocked for 1.5 s. step8 stays null until AddTutorial
        // runs, hence the null check.
        AddFindToolTask(T_UMBRELLA, m_animUmbrellaClose.gameObject, m_zoneTakeUmbrella, delegate(Task task)
        {
            if (!task.complete)
            {
                if (!Tutorial2.isComplete && step8 != null)
                {
                    step8.OnElementAction(m_zoneCabinetOpenDoor);
                    m_inputBlocker.Show();
                    AddTimer(1.5f, delegate(Timer timer)
                    {
                        m_inputBlocker.Hide();
                    });
                }
            }
        });

        // Hides zones for boxes already closed in GameState before the player can click them.
        DestroyUsedZones();

        // Clicking the squirrel shows a tip and plays the push sound, then loops the idle sound
        // again once the push sound ends. The zone is hidden while the click animation plays, so
        // it cannot restart midway, and it is shown again in the animation's onFinish.
        AddTrigger(m_zoneSquirrel, delegate(MouseResponder click)
        {
            ShowTip(TIP_SQUIRREL);

            StopSound(S_SQUIRREL_IDLE);
            PlaySound(S_PUSH_SQUIRREL).onFinish = delegate(AudioItem finish) {
                PlaySound(S_SQUIRREL_IDLE, true);
            };

            m_zoneSquirrel.Hide();
            m_animationSquirrelIdle.Hide();
            m_animationSquirrelClick.Show();
            m_animationSquirrelClick.PlayAnimation(ChangeType.StartToEnd).onFinish = delegate()
            {
                m_animationSquirrelIdle.Show();
                m_animationSquirrelClick.Hide();
                m_zoneSquirrel.Show();
            };
        });

        // Clicking the master plays the uncle dialog with its subtitles and voice, and no
        // callback.
        AddTrigger(m_zoneMaster, delegate(MouseResponder responder)
        {
            CreateMasterDialog(M_UNCLE_DIALOG, "01_davinchino_dialog_2.srt", MV_UNCLE_DIALOG, MT_UNCLE_DIALOG, null);
        });

        // Starts the self-renewing shake timer; each later shake is scheduled from the previous
        // one's finish.
        RandomShakeCabinet();
        ValidateLayers();

        // Tutorial
        AddTimer(0.5f, delegate(Timer timer)
        {
            AddTutorial();
        });
    }

    /// <summary>
    /// Starts the voice before the movie and stops it when the movie finishes, after running the
    /// optional onFinish callback. A null onFinish is skipped, so callers can pass null, as the
    /// master trigger does.
    /// </summary>
    private void CreateMasterDialog(string movieName, string subtitles, string voice, float displayTime, Action onFinish)
    {
        PlayVoice(voice);
        Movie movie = PlayMovie(movieName, displayTime, subtitles);
        movie.onFinish += () =>
        {
            if (onFinish != null)
            {
                onFinish();
            }
            StopVoice(voice);
        };
    }

    /// <summary>
    /// Two trigger tasks open boxes 1 and 3. Each zoom zone is shown only after the open animation
    /// ends on a first open, and at once when the state is restored.
    /// </summary>
    private void AddBoxesTriggerTask()
    {
        AddTriggerTask(m_zoneBox1, delegate(Task task)
        {
            m_zoneBox1.Hide();
            m_animBoxOpen1.Show();
            if (!task.complete)
            {
                PlaySound("01/box_open");
                // Box 1 starts its animation at 0.85 instead of at the beginning, unlike box 3,
                // which plays from the start.
                m_animBoxOpen1.PlayFrom(0.85f);
                m_animBoxOpen1.onFinish = delegate(CompositionSequence a)
                {
                    m_zoneZoomBox1.Show();
                };
            }
            else
            {
                // Restoring an opened box rewinds its animation instead of playing it, with no
                // sound.
                m_animBoxOpen1.Rewind();
                m_animBoxOpen1.Rewind(true);
                m_zoneZoomBox1.Show();
            }
        },
        Cursor.Type.HandAnimated);

        AddTriggerTask(m_zoneBox3, delegate(Task task)
        {
            m_zoneBox3.Hide();
            m_animBoxOpen3.Show();
            if (!task.complete)
            {
                PlaySound("01/box_open");
                m_animBoxOpen3.Play();
                m_animBoxOpen3.onFinish = delegate(CompositionSequence a)
                {
                    m_zoneZoomBox3.Show();
                };
            }
            else
            {
                m_animBoxOpen3.Rewind();
                m_animBoxOpen3.Rewind(true);
                m_zoneZoomBox3.Show();
            }
        },
        Cursor.Type.HandAnimated);
    }

    /// <summary>
    /// Opening the lower cabinet door shows the open-cabinet layer in both cases, but plays the
    /// sound only on a first open.
    /// </summary>
    private void AddOpenDoorsTriggerTask()
    {
        AddTriggerTask(m_zoneCabinetOpenDoor, delegate(Task task)
        {
            m_zoneCabinetOpenDoor.Hide();
            // The bracket zoom is offered only while "01_bracer_found" is not yet set in
            // GameState.
            if (!GameState.Has("01_bracer_found"))
            {
                m_zoomCabinetBracket.Show();
            }

            m_layerCabinetOpen.Show();
            if (!task.complete)
            {
                PlaySound("01/open_cabinet");
            }
        },
        Cursor.Type.HandAnimated);
    }

    /// <summary>
    /// Shakes the cabinet after a random delay, with 2 and 5 as the bounds given to
    /// Randomizer.Float. Each shake schedules the next from its onFinish, so the loop keeps going
    /// until GS_APPLY_UMBRELLA is set when a timer fires; the else branch then hides the animation
    /// and ends the chain.
    /// </summary>
    private void RandomShakeCabinet()
    {
        float delay = Randomizer.Float(2, 5);
        AddTimer(delay, delegate(Timer timer)
        {
            if (!GameState.Has(GS_APPLY_UMBRELLA))
            {
                // The static cabinet sprite is hidden while the shake animation plays and shown
                // again when it ends, so only one of them is visible at a time.
                m_layerCellarCabinet.Hide();
                m_animationCabinetShake.ShowAndPlay();
                m_animationCabinetShake.onFinish = delegate(CompositionSequence finish)
                {
                    m_animationCabinetShake.StopAndHide();
                    m_layerCellarCabinet.Show();
                    RandomShakeCabinet();
                };
            }
            else
            {
                m_animationCabinetShake.StopAndHide();
            }
        });
    }

    /// <summary>
    /// A zoom can change GameState, so zones and layers are checked again each time one closes.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        DestroyUsedZones();
        ValidateLayers();
    }

    /// <summary>
    /// Brings every layer, zone and region in line with the GameState flags. It runs at Start and
    /// after each zoom. Some blocks overwrite the same sprites as earlier blocks, so their order
    /// decides the result.
    /// </summary>
    private void ValidateLayers()
    {
        ValidateSparcles();

        // One-shot flag: it is removed and replaced by four lasting flags, so the next validation
        // does not replay the movie. The oiler movie plays, then the uncle dialog, and when that
        // ends the inventory panel is shown.
        if (GameState.Has(GS_MASTER_DIALOG_IN_ROOM))
        {
            GameState.Remove(GS_MASTER_DIALOG_IN_ROOM);
            GameState.Set(GS_MASTER_IN_ROOM, true);
            GameState.Set(GS_OILER_HANDLED, true);
            GameState.Set(GS_OPEN_DOOR, true);
            GameState.Set(GS_DOOR_OPENING, true);
            PlaySound(S_MASTER_WITH_OILER);
            PlayMovie(M_WITH_OILER, MT_WITH_OILER).onFinish = () =>
            {
                StopSound(S_MASTER_WINH_OILER_VOICE);
                StopSound(S_MASTER_WITH_OILER);
                CreateMasterDialog(M_UNCLE_DIALOG, "01_davinchino_dialog_2.srt", MV_UNCLE_DIALOG, MT_UNCLE_DIALOG, GenericPanel<InventoryPanel>.Show);
            };
        }

        // door
        if (GameState.Has(GS_OPEN_DOOR))
        {
            m_regionRobot.Show();
            m_regionOiler.Hide();
        }

        // master
        if (GameState.Has(GS_MASTER_IN_ROOM))
        {
            m_layerMaster.Hide();
            m_animationMasterIdle.ShowAndPlay();
            m_zoneMaster.Show();
        }

        // Runs after the master block: once the robot is applied, the master-with-robot layer
        // replaces the master, and the robot region is removed.
        if (GameState.Has(GS_ROBOT_APLAYED))
        {
            m_regionRobot.Hide();
            m_layerMaster.Hide();
            m_layerMasterWithRobot.Show();
        }

        // cabinet
        if (GameState.Has(GS_APPLY_UMBRELLA))
        {
            m_layerCellarCabinetUmbrella.Show();
            m_animationCabinetShake.StopAndHide();
        }

        // squirrel
        if (GameState.Has(GS_SQUIRREL_JUMP) && !GameState.Has(GS_DOOR_OPENING))
        {
            PlaySound(S_SQUIRREL_IDLE, true);
            m_animationSquirrelIdle.Show();
            m_regionDoor.Show();
            m_zoneSquirrel.Show();
            m_animationSquirrelInShelfIdle.Hide();
            m_regioTail.Hide();
        }
        else if (GameState.Has(GS_CELLAR_CABINET_DOWN_OPENED) && !GameState.Has(GS_DOOR_OPENING))
        {
            m_animationSquirrelInShelfIdle.Show();
            m_regioTail.Show();
        }
        else
        {
            StopSound(S_SQUIRREL_IDLE);

        }

        //Tutorial
        if(!GameState.Has(GS_VISITED))
        {
            scrolled = false;
            m_inputBlocker.Show();
            m_animationZTM.onFinish += (f) =>
                {
                    m_animationZTM.Stop();
                };
            m_animationZTM.ShowAndPlay();
        }
        else
        {
            scrolled = true;
            m_inputBlocker.Hide();
            m_animationZTM.StopAndHide();
        }
		
		// Runs after the squirrel block, so when the door is open its hiding of the squirrel and
		// door region wins, and the exit portal appears. The door animation is rewound, not
		// played.
		if (GameState.Has (GS_OPEN_DOOR)) {
			m_animDoorOpen.Rewind();
			m_animDoorOpen.Rewind(true);
			m_animationSquirrelIdle.Hide();
			m_regionDoor.Hide();
			m_zoneSquirrel.Hide();
			m_portalHomeOutside.Show();
		}
        // special levers
        if ((bool)GameState.Get(GS_HANDLE_ON, false) && !(bool)GameState.Get(GS_BOX2_OPEN, false))
        {
            m_layerHandleUp.Show();
            m_layerHandleDown.Hide();
        }
        else
        {
            m_layerHandleUp.Hide();
            m_layerHandleDown.Show();
        }

        if (GameState.Has(GS_CASKET_OPENED))
        {
            m_layerCasketClose.Hide();
            m_layerCasketOpen.Show();
        }

        // An open box 2 hides both handle layers and shows the wing and box layers.
        if ((bool)GameState.Get(GS_BOX2_OPEN, false))
        {
            m_layerHandleDown.Hide();
            m_layerHandleUp.Hide();
            m_layerWing.Show();
            m_layerBox.Show();
        }

        // Runs after the open block, so if both box 2 flags are set, the closed state wins: bolt
        // and raised handle shown, wing and box hidden.
        if ((bool)GameState.Get(GS_BOX2_CLOSE, false))
        {
            m_layerHandleDown.Hide();
            m_layerBolt.Show();
            m_layerHandleUp.Show();
            m_layerWing.Hide();
            m_layerBox.Hide();
        }

        // Box 3 close animation plays only on the first validation after the flag appears.
        // GS_BOX3_CLOSING is set at once, before the 0.3 s timer fires, so any later validation
        // just hides the open animation.
        if (GameState.Has(GS_BOX3_CLOSE))
        {
            if (!GameState.Has(GS_BOX3_CLOSING))
            {
                AddTimer(0.3f, delegate(Timer timer)
                {
                    m_animBoxOpen3.Hide();
                    m_animBoxClose3.ShowAndPlay();
                    PlaySound(S_BOX_CLOSE);
                    m_animBoxClose3.onFinish = delegate(CompositionSequence finish)
                    {
                        m_animBoxClose3.Hide();
                    };
                });

                GameState.Set(GS_BOX3_CLOSING, true);
            }
            else
            {
                m_animBoxOpen3.Hide();
            }

        }

        if (GameState.Has(GS_MG_NAMARIEL_COMPLETE))
        {
            m_portalMgCasket.Hide();
        }

        // Box 1 follows the same one-shot pattern as box 3, but uses two timers: the close
        // animation is shown at 0.3 s and hidden at 0.4 s, whatever its length.
        if (GameState.Has(GS_BOX1_CLOSE))
        {
            if (!GameState.Has(GS_BOX1_CLOSING))
            {
                AddTimer(0.3f, delegate(Timer timer)
                {
                    m_animBoxOpen1.Hide();
                    m_animBoxClose1.ShowAndPlay();
                    PlaySound(S_BOX_CLOSE);
                });

                AddTimer(0.4f, delegate(Timer timer)
                {
                    m_animBoxClose1.Hide();
                });

                GameState.Set(GS_BOX1_CLOSING, true);
            }
            else
            {
                m_animBoxOpen1.Hide();
            }
        }

        // When the lower cabinet is down, the closed cabinet layer and the oiler replace the plain
        // and umbrella cabinet layers. The next block then swaps the closed layer for the down
        // layer once it is closed again.
        if (GameState.Has(GS_CELLAR_CABINET_DOWN))
        {
            m_layerCellarCabinetClosed.Show();
            m_layerCellarCabinet.Hide();
            m_layerCellarCabinetUmbrella.Hide();
            m_layerOiler.Show();
        }

        if (GameState.Has(GS_CELLAR_CABINET_DOWN_CLOSED))
        {
            m_layerCellarCabinetClosed.Hide();
            m_layerCellarCabinetDown.Show();
        }

        // Picked items lose their layers; oiler, kettle, valve and bracket each follow this
        // pattern.
        if (GameState.Has(GS_OILER_PICKED))
        {
            m_layerOiler.Hide();
        }

        if (GameState.Has(GS_KETTLE_PICKED))
        {
            m_layerKettle.Hide();
        }

        // If the aerostat flag is set but the balloon tool is missing, the tool is added and the
        // found screen shown. For example, with GS_AEROSTAT_PICKED set and no T_BALOON held, the
        // second branch runs once; on later runs Tools.Have is true and only the layer is hidden.
        if (GameState.Has(GS_AEROSTAT_PICKED) && Tools.Have(T_BALOON))
        {
            m_layerAerostat.Hide();
        }
        else if (GameState.Has(GS_AEROSTAT_PICKED))
        {
            ToolFoundScreen.Show(Tools.Add(T_BALOON), null);
            m_layerAerostat.Hide();
        }

        // When the bulbs are done, water appears, the bird leaves the bulb, and the loose bird
        // layer stays until the bird is picked.
        if (GameState.Has(GS_BULBS_DONE))
        {
            m_layerWater.Show();
            m_layerBirdInBulb.Hide();
            if (GameState.Has(GS_BIRD_PICKED))
            {
                m_layerBird.Hide();
            }
            else
            {
                m_layerBird.Show();
            }
        }

        if (GameState.Has(GS_VALVE_PICKED))
        {
            m_layerValve.Hide();
        }

        // Closing box 1 also removes the second wing layer.
        if (GameState.Has(GS_BOX1_CLOSE))
        {
            m_layerWing2.Hide();
        }

        // With the bolt applied, the bolt layer shown depends on box 2: bolt while box 2 is not
        // open, bolt2 while it is open.
        if (GameState.Has(GS_BOLT_APPLIED) && !(bool)GameState.Get(GS_BOX2_OPEN, false))
        {
            m_layerBolt.Show();
            m_layerBolt2.Hide();
        }
        else if (GameState.Has(GS_BOLT_APPLIED) && (bool)GameState.Get(GS_BOX2_OPEN, false))
        {
            m_layerBolt2.Show();
            m_layerBolt.Hide();
        }

        // Door tips move forward: after the talk the robot tip replaces the talk tip. The oiler
        // block runs after it and hides both.
        if (GameState.Has(GS_TALK_DONE))
        {
            m_tipDoorBeforeTalk.Hide();
            m_tipDoorBeforeRobot.Show();
        }

        if (GameState.Has(GS_OILER_HANDLED))
        {
            m_tipDoorBeforeRobot.Hide();
            m_tipDoorBeforeTalk.Hide();
        }

        if (GameState.Has(GS_BRACKET_PICKED))
        {
            m_layerBracer.Hide();
        }

        if (GameState.Has(GS_SCOPE_COMPLETE))
        {
            m_layerScope.Hide();
            m_portalMgScope.Hide();
        }

        // At tutorial step 16 the input blocker is raised, since that step advances on a click on
        // the blocker.
        if (Tutorial2.currentStep == 16)
        {
            m_inputBlocker.Show();
        }

        // In HARDCORE mode, tutorial steps 6 and 7 are reverted to 8.
        if (App.HARDCORE)
        {
            if (Tutorial2.currentStep == 6 || Tutorial2.currentStep == 7)
            {
                Tutorial2.instance.RevertStep(8);
            }

        }
    }

    /// <summary>
    /// GS_VISITED is read with a default of false. Before the first visit every interactive zone is
    /// hidden; in both cases each sparkle object found by name gets a Sprite component, hidden or
    /// shown. Ids with no matching object are skipped.
    /// </summary>
    private void ValidateSparcles()
    {
        if (!(bool)GameState.Get(GS_VISITED, false))
        {
            m_portalMgCasket.Hide();
            m_portalHomeOutside.Hide();
            m_zoomBulbs.Hide();
            m_zoomCabinetOiler.Hide();
            m_zoomBallon.Hide();
            m_zoomCabinetBracket.Hide();
            m_zoomDrawer.Hide();
            m_zoneZoomBox1.Hide();
            m_zoneZoomBox3.Hide();
            m_zoneCabinetOpenDoor.Hide();
            m_zoneSquirrel.Hide();
            m_zoneBox1.Hide();
            m_zoneBox3.Hide();
            m_zoneCloseUmbrella.Hide();
            m_zoneTakeUmbrella.Hide();
            m_tipDoorBeforeTalk.Hide();
            m_tipDoorBeforeRobot.Hide();
            m_portalMgScope.Hide();
            m_zoneSquirrelGoOut.Hide();
            m_zoneTipHands.Hide();
            foreach (string id in m_sparclesList) {
                GameObject go = GameObject.Find("sparcle_" + id);
                if (go != null) {
                    Sprite sprite = go.AddComponent<Sprite>();
                    sprite.Hide();
                }
                
            }
        }
        else
        {
            foreach (string id in m_sparclesList)
            {
                GameObject go = GameObject.Find("sparcle_" + id);
                if (go != null)
                {
                    Sprite sprite = go.AddComponent<Sprite>();
                    sprite.Show();
                }
            }
        }
    }

    /// <summary>
    /// Hides the zones of boxes whose close flags are set, so they are no longer clickable. Flags
    /// are read with a default of false, and each zone is null-checked before use.
    /// </summary>
    private void DestroyUsedZones()
    {
        if (
            (bool)GameState.Get(GS_BOX1_CLOSE, false) &&
            m_zoneBox1 != null &&
            m_zoneZoomBox1 != null
            )
        {
            m_zoneBox1.Hide();
            m_zoneZoomBox1.Hide();
        }

        // A closed box 2 removes the drawer zoom.
        if (
            (bool)GameState.Get(GS_BOX2_CLOSE, false) &&
            m_zoomDrawer != null
            )
        {
            m_zoomDrawer.Hide();
        }

        if (
            (bool)GameState.Get(GS_BOX3_CLOSE, false) &&
            m_zoneBox3 != null &&
            m_zoneZoomBox3 != null
            )
        {
            m_zoneBox3.Hide();
            m_zoneZoomBox3.Hide();
        }
    }

    // TUTORIAL
    Tutorial2Step step3;
    Tutorial2Step step8;

    /// <summary>
    /// Skip button's parent and local position, saved when the scroll step starts and restored when
    /// it finishes.
    /// </summary>
    Transform m_oldParent;
    Vector3 m_oldPosition = Vector3.zero;

    /// <summary>
    /// When this scene comes back to the top, some tutorial steps are adjusted: 6 goes to 7 and 15
    /// goes to 14. At step 14, if the lower cabinet is not open yet, the tutorial is hidden and the
    /// target responder cleared.
    /// </summary>
    public override void OnBecameTop()
    {
        base.OnBecameTop();
        if (Tutorial2.currentStep == 6)
        {
            Tutorial2.instance.RevertStep(7);
        }
        if (Tutorial2.currentStep == 15)
        {
            Tutorial2.instance.RevertStep(14);
        }
        Tutorial2.instance.SetCurrentScene(this);
        if (Tutorial2.currentStep == 14 && !GameState.Has("01_cellar_cabinet_down_opened"))
        {
            Tutorial2.instance.HideTutorial();
            App.SetTargetResponder(null);
        }
    }

    /// <summary>
    /// Reaching the left scroll end counts as using m_zoneScrolledLeft, one of the two action
    /// objects of the scroll step.
    /// </summary>
    protected override void ScrollLeftEndAction()
    {
        base.ScrollLeftEndAction();
        if (!Tutorial2.isComplete && step3 != null)
            step3.OnElementAction(m_zoneScrolledLeft);
    }

    /// <summary>
    /// Reaching the right scroll end counts as using m_zoneScrolledRight, the scroll step's other
    /// action object.
    /// </summary>
    protected override void ScrollRightEndAction()
    {
        base.ScrollRightEndAction();
        if (!Tutorial2.isComplete && step3 != null)
            step3.OnElementAction(m_zoneScrolledRight);
    }


    /// <summary>
    /// Builds the tutorial steps and wires each to the clicks or events that advance it, then
    /// registers them under fixed indices and starts Tutorial2. It returns early if the tutorial is
    /// complete or IngamePanel is absent; scrolled is set before the panel check.
    /// </summary>
    private void AddTutorial()
    {
        if (Tutorial2.isComplete)
            return;

        scrolled = true;
        Tutorial2 tutorial = Tutorial2.instance;

        if (IngamePanel.instance == null)
            return;

        // Menu and inventory buttons are added to the tutorial's available responders.
        tutorial.availablesResponders.Add(IngamePanel.instance.menuButton);
        tutorial.availablesResponders.Add(GenericPanel<InventoryPanel>.instance.btnInventoryLocked);
        tutorial.availablesResponders.Add(GenericPanel<InventoryPanel>.instance.btnInventoryUnlocked);

        // Step 0 asks for a click on the master zoom; the zone's click is routed to the step.
        Tutorial2Step step1 = new Tutorial2Step
        {
            actionText = "01_move_action",
            text = "01_move",
            position = new Vector2(1017, 487),
            scene = this,
            arrows = new List<Vector2> { new Vector2(1510, 624) },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_zoomMaster
                    }

                }
        };
        m_zoomMaster.onMouseClick += step1.OnElementAction;

        // Step registered at index 3, though the local is named step2. It finishes when either
        // scroll end is reached, reported by the scroll end overrides.
        Tutorial2Step step2 = new Tutorial2Step
        {
            actionText = "03_scroll_action",
            text = "03_scroll",
            position = new Vector2(960, 540),
            scene = this,

            arrows = new List<Vector2> 
            { 
                new Vector2(1920, 540),
                new Vector2(0, 540)
            },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_zoneScrolledLeft
                    },
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_zoneScrolledRight
                    }

                }
        };
        
        this.step3 = step2;

        // During the scroll step the skip button is moved under the IngamePanel transform; its old
        // parent and position are saved so onFinish can put it back.
        step3.onStart += delegate(Tutorial2Step step)
        {
            m_oldParent = tutorial.display.skipButton.transform.parent;
            m_oldPosition = tutorial.display.skipButton.transform.localPosition;
            tutorial.display.skipButton.transform.parent = IngamePanel.instance.transform;
        };

        step3.onFinish += delegate(Tutorial2Step step)
        {
            x = 0;
            tutorial.display.skipButton.transform.parent = m_oldParent;
            tutorial.display.skipButton.transform.localPosition = m_oldPosition;
        };

        // Journal step. Its text position and arrow depend on App.widescreen: x is 746 or 796, and
        // the arrow is (-80, 96) or (270, 150).
        Tutorial2Step step4 = new Tutorial2Step
        {
            text = "04_journal",
            actionText = "04_journal_action",
            scene = this,
            position = new Vector3(App.widescreen ? 746 : 796, 503),
            arrows = new List<Vector2> { App.widescreen? new Vector2(-80, 96) : new Vector2(270, 150) },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = IngamePanel.instance.buttonDiary
                    }
                }
        };

        IngamePanel.instance.buttonDiary.onMouseClick += step4.OnElementAction;

        step4.onStart += delegate(Tutorial2Step step)
        {
            x = 0;
        };

        // Help button step with a timeToFinish of 2.5. Its action object uses DisplayAction.Hide.
        Tutorial2Step step6 = new Tutorial2Step
        {
            actionText = "06_button_help_action",
            text = "06_button_help",
            position = new Vector3(1323, 482),
            scene = this,
            timeToFinish = 2.5f,
            arrows = new List<Vector2> { new Vector2(1864, 322) },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.Hide,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = IngamePanel.instance.helpButton
                    },
                }
        };

        IngamePanel.instance.helpButton.onMouseClick += step6.OnElementAction;

        step6.onStart += delegate(Tutorial2Step step)
        {
            x = 0;
        };

        // Hint step. hintCooldown is set to 0 when it starts; position and arrow x also depend on
        // widescreen.
        Tutorial2Step step7 = new Tutorial2Step
        {
            actionText = "07_hint_action",
            text = "07_hint",
            position = new Vector2(App.widescreen ? 1184:884, 399),
            scene = this,
            arrows = new List<Vector2> { new Vector2(App.widescreen ? 1793 : 1593, 31) },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = IngamePanel.instance.hintButton
                    },
                }
        };
        step7.onStart += delegate(Tutorial2Step step)
        {
            IngamePanel.instance.hintCooldown = 0;
        };
        IngamePanel.instance.hintButton.onMouseClick += step7.OnElementAction;

        // Umbrella step with four action objects: the take zone, which has
        // StepAction.AcivateAllResponders, the close zone, the cabinet door zone, reported from
        // the umbrella find task, and the name "umbrella_picked", reported from OnToolFoundFinish.
        Tutorial2Step step8 = new Tutorial2Step
        {
            actionText = "08_take_umbrela_action",
            text = "08_take_umbrela",
            position = new Vector2(702, 711),
            scene = this,
            timeToFinish = 0,
            arrows = new List<Vector2> { new Vector2(1203, 343) },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.Hide,
                        stepAction = Tutorial2Step.StepAction.AcivateAllResponders,
                        element = m_zoneTakeUmbrella
                    },
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_zoneCloseUmbrella
                    },
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_zoneCabinetOpenDoor
                    },
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        elementName = "umbrella_picked"
                    },
                }
        };
        this.step8 = step8;

        m_zoneTakeUmbrella.onMouseClick += step8.OnElementAction;
        m_zoneCloseUmbrella.onMouseClick += step8.OnElementAction;


        // Oiler cabinet zoom step. On a non-widescreen display, its start moves the skip button
        // under IngamePanel and sets x to -300.
        Tutorial2Step step9 = new Tutorial2Step
        {
            actionText = "09_zoom_action",
            text = "09_zoom",
            position = new Vector2(1269, 629),
            scene = this,
            arrows = new List<Vector2> { new Vector2(1642, 958) },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_zoomCabinetOiler
                    },
                }
        };
        if (!App.widescreen)
            step9.onStart += delegate(Tutorial2Step step)
            {
                tutorial.display.skipButton.transform.parent = IngamePanel.instance.transform;
                x = -300;

            };
        m_zoomCabinetOiler.onMouseClick += step9.OnElementAction;

        // Step registered at 13, advanced by a click on the input blocker, which it raises on
        // start. When it finishes, a 0.1 s timer checks GS_CABINET_OPEN and hides the tutorial if
        // the lower cabinet is not open yet.
        Tutorial2Step step13Dreamscope = new Tutorial2Step
        {
            text = "12_dreamscope",
            actionText = "12_dreamscope_action",
            position = new Vector2(960, 540),
            scene = this,
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_inputBlocker
                    },
                }
        };

        step13Dreamscope.onStart += delegate(Tutorial2Step step)
        {
            m_inputBlocker.Show();
        };

        m_inputBlocker.onMouseClick += step13Dreamscope.OnElementAction;
        step13Dreamscope.onFinish += delegate(Tutorial2Step step)
        {
            m_inputBlocker.Hide();
            AddTimer(0.1f, delegate(Timer timer)
            {
                if (!GameState.Has(GS_CABINET_OPEN))
                {
                    Tutorial2.instance.HideTutorial();
                    App.SetTargetResponder(null);
                    Debug.Log("Hide tutorial");
                }
                else
                {
                    Debug.Log("Not hide  tutorial");
                }
            });
        };


        // Step registered at 14, the second oiler cabinet zoom. If the lower cabinet is not open
        // it hides the tutorial at start; otherwise, on non-widescreen, it moves the skip button
        // as step 9 does.
        Tutorial2Step step15 = new Tutorial2Step
        {
            text = "14_open_zoom_with_aira",
            actionText = "14_open_zoom_with_aira_action",
            position = new Vector2(1131, 646),
            scene = this,
            arrows = new List<Vector2> { new Vector2(1647, 851) },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
                {
                    
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_zoomCabinetOiler
                    }
                }
        };

        step15.onStart += delegate(Tutorial2Step step)
        {
            if (!GameState.Has("01_cellar_cabinet_down_opened"))
            {
                Tutorial2.instance.HideTutorial();
                App.SetTargetResponder(null);
            }
            else if (!App.widescreen)
            {
                tutorial.display.skipButton.transform.parent = IngamePanel.instance.transform;
                x = -300;
            }
        };
        m_zoomCabinetOiler.onMouseClick += step15.OnElementAction;
        // Step registered at 16, also advanced by a click on the input blocker; the blocker is
        // shown on start and hidden on finish.
        Tutorial2Step step17Dreamscope = new Tutorial2Step
        {
            text = "14_dreamscope_about",
            actionText = "14_dreamscope_about_action",
            position = new Vector2(960, 540),
            scene = this,
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>() { 
                    new Tutorial2Step.TutorialActionObject()
                    {
                        alredyUsed = false,
                        displayAction = Tutorial2Step.DisplayAction.None,
                        stepAction = Tutorial2Step.StepAction.None,
                        element = m_inputBlocker
                    },
                }
        };

        step17Dreamscope.onStart += delegate(Tutorial2Step step)
        {
            m_inputBlocker.Show();
        };

        m_inputBlocker.onMouseClick += step17Dreamscope.OnElementAction;
        step17Dreamscope.onFinish += delegate(Tutorial2Step step)
        {
            m_inputBlocker.Hide();

        };

        // Registered indices do not follow the local names: step2 is at 3, step15 at 14,
        // step17Dreamscope at 16. Indices 1, 2, 5, 10, 11, 12 and 15 are not registered here.
        tutorial.RegisterTutorialStep(0, step1);
        tutorial.RegisterTutorialStep(3, step3);
        tutorial.RegisterTutorialStep(4, step4);
        tutorial.RegisterTutorialStep(6, step6);
        tutorial.RegisterTutorialStep(7, step7);
        tutorial.RegisterTutorialStep(8, step8);
        tutorial.RegisterTutorialStep(9, step9);
        tutorial.RegisterTutorialStep(13, step13Dreamscope);
        tutorial.RegisterTutorialStep(14, step15);
        tutorial.RegisterTutorialStep(16, step17Dreamscope);
        tutorial.Start(this, true);
        // Saved progress is moved back after Start: 10 or 11 to 9, 15 or 16 to 14, 5 to 4, 6 to 7.
        // At 14 or 15, the tutorial is hidden if the lower cabinet is not open.
        if (Tutorial2.currentStep == 10 || Tutorial2.currentStep == 11)
        {
            Tutorial2.instance.RevertStep(9);
        }
        if (Tutorial2.currentStep == 15 || Tutorial2.currentStep == 16)
        {
            Tutorial2.instance.RevertStep(14);
        }
        if (Tutorial2.currentStep == 5)
        {
            Tutorial2.instance.RevertStep(4);
        }

        if (Tutorial2.currentStep == 6)
        {
            Tutorial2.instance.RevertStep(7);
        }

        if (Tutorial2.currentStep == 14 || Tutorial2.currentStep == 15)
        {
            if (!GameState.Has("01_cellar_cabinet_down_opened"))
            {
                Tutorial2.instance.HideTutorial();
            }
        }
        // Same HARDCORE adjustment as in ValidateLayers: steps 6 and 7 go to 8.
        if (App.HARDCORE)
        {
            if (Tutorial2.currentStep == 6 || Tutorial2.currentStep == 7)
            {
                Tutorial2.instance.RevertStep(8);
            }

        }

        // Showing the Dreamscope animation sets a flag. On deactivation, if the step is 13, 14 or
        // 15 and that flag is set, the tutorial jumps to step 16 and is hidden and shown again.
        // For example, deactivating at step 14 after the animation moves to 16.
        Dreamscope.onShowAnimation += delegate()
        {
            GameState.Set("01_animation_show_on_uncle", true);
        };
        Dreamscope.onDeactivate += delegate()
        {
            if (Tutorial2.currentStep >= 13 && Tutorial2.currentStep < 16 && GameState.Has("01_animation_show_on_uncle"))
            {
                Tutorial2.instance.RevertStep(16);
                Tutorial2.instance.HideTutorial();
                Tutorial2.instance.ShowTutorial();
            }
        };
    }

    /// <summary>
    /// When the umbrella's found screen finishes and the tutorial is still running, the umbrella
    /// step receives "umbrella_picked", matching its fourth action object by name.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_UMBRELLA && !Tutorial2.isComplete)
            step8.OnElementAction("umbrella_picked");
    }
}
