/*
 * A round grid zoom where the full gas burner burns through the grid, then the robot assistant is
 * sent through. A new burn sets GS_HATCH_OPEN and the mini-quest flag, plays the burn and then the
 * hot animation, and reveals the robot zone. Clicking that zone sends the robot only while it is
 * active, clearing the mini-quest flag and closing the zoom at once.
 */
using UnityEngine;

public class Scene_10_zoom_round_grid: ZoomSceneRound {

    private const string GS_HATCH_OPEN = "10_hatch_open";
    private const string GS_ROBOT_RUN = "10_robot_run";
    
    private const string T_GAS_BURNER = "06_full_gas_burner";

    private const string S_BURNER = "10/burner";

    private const string TIP_BURN_GRID = "10_burn_grid";
    private const string TIP_MOVE_JIM = "10_move_jimm";

    [SerializeField]
    private ActiveZone          m_zoneApplyFire;
    [SerializeField]
    private ActiveZone          m_zoneApplyRobot;
    [SerializeField]
    private ActiveZone          m_zoneRobot;
    [SerializeField]
    private CompositionSequence m_animationBurn;
    [SerializeField]
    private CompositionSequence m_animationHot;

    override public void Awake() {
        base.Awake();

        m_zoneApplyRobot.Hide();
        m_animationBurn.Stop();
        m_zoneRobot.Hide();
    }

    override public void Start() {
        base.Start();

        // The hint system ties this zoom and the robot zone's name to
        // "10_apply_robot_zone_visible". That flag is set true on a new burn and false when the
        // robot is sent.
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneApplyRobot.name, "10_apply_robot_zone_visible");
        AddApplyToolTask(T_GAS_BURNER, m_zoneApplyFire, task => {
            m_zoneApplyFire.Hide();
            m_zoneRobot.Show();
            if (!task.complete) {
                GameState.Set("10_apply_robot_zone_visible", true);
                PlaySound(S_BURNER);
                GameState.Set(GS_HATCH_OPEN, true);
                m_animationBurn.ShowAndPlay();
                m_animationBurn.onFinish = (sequence) => {
                    m_animationBurn.StopAndHide();
                    m_animationHot.ShowAndPlay();
                    m_zoneApplyRobot.Show();
                    RobotAssistant.ShowBackLightIfNeeded(this);
                };
            } else {
                // On the already-complete path the hot animation is stopped and hidden, whereas
                // the live path leaves it playing.
                m_animationHot.StopAndHide();
                m_zoneApplyRobot.Show();
                m_animationBurn.StopAndHide();
            }
        }, TIP_BURN_GRID, false);

        // With the robot Active the click sends it and closes the zoom. With it Deactive a tip is
        // shown. Any other state ignores the click.
        m_zoneApplyRobot.cursor = Cursor.Type.PunishIn;
        m_zoneApplyRobot.onMouseClick = responder => {
            if (RobotAssistant.state == RobotAssistant.State.Active) {
                GameState.Set("10_apply_robot_zone_visible", false);
                GameState.Set(GS_ROBOT_RUN, true);
                CloseAt(0f);
            } else if (RobotAssistant.state == RobotAssistant.State.Deactive) {
                ShowTip(TIP_MOVE_JIM);
            }
        };

        AddRobotTriggerTask(m_zoneRobot);

        // Called again after the tasks are registered, so the backlight reflects the state those
        // tasks have restored.
        RobotAssistant.ShowBackLightIfNeeded(this);
    }
}
