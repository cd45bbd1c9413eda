/*
 * Zoom view of the well. The player takes a cupped leaf, applies tree blood, and then sends the
 * robot back to the tree scene. Applying the blood sets "23_robot_ready_to_hint" and reveals the
 * robot zone. Clicking that zone with the robot active sets GS_ROBOT_RUN and closes the zoom, and
 * Scene_23_tree_inside reads the flag when the zoom closes.
 */
using System;
using UnityEngine;

public class Scene_23_zoom_well : ZoomSceneWide {
    // Game states
    private const string GS_ROBOT_RUN = "23_robot_run";

    // Tasks
    private const string T_CUPPED_LEAF = "23_cupped_leaf";
    private const string T_TREE_BLOOD = "24_tree_blood";
    private const string T_KEY_TO_THE_LARVAE = "23_key_to_the_larvae";

    // Levels
    private const string LVL_MG_LABIRINT = "23_mg_jim_labirinth";

    // Tips
    private const string TIP_BLOOD = "23_zoom_well_blood";

    // Declarations
    private const string S_APPLY_BLOOD = "23/apply_blood";
    
    [SerializeField] private ActiveZone m_zoneApplyRobot;
    [SerializeField] private ActiveZone m_zoneApplyTreeBlood;
    [SerializeField] private ActiveZone m_zoneFindCuppedLeaf;
    [SerializeField] private CompositionSequence m_animationTakeCup;
    [SerializeField] private CompositionSequence m_animationApplyBlood;
    
    public override void Awake() {
        base.Awake();

        // Kept hidden until the blood is applied, whether for the first time or on restore.
        m_zoneApplyRobot.Hide();
        m_animationTakeCup.Stop();
        m_animationApplyBlood.Stop();
    }

    public override void Start() {
        base.Start();

        // Registers the robot zone with the global hint system under the ready-to-hint flag.
        GlobalHint.RegisterMiniQuestInfo(
            name,
            m_zoneApplyRobot.name,
            "23_robot_ready_to_hint",
            true
        );

        AddTriggerTask(
            m_zoneFindCuppedLeaf,
            (task) => {
                m_zoneFindCuppedLeaf.Hide();

                // On first use, the tool is added only after the take animation ends. On restore,
                // it is re-added only if the inventory lacks it, which avoids a duplicate found
                // screen.
                if (!task.complete) {
                    m_animationTakeCup.Play();
                    m_animationTakeCup.onFinish = (sequence) => {
                        m_animationTakeCup.StopAndHide();
                        ToolFoundScreen.Show(Tools.Add(T_CUPPED_LEAF));
                    };
                } else {
                    m_animationTakeCup.StopAndHide();
                    if (!Tools.Have(T_CUPPED_LEAF)) {
                        ToolFoundScreen.Show(Tools.Add(T_CUPPED_LEAF));
                    }
                }
            },
            Cursor.Type.HandAnimated
        );

        AddApplyToolTask(
            T_TREE_BLOOD,
            m_zoneApplyTreeBlood,
            (task) => {
                m_zoneApplyTreeBlood.Hide();

                // On first use, the ready flag is set, and the robot zone and tip wait for the
                // animation to finish. On restore, the animation is rewound and the zone is shown
                // at once.
                if (!task.complete) {
                    GameState.Set("23_robot_ready_to_hint", true);
                    PlaySound(S_APPLY_BLOOD);
                    m_animationApplyBlood.Play();
                    m_animationApplyBlood.onFinish += (sequence) => {
                        m_zoneApplyRobot.Show();
                        ShowTip("23_open_hole");
                    };
                } else {
                    m_animationApplyBlood.Rewind(true);
                    m_zoneApplyRobot.Show();
                }
            },
            TIP_BLOOD,
            false
        );

        // With the robot active, this sets the run flag, clears ready-to-hint and closes the zoom
        // with CloseAt(0). With the robot deactivated, it only shows a tip. Any other robot state
        // does nothing.
        m_zoneApplyRobot.onMouseClick = (responder) => {
            if (RobotAssistant.state == RobotAssistant.State.Active) {
                GameState.Set(GS_ROBOT_RUN, true);
                GameState.Set("23_robot_ready_to_hint", false);
                CloseAt(0);
            } else if (RobotAssistant.state == RobotAssistant.State.Deactive) {
                ShowTip("23_well_robot_tip");
            }
        };

        AddRobotTriggerTask(gameObject.AddComponent<ActiveZone>());

        RobotAssistant.ShowBackLightIfNeeded(this);
    }
}
