/*
 * Runs the parapet main scene. Awake wires up five zoom close-ups and a move-left link to the pipe
 * level. Start adds the first-visit movie, the robot task that drops the ladder, a chisel pickup,
 * the sheet metal hole and a lever with two outcomes. Most visibility is not set by the tasks
 * themselves but rebuilt by ValidateLayers from GameState flags and tool records. ValidateLayers
 * is called at the end of Start, when the robot returns, when the trolley stops, and after any
 * zoom closes. Several flags it reads are written by the zoom scenes, for example 29_box_open and
 * 29_ballon_already_opened.
 */
using UnityEngine;

public class Scene_29_parapet : QuestScene
{
    private const string LVL_Z_HOSE                        = "29_zoom_hose";
    private const string LVL_Z_ISLAND                      = "29_zoom_box";
    private const string LVL_Z_LADDER                      = "29_zoom_ladder";
    private const string LVL_Z_PUMP                        = "29_zoom_pump";
    private const string LVL_Z_WINDOW                      = "29_zoom_window";

    private const string LVL_30_PIPE                       = "30_pipe";

    private const string T_CHISEL                          = "29_chisel";
    private const string T_BALLOON                         = "29_balloon";
    private const string T_SHEET_METAL                     = "30_sheet_metal";
    private const string T_BELLOWS                         = "29_bellows";
    private const string T_CROWBAR                         = "29_crowbar";

    private const string GS_POMP_ON_WINDOW_FOUND           = "29_pomp_on_window_found";
    private const string GS_LADDER_DROPPED_DOWN            = "29_ladder_dropped_down";    
    private const string GS_CARRIAGE_ALREADY_STOPPED       = "29_carriage_already_stopped";
    private const string GS_PUMP_IN_WORK                   = "29_pump_in_work";
    private const string GS_BALLOON_ALREADY_OPENED         = "29_ballon_already_opened";
    private const string GS_BALL_ANIM_ALREADY_PLAYED       = "29_ball_anim_already_playerd";
    private const string GS_FIRST_VISIT_MOVIE_PLAYED       = "29_first_visit_movie_played";
    private const string GS_BOX_OPEN                       = "29_box_open";
    private const string GS_BELLOWS_ON_ISLAND_FOUND        = "29_bellows_on_island_found";

    private const string TIP_CLICK_ON_HOLE                 = "29_click_on_hole";
    private const string TIP_CLICK_ON_LADDER               = "29_click_on_ladder_jimm_action_zone";   
    private const string TIP_CLICK_ON_LEAVER               = "29_click_on_leaver_while_hole_opened";
    private const string TIP_FIRST_VISIT                   = "29_first_visit";

    //Sounds
    private const string S_INTERNOISE                      = "29/idle";
    private const string S_BALL                            = "29/ball";
    private const string S_LEVER                           = "29/lever";
    private const string S_POMP_IDLE                       = "29/pomp_idle";
    private const string S_STEEL                           = "29/steel_metal_inserting";
    private const string S_TROLLEY                         = "29/trolley";
    private const string S_TROLLEY_OUT                     = "29/trolley_out";
    private const string S_LADDER_DOWN                     = "29/ladder_down";

    //Movies
    private const string M_FIRST_VISIT                     = "29_on_first_visit";

    private const float  MT_FIRST_VISIT                    = 8.0f;

    [SerializeField] private ActiveZone m_portalPipe       = null;
    [SerializeField] private ActiveZone m_zoneApplyRobot   = null;
    [SerializeField] private ActiveZone m_zoneApplySheetMetal    = null;
    [SerializeField] private ActiveZone m_zoneFindChisel   = null;    
    [SerializeField] private ActiveZone m_zoneTriggerLever = null;
    [SerializeField] private ActiveZone m_zoneZoomHose     = null;
    [SerializeField] private ActiveZone m_zoneZoomIsland   = null;
    [SerializeField] private ActiveZone m_zoneZoomLadder   = null;
    [SerializeField] private ActiveZone m_zoneZoomPump     = null;
    [SerializeField] private ActiveZone m_zoneZoomWindow   = null;
    [SerializeField] private ActiveZone m_zoneTipBalloons  = null;

    [SerializeField] private CompositionSequence m_layerBalloon            = null;
    [SerializeField] private CompositionSequence m_layerBalloonOnTheWall   = null;
    [SerializeField] private GameContainer       m_layerPump1              = null;
    [SerializeField] private GameContainer       m_layerPump2              = null;
    [SerializeField] private Sprite              m_layerSpatel             = null;
    [SerializeField] private GameContainer       m_layerPumpOnLadder       = null;
    [SerializeField] private Sprite              m_layerScrap              = null;
    [SerializeField] private Sprite              m_layerBalloonRope        = null;
    [SerializeField] private Sprite              m_layerCover              = null;
    [SerializeField] private Sprite              m_layerPump               = null;

    [SerializeField] private CompositionSequence m_animApplyingSheetMetal       = null;
    [SerializeField] private CompositionSequence m_animInflationOfTheBall       = null;
    [SerializeField] private CompositionSequence m_animLeverDown                = null;
    [SerializeField] private CompositionSequence m_animTrolleyOut               = null;
    [SerializeField] private CompositionSequence m_animTrolleyStopped            = null;
    [SerializeField] private CompositionSequence m_animationRoborBack           = null;
    [SerializeField] private CompositionSequence m_animationRobotForwad         = null;
    [SerializeField] private CompositionSequence m_animationPump                = null;
    [SerializeField] private CompositionSequence m_animationLadder              = null;
    
    public override void Awake()
    {
        base.Awake();

        m_animApplyingSheetMetal.StopAndHide();
        // These sequences are stopped but left visible, so they show their resting frames. The
        // trolley, sheet metal and robot sequences are hidden until used.
        m_animInflationOfTheBall.Stop();
        m_animLeverDown.Stop();
        m_animTrolleyOut.StopAndHide();
        m_animTrolleyStopped.StopAndHide();
        m_animationPump.Stop();
        m_layerPump1.Hide();
        m_layerPump2.Hide();
        m_animationLadder.Stop();

        // These zoom links are always created, but whether they are visible is decided later in
        // ValidateLayers.
        CreateZoomLink(m_zoneZoomHose, LVL_Z_HOSE);
        CreateZoomLink(m_zoneZoomIsland, LVL_Z_ISLAND);
        CreateZoomLink(m_zoneZoomLadder, LVL_Z_LADDER);
        CreateZoomLink(m_zoneZoomPump, LVL_Z_PUMP);
        CreateZoomLink(m_zoneZoomWindow, LVL_Z_WINDOW);
        CreateLevelLink(m_portalPipe, LVL_30_PIPE, Cursor.Type.MoveLeft);
        m_animationRoborBack.StopAndHide();
        m_animationRobotForwad.StopAndHide();
    }

    public override void Start()
    {
        base.Start();

        AudioSystem.PlayInternoise(S_INTERNOISE);
        AudioSystem.StopMusic();

        // Two entries are registered for the hint system. The robot zone is keyed to the ladder
        // flag. The lever uses "29_lever_ready_to_hint", which is turned on when the sheet metal
        // goes in and off when the lever is pulled with it in place.
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneApplyRobot.name,GS_LADDER_DROPPED_DOWN);
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneTriggerLever.name, "29_lever_ready_to_hint" , true);

        // The intro movie is gated on SetIfNot for the first-visit flag. The capsule sound runs
        // alongside it and is stopped in the movie's onFinish, together with the first-visit tip.
        if (GameState.SetIfNot(GS_FIRST_VISIT_MOVIE_PLAYED, true))
        {
            PlaySound("27/capsule_sfx");
            Movie m = PlayMovie(M_FIRST_VISIT, MT_FIRST_VISIT);
            m.onFinish += () =>
            {
                ShowTip(TIP_FIRST_VISIT);
                StopSound("27/capsule_sfx");
            };

        }

        ShowTipOnClick(m_zoneTipBalloons, "29_balloons");

        Profiles.current.journal.AddPage("Chapter_04/Story_04_05");

        // This click handler is added next to the robot task. It shows a tip whenever the robot
        // assistant's state is Deactive.
        m_zoneApplyRobot.onMouseClick += (a) =>
        {
            if (RobotAssistant.state == RobotAssistant.State.Deactive)
            {
                ShowTip(TIP_CLICK_ON_LADDER);
            }
        };
        m_zoneApplyRobot.cursor = Cursor.Type.PunishIn;

        AddRobotTriggerTask(m_zoneApplyRobot,
            (task) =>
            {
                if (!task.complete)
                {
                    // The ladder flag controls what ValidateLayers shows: it hides the robot zone
                    // and enables the ladder and window zooms.
                    GameState.Set(GS_LADDER_DROPPED_DOWN, true);
                    PlaySound(S_LADDER_DOWN);
                    m_animationLadder.onFinish += (anim) => 
                    { 
                        // The rope that held the ladder fades out only after the drop finishes.
                        m_layerBalloonRope.FadeOutAndHide(); 
                    };
                    m_animationLadder.Play();
                }
                else
                {
                    // Rewinding with false and then true sets the ladder sequence without playing
                    // it. The rope is hidden at once.
                    m_animationLadder.Rewind(false);
                    m_animationLadder.Rewind(true);
                    m_layerBalloonRope.Hide();
                }
                
            },
            m_animationRobotForwad,
            m_animationRoborBack,
            ()=>
            {
                // This runs when the robot sets off: a sound plays and input is blocked during the
                // flight.
                PlaySound("06/fly_to_button");
                m_inputBlocker.Show();
            },
            ()=>
            {
                // This runs when the robot is back: input is released and layers are revalidated
                // so the new ladder state appears.
                m_inputBlocker.Hide();
                ValidateLayers();
            }, null);

        AddFindToolTask(T_CHISEL, m_layerSpatel.gameObject, m_zoneFindChisel,
            (task)=>
            {
                m_zoneFindChisel.Hide();
            });

        AddApplyToolTask(T_SHEET_METAL, m_zoneApplySheetMetal, (task) =>
        {
            m_zoneApplySheetMetal.Hide();

            if (!task.complete)
            {
                // Once the sheet metal covers the hole, the lever becomes hintable.
                GameState.Set("29_lever_ready_to_hint", true);
                PlaySound(S_STEEL); 
                m_animApplyingSheetMetal.ShowAndPlay(); 
            }
            else
            {
                m_animApplyingSheetMetal.Show();
                m_animApplyingSheetMetal.Rewind(true);
            }                    
        }, TIP_CLICK_ON_HOLE);
            
        m_zoneTriggerLever.cursor = Cursor.Type.HandAnimated;
        // The lever's outcome depends on whether the sheet metal has been used. With it, the
        // carriage stops once for good. Without it, the trolley runs out, the lever springs back,
        // and the player is told to cover the hole first.
        m_zoneTriggerLever.onMouseClick = (a) =>
        {
            if (Tools.AlreadyBeenUsed(T_SHEET_METAL))
            {
                GameState.Set("29_lever_ready_to_hint", false);
                // SetIfNot gates the carriage stop. When the lever zone is clicked again, this
                // branch only turns the hint flag off.
                if (GameState.SetIfNot(GS_CARRIAGE_ALREADY_STOPPED, true))
                {                
                    PlaySound(S_LEVER);
                    m_animLeverDown.onFinish = (CompositionSequence lever) =>
                    {
                        PlaySound(S_TROLLEY);
                        // The trolley stop is chained after the lever-down animation. When it
                        // finishes, a tip is shown and ValidateLayers runs, which hides the lever
                        // zone and can show the robot zone.
                        m_animTrolleyStopped.onFinish = (anim) =>
                        {
                            ShowTip("29_trolley_stop");
                            ValidateLayers();
                            RobotAssistant.ShowBackLightIfNeeded(this);
                        };
                        // The sheet metal sequence is hidden when the stopped trolley appears.
                        m_animApplyingSheetMetal.Hide();
                        m_animTrolleyStopped.ShowAndPlay();
                    };
                    m_animLeverDown.Play();
                }

            }
            else
            {
                PlaySound(S_LEVER);
                // The lever and hole zones are hidden while the failed run plays, so neither can
                // be clicked mid-animation.
                m_zoneTriggerLever.Hide();
                m_zoneApplySheetMetal.Hide();
                m_animLeverDown.onFinish = (CompositionSequence lever) =>
                {
                    PlaySound(S_TROLLEY_OUT);
                    m_animTrolleyOut.onFinish += (anim) => 
                    {
                        // lever is m_animLeverDown. Its onFinish is replaced so that playing it
                        // backwards restores both zones instead of starting the trolley again.
                        lever.onFinish = (anim2) => 
                        {
                            m_zoneTriggerLever.Show();
                            m_zoneApplySheetMetal.Show();
                        };
                        lever.PlayBackwards();
                        ShowTip(TIP_CLICK_ON_LEAVER); 
                    };
                    m_animTrolleyOut.ShowAndPlay();
                };
                m_animLeverDown.Play();
            }
        };
        
        ValidateLayers();
        RobotAssistant.ShowBackLightIfNeeded(this);

    }

    override public void OnZoomClose(ZoomScene zoom)
    {
        // Zoom scenes change shared flags and tools, so the layers are rebuilt every time one
        // closes.
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    private void ValidateLayers()
    {
        // The cover and the pump on the island only ever get hidden here. The pump also needs the
        // bellows to have been found inside the box zoom.
        if (GameState.Has(GS_BOX_OPEN))
        {
            m_layerCover.Hide();
            if (GameState.Has(GS_BELLOWS_ON_ISLAND_FOUND)) 
            {
                m_layerPump.Hide();
            }
        }

        if (Tools.Have(T_CROWBAR))
        {
            m_layerScrap.Hide();
        }

        // The pump animation and its sound start on every call while GS_PUMP_IN_WORK is set.
        if (GameState.Has(GS_PUMP_IN_WORK))
        {
            m_animationPump.ShowAndPlay();
            PlaySound(S_POMP_IDLE, true);
        }

        // The robot zone is shown only between the two steps. For example, once the sheet metal is
        // used and the ladder is still up it is shown, and once the robot task sets the ladder
        // flag it is hidden again.
        if (Tools.AlreadyBeenUsed(T_SHEET_METAL) && !GameState.Has(GS_LADDER_DROPPED_DOWN))
        {
            m_zoneApplyRobot.Show();
        }
        else
        {
            m_zoneApplyRobot.Hide();
        }

        // With the carriage already stopped, both the trolley and the lever are rewound with true
        // instead of played, and the lever can no longer be clicked.
        if (GameState.Has(GS_CARRIAGE_ALREADY_STOPPED))
        {
            m_animTrolleyStopped.Show();
            m_animTrolleyStopped.Rewind(true);
            m_animLeverDown.Rewind(true);
            m_zoneTriggerLever.Hide();
        }
        else
        {
            m_zoneTriggerLever.Show();
        }

        // Each zoom link checks a "_disabled" key named after its zoom level. When that key is
        // present, the link stays hidden even if its condition is met.
        if (Tools.AlreadyBeenUsed(T_SHEET_METAL) && !GameState.Has("29_zoom_hose_disabled"))
        {
            m_zoneZoomHose.Show();
        }
        else
        {
            m_zoneZoomHose.Hide();
        }

        if (Tools.AlreadyBeenUsed(T_BALLOON))
        {
            m_layerBalloon.Show();
        }
        else
        {
            m_layerBalloon.Hide();
        }
             
        if (GameState.Has(GS_BALLOON_ALREADY_OPENED))
        {
            // The first time the balloon is found open, the inflation plays and the island zoom
            // appears only when it ends. Later calls rewind it with true and show the link at
            // once.
            if (GameState.SetIfNot(GS_BALL_ANIM_ALREADY_PLAYED, true))
            {
                m_zoneTipBalloons.Hide();
                PlaySound(S_BALL);
                m_animInflationOfTheBall.onFinish = (anim) =>
                {
                    m_zoneZoomIsland.Show();
                };
                m_animInflationOfTheBall.Play();
            }
            else
            {
                m_zoneTipBalloons.Hide();
                m_animInflationOfTheBall.Rewind(true);
                m_zoneZoomIsland.Show();
            }
        }

        // This check runs after the block above and hides the island link again if the box zoom is
        // disabled. The onFinish show at 621 fires later, so it does not go through this check.
        if ((!GameState.Has(GS_BALLOON_ALREADY_OPENED) || GameState.Has("29_zoom_box_disabled")))
        {
            m_zoneZoomIsland.Hide();
        }

        if (GameState.Has(GS_LADDER_DROPPED_DOWN) && !GameState.Has("29_zoom_ladder_disabled"))
        {
            m_zoneZoomLadder.Show();
        }
        else
        {
            m_zoneZoomLadder.Hide();
        }

        // The balloon on the wall is shown whenever the balloon is not in the inventory.
        if (Tools.Have(T_BALLOON))
        {
            m_layerBalloonOnTheWall.Hide();
        }
        else
        {
            m_layerBalloonOnTheWall.Show();
        }

        if (Tools.AlreadyBeenUsed(T_BELLOWS))
        {
            m_layerPump1.Show();
            m_layerPump2.Show();
        }
        else
        {
            m_layerPump1.Hide();
            m_layerPump2.Hide();
        }

        if (GameState.Has(GS_LADDER_DROPPED_DOWN) && !GameState.Has("29_zoom_window_disabled"))
        {
            m_zoneZoomWindow.Show();
        }
        else
        {
            m_zoneZoomWindow.Hide();
        }

        if (GameState.Has(GS_POMP_ON_WINDOW_FOUND))
        {
            m_layerPumpOnLadder.Hide();
        }
    }
}
