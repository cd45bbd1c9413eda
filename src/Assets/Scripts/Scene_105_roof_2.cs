/*
 * Drives the main rooftop scene. It links portals and close-ups, plays the intro movie and the
 * robot, handles the slingshot on the statue, and rebuilds the rooftop from game-state flags
 * written by the close-ups. Start wires the intro movie, the statue click and the slingshot task,
 * then calls ValidateLayers. OnZoomClose calls ValidateLayers again, so a flag set inside a
 * close-up shows up as soon as it closes, such as the button press from the legs close-up or the
 * hook drop from the hook close-up. Several ValidateLayers branches use GameState.SetIfNot to
 * choose between playing a transition and jumping straight to its end state.
 */
using System;
using UnityEngine;

public class Scene_105_roof_2 : QuestScene
{
    private const string GS_PIGEON_GO_AWAY = "105_pigeon_go_away";
    private const string GS_BUTTON_PRESSED = "105_zoom_legs_button_pressed";
    private const string GS_BUTTON_APPLAYED = "105_zoom_legs_button_applayed";
    private const string GS_HOOK_DOWN = "105_hook_down";
    private const string GS_BRIDGE_DOWN = "105_bridge_down";
    private const string GS_ZOOM_LADDER_COMPLETE = "105_zoom_ladder_complete";
    private const string GS_VANE_FALLED = "105_vane_falled";
    private const string GS_ARROW_PICKED = "105_arrow_picked";
    private const string GS_PIN_PICKED = "105_pin_picked";
    private const string GS_MOVIE_SHOWED = "105_movie_showed";
    private const string GS_105_ANIM_PIGEON_PLAYED = "105_anim_pigeon_played";

    private const string LVL_Z_ARROW = "105_zoom_arrow";
    private const string LVL_Z_LEGS = "105_zoom_legs";
    private const string LVL_Z_LADDER = "105_zoom_ladder";
    private const string LVL_Z_HOOK = "105_zoom_hook";
    private const string LVL_Z_PIGEON = "105_zoom_pigeon";
    private const string LVL_Z_MINOTAUR = "105_zoom_minotaur";
    private const string LVL_106_TOWER = "106_tower_inside";
    private const string LVL_104_ROOF_FIRST = "104_roof_first";

    private const string T_SLINGSHOT = "105_slingshot";
    private const string T_HORN = "104_horn";
    private const string T_RING = "105_ring";

    private const string TIP_SLINGSHOT = "105_click_on_statue";
    private const string TIP_ROBOT = "105_click_on_robot";
    private const string TIP_ON_FIRST_MOVIE_PLAYED = "105_on_first_movie_played";
    private const string TIP_ON_SLINGSHOT_APPLYING = "105_on_slingshot_applying";
    private const string TIP_ROBOT_FALL = "105_robot_fall";
    private const string TIP_FLUGER_FALL = "105_on_fluger_fall";

    private const string M_ON_LOAD = "105_robot";
    private const float MT_ON_LOAD = 16f;

    private const string S_MAIN_BRIDGE = "105/105_main_bridge";
    private const string S_MAIN_BRONELOM_FALL = "105/105_main_bronelom_fall";
    private const string S_MAIN_BRONELOM_IDLE = "105/105_main_bronelom_idle";
    private const string S_MAIN_FLUGER = "105/105_main_fluger";
    private const string S_INTERNOISE = "105/105_main_internoise";
    private const string S_MAIN_PIGEON = "105/105_main_pigeon";
    private const string S_MAIN_PROPELLER_IDLE = "105/105_main_propeller_idle";
    private const string S_MAIN_PROPELLER_START = "105/105_main_propeller_start";
    private const string S_MAIN_SLINGSHOT = "105/105_main_slingshot";
    private const string S_STATUE = "105/105_head_gargoyle";

    [SerializeField] private ActiveZone m_portalBack;
    [SerializeField] private ActiveZone m_portalForwad;
    [SerializeField] private ActiveZone m_zoneApplySlingshot;
    [SerializeField] private ActiveZone m_zoneZoomArrow;
    [SerializeField] private ActiveZone m_zoneZoomHook;
    [SerializeField] private ActiveZone m_zoneZoomLadder;
    [SerializeField] private ActiveZone m_zoneZoomLegs;
    [SerializeField] private ActiveZone m_zoneZoomMinotaur;
    [SerializeField] private ActiveZone m_zoneZoomPigeon;

    [SerializeField] private ActiveZone m_zoneTipRobot;

    [SerializeField] private GameContainer m_layerWeatherVaneFall;
    [SerializeField] private Sprite m_layerButton;
    [SerializeField] private Sprite m_layerArrow;
    [SerializeField] private Sprite m_layerPic;
    [SerializeField] private Sprite m_layerPigeon;
    [SerializeField] private Sprite m_layerBullHornLeft;
    [SerializeField] private Sprite m_layerBullHornRight;
    [SerializeField] private Sprite m_layerBullRing;
    [SerializeField] private CompositionSequence m_animationPropellerIdle;
    [SerializeField] private CompositionSequence m_animationPropellerStart;
    [SerializeField] private CompositionSequence m_animationWeatherVaneFalling;
    [SerializeField] private CompositionSequence m_animationWeatherVaneIdleAfterFall;
    [SerializeField] private CompositionSequence m_animationWeatherVaneIdleBeforeFall;
    [SerializeField] private CompositionSequence m_animationHead;
    [SerializeField] private CompositionSequence m_animationBridgeDown;
    [SerializeField] private CompositionSequence m_animationBridgeIdleDown;
    [SerializeField] private CompositionSequence m_animationBridgeIdleUp;
    [SerializeField] private CompositionSequence m_animBronelomIdle;
    [SerializeField] private CompositionSequence m_animPigeon;
    [SerializeField] private CompositionSequence m_animSlingshot;

    

    /// <summary>
    /// Hides or stops the layers and animations that depend on progress; ValidateLayers later shows
    /// the ones the flags call for.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        CreateLevelLink(m_portalForwad, LVL_106_TOWER, Cursor.Type.MoveUp);
        CreateLevelLink(m_portalBack, LVL_104_ROOF_FIRST, Cursor.Type.MoveDown, true);

        CreateZoomLink(m_zoneZoomLegs, LVL_Z_LEGS);
        CreateZoomLink(m_zoneZoomArrow, LVL_Z_ARROW);
        CreateZoomLink(m_zoneZoomLadder, LVL_Z_LADDER);
        CreateZoomLink(m_zoneZoomHook, LVL_Z_HOOK);
        CreateZoomLink(m_zoneZoomPigeon, LVL_Z_PIGEON);
        CreateZoomLink(m_zoneZoomMinotaur, LVL_Z_MINOTAUR);
        m_layerWeatherVaneFall.Hide();

        m_animationPropellerStart.Stop();
        m_animationPropellerIdle.StopAndHide();
        m_animationWeatherVaneFalling.StopAndHide();
        m_animationWeatherVaneIdleAfterFall.StopAndHide();

        m_animationBridgeDown.StopAndHide();
        m_animationBridgeIdleDown.StopAndHide();

        m_animationHead.Stop();

        m_layerButton.Hide();
        m_zoneZoomArrow.Hide();
        m_zoneZoomLadder.Hide();
        // The forward portal stays hidden until the bridge is down.
        m_portalForwad.Hide();

        m_animBronelomIdle.StopAndHide();
        m_animPigeon.Stop();
        m_animSlingshot.StopAndHide();
        m_layerBullHornLeft.Hide();
        m_layerBullHornRight.Hide();
        m_layerBullRing.Show(); 
    }

    public override void Start()
    {
        base.Start();
        AudioSystem.PlayInternoise(S_INTERNOISE);
        AudioSystem.PlayMusic("episode_4");

        
        Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_11");

        ShowTipOnClick(m_zoneTipRobot, TIP_ROBOT);

        // When SetIfNot returns true, the intro movie waits for a first click on the input
        // blocker; otherwise the robot idle loop and its sound start at once.
        if (GameState.SetIfNot(GS_MOVIE_SHOWED, true))
        {
            m_inputBlocker.Show();

            m_inputBlocker.onMouseClick += delegate (MouseResponder responder)
            {
                m_inputBlocker.Hide();
                // Assigning null removes every handler on the blocker, so this handler runs once
                // and later uses of m_inputBlocker do not replay the movie.
                m_inputBlocker.onMouseClick = null;

                PlaySound("105/105_on_first_video", false);

                Movie movie = PlayMovie(M_ON_LOAD, MT_ON_LOAD);
                // The looping robot sound is held back until the movie ends, when the first-video
                // sound is also stopped.
                movie.onFinish += delegate ()
                {
                    ShowTip(TIP_ON_FIRST_MOVIE_PLAYED);
                    PlaySound(S_MAIN_BRONELOM_IDLE, true);
                    StopSound("105/105_on_first_video");
                };

                // The same rewind-and-play steps as the else branch, started in the same click as
                // the movie.
                m_animBronelomIdle.Rewind(true);
                m_animBronelomIdle.Rewind(false);
                m_animBronelomIdle.ShowAndPlay();
            };
        }
        else
        {
            m_animBronelomIdle.Rewind(true);
            m_animBronelomIdle.Rewind(false);
            m_animBronelomIdle.ShowAndPlay();
            PlaySound(S_MAIN_BRONELOM_IDLE, true);
        }

        // Clicking the statue with no tool in hand plays the head animation and sound; the zone
        // hides until the animation ends so repeated clicks cannot restart it.
        m_zoneApplySlingshot.onMouseClick += delegate (MouseResponder a)
        {
            if (InventoryPanel.instance.activeTool == null)
            {
                m_zoneApplySlingshot.Hide();
                m_animationHead.onFinish += delegate (CompositionSequence anim)
                {
                    m_zoneApplySlingshot.Show();
                };
                m_animationHead.Play();
                PlaySound(S_STATUE);
            }
        };

        // With task.complete false, this callback speeds up the robot idle and lets it run out
        // into the fall sequence. Otherwise it hides the robot, slingshot and head layers and
        // shows the ladder close-up zone, unless that close-up has already been completed.
        AddApplyToolTask(T_SLINGSHOT, m_zoneApplySlingshot, delegate(Task task)
        {
            m_zoneApplySlingshot.Hide();
            m_zoneTipRobot.Hide();
			
            if (task.complete == false)
            {
                ShowTip(TIP_ON_SLINGSHOT_APPLYING);
                // Making the idle non-cyclic at speed 1.6 lets it reach an end sooner, which fires
                // the onFinish that PlayRobotFalling subscribes to next.
                m_animBronelomIdle.cyclic = false;
                m_animBronelomIdle.speed = 1.6f;
                m_animBronelomIdle.m_speedDefined = true;
                PlayRobotFalling();
            }
            else
            {
                StopSound(S_MAIN_BRONELOM_IDLE);
                m_animBronelomIdle.Hide();
                m_animSlingshot.Hide();
                m_animationHead.Hide();
                if (GameState.Has(GS_ZOOM_LADDER_COMPLETE) == false)
                {
                    m_zoneZoomLadder.Show();
                }
			
            }
        }, TIP_SLINGSHOT);
        ValidateLayers();
    }

    /// <summary>
    /// Queues the robot fall behind the end of the current idle pass. When that pass finishes, the
    /// robot is hidden after a 0.1 timer, the statue head is hidden, and the slingshot animation
    /// and sounds play. After a 2.0 timer, the idle loop sound stops and the ladder close-up zone
    /// appears.
    /// </summary>
    private void PlayRobotFalling()
    {
        m_animBronelomIdle.onFinish += delegate (CompositionSequence anim)
        {
            AddTimer(0.1f, delegate(Timer t)
            {
                m_animBronelomIdle.Hide();
            });
            m_animationHead.Hide();
            PlaySound("105/slingshot");
            m_animSlingshot.ShowAndPlay();
            PlaySound(S_MAIN_SLINGSHOT);
            PlaySoundAt(S_MAIN_BRONELOM_FALL, 1.8f);
            AddTimer(2.0f, delegate(Timer t)
            {
                StopSound(S_MAIN_BRONELOM_IDLE);
                m_zoneZoomLadder.Show();
            });
        };
    }

    /// <summary>
    /// Syncs the rooftop again each time a close-up closes, so changes made inside it take effect
    /// here.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    /// <summary>
    /// Applies the progress flags to the rooftop in a fixed order: button, propeller and vane,
    /// arrow and pin, hook and bridge, pigeon, then the bull's ring and horns. Flags that gate a
    /// one-time animation are claimed with SetIfNot. The animation plays on the call where SetIfNot
    /// returns true, and any later call shows the end state directly.
    /// </summary>
    private void ValidateLayers()
    {
        if (GameState.Has(GS_BUTTON_APPLAYED))
        {
            m_layerButton.Show();
        }

        // GS_BUTTON_PRESSED is set by the legs close-up when its button is pressed.
        if (GameState.Has(GS_BUTTON_PRESSED))
        {
            if (GameState.SetIfNot(GS_VANE_FALLED, true))
            {
                m_animationPropellerStart.Play();
                PlaySound(S_MAIN_PROPELLER_START);
                // The chain runs in order: the propeller start finishes, then the idle propeller
                // loops and the vane falls; when the fall ends the vane lies on the roof and the
                // arrow close-up zone appears.
                m_animationPropellerStart.onFinish += delegate (CompositionSequence sequence)
                {
                    PlaySound(S_MAIN_PROPELLER_IDLE, true);
                    m_animationPropellerStart.StopAndHide();
                    m_animationPropellerIdle.ShowAndPlay();
                    m_animationWeatherVaneIdleBeforeFall.StopAndHide();
                    m_animationWeatherVaneFalling.ShowAndPlay();
                    PlaySound(S_MAIN_FLUGER);
                    m_animationWeatherVaneFalling.onFinish += delegate (CompositionSequence compositionSequence)
                    {
                        ShowTip(TIP_FLUGER_FALL);
                        m_animationWeatherVaneFalling.StopAndHide();
                        m_layerWeatherVaneFall.Show();
                        m_animationWeatherVaneIdleAfterFall.ShowAndPlay();
                        m_zoneZoomArrow.Show();
                    };
                };

            }
            else
            {
                m_animationPropellerStart.StopAndHide();
                m_animationPropellerIdle.ShowAndPlay();
                PlaySound(S_MAIN_PROPELLER_IDLE, true);
                m_layerWeatherVaneFall.Show();
                m_animationWeatherVaneIdleAfterFall.ShowAndPlay();
                m_animationWeatherVaneIdleBeforeFall.StopAndHide();
                m_animationWeatherVaneFalling.StopAndHide();
                // The arrow close-up stays reachable until both the arrow and the pin inside it
                // are picked; for example, with the arrow taken but not the pin, the zone is still
                // shown.
                if (!GameState.Has(GS_ARROW_PICKED) || !GameState.Has(GS_PIN_PICKED))
                {
                    m_zoneZoomArrow.Show();
                }
            }
        }

        if (GameState.Has(GS_ARROW_PICKED))
        {
            m_layerArrow.Hide();
        }

        if (GameState.Has(GS_PIN_PICKED))
        {
            m_layerPic.Hide();
        }

        // GS_HOOK_DOWN comes from the hook close-up; on the SetIfNot branch the bridge lowers with
        // sound, and the forward portal opens only after that animation ends.
        if (GameState.Has(GS_HOOK_DOWN))
        {
            if (GameState.SetIfNot(GS_BRIDGE_DOWN, true))
            {
                m_animationBridgeIdleUp.StopAndHide();
                m_animationBridgeDown.ShowAndPlay();
                PlaySound(S_MAIN_BRIDGE);
                m_animationBridgeDown.onFinish += delegate (CompositionSequence sequence)
                {
                    m_animationBridgeDown.StopAndHide();
                    m_animationBridgeIdleDown.ShowAndPlay();
                    m_portalForwad.Show();
                }; 
            }
            else
            {
                m_animationBridgeIdleUp.StopAndHide();
                m_animationBridgeIdleDown.ShowAndPlay();
                m_portalForwad.Show();
            }
        }

        if (GameState.Has(GS_PIGEON_GO_AWAY))
        {
            m_layerPigeon.Hide();
        }

        // The bull layers follow the inventory: the ring shows while the ring tool is not held,
        // and both horns show once the horn tool has been used.
        m_layerBullRing.visible = !Tools.Have(T_RING);
        m_layerBullHornLeft.visible = Tools.AlreadyBeenUsed(T_HORN);
        m_layerBullHornRight.visible = Tools.AlreadyBeenUsed(T_HORN);

        if (GameState.Has(GS_PIGEON_GO_AWAY))
        {
            // On the SetIfNot branch the pigeon animation plays and the pigeon close-up opens when
            // it ends; otherwise the pigeon animation is just hidden.
            if (GameState.SetIfNot(GS_105_ANIM_PIGEON_PLAYED, true))
            {
                m_animPigeon.onFinish += delegate (CompositionSequence anim)
                {
                    OpenZoom(m_zoneZoomPigeon);
                };
                m_animPigeon.Play();
                PlaySound(S_MAIN_PIGEON);
                PlaySound("105/pigeon_go_away");

            }
            else
            {

                m_animPigeon.Hide();
            }
        }
    }
}
