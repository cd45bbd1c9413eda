/*
 * Runs the outdoor home scene, where the robot must be pushed before the rest of the scene opens
 * up. Awake wires the level and zoom links, hides every layer and zone that a later step reveals,
 * and sets up the idle callbacks. Start registers the quest tasks and plays the door sequence on
 * the first visit. Progress is kept in GameState flags, some of them set by the laydown, roof and
 * valve zoom scenes. ValidateLayers reads those flags at the end of Start and again each time a
 * zoom closes. Ambient creatures loop through onFinish callbacks that replay them after random
 * delays.
 */
using UnityEngine;

public class Scene_02_home_outside : QuestScene {
    /// <summary>
    /// Location IDs passed to CreateLevelLink, CreateZoomLink and m_returnLocationID.
    /// </summary>
    private const string LVL_1_ROOM = "01_room";
    private const string LVL_3_YARD = "03_yard";
    private const string LVL_Z_LAYDOWN = "02_zoom_laydown";
    private const string LVL_Z_ROOF = "02_zoom_roof";
    private const string LVL_Z_VALVE = "02_zoom_valve";

    /// <summary>
    /// GameState keys; "02_board_placed", "02_zoom_laydown_taked_bracket" and "02_valve_turn" are
    /// set by the zoom scenes and only read here.
    /// </summary>
    private const string GS_TURN_HANDLE_FOR_WATER = "03_turn_handle_for_water";
    private const string GS_MASTER_IN_ROOM = "01_master_in_room";
    private const string GS_ACORN = "02_squirrel_throw_acorn";
    private const string GS_FIRST_IN = "02_first_in";
    private const string GS_PUSH_ROBOT = "03_push_robot";
    private const string GS_SMALL_FLY_AWAY = "02_butterfly_small_fly_away";
    private const string GS_BIG_FLY_AWAY = "02_butterfly_big_fly_away";
    private const string GS_BIG_FLY = "02_butterfly_big_fly";
    private const string GS_BOAR_PLACED = "02_board_placed";
    private const string GS_TAKED_BRACKET = "02_zoom_laydown_taked_bracket";
    private const string GS_VALVE_TURN = "02_valve_turn";
    private const string GS_WATER_IN_TROUGH = "03_water_in_trough";

    private const string S_IDLE = "music/robots_castle_1";

    private const string S_INTERNOISE = "02/zone_main_idle";
    private const string S_SQUIRREL = "02/squirrel_idle";
    private const string S_CLOSE_DOOR = "02/door_close";
    private const string S_ROBOT_IDLE = "02/robot_idle";
    private const string S_ROBOT = "02/robot_video";
    private const string S_OPEN_DOOR = "02/door_open";
    private const string S_LADDER = "02/ladder";
    private const string S_HATCH_OPEN = "02/hatch_open";
    private const string S_TURN_VALVE = "02/turn_valve";
    private const string S_WATER = "02/water";
    private const string S_RAVENS = "02/ravens";

    private const string TIP_PLACE_OF_IRON = "02_place_of_iron";
    private const string TIP_HATCHWAY = "02_hatchway";
    private const string TIP_LADDER = "02_ladder";
    private const string TIP_LADDER_2 = "02_ladder_2";
    private const string TIP_ROBOT_IN_HOLLOW = "02_robot_in_hollow";    

    /// <summary>
    /// Tool names: the numbered parts are picked up separately, and T_BRACKET is the whole bracket
    /// applied to the wall.
    /// </summary>
    private const string T_BRACKET_PART_1 = "01_bracket#1";
    private const string T_BRACKET_PART_2 = "01_bracket#2";
    private const string T_BRACKET = "01_bracket";
    private const string T_IRON = "02_iron";
    private const string T_VALVE = "01_valve";

    private const string M_CRASH_ROBOT_SQUIRELL = "02_crash_robot_belka";

    private const float MT_ROBOT_VIDEO = 10f;

    [SerializeField] ActiveZone m_portalBackRoom;
    [SerializeField] ActiveZone m_portalForwardYard;
    [SerializeField] ActiveZone m_zoneZoomLaydown;
    [SerializeField] ActiveZone m_zoneZoomRoof;
    [SerializeField] ActiveZone m_zoneTakeBracket1;
    [SerializeField] ActiveZone m_zoneTakeBracket2;
    [SerializeField] ActiveZone m_zoneApplyBracket;
    [SerializeField] ActiveZone m_zoneApplyIron;
    [SerializeField] ActiveZone m_zoneApplyValve;
    [SerializeField] ActiveZone m_zoneTurnValve;
    [SerializeField] ActiveZone m_zonePushRobot;
    [SerializeField] ActiveZone m_zonePushRavens;
    [SerializeField] ActiveZone m_zonePushButterflyBig;
    [SerializeField] ActiveZone m_zonePushButterflySmall;
    [SerializeField] ActiveZone m_zoneHatchTry;
    [SerializeField] ActiveZone m_zoneTipHatchway;
    [SerializeField] ActiveZone m_zonePushSquirrel;

    [SerializeField] Sprite m_layerBracket1;
    [SerializeField] Sprite m_layerBracket3;
    [SerializeField] Sprite m_layerWater;
    [SerializeField] Sprite m_layerBoard;
    [SerializeField] Sprite m_layerValve;

    [SerializeField] CompositionSequence m_animationRobot;

    [SerializeField] CompositionSequence m_animationFlock;

    [SerializeField] CompositionElement m_layerBracket2;
    [SerializeField] CompositionSequence m_animationBracket2;
    [SerializeField] CompositionSequence m_layersLadders;
    [SerializeField] CompositionSequence m_animationHatchClosed;
    [SerializeField] CompositionSequence m_animationHatchOpened;
    [SerializeField] CompositionSequence m_animationHatchOpening;
    [SerializeField] CompositionSequence m_animationHatchTry;

    [SerializeField] CompositionSequence m_animationDoorClosing;
    [SerializeField] CompositionSequence m_animationDoorIdle;
    [SerializeField] CompositionSequence m_animationDoorOpening;

    [SerializeField] CompositionSequence m_animationTurnValve;
    [SerializeField] CompositionSequence m_animationWater;
    [SerializeField] CompositionSequence m_animationWaterDrop;

    [SerializeField] CompositionSequence m_animationRavensBack;
    [SerializeField] CompositionSequence m_animationRavensOut;

    [SerializeField] CompositionSequence m_animationButterflyBigFly;
    [SerializeField] CompositionSequence m_animationButterflyBigFlyout;
    [SerializeField] CompositionSequence m_animationButterflyBigIdle;
    [SerializeField] CompositionSequence m_animationButterflySmallFlyout;
    [SerializeField] CompositionSequence m_animationButterflySmallIdle;

    [SerializeField] CompositionSequence m_animationSquirrelIdle;
    [SerializeField] Sprite m_animationSquirrelGoOut;


    public override void Awake()
    {
        base.Awake();

        // On a return visit after the robot was pushed, the return target is the room, the same
        // value the robot task sets when it first completes.
        if (GameState.Has(GS_PUSH_ROBOT))
            m_returnLocationID = LVL_1_ROOM;

        CreateLevelLink(m_portalBackRoom, LVL_1_ROOM, Cursor.Type.MoveLeft);
        CreateLevelLink(m_portalForwardYard, LVL_3_YARD, Cursor.Type.MoveDown);

        CreateZoomLink(m_zoneZoomLaydown, LVL_Z_LAYDOWN);
        CreateZoomLink(m_zoneZoomRoof, LVL_Z_ROOF);
        CreateZoomLink(m_zoneApplyValve, LVL_Z_VALVE);

        // The ladders appear only once the bracket is applied.
        m_layersLadders.StopAndHide();

        // Each of these is revealed by a later step: the yard portal when the hatch opens, the
        // roof zoom with the ladders, the iron zone when bracket part 2 is found, and the valve
        // zoom when bracket part 1 is found.
        m_portalForwardYard.Hide();
        m_zoneZoomRoof.Hide();
        m_zoneApplyIron.Hide();
        m_zoneApplyValve.Hide();
        m_zoneTurnValve.Hide();

        m_zoneZoomRoof.cursor = Cursor.Type.MoveUp;

        m_zonePushRavens.onMouseClick = OnPushRavensClick;
        m_zonePushRavens.cursor = Cursor.Type.HandAnimated;

        m_zonePushButterflyBig.onMouseClick = OnPushButterflyBigClick;
        m_zonePushButterflyBig.cursor = Cursor.Type.HandAnimated;

        m_zonePushButterflySmall.onMouseClick = OnPushButterflySmallClick;
        m_zonePushButterflySmall.cursor = Cursor.Type.HandAnimated;

        // Only the closed hatch stays visible; the iron task or the no-tool click swaps it for the
        // other hatch animations.
        m_animationHatchOpened.StopAndHide();
        m_animationHatchOpening.StopAndHide();

        m_animationDoorOpening.StopAndHide();
        m_animationDoorIdle.StopAndHide();
        m_animationDoorClosing.StopAndHide();

        m_animationTurnValve.StopAndHide();
        m_animationWater.StopAndHide();

        m_animationHatchTry.Hide();

        m_animationRavensBack.StopAndHide();
        m_animationRavensOut.StopAndHide();

        m_animationButterflyBigFly.StopAndHide();
        m_animationButterflyBigFlyout.StopAndHide();

        m_animationButterflySmallFlyout.StopAndHide();

        m_layerBoard.Hide();

        m_animationSquirrelGoOut.Hide();
        m_animationSquirrelIdle.Hide();

        // Self-rescheduling drip: each finish queues the next play via PlayAt(Randomizer.Int(3,
        // 8)), until GS_TURN_HANDLE_FOR_WATER is set by the first pass of ValidateLayers that sees
        // the valve turned.
        m_animationWaterDrop.onFinish = a => 
        {
            if (!GameState.Has(GS_TURN_HANDLE_FOR_WATER))
                m_animationWaterDrop.PlayAt(Randomizer.Int(3, 8));
        };

        m_layerBracket3.Hide();
    }

    public override void Start()
    {
        base.Start();

        // The room flag is cleared every time this scene starts.
        if (GameState.Has(GS_MASTER_IN_ROOM))
            GameState.Remove(GS_MASTER_IN_ROOM);

        AudioSystem.PlayMusic("roboti_zamok_1");
        AudioSystem.PlayInternoise(S_INTERNOISE);

        // The squirrel idle is replaced by its exit animation, which hides itself on finish.
        // GS_ACORN then makes ValidateLayers keep the squirrel hidden on later visits.
        AddTriggerTask(m_zonePushSquirrel, task => 
        {
            StopSound(S_SQUIRREL);
            m_animationSquirrelIdle.Hide();
            m_zonePushSquirrel.Hide();
            m_animationSquirrelGoOut.Show();
            m_animationSquirrelGoOut.PlayAnimation(ChangeType.StartToEnd).onFinish += m_animationSquirrelGoOut.Hide;

            GameState.Set(GS_ACORN, true);
        }, Cursor.Type.HandAnimated);

        ShowTipOnClick(m_zoneApplyIron, TIP_PLACE_OF_IRON);
        ShowTipOnClick(m_zoneTipHatchway, TIP_HATCHWAY);
        // The bracket zone gets two tips, passed as a pair.
        ShowTipOnClick(m_zoneApplyBracket, TIP_LADDER, TIP_LADDER_2);

        // On the first visit the flag is set at once, so the closing sequence runs only once. The
        // robot zone stays hidden until the door has closed, one second after Start, and the
        // door-opening sequence is then shown still, as the closed door.
        if (!GameState.Has(GS_FIRST_IN))
        {
            GameState.Set(GS_FIRST_IN, true);

            m_zonePushRobot.Hide();
            m_animationDoorClosing.Show();

            AddTimer(1.0f, timer => 
            {
                PlaySound(S_CLOSE_DOOR, false);
                m_animationDoorClosing.Play();
                m_animationDoorClosing.onFinish = a => 
                {
                    m_animationDoorClosing.Hide();
                    m_animationDoorOpening.Show();

                    m_zonePushRobot.Show();
                };
            });
        }
        else if (!GameState.Has(GS_PUSH_ROBOT))
        {
            m_animationDoorOpening.Show();
        }

        // Input stays blocked until the robot task runs. Both branches of that task hide the
        // blocker, and GlobalHintCandidate points at the robot zone in the meantime.
        if (!GameState.Has(GS_PUSH_ROBOT))
            m_inputBlocker.Show();

        AddTriggerTask(m_zonePushRobot, 
                       task => 
                       {
                           m_zonePushRobot.Hide();
                           m_animationRobot.StopAndHide();

                           // First run: the journal page, flag, sounds, bracket layer and crash
                           // movie. When the movie ends and 0.5 later, the door opens. The
                           // squirrel loop starts and input unblocks as soon as the door begins
                           // opening. When the door finishes, the tip shows, the return button is
                           // set to the room and the door switches to its idle loop.
                           if (!task.complete)
                           {
                               Profiles.current.journal.AddPage("Chapter_01/Story_01_05");

                               GameState.Set(GS_PUSH_ROBOT, true);

                               StopSound(S_ROBOT_IDLE);
                               PlaySound(S_ROBOT, false);

                               // ValidateLayers hides this layer again once GS_TAKED_BRACKET is
                               // set.
                               m_layerBracket3.Show();

                               PlayMovie(M_CRASH_ROBOT_SQUIRELL, MT_ROBOT_VIDEO).onFinish = () => 
                               {
                                   StopSound(S_ROBOT);

                                   AddTimer(0.5f, t => 
                                   {
                                       PlaySound(S_OPEN_DOOR, false);
                                       m_animationDoorOpening.Play();
                                       m_animationDoorOpening.onFinish = a => 
                                       {
                                           ShowTip(TIP_ROBOT_IN_HOLLOW);

                                           m_returnLocationID = LVL_1_ROOM;
                                           IngamePanel.instance.ShowReturnButtonIfNeeded(this);

                                           m_animationDoorOpening.Hide();
                                           m_animationDoorIdle.ShowAndPlay();

                                           m_inputBlocker.Hide();
                                       };

                                       PlaySound(S_SQUIRREL, true);
                                       m_inputBlocker.Hide();
                                   });
                               };

                               // A separate one-second timer shows the idle squirrel while the
                               // movie is still running.
                               AddTimer(1.0f, timer => 
                               {
                                   m_animationSquirrelIdle.Show();
                               }, false);
                           }
                           else
                           {
                               m_layerBracket3.Show();

                               m_inputBlocker.Hide();
                               m_animationDoorIdle.ShowAndPlay();
                           }
                       },
                       Cursor.Type.Zoom);

        // Finding part 1 opens the valve zoom, unless the valve has already been turned there.
        AddFindToolTask(T_BRACKET_PART_1, 
                        m_layerBracket1.gameObject,
                        m_zoneTakeBracket1,
                        task => 
        {
            if (!GameState.Has(GS_VALVE_TURN))
                m_zoneApplyValve.Show();
        });

        AddFindToolTask(T_BRACKET_PART_2, 
                        m_layerBracket2.gameObject, 
                        m_zoneTakeBracket2, 
                        task => 
        {
            // Finding part 2 stops its animation and makes the hatch zone usable for the iron.
            m_animationBracket2.StopAndHide();
            m_zoneApplyIron.Show();
        });

        AddApplyToolTask(T_BRACKET, m_zoneApplyBracket, task => 
        {
            m_zoneApplyBracket.Hide();
            m_zoneZoomRoof.Show();
            m_layersLadders.Show();

            // The ladder sound plays only when the task completes now, not when a completed task
            // is restored.
            if (!task.complete)
                PlaySound(S_LADDER, false);
        }, false);

        // Clicking the hatch with no tool plays the "try" animation. Both zones are hidden while
        // it plays, so it cannot restart mid-play, and the closed hatch and zones come back on
        // finish.
        m_zoneApplyIron.onMouseClick += click => 
        {
            if (InventoryPanel.instance.activeTool == null)
            {
                m_zoneHatchTry.Hide();
                m_zoneApplyIron.Hide();
                m_animationHatchClosed.StopAndHide();
                m_animationHatchTry.ShowAndPlay();
                m_animationHatchTry.onFinish = finish => 
                {
                    m_animationHatchTry.Hide();
                    m_zoneHatchTry.Show();
                    m_zoneApplyIron.Show();
                    m_animationHatchClosed.ShowAndPlay();
                };
            }
        };

        AddApplyToolTask(T_IRON, m_zoneApplyIron, task => 
        {
            m_zoneApplyIron.Hide();
            m_zoneTipHatchway.Hide();
            m_animationHatchClosed.StopAndHide();

            // Opening it now animates the hatch before the yard portal appears; restoring a
            // completed task jumps straight to the opened hatch.
            if (!task.complete)
            {
                PlaySound(S_HATCH_OPEN, false);
                m_animationHatchOpening.ShowAndPlay();
                m_animationHatchOpening.onFinish = a => 
                {
                    m_animationHatchOpening.Hide();
                    m_animationHatchOpened.ShowAndPlay();
                    m_portalForwardYard.Show();
                };                
            }
            else
            {
                m_animationHatchOpened.ShowAndPlay();
                m_portalForwardYard.Show();
            }
        }, false);

        // The butterfly flags are true only during a flight. If a flight never finished, a flag
        // left true would make ValidateButterflyes hide both butterflies, so all three are reset
        // on each Start.
        GameState.Set(GS_SMALL_FLY_AWAY, false);
        GameState.Set(GS_BIG_FLY_AWAY, false);
        GameState.Set(GS_BIG_FLY, false);

        // Runs after every task is registered, so flags from the zoom scenes apply to the state
        // those tasks set up.
        ValidateLayers();

        // A coin flip decides which butterfly sits idle; the other one stays hidden.
        if (Randomizer.Bool())
        {
            m_animationButterflySmallIdle.ShowAndPlay();
            m_zonePushButterflySmall.Show();

            m_animationButterflyBigIdle.StopAndHide();
            m_zonePushButterflyBig.Hide();
        }
        else
        {
            m_animationButterflyBigIdle.ShowAndPlay();
            m_zonePushButterflyBig.Show();

            m_animationButterflySmallIdle.StopAndHide();
            m_zonePushButterflySmall.Hide();
        }

        // RandomAnimation is both the start and the onFinish handler, so the flock replays itself
        // with a fresh random delay each time.
        m_animationFlock.onFinish += RandomAnimation;

        RandomAnimation(m_animationFlock);
    }

    /// <summary>
    /// The zoom scenes may have set flags (board, bracket, valve), so the layers are re-synced when
    /// a zoom closes.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    /// <summary>
    /// Until the robot is pushed, the global hint points at the robot zone instead of the default
    /// candidate.
    /// </summary>
    public override Vector2? GlobalHintCandidate()
    {
        if (!GameState.Has(GS_PUSH_ROBOT))
            return m_zonePushRobot.globalPos;
        else
            return base.GlobalHintCandidate();
    }

    /// <summary>
    /// While any flight flag is true, both idle butterflies and their zones are hidden. The running
    /// flight's onFinish brings one of them back.
    /// </summary>
    void ValidateButterflyes()
    {
        if (GameState.Get(GS_SMALL_FLY_AWAY, false) || GameState.Get(GS_BIG_FLY_AWAY, false) || GameState.Get(GS_BIG_FLY, false))
        {
            m_zonePushButterflySmall.Hide();
            m_zonePushButterflyBig.Hide();
            m_animationButterflySmallIdle.StopAndHide();
            m_animationButterflyBigIdle.StopAndHide();
        }
    }

    /// <summary>
    /// Re-syncs the visible layers and sounds with GameState. Because it runs at Start and again
    /// after each zoom closes, each branch must give the same result when repeated. The valve
    /// branch is the only one that changes state: the first call after GS_VALVE_TURN plays the turn
    /// and then the water, and sets GS_TURN_HANDLE_FOR_WATER so later calls show running water at
    /// once.
    /// </summary>
    void ValidateLayers()
    {
        ValidateButterflyes();

        if (GameState.Has(GS_BOAR_PLACED))
            m_layerBoard.Show();

        // The robot idle loop plays on each call until the robot is pushed.
        if (!GameState.Has(GS_PUSH_ROBOT))
            PlaySound(S_ROBOT_IDLE, true);

        if (Tools.AlreadyBeenUsed(T_VALVE))
            m_layerValve.Show();

        if (GameState.Has(GS_TAKED_BRACKET))
            m_layerBracket3.Hide();

        if (GameState.Has(GS_VALVE_TURN))
        {
            m_animationWaterDrop.StopAndHide();

            if (!GameState.Has(GS_TURN_HANDLE_FOR_WATER))
            {
                // The water ambience starts only when the turn-valve sound finishes.
                PlaySound(S_TURN_VALVE, false).onFinish = finish => PlayInternoise(S_WATER);

                GameState.Set(GS_TURN_HANDLE_FOR_WATER, true);

                m_animationTurnValve.ShowAndPlay();
                m_animationTurnValve.onFinish = a => 
                {
                    m_animationTurnValve.StopAndHide();
                    m_animationWater.ShowAndPlay();
                };
            }
            else
            {
                m_animationTurnValve.StopAndHide();

                PlayInternoise(S_WATER);

                m_animationWater.ShowAndPlay();
            }
        }

        // Water reaching the trough stops the water sound, hides the water layer and restarts the
        // drips; the drip onFinish no longer reschedules, because the handle flag is already set
        // by then.
        if (GameState.Has(GS_WATER_IN_TROUGH))
        {
            StopSound(S_WATER);
            m_layerWater.Hide();

            m_animationWaterDrop.ShowAndPlay();
        }

        // After the robot is pushed, the squirrel is shown idle until its click sets GS_ACORN, and
        // is hidden after that.
        if (GameState.Get(GS_PUSH_ROBOT, false))
        {
            if (GameState.Get(GS_ACORN, false))
            {
                m_zonePushSquirrel.Hide();
                m_animationSquirrelGoOut.Hide();
            }
            else
            {
                m_animationSquirrelIdle.Show();
            }
        }
    }

    /// <summary>
    /// Delays the next play of seq by Randomizer.Int(5, 10) through PlayAt.
    /// </summary>
    void RandomAnimation(CompositionSequence seq)
    {
        seq.PlayAt(Randomizer.Int(5, 10));
    }

    /// <summary>
    /// The ravens zone is hidden for the whole out-and-back cycle. Each sequence is rewound before
    /// hiding, so the next click plays it from the start. The return is delayed by
    /// Randomizer.Int(3, 7), and the zone reappears once the ravens are back.
    /// </summary>
    void OnPushRavensClick(MouseResponder responder)
    {
        m_zonePushRavens.Hide();

        PlaySound(S_RAVENS);

        m_animationRavensOut.ShowAndPlay();
        m_animationRavensOut.onFinish = sequence => 
        {
            m_animationRavensOut.Rewind(false);
            m_animationRavensOut.Hide();
            m_animationRavensBack.Show();

            m_animationRavensBack.PlayAt(Randomizer.Int(3, 7));
            m_animationRavensBack.onFinish = compositionSequence => 
            {
                m_animationRavensBack.Rewind(false);
                m_animationRavensBack.Hide();

                m_zonePushRavens.Show();
            };
        };
    }

    /// <summary>
    /// After flying off, the small butterfly is replaced by the big one idling. GS_SMALL_FLY_AWAY
    /// is true only while it flies.
    /// </summary>
    void OnPushButterflySmallClick(MouseResponder responder)
    {
        m_zonePushButterflySmall.Hide();
        m_animationButterflySmallIdle.StopAndHide();
        m_animationButterflySmallFlyout.ShowAndPlay();

        GameState.Set(GS_SMALL_FLY_AWAY, true);

        m_animationButterflySmallFlyout.onFinish = a => 
        {
            GameState.Set(GS_SMALL_FLY_AWAY, false);
            m_animationButterflySmallFlyout.Hide();
            m_animationButterflyBigIdle.ShowAndPlay();
            m_zonePushButterflyBig.Show();
        };
    }

    void OnPushButterflyBigClick(MouseResponder responder)
    {
        m_zonePushButterflyBig.Hide();
        m_animationButterflyBigIdle.StopAndHide();

        // Coin flip: the big butterfly either flies off and the small one takes its place, or does
        // a loop and returns to idle. Each branch sets its own flag only for its duration.
        if (Randomizer.Bool())
        {
            GameState.Set(GS_BIG_FLY_AWAY, true);

            m_animationButterflyBigFlyout.ShowAndPlay();
            m_animationButterflyBigFlyout.onFinish = a =>
            {
                GameState.Set(GS_BIG_FLY_AWAY, false);

                m_animationButterflyBigFlyout.Hide();
                m_animationButterflySmallIdle.ShowAndPlay();
                m_zonePushButterflySmall.Show();
            };
        }
        else
        {
            GameState.Set(GS_BIG_FLY, true);

            m_animationButterflyBigFly.ShowAndPlay();
            m_animationButterflyBigFly.onFinish = a =>
            {
                GameState.Set(GS_BIG_FLY, false);

                m_animationButterflyBigFly.Hide();
                m_animationButterflyBigIdle.ShowAndPlay();
                m_zonePushButterflyBig.Show();
            };
        }
    }
}
