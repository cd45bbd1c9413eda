/*
 * Drives the tower interior room, its links to three zooms and two levels, and a machine puzzle.
 * The spring is applied first, then the ball. Closing the door zoom with its switch on then plays
 * one of two endings. If both tools were used, a gear movie opens the dungeon portal and the hole
 * zoom. Otherwise a failed-gear animation plays and the door zoom reopens. ValidateLayers rebuilds
 * layer and zone visibility from tool use and GameState flags. It runs at the end of Start and
 * after every zoom closes, so changes made inside zooms show here.
 */
using System;
using UnityEngine;

public class Scene_106_tower_inside : QuestScene
{
    private const string LVL_107_DUNGEON = "107_dungeon";
    private const string LVL_105_ROOF_2 = "105_roof_2";
    private const string LVL_Z_DOOR = "106_zoom_door";
    private const string LVL_Z_MECHANISM = "106_zoom_mechanism";
    private const string LVL_Z_HOLE = "106_zoom_hole";

    private const string T_BALL = "106_ball";
    private const string T_SPRING = "106_spring";
    private const string T_ACID = "106_acid";
    private const string T_ARROW = "105_arrow";

    private const string TIP_SPRING = "106_click_on_tesla_machine";
    /// <summary>
    /// Uses the same tip key as TIP_SPRING, so both apply zones show the same tip.
    /// </summary>
    private const string TIP_BALL = "106_click_on_tesla_machine";
    private const string TIP_PORTAL = "106_click_on_door_if_ladder_not_opened";
    private const string TIP_ON_FIRST_VISIT = "106_on_first_visit";
    private const string TIP_WRONG_TOOL = "106_on_wrong_tool";
    private const string TIP_ON_BALL_APPLYED = "106_on_ball_applyed";
    private const string TIP_ON_GEAR_UP = "106_on_gear_up";
    private const string TIP_CLICK_ON_GEAR = "106_click_on_gear";

    private const string GS_106_TESLA_TOWERS_ANIM_PLAYED = "106_tesla_towers_anim_played";
    /// <summary>
    /// This exact key string must match the one written wherever the hole is opened.
    /// </summary>
    private const string GS_106_ZOOM_HOLE_HOLE_OPENED = "106_zoom_hole_hile_opened";
    private const string GS_106_MOVIE_WITH_TESLA_MACHINE_PLAYED = "106_movie_with_tesla_machine_played";

    private const string M_TESLA = "106_tesla_applying";
    /// <summary>
    /// Length passed to PlayMovie along with M_TESLA.
    /// </summary>
    private const float MT_TESLA = 6;

    private const string S_MAIN_GEAR_WRONG = "106/106_main_gear_wrong";
    private const string S_MAIN_IDLE = "106/106_main_idle";
    private const string S_GEAR = "106/106_gear";
    
    [SerializeField]
    private ActiveZone m_portalBack;
    [SerializeField]
    private ActiveZone m_portalDungeon;
    [SerializeField]
    private ActiveZone m_zoneApplyBall;
    [SerializeField]
    private ActiveZone m_zoneApplySpring;
    [SerializeField]
    private ActiveZone m_zoneZoomDoor;
    [SerializeField]
    private ActiveZone m_zoneZoomMechanism;
    [SerializeField]
    private ActiveZone m_zoneZoomHole;
    [SerializeField]
    private ActiveZone m_zoneTipPortal;
    [SerializeField]
    private ActiveZone m_zoneTipGear;
    [SerializeField]
    private Sprite m_layerAllGears;
    [SerializeField]
    private Sprite m_layerBall;
    [SerializeField]
    private Sprite m_layerDoorOpened;
    [SerializeField]
    private Sprite m_layerSpring;
    [SerializeField]
    private Sprite m_layerGear;
    [SerializeField]
    private Sprite m_layerGearShadow;
    [SerializeField]
    private Sprite m_layerStairsBad;
    [SerializeField]
    private Sprite m_layerStairsNormal;
    [SerializeField]
    private Sprite m_layerAcid;
    [SerializeField]
    private Sprite m_layerCoverClosed;
    [SerializeField]
    private Sprite m_layerCoverOpened;
    [SerializeField]
    private Sprite m_layerHandleDown;
    [SerializeField]
    private Sprite m_layerHandleUp;
    [SerializeField]
    private Sprite m_layerLamps;
    [SerializeField]
    private Sprite m_layerButtons;
    [SerializeField]
    private Sprite m_layerButtonsOpened;
    [SerializeField]
    private Sprite m_layerHoleOpened;
    [SerializeField]
    private Sprite m_layerHoleCover;
    [SerializeField]
    private CompositionSequence m_animApplyBall;
    [SerializeField]
    private CompositionSequence m_animApplySpring;
    [SerializeField]
    private CompositionSequence m_animTeslaTowers;

    [SerializeField]
    private CompositionSequence m_animSpider1;
    [SerializeField]
    private CompositionSequence m_animSpider2;
    [SerializeField]
    private CompositionSequence m_animSpider3;
    
    public override void Awake()
    {
        base.Awake();

        CreateZoomLink(m_zoneZoomDoor, LVL_Z_DOOR);
        CreateZoomLink(m_zoneZoomMechanism, LVL_Z_MECHANISM);
        CreateZoomLink(m_zoneZoomHole, LVL_Z_HOLE);
        CreateLevelLink(m_portalBack, LVL_105_ROOF_2, Cursor.Type.MoveDown, true);
        CreateLevelLink(m_portalDungeon, LVL_107_DUNGEON, Cursor.Type.MoveUp);

        // Defaults for an unsolved room. ValidateLayers at the end of Start then adjusts them to
        // the saved state.
        m_zoneZoomHole.Hide();
        m_portalDungeon.Hide();
        m_animApplySpring.Stop();
        m_animApplyBall.Stop();
        m_animTeslaTowers.StopAndHide();
        m_layerBall.Hide();
        m_layerDoorOpened.Hide();
        m_layerHoleCover.Show();
        m_layerSpring.Hide();
        m_layerGear.Show();
        m_layerGearShadow.Show();
        m_layerStairsBad.Show();
        m_layerStairsNormal.Hide();
        m_layerAllGears.Hide();
    }

    public override void Start()
    {
        // Shows the first-visit tip 0.25 seconds after start, only when no "<scene name>_visited"
        // flag exists. The check runs before base.Start.
        if (!GameState.Has(name + "_visited"))
        {
            AddTimer(0.25f, delegate(Timer t)
            {
                ShowTip(TIP_ON_FIRST_VISIT);
            });
        }
        
        base.Start();
        AudioSystem.PlayInternoise(S_MAIN_IDLE);
        AudioSystem.PlayMusic("turma");
        ShowTipOnClick(m_zoneTipPortal, TIP_PORTAL);
        ShowTipOnClick(m_zoneTipGear, TIP_CLICK_ON_GEAR);
        PlayRandomAnimation(m_animSpider1);
        PlayRandomAnimation(m_animSpider2);
        PlayRandomAnimation(m_animSpider3);
        
        // On a fresh application the spring animation plays, and the spring layer and ball zone
        // appear when it finishes. On restore the animation is rewound and the same two are shown
        // at once.
        AddApplyToolTask(T_SPRING, m_zoneApplySpring, delegate(Task task)
        {
            m_zoneApplySpring.Hide();
            if (!task.complete)
            {
                // Whichever of spring and ball is applied second sets the lever hint flag. The
                // door zoom registers that flag for the switch hint.
                if (Tools.AlreadyBeenUsed(T_BALL))
                {
                    GameState.Set("106_lever_ready_to_hint", true);
                }
                // Subscribed before Play so the reveal waits for the animation's end.
                m_animApplySpring.onFinish += delegate(CompositionSequence anim)
                {
                    m_layerSpring.Show();
                    m_zoneApplyBall.Show();
                };
                m_animApplySpring.Play();
                PlaySound("106/106_apply_spring");
            }
            else
            {
                // Restore path: rewinds instead of playing, so no sound is heard and no delay
                // occurs.
                m_animApplySpring.Rewind(true);
                m_layerSpring.Show();
                m_zoneApplyBall.Show();
            }
        }, TIP_SPRING);
        
        AddApplyToolTask(T_BALL,  m_zoneApplyBall, delegate(Task task)
        {
            m_zoneApplyBall.Hide();
            if (!task.complete)
            {
                if (Tools.AlreadyBeenUsed(T_SPRING))
                {
                    GameState.Set("106_lever_ready_to_hint", true);
                }
                m_animApplyBall.onFinish += delegate(CompositionSequence anim)
                {
                    m_layerBall.Show();
                    m_zoneZoomDoor.Show();
                    // The door zoom zone becomes clickable only after the ball animation ends.
                    ShowTip(TIP_ON_BALL_APPLYED);
                };
                m_animApplyBall.Play();
                PlaySound("106/106_apply_ball");
            }
            else
            {
                m_animApplyBall.Rewind(true);
                m_layerBall.Show();
                m_zoneZoomDoor.Show();
            }
            
        }, TIP_BALL);

        // Clicking the spring zone with the ball as the active tool shows the wrong-tool tip. The
        // null check covers the case where no tool is selected.
        m_zoneApplySpring.onMouseClick += delegate(MouseResponder a)
        {
            if (GenericPanel<InventoryPanel>.instance.activeTool != null && GenericPanel<InventoryPanel>.instance.activeTool.name == T_BALL)
            {
                ShowTip(TIP_WRONG_TOOL);
            }
        };

        // Runs last, so saved flags override the Awake defaults and the task callbacks.
        ValidateLayers();
    }

    /// <summary>
    /// Refreshes all layers after any zoom closes. The machine check runs only for the door zoom
    /// and only while its switch is on.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        ValidateLayers();
        if (zoom.name == LVL_Z_DOOR && Scene_106_zoom_door.IsEnabled)
        {
            // Success requires both tools. The flags set here make later ValidateLayers calls keep
            // the solved layout: the handle stays down through "106_zoom_door_disabled" even after
            // the switch flag is cleared. The lever hint is cleared.
            if (Tools.AlreadyBeenUsed(T_BALL) && Tools.AlreadyBeenUsed(T_SPRING))
            {
                GameState.Set(GS_106_MOVIE_WITH_TESLA_MACHINE_PLAYED, true);
                m_zoneZoomDoor.Hide();
                GameState.Set("106_zoom_door_disabled", true);
                GameState.Set("106_lever_ready_to_hint", false);
                PlaySound(S_GEAR);
                // When the movie finishes, this shows the same solved layout as the ValidateLayers
                // branch, plus the gear tip. The hole zone is shown here without checking
                // "106_zoom_hole_disabled".
                Movie movie = PlayMovie(M_TESLA, MT_TESLA);
                movie.onFinish += delegate()
                {
                    StopSound(S_GEAR);
                    m_layerGear.Hide();
                    m_layerGearShadow.Hide();
                    m_layerStairsBad.Hide();
                    m_layerStairsNormal.Show();
                    m_portalDungeon.Show();
                    m_zoneTipPortal.Hide();
                    m_zoneZoomHole.Show();
                    m_layerAllGears.Show();
                    m_zoneTipGear.Hide();
                    ShowTip(TIP_ON_GEAR_UP);
                };
            }
            else
            {
                // Failure path: input is blocked while the towers animation plays and is released
                // in its onFinish.
                m_inputBlocker.Show();
                // Assigned with = rather than +=, so a repeated failure replaces this handler
                // instead of stacking copies. It ends by reopening the door zoom.
                m_animTeslaTowers.onFinish = delegate(CompositionSequence anim)
                {
                    m_animTeslaTowers.Rewind(false);
                    m_animTeslaTowers.Hide();
                    m_layerGear.Show();
                    m_layerGearShadow.Show();
                    StopSound(S_MAIN_GEAR_WRONG);
                    m_inputBlocker.Hide();
                    OpenZoom(m_zoneZoomDoor);
                };
                PlaySound(S_MAIN_GEAR_WRONG);
                m_animTeslaTowers.ShowAndPlay();
            }
        }
    }

    /// <summary>
    /// Derives visibility from state, so it can run any number of times. Example: spring used, ball
    /// unused, switch off. The spring zone is hidden and the ball zone shown, and the handle is up
    /// with the lamps off.
    /// </summary>
    public void ValidateLayers()
    {
        // The acid layer shows while the acid is not held.
        m_layerAcid.visible = !Tools.Have(T_ACID);
        m_layerCoverOpened.visible = Tools.AlreadyBeenUsed(T_ARROW);
        m_layerCoverClosed.visible = !m_layerCoverOpened.visible;
        // The handle is down while the switch is on or once the door zoom has been disabled.
        // Up-handle and lamps follow from that one value.
        m_layerHandleDown.visible = Scene_106_zoom_door.IsEnabled || GameState.Has("106_zoom_door_disabled");
        m_layerHandleUp.visible = !m_layerHandleDown.visible;
        m_layerLamps.visible = m_layerHandleDown.visible;
        // Both apply zones hide while the switch is on. The ball zone also needs the spring used
        // and the ball unused.
        m_zoneApplySpring.visible = !Scene_106_zoom_door.IsEnabled && !Tools.AlreadyBeenUsed(T_SPRING);
        m_zoneApplyBall.visible = !Tools.AlreadyBeenUsed(T_BALL) && Tools.AlreadyBeenUsed(T_SPRING) && !Scene_106_zoom_door.IsEnabled;
        // Solved layout after the tesla movie. It mirrors the movie's onFinish handler, except
        // that the hole zone follows the "106_zoom_hole_disabled" flag.
        if (GameState.Has(GS_106_MOVIE_WITH_TESLA_MACHINE_PLAYED))
        {
            m_layerGear.Hide();
            m_layerGearShadow.Hide();
            m_layerStairsBad.Hide();
            m_layerStairsNormal.Show();
            m_portalDungeon.Show();
            m_zoneTipPortal.Hide();
            // Hides the hole zone once the hole zoom has set its disabled flag.
            m_zoneZoomHole.visible = !GameState.Has("106_zoom_hole_disabled");
            m_layerAllGears.Show();
        }
        // One flag drives all four hole and button layers: covered before opening, opened after.
        m_layerHoleCover.visible = !GameState.Has(GS_106_ZOOM_HOLE_HOLE_OPENED);
        m_layerButtons.visible = !GameState.Has(GS_106_ZOOM_HOLE_HOLE_OPENED);
        m_layerHoleOpened.visible = GameState.Has(GS_106_ZOOM_HOLE_HOLE_OPENED);
        m_layerButtonsOpened.visible = GameState.Has(GS_106_ZOOM_HOLE_HOLE_OPENED);
        m_zoneTipGear.visible = !GameState.Has(GS_106_MOVIE_WITH_TESLA_MACHINE_PLAYED);
    }

    /// <summary>
    /// Loops without end: hide, wait a random 5 to 10, play, and on finish call itself again.
    /// </summary>
    private void PlayRandomAnimation(CompositionSequence anim)
    {
        anim.Hide();
        
        // The timer is attached to the animation itself, not to the scene.
        anim.AddTimer(Randomizer.Float(5, 10), delegate(Timer t) {
            anim.ShowAndPlay();
            // Assigned with =, so each round replaces the handler and none accumulate.
            anim.onFinish = delegate(CompositionSequence a) {
                PlayRandomAnimation(anim);
            };
        });
    }
}
