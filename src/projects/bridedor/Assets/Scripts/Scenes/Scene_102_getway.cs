/*
 * Runs the gateway location. Clickable zones open zoom scenes or lead back, and puzzle progress
 * stored in GameState decides which sprites, animated sequences and looping sounds are shown.
 * Awake wires the links and sets a no-progress look: crane down, red light, most sequences hidden.
 * Start registers hint targets, the tool-finding and cannon tasks, the uncle dialog and the
 * binocular clicks, then calls ValidateLayers. ValidateLayers rereads the flags and brings the
 * scene in line, and it runs again whenever a zoom scene closes, so progress made inside zooms
 * shows up on return. One-time transitions are guarded by "already played" flags, and later visits
 * jump straight to their end state.
 */
using UnityEngine;
using System;

public class Scene_102_getway : QuestScene
{
    private const string LVL_Z_AEROSTAT = "102_zoom_aerostat";
    private const string LVL_Z_TOWER = "102_zoom_tower";
    private const string LVL_Z_CODE = "102_zoom_code";
    private const string LVL_Z_BOAT = "102_zoom_boat";
    private const string LVL_Z_LOADER = "102_zoom_loader";
    private const string LVL_Z_FERRYBOAT = "102_zoom_ferryboat";
    private const string LVL_ARMOR = "101_armor";
    private const string LVL_ROOF = "104_roof_first";

    /// <summary>
    /// Tool identifiers checked through Tools.Have and HaveAlive; the binoculars and heart carry
    /// other location prefixes (103, 101) but are used in this scene.
    /// </summary>
    private const string T_RATCHET = "102_ratchet";
    private const string T_BALL = "102_ball";
    private const string T_BIN = "103_binoculars";
    private const string T_HEART = "101_heart";

    private const string TIP_GETWAY = "102_click_on_gateway";
    private const string TIP_BUILDING = "102_click_on_building_with_ladder";

    private const string TIP_ON_BOAT_FLOAT = "102_on_boat_float";

    private const string TIP_BOAT = "102_zoom_boat_portal";
    private const string TIP_TOWER = "102_zoom_tower_portal";
    private const string TIP_AEROSTAT = "102_zoom_aerostat_portal";
    private const string TIP_FIRST_VISIT = "102_on_first_visit";
    private const string TIP_BALL_SHOW = "102_ball_show";

    /// <summary>
    /// GameState keys read by ValidateLayers to rebuild the scene; the "already played" and
    /// "already fall" keys mark one-time transitions, so later visits show only their end state.
    /// </summary>
    private const string GS_LOADER_IN_WORK = "102_loader_in_work";
    private const string GS_ANIM_OF_CANNON_UP_ALREADY_PLAYED = "102_anim_of_cannon_up_already_played";
    private const string GS_CANNONBALL_ALREADY_FALL = "102_cannonball_already_fall";

    private const string GS_ON_CODE_COMPLETE = "102_code_complete";
    private const string GS_GETWAY_ANIMATION_ALREADY_PLAYED = "102_getway_anim_already_played";

    private const string GS_SHIP_IN_WORK = "102_ship_in_work";
    private const string GS_SHIP_MOVIE_PLAYED = "102_ship_movie_played";

    /// <summary>
    /// D_DAVINCHINO serves as both the movie name and the dialog name, and the subtitle file name
    /// is built by appending SUBTITLE_SUFFIX, giving 102_davinchino_dialog.srt.
    /// </summary>
    private const string D_DAVINCHINO = "102_davinchino_dialog";
    private const float DT_DAVINCHINO = 7.5f;
    private const string S_DAVINCHINO_VOICE = "102/102_davinchino_on_location_voice";
    private const string SUBTITLE_SUFFIX = ".srt";

    private const string S_INTERNOISE = "102/102_internoise";

    private const string S_MAIN_BOAT_FLOAT = "102/102_main_boat_float";
    private const string S_MAIN_BOAT_FLOAT_AWAY = "102/102_main_boat_float_away";
    private const string S_MAIN_BOAT_FLOAT_IDLE_1 = "102/102_main_boat_idle_1";
    private const string S_MAIN_BOAT_FLOAT_IDLE_2 = "102/102_main_boat_idle_2";

    private const string S_MAIN_OPEN_BOAT_DOOR = "102/102_main_boat_open_door";
    private const string S_MAIN_BOAT_START = "102/102_main_boat_start";
    private const string S_MAIN_CRANE_ACTION = "102/102_main_crane_action";
    private const string S_MAIN_CRANE_UP = "102/102_main_crane_up";
    private const string S_MAIN_IDLE_CRANE = "102/102_main_idle_crane";
    private const string S_MAIN_WATER_IDLE = "102/102_main_water_idle";
    
    [SerializeField]
    private ActiveZone m_portalDelegate;

    [SerializeField]
    private ActiveZone m_portalRoof;

    [SerializeField]
    private ActiveZone m_portaBack;
    
    [SerializeField]
    private ActiveZone m_zoneZoomAerostat;

    [SerializeField]
    private ActiveZone m_zoneZoomTower;

    [SerializeField]
    private ActiveZone m_zoneZoomCode;

    [SerializeField]
    private ActiveZone m_zoneZoomBoat;

    [SerializeField]
    private ActiveZone m_zoneZoomLoader;

    [SerializeField]
    private ActiveZone m_zoneZoomFerryboat;
    
    [SerializeField]
    private ActiveZone m_zoneFindCannonball;

    [SerializeField]
    private ActiveZone m_zoneFindRatchet;

    [SerializeField]
    private ActiveZone m_zoneCannon;

    [SerializeField]
    private ActiveZone m_zoneApplyBinocularsOnAerostat;

    [SerializeField]
    private ActiveZone m_zoneApplyBinocularsOnTower;

    [SerializeField]
    private ActiveZone m_zoneApplyBinoculasOnBoat;

    [SerializeField]
    private ActiveZone m_zoneUncle;

    [SerializeField]
    private ActiveZone m_zoneGetwayTip;

    [SerializeField]
    private ActiveZone m_zoneTipBuilding;

    /// <summary>
    /// ValidateLayers swaps these regions once the tower zoom has been visited: the boat region is
    /// shown and the binocular region hidden.
    /// </summary>
    [SerializeField]
    private DreamscopeRegion m_dreamscopeRegionBinocular;

    [SerializeField]
    private DreamscopeRegion m_dreamscopeRegionBoat;

    [SerializeField]
    private Sprite m_layerRatcher;

    [SerializeField]
    private Sprite m_layerMetalBall;

    [SerializeField]
    private Sprite m_layerHeart;

    [SerializeField]
    private Sprite m_layerHandleCraneDisable;

    [SerializeField]
    private Sprite m_layerHandleCraneEnable;

    [SerializeField]
    private Sprite m_layerCodeHandleDisable;

    [SerializeField]
    private Sprite m_layerCodeHandleEnable;

    /// <summary>
    /// Sequences set to a default in Awake and then to the saved progress in ValidateLayers;
    /// several are chained through onFinish handlers so one starts when the previous ends.
    /// </summary>
    [SerializeField]
    private CompositionSequence m_animCraneDownIdle;

    [SerializeField]
    private CompositionSequence m_animCraneUp;

    [SerializeField]
    private CompositionSequence m_animCraneUpIdle;

    [SerializeField]
    private CompositionSequence m_animGunAction;

    [SerializeField]
    private CompositionSequence m_animCraneUsedIdle;

    [SerializeField]
    private CompositionSequence m_animGreenLightOnCrane;

    [SerializeField]
    private CompositionSequence m_animRedLightOnCrane;

    [SerializeField]
    private CompositionSequence m_animBoatIdleOnWater;

    [SerializeField]
    private CompositionSequence m_animBoatFloat;

    [SerializeField]
    private CompositionSequence m_animBoatFloatAway;

    [SerializeField]
    private CompositionSequence m_animLampLight;

    [SerializeField]
    private CompositionSequence m_animLightGreen;

    [SerializeField]
    private CompositionSequence m_animLightRed;

    [SerializeField]
    private CompositionSequence m_animLightYellow;

    [SerializeField]
    private CompositionSequence m_animWaterIdle;

    [SerializeField]
    private CompositionSequence m_animUncleIdle;

    [SerializeField]
    private CompositionSequence m_animFlagIdle;

    [SerializeField]
    private CompositionSequence m_shipSmoke3;

    /// <summary>
    /// Sets up links and a look that matches no progress; ValidateLayers, called at the end of
    /// Start, then adjusts everything to the saved state.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        CreateZoomLink(m_zoneZoomAerostat, LVL_Z_AEROSTAT);
        CreateZoomLink(m_zoneZoomTower, LVL_Z_TOWER);
        CreateZoomLink(m_zoneZoomCode, LVL_Z_CODE);
        CreateZoomLink(m_zoneZoomBoat, LVL_Z_BOAT);
        CreateZoomLink(m_zoneZoomLoader, LVL_Z_LOADER);
        CreateZoomLink(m_zoneZoomFerryboat, LVL_Z_FERRYBOAT);

        // The back portal leads to the armor location with a move-down cursor; the roof and
        // delegate portals are only hidden here, and the ship-in-work flag reveals them in
        // ValidateLayers.
        CreateLevelLink(m_portaBack,
                        LVL_ARMOR,
                        Cursor.Type.MoveDown,
                        true);

        // Zones that need progress first start hidden: the cannonball pickup, the cannon trigger
        // and the ferryboat zoom.
        m_zoneFindCannonball.Hide();

        m_zoneCannon.Hide();

        m_zoneZoomFerryboat.Hide();

        m_portalRoof.Hide();
        m_portalDelegate.Hide();

        m_dreamscopeRegionBoat.Hide();

        // The crane starts lowered with its idle sound looping; the crane-up, gun and used
        // sequences stay stopped and hidden until the loader flag is set.
        m_animCraneDownIdle.Play();
        PlaySound(S_MAIN_IDLE_CRANE, true);

        m_animCraneUp.StopAndHide();

        m_animCraneUpIdle.StopAndHide();

        m_animGunAction.StopAndHide();

        m_animCraneUsedIdle.StopAndHide();

        m_animGreenLightOnCrane.StopAndHide();

        m_animRedLightOnCrane.StopAndHide();

        m_animBoatIdleOnWater.StopAndHide();

        // The boat float sequence is only stopped, not hidden like its neighbours; ValidateLayers
        // plays it the first time the code is complete and hides it afterwards.
        m_animBoatFloat.Stop();

        m_animBoatFloatAway.StopAndHide();

        m_animLampLight.StopAndHide();

        // Red is the default gate light; ValidateLayers shows yellow during the boat float and
        // green after it.
        m_animLightRed.ShowAndPlay();

        m_animLightGreen.StopAndHide();

        m_animLightYellow.StopAndHide();

        m_animWaterIdle.StopAndHide();

        m_shipSmoke3.StopAndHide();
    }

    public override void Start()
    {
        // On a first visit, while the visited flag is still absent, the first-visit tip is
        // scheduled through a timer a quarter second later.
        if (!GameState.Has(name + "_visited"))
        {
            AddTimer(0.25f, (t) => ShowTip(TIP_FIRST_VISIT));
        }

        base.Start();

        // Registers the three binocular targets for the global hint, each keyed by its
        // ready-to-hint flag; the boat and aerostat zoom scenes set their flag to false when they
        // start.
        GlobalHint.RegisterMiniQuestInfo(name,
                                    m_zoneZoomAerostat.name,
                                    "102_aerostat_ready_to_hint",
                                    true);

        GlobalHint.RegisterMiniQuestInfo(name,
                                    m_zoneZoomBoat.name,
                                    "102_boat_ready_to_hint",
                                    true);

        GlobalHint.RegisterMiniQuestInfo(name,
                                    m_zoneZoomTower.name,
                                    "102_tower_ready_to_hint",
                                    true);

        // The first boat idle sound plays once and music is stopped; ValidateLayers stops this
        // sound once the code is complete.
        PlaySound(S_MAIN_BOAT_FLOAT_IDLE_1, false);

        AudioSystem.StopMusic();

        ShowTipOnClick(m_zoneGetwayTip, TIP_GETWAY);

        ShowTipOnClick(m_zoneTipBuilding, TIP_BUILDING);

        // The ratchet pickup's completion callback body is empty, so the pickup adds no
        // scene-specific step here.
        AddFindToolTask(T_RATCHET, m_layerRatcher.gameObject, m_zoneFindRatchet, (task) =>
        {
        });

        // The cannon trigger is shown only while the loader works and the ball has not fallen. The
        // handler hides the zone and records the fall. It then either plays the firing chain or,
        // when the task already counts as complete, jumps to the end state.
        AddTriggerTask(m_zoneCannon, (task) => {
            m_zoneCannon.Hide();

            GameState.Set(GS_CANNONBALL_ALREADY_FALL, true);

            if (!task.complete)
            {
                // First trigger: the chain runs from the end of the crane-up idle to the gun
                // action with the crane action sound, then to the used-crane idle. Each step
                // starts from the previous sequence's onFinish handler.
                m_animCraneUpIdle.onFinish += (anim) =>
                {
                    StopSound(S_MAIN_IDLE_CRANE);

                    m_animCraneUpIdle.Hide();

                    // When the gun finishes, the used-crane idle loops. Unless the cannonball is
                    // already in the inventory, the ball sprite and its pickup zone appear.
                    m_animGunAction.onFinish += (anim2) =>
                    {
                        m_animGunAction.Hide();

                        m_animCraneUsedIdle.ShowAndPlay();

                        if (!Tools.Have(T_BALL))
                        {
                            m_layerMetalBall.Show();

                            m_zoneFindCannonball.Show();

                            m_inputBlocker.Hide();
                        }

                        ShowTip(TIP_BALL_SHOW);                        
                    };

                    // The crane action sound plays once, and its finish restarts the looping idle
                    // sound that was stopped at the start of this step.
                    PlaySound(S_MAIN_CRANE_ACTION, false).onFinish += (sound) => 
                    {
                        PlaySound(S_MAIN_IDLE_CRANE, true);
                    };

                    m_animGunAction.ShowAndPlay();
                };

                // Making the up-idle loop non-cyclic lets it reach an end, so the onFinish handler
                // above can run.
                m_animCraneUpIdle.cyclic = false;

                // The input blocker goes up while the chain plays, and the gun-finish handler
                // hides it when it reveals the ball.
                m_inputBlocker.Show();
            }
            else
            {
                // Task already complete: the final crane pose is shown without animation, along
                // with the ball and its pickup zone if the ball is not owned yet.
                m_animCraneUpIdle.Hide();

                m_animGunAction.Hide();

                m_animCraneUsedIdle.ShowAndPlay();

                if (!Tools.Have(T_BALL))
                {
                    m_layerMetalBall.Show();

                    m_zoneFindCannonball.Show();
                }
            }
        }, Cursor.Type.HandAnimated);

        // Cannonball pickup; the cannon chain above reveals its sprite and zone.
        AddFindToolTask(T_BALL, m_layerMetalBall.gameObject, m_zoneFindCannonball);

        m_zoneUncle.cursor = Cursor.Type.Zoom;

        // Clicking the uncle plays his dialog movie with voice and subtitles and adds a story page
        // to the journal; no finish callback is passed.
        m_zoneUncle.onMouseClick += (a) =>
        {
            CreateMasterDialog(D_DAVINCHINO,
                       D_DAVINCHINO,
                       DT_DAVINCHINO,
                       S_DAVINCHINO_VOICE,
                       null);

            Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_02");
        };

        // Each binocular trigger zone is paired with the zoom zone it can open.
        AddBinocularAction(m_zoneApplyBinocularsOnAerostat, m_zoneZoomAerostat);

        AddBinocularAction(m_zoneApplyBinocularsOnTower, m_zoneZoomTower);

        AddBinocularAction(m_zoneApplyBinoculasOnBoat, m_zoneZoomBoat);

        ValidateLayers();
    }

    /// <summary>
    /// A trigger opens its zoom only when the binoculars are the active tool and that zoom is
    /// unvisited; otherwise a tip is shown. Example: with the binoculars active on the tower
    /// trigger before 102_zoom_tower_visited exists, the tower zoom opens and the tool is dropped.
    /// After that visit, the same click shows 102_binocular_complete.
    /// </summary>
    private void AddBinocularAction(ActiveZone trigger, ActiveZone zoom)
    {
        trigger.cursor = Cursor.Type.Zoom;

        trigger.onMouseClick += (a) =>
        {
            // The three visited flags are read on every click, not when the handler is attached,
            // so visits made since then count.
            var vis0 = GameState.Has("102_zoom_boat_visited");

            var vis1 = GameState.Has("102_zoom_tower_visited");

            var vis2 = GameState.Has("102_zoom_aerostat_visited");
            
            // The level ID is read from the zoom zone's userInfo under "levelID"; its visited flag
            // decides whether the binoculars can still open it.
            var vis = GameState.Has((zoom.userInfo["levelID"] as string) + "_visited");
            
            if (GenericPanel<InventoryPanel>.instance.activeTool != null &&
                GenericPanel<InventoryPanel>.instance.activeTool.name == T_BIN &&
                !vis)
            {
                OpenZoom(zoom);

                GenericPanel<InventoryPanel>.instance.DropActiveTool(true);
            }
            else
            {
                // Reached without binoculars or once the zoom is visited. The target's own portal
                // tip is shown before its visit, and the shared completion tip after.
                switch (zoom.userInfo["levelID"] as string)
                {
                    case LVL_Z_BOAT:
                        if (vis0)
                        {
                            ShowTip("102_binocular_complete");
                        }
                        else
                        {
                            ShowTip(TIP_BOAT);
                        }

                        break;

                    case LVL_Z_TOWER:
                        if (vis1)
                        {
                            ShowTip("102_binocular_complete");
                        }
                        else
                        {
                            ShowTip(TIP_TOWER);
                        }

                        break;

                    case LVL_Z_AEROSTAT:
                        if (vis2)
                        {
                            ShowTip("102_binocular_complete");
                        }
                        else
                        {
                            ShowTip(TIP_AEROSTAT);
                        }

                        break;

                    default:
                        ShowTip("none");

                        break;
                }
            }
        };
    }

    /// <summary>
    /// Always returns the base hint. When that hint lies within 1 unit of any of the three
    /// binocular targets and the binoculars are still alive, it also highlights the binocular icon
    /// in the inventory.
    /// </summary>
    public override Vector2? GlobalHintCandidate()
    {
        var hint = base.GlobalHintCandidate();
        
        if (hint != null && Tools.HaveAlive(T_BIN))
        {
            // Example: a hint at (3.0, 2.0) and a boat zone at (3.4, 2.3) are 0.5 apart, under 1,
            // so the highlight is added.
            if (Vector2.Distance((Vector2)hint, m_zoneZoomAerostat.globalPos) < 1f || 
                Vector2.Distance((Vector2)hint, m_zoneZoomBoat.globalPos) < 1f || 
                Vector2.Distance((Vector2)hint, m_zoneZoomTower.globalPos) < 1f)
            {
                GameState.Set("is_applytooltask_hinted", string.Empty);

                // The highlight appears only if the inventory holds a sprite named
                // tool_103_binoculars.
                Sprite tool = GenericPanel<InventoryPanel>.instance.GetObject<Sprite>("tool_" + T_BIN);

                if (tool != null)
                {
                    // A copy of the hint circle is parented to the tool icon, sized 213 by 211,
                    // centred, placed at local z -100 and set to ignore the mouse.
                    Sprite sprite = IngamePanel.instance.hintCircle.Clone();
                    sprite.transform.parent = tool.transform;
                    sprite.width = 213f;
                    sprite.height = 211f;
                    sprite.HotSpotToCenter();
                    sprite.transform.localPosition = new Vector3(0, 0, -100);
                    sprite.ignoreMouse = true;
                    sprite.visible = true;
                    sprite.opacity = 1f;

                    // Which inventory panel opens depends on whether the robot assistant is
                    // interactive.
                    if (!RobotAssistant.interactive)
                    {
                        InventoryPanel.DoOpen();
                    }
                    else
                    {
                        RobotInventoryPanel.DoOpen();
                    }

                    sprite.PlayAnimation(ChangeType.StartToEnd);

                    // The copy is destroyed after one pass of its animation, framesCount divided
                    // by FPS seconds; 30 frames at 15 FPS gives 2 seconds.
                    UnityEngine.Object.Destroy(sprite.gameObject, sprite.framesCount / sprite.FPS); 
                }
            }
        }

        return hint;
    }

    /// <summary>
    /// ValidateLayers runs again after the base handling, so progress made inside the zoom shows on
    /// return.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    /// <summary>
    /// Runs at start and after every zoom closes, so the one-time animations here are guarded by
    /// SetIfNot flags while the other branches set end states directly. The blocks handle, in
    /// order: the tower visit, all three visits, the heart and crane lights, the loader and cannon,
    /// the code and boat, the ship, then the final visibility settings.
    /// </summary>
    public void ValidateLayers()
    {
        // Once the tower zoom is visited, the boat dreamscope region replaces the binocular one
        // and the uncle zone is hidden.
        if (GameState.Has("102_zoom_tower_visited"))
        {
            m_dreamscopeRegionBoat.Show();

            m_dreamscopeRegionBinocular.Hide();

            m_zoneUncle.Hide();
        }
        else
        {
            m_zoneUncle.Show();
        }

        var v1 = GameState.Has("102_zoom_boat_visited");

        var v2 = GameState.Has("102_zoom_tower_visited");

        var v3 = GameState.Has("102_zoom_aerostat_visited");
        
        // With all three zooms visited, the code hint flag is set once; the Has check keeps any
        // existing value from being overwritten.
        if (v3 && v2 && v1 && !GameState.Has("102_code_ready_to_hint"))
        {
            GameState.Set("102_code_ready_to_hint", true);
        }
        
        // This runs on every validation while the binoculars stay alive after all three visits:
        // their state is set to 0 and the inventory reloaded.
        if (v1 && v2 && v3 && Tools.HaveAlive(T_BIN))
        {
            Tools.Get(T_BIN).state = 0;

            InventoryPanel.Reload(true);
        }

        // The light is red when the heart is held or picked. It is green, with the heart shown,
        // when the loader works and the heart is not picked, and red with the heart hidden in
        // every other case. Example: loader working and heart not picked gives green.
        if (Tools.HaveAlive(T_HEART) || GameState.Has("102_heart_picked"))
        {
            m_layerHeart.Hide();

            m_animGreenLightOnCrane.StopAndHide();

            m_animRedLightOnCrane.ShowAndPlay();
        }
        else if (GameState.Has(GS_LOADER_IN_WORK) && !GameState.Has("102_heart_picked"))
        {
            m_layerHeart.Show();

            m_animRedLightOnCrane.StopAndHide();

            m_animGreenLightOnCrane.ShowAndPlay();
        }
        else
        {
            m_layerHeart.Hide();

            m_animGreenLightOnCrane.StopAndHide();

            m_animRedLightOnCrane.ShowAndPlay();
        }

        // Loader working: the lowered crane and its sound go away, the crane rises with its own
        // sound, and later visits show it already up.
        if (GameState.Has(GS_LOADER_IN_WORK))
        {
            m_animCraneDownIdle.Hide();

            StopSound(S_MAIN_IDLE_CRANE);

            // The crane-up animation plays only when SetIfNot returns true for the flag; its
            // onFinish swaps back to the looping idle sound and shows the up idle.
            if (GameState.SetIfNot(GS_ANIM_OF_CANNON_UP_ALREADY_PLAYED))
            {
                m_animCraneUp.onFinish += (anim) =>
                {
                    StopSound(S_MAIN_CRANE_UP);
                    PlaySound(S_MAIN_IDLE_CRANE, true);

                    m_animCraneUpIdle.ShowAndPlay();

                    m_animCraneUp.Hide();
                };

                PlaySound(S_MAIN_CRANE_UP, false);

                m_animCraneUp.ShowAndPlay();
            }
            else
            {
                m_animCraneUpIdle.ShowAndPlay();

                m_animCraneUp.Hide();
            }  

            // Once the cannonball has fallen, the gun sequence is rewound with true instead of
            // replayed and the cannon zone stays hidden; otherwise the cannon zone becomes
            // clickable.
            if (GameState.Has(GS_CANNONBALL_ALREADY_FALL))
            {
                m_animCraneUpIdle.Hide();

                m_animGunAction.Rewind(true);

                m_zoneCannon.Hide();
            }
            else
            {
                m_zoneCannon.Show();
            }

            // The crane handle shows its enabled sprite whenever the loader works.
            m_layerHandleCraneDisable.Hide();

            m_layerHandleCraneEnable.Show();           
        }
        else
        {
            m_layerHandleCraneDisable.Show();

            m_layerHandleCraneEnable.Hide();

            m_zoneCannon.Hide();
        }

        // Code complete: the gateway opens. The first time, the boat float plays with its sounds
        // under a yellow light. Later visits show the boat idle on the water under the green light
        // directly.
        if (GameState.Has(GS_ON_CODE_COMPLETE))
        {
            StopSound(S_MAIN_BOAT_FLOAT_IDLE_1);

            if (GameState.SetIfNot(GS_GETWAY_ANIMATION_ALREADY_PLAYED))
            {
                PlaySound(S_MAIN_BOAT_FLOAT, false);

                // The door sound is given the float's duration minus 0.7 as its time, so a
                // 5-second float gives 4.3.
                PlaySoundAt(S_MAIN_OPEN_BOAT_DOOR, m_animBoatFloat.duration - 0.7f);

                // When the float ends, the lights turn green, the boat switches to its water idle,
                // and the ferryboat zoom replaces the gateway tip zone.
                m_animBoatFloat.onFinish += (anim) =>
                {
                    ShowTip(TIP_ON_BOAT_FLOAT);

                    PlaySound(S_MAIN_BOAT_FLOAT_IDLE_2, false);

                    m_animLightRed.StopAndHide();

                    m_animLightGreen.ShowAndPlay();

                    m_animLightYellow.StopAndHide();

                    m_animBoatFloat.Hide();

                    m_animBoatIdleOnWater.ShowAndPlay();

                    m_zoneZoomFerryboat.Show();

                    m_zoneGetwayTip.Hide();
                };

                m_animLightYellow.ShowAndPlay();

                m_animBoatFloat.Play();
            }
            else
            {
                // Repeat visit: the same end state is shown without the float animation.
                PlaySound(S_MAIN_BOAT_FLOAT_IDLE_2, false);

                m_animLightRed.StopAndHide();

                m_animLightGreen.ShowAndPlay();

                m_animBoatFloat.Hide();

                m_animBoatIdleOnWater.ShowAndPlay();

                // On this path the ferryboat zoom appears only while 102_zoom_ferryboat_disabled
                // is unset.
                if (!GameState.Has("102_zoom_ferryboat_disabled"))
                {
                    m_zoneZoomFerryboat.Show();

                    m_zoneGetwayTip.Hide();
                }                
            }

            // Both branches light the lamp, switch the code handle to its enabled sprite and hide
            // the code zoom.
            m_animLampLight.ShowAndPlay();

            m_layerCodeHandleDisable.Hide();

            m_layerCodeHandleEnable.Show();

            m_zoneZoomCode.Hide();
        }
        else
        {
            m_layerCodeHandleDisable.Show();

            m_layerCodeHandleEnable.Hide();
        }

        // Once the ship works, the delegate and roof portals appear and the building tip zone
        // disappears.
        m_portalDelegate.visible = GameState.Has(GS_SHIP_IN_WORK);

        m_portalRoof.visible = GameState.Has(GS_SHIP_IN_WORK);

        m_zoneTipBuilding.visible = !GameState.Has(GS_SHIP_IN_WORK);

        // These assignments come after the Show and Hide calls on the uncle zone above, so they
        // decide its final visibility.
        m_zoneUncle.visible = !GameState.Has("107_dungeon_visited");

        m_animUncleIdle.visible = !GameState.Has("107_dungeon_visited");

        m_animFlagIdle.visible = !GameState.Has("107_dungeon_visited");

        // When the code zoom is disabled, all three zoom zones and their three binocular triggers
        // are hidden together.
        m_zoneZoomAerostat.visible = !GameState.Has("102_zoom_code_disabled");

        m_zoneZoomBoat.visible = !GameState.Has("102_zoom_code_disabled");

        m_zoneZoomTower.visible = !GameState.Has("102_zoom_code_disabled");

        m_zoneApplyBinocularsOnAerostat.visible = !GameState.Has("102_zoom_code_disabled");

        m_zoneApplyBinocularsOnTower.visible = !GameState.Has("102_zoom_code_disabled");

        m_zoneApplyBinoculasOnBoat.visible = !GameState.Has("102_zoom_code_disabled");

        // The empty-ferryboat loop plays or stops on every validation, keeping it in step with the
        // ship flag.
        if (GameState.Has(GS_SHIP_IN_WORK))
        {
            PlaySound("102/102_ferryboat_empty_work", true);
        }
        else
        {
            StopSound("102/102_ferryboat_empty_work");
        }

        if (GameState.Has(GS_SHIP_IN_WORK))
        {            
            // The third smoke sequence is parented to the boat's water-idle sequence so it moves
            // with it, then shown.
            m_shipSmoke3.transform.parent = m_animBoatIdleOnWater.transform;

            m_shipSmoke3.ShowAndPlay();
        }
        else
        {
            m_shipSmoke3.StopAndHide();
        }        
    }

    /// <summary>
    /// Plays a dialog movie with subtitles named dialogName plus .srt and starts the voice
    /// alongside. When the movie finishes, it calls onFinish and stops the voice.
    /// </summary>
    private void CreateMasterDialog(string movieName,
                                    string dialogName,
                                    float duration,
                                    string voice,
                                    Action onFinish)
    {
        var movie = PlayMovie(movieName,
                              duration,
                              dialogName + SUBTITLE_SUFFIX);

        PlayVoice(voice);

        // Adding a null onFinish with += leaves the handler list unchanged, so the uncle's null
        // has no effect.
        movie.onFinish += onFinish;

        // The voice is stopped on finish whether or not a callback was given.
        movie.onFinish += () => { StopVoice(voice); };
    }
}
