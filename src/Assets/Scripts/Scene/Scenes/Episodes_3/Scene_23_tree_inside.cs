/*
 * Runs the location inside the tree. Awake wires the portals, minigame, zoom and robot links and
 * puts every layer in its starting state; Start then adds the squirrel, robot and leaf tasks.
 * Progress is kept only in GameState flags, so ValidateLayers rebuilds the flower, light-zone and
 * robot layers from them at the end of Start and again after each zoom closes. The flow is: the
 * robot clears the dandelion, three fuzz minigames each open one flower, correcting each flower's
 * light opens two leaves, and all three corrections reveal the heart-tree portal. GS_ROBOT_RUN
 * carries the robot back from the well zoom.
 */
using System;
using UnityEngine;

public class Scene_23_tree_inside : QuestScene {
    // Game states
    private const string GS_ROBOT_RUNNING = "23_robot_running";
    private const string GS_MG_COMPLETE = "23_mg_jim_labirinth_complete";
    /// <summary>
    /// Set true by Scene_23_zoom_well before it closes; ValidateLayers consumes it and resets it to
    /// false.
    /// </summary>
    private const string GS_ROBOT_RUN = "23_robot_run";
    private const string GS_SQUIRREL_GET_OUT = "23_squirrel_get_out";

    // Level levels
    private const string LVL_22_ENTRANCE_TREE = "22_entrance_tree";
    private const string LVL_24_HEART_TREE = "24_heart_tree";
    private const string LVL_Z_WELL = "23_zoom_well";
    /// <summary>
    /// ValidateLayers maps these as follows: scene1 opens the left flower (flower 2), scene2 the
    /// center flower (flower 1), and scene3 the right flower (flower 3).
    /// </summary>
    private const string LVL_MG_FUZZ_LEFT = "23_mg_fuzz_scene1";
    private const string LVL_MG_FUZZ_CENTER = "23_mg_fuzz_scene2";
    private const string LVL_MG_FUZZ_RIGHT = "23_mg_fuzz_scene3";
    private const string LVL_MG_LABIRINT = "23_mg_jim_labirinth";

    // Tasks & game states
    private const string CT_OPEN_LEAVES = "23_open_leaves";
    private const string GS_DANDELION_CLEAR = "23_dandelion_clear";
    /// <summary>
    /// Each flag is set by its correction task, and ValidateLayers checks it so that a finished
    /// correction zone stays hidden on later visits.
    /// </summary>
    private const string GS_LIGHT_CENTER_CORRECTED = "22_light_center_corrected";
    private const string GS_LIGHT_LEFT_CORRECTED = "22_light_left_corrected";
    private const string GS_LIGHT_RIGHT_CORRECTED = "22_light_right_corrected";

    // Tips
    private const string TIP_DANDELION = "23_dandelion";
    private const string TIP_LEAF = "23_leaf";

    // Declarations
    private const string S_OPEN_LEAF = "23/open_leafs";

    [SerializeField] private ActiveZone m_portalBack;
    [SerializeField] private ActiveZone m_portalHeartTree;

    [SerializeField] private ActiveZone m_zoneApplyRobot;
    [SerializeField] private ActiveZone m_zoneCorrectLightCenter;
    [SerializeField] private ActiveZone m_zoneCorrectLightLeft;
    [SerializeField] private ActiveZone m_zoneCorrectLightRight;
    [SerializeField] private ActiveZone m_zoneMgFuzzCenter;
    [SerializeField] private ActiveZone m_zoneMgFuzzLeft;
    [SerializeField] private ActiveZone m_zoneMgFuzzRight;
    [SerializeField] private ActiveZone m_zoneZoomWell;

    /// <summary>
    /// Hidden once all three light corrections complete.
    /// </summary>
    [SerializeField] private ActiveZone m_zoneTip;
    /// <summary>
    /// Starts with ignoreMouse set, so a player click cannot fire it; only the scripted click in
    /// ValidateLayers does, after the well zoom sets GS_ROBOT_RUN.
    /// </summary>
    [SerializeField] private ActiveZone m_zoneRobotRun;
    [SerializeField] private ActiveZone m_zoneSquirrel;

    [SerializeField] private Sprite m_layerDandelionBloom;

    /// <summary>
    /// Each flower set is numbered 1 center, 2 left, 3 right, and goes closed, then half-open, then
    /// open (layerFlowerN), then lit.
    /// </summary>
    [SerializeField] private Sprite m_layerFlowerClosed1;
    [SerializeField] private Sprite m_layerFlower1;
    [SerializeField] private Sprite m_layerFlowerLight1;

    [SerializeField] private Sprite m_layerFlowerClosed2;
    [SerializeField] private Sprite m_layerFlower2;
    [SerializeField] private Sprite m_layerFlowerLight2;

    [SerializeField] private Sprite m_layerFlowerClosed3;
    [SerializeField] private Sprite m_layerFlower3;
    [SerializeField] private Sprite m_layerFlowerLight3;

    /// <summary>
    /// Leaves open in pairs: 1-2 with the right light, 3-4 with the center light, and 5-6 with the
    /// left light.
    /// </summary>
    [SerializeField] private Sprite m_layerLeafClosed1;
    [SerializeField] private Sprite m_layerLeafOpened1;

    [SerializeField] private Sprite m_layerLeafClosed2;
    [SerializeField] private Sprite m_layerLeafOpened2;

    [SerializeField] private Sprite m_layerLeafClosed3;
    [SerializeField] private Sprite m_layerLeafOpened3;

    [SerializeField] private Sprite m_layerLeafClosed4;
    [SerializeField] private Sprite m_layerLeafOpened4;

    [SerializeField] private Sprite m_layerLeafClosed5;
    [SerializeField] private Sprite m_layerLeafOpened5;

    [SerializeField] private Sprite m_layerLeafClosed6;
    [SerializeField] private Sprite m_layerLeafOpened6;

    [SerializeField] private Sprite m_layerWaterInWell;
    [SerializeField] private Sprite m_layerWaterSpray;
    [SerializeField] private Sprite m_layerWaterStream;

    [SerializeField] private Sprite m_layerFlower1HalfOpen;
    [SerializeField] private Sprite m_layerFlower2HalfOpen;
    [SerializeField] private Sprite m_layerFlower3HalfOpen;
    [SerializeField] private CompositionSequence m_animGrain;

    [SerializeField] private CompositionSequence m_animGrainsLeftFlower;
    [SerializeField] private CompositionSequence m_animGrainsCenterFlower;
    [SerializeField] private CompositionSequence m_animGrainsRightFlower;

    [SerializeField] private CompositionSequence m_animationRobotGoToBlowballBack;
    [SerializeField] private CompositionSequence m_animationRobotGoToBlowballForwed;
    [SerializeField] private CompositionSequence m_animationRobotGoToHell;

    [SerializeField] private CompositionSequence m_animSquirrelGetOut;
    [SerializeField] private CompositionSequence m_animSquirrelIdle;

    public override void Awake() {
        base.Awake();

        // The location left through when this scene is exited.
        m_returnLocationID = LVL_22_ENTRANCE_TREE;

        // Sets the fresh-game look; ValidateLayers in Start overrides it from saved flags, so this
        // must come first.
        SetStartLayersVisibility();
        m_animGrain.Hide();

        m_portalHeartTree.Hide();
        m_zoneMgFuzzCenter.Hide();
        m_zoneMgFuzzLeft.Hide();
        m_zoneMgFuzzRight.Hide();

        m_zoneCorrectLightCenter.Hide();
        m_zoneCorrectLightLeft.Hide();
        m_zoneCorrectLightRight.Hide();

        m_layerFlower1HalfOpen.Hide();
        m_layerFlower2HalfOpen.Hide();
        m_layerFlower3HalfOpen.Hide();

        // Blocks the robot zone until ValidateLayers finds GS_ROBOT_RUN set.
        m_zoneRobotRun.ignoreMouse = true;

        m_animationRobotGoToBlowballBack.StopAndHide();
        m_animationRobotGoToBlowballForwed.StopAndHide();
        m_animationRobotGoToHell.StopAndHide();

        m_animSquirrelGetOut.StopAndHide();
        // The squirrel loops idle until it is clicked, or until Start finds it already gone.
        m_animSquirrelIdle.Play();

        CreateLevelLink(m_portalBack, LVL_22_ENTRANCE_TREE, Cursor.Type.MoveDown);
        CreateLevelLink(m_portalHeartTree, LVL_24_HEART_TREE, Cursor.Type.MoveUp);

        CreateMGLink(m_zoneMgFuzzCenter, LVL_MG_FUZZ_CENTER, Cursor.Type.Zoom);
        CreateMGLink(m_zoneMgFuzzLeft, LVL_MG_FUZZ_LEFT, Cursor.Type.Zoom);
        CreateMGLink(m_zoneMgFuzzRight, LVL_MG_FUZZ_RIGHT, Cursor.Type.Zoom);

        CreateZoomLink(m_zoneZoomWell, LVL_Z_WELL);

        // When clicked, this zone leads to the labyrinth minigame and uses the robot animation.
        CreateRobotInteractivesLink(m_zoneRobotRun, LVL_MG_LABIRINT, m_animationRobotGoToHell, Cursor.Type.PunishIn);
    }

    private void SetStartLayersVisibility() {
        m_layerDandelionBloom.Show();

        m_layerFlowerClosed1.Show();
        m_layerFlowerClosed2.Show();
        m_layerFlowerClosed3.Show();
        m_layerFlower1.Hide();
        m_layerFlower2.Hide();
        m_layerFlower3.Hide();
        m_layerFlowerLight1.Hide();
        m_layerFlowerLight2.Hide();
        m_layerFlowerLight3.Hide();

        m_layerLeafClosed1.Show();
        m_layerLeafClosed2.Show();
        m_layerLeafClosed3.Show();
        m_layerLeafClosed4.Show();
        m_layerLeafClosed5.Show();
        m_layerLeafClosed6.Show();
        
        m_layerLeafOpened1.Hide();
        m_layerLeafOpened2.Hide();
        m_layerLeafOpened3.Hide();
        m_layerLeafOpened4.Hide();
        m_layerLeafOpened5.Hide();
        m_layerLeafOpened6.Hide();

        m_layerWaterInWell.Hide();
        m_layerWaterSpray.Hide();
        m_layerWaterStream.Hide();
    }

    public override void Start() {
        base.Start();

        AudioSystem.PlayInternoise("23/internoise");
        AudioSystem.PlayMusic("episode_3");

        // Ties the robot zone to the GS_DANDELION_CLEAR flag for the global hint system.
        GlobalHint.RegisterMiniQuestInfo(
            name,
            m_zoneApplyRobot.name,
            GS_DANDELION_CLEAR,
            false
        );

        if (GameState.Has(GS_SQUIRREL_GET_OUT)) {
            m_animSquirrelIdle.StopAndHide();
            m_zoneSquirrel.Hide();
        } else {
            m_zoneSquirrel.Show();
            m_zoneSquirrel.cursor = Cursor.Type.HandAnimated;

            // Sets the flag at once, so a reload skips the squirrel even if the animation is cut
            // short.
            m_zoneSquirrel.onMouseClick += (responder) => {
                m_zoneSquirrel.Hide();
                GameState.Set(GS_SQUIRREL_GET_OUT, true);

                m_inputBlocker.cursor = Cursor.Type.Default;
                // Turning looping off lets onFinish fire at the end of the current idle cycle, so
                // the exit starts on a clean frame.
                m_animSquirrelIdle.cyclic = false;
                m_animSquirrelIdle.onFinish = (_) => {
                    // Swaps the handler, so the idle's second finish (the replay below) hides it
                    // instead of starting the exit again.
                    m_animSquirrelIdle.onFinish = (a) => {
                        m_animSquirrelIdle.Hide();
                    };
                    m_animSquirrelGetOut.onFinish = (_2) => {
                        m_animSquirrelGetOut.Hide();
                        m_zoneSquirrel.Hide();
                    };
                    // The exit animation starts, and the idle is rewound and played once more
                    // beside it.
                    m_animSquirrelGetOut.ShowAndPlay();
                    m_animSquirrelIdle.Rewind(false);
                    m_animSquirrelIdle.Play();
                };
            };
        }

        ShowTipOnClick(m_zoneTip, TIP_LEAF);

        // A click without the robot active only gives the dandelion tip; the robot task below
        // handles the active case.
        m_zoneApplyRobot.onMouseClick += (responder) => {
            if (RobotAssistant.state == RobotAssistant.State.Deactive) {
                ShowTip(TIP_DANDELION);
            }
        };

        // The lines outside the !task.complete block run both on first use and when a finished
        // task is restored. On restore the half-open flowers are not faded in here; ValidateLayers
        // shows them from GS_DANDELION_CLEAR. The trailing arguments are the robot's forward and
        // back animations and a callback that plays the fly sound.
        AddRobotTriggerTask(m_zoneApplyRobot, (task) => {
            m_animGrain.ShowAndFadeIn();
            m_zoneApplyRobot.Hide();
            m_zoneMgFuzzCenter.Show();
            m_zoneMgFuzzLeft.Show();
            m_zoneMgFuzzRight.Show();

            m_layerDandelionBloom.FadeOutAndHide();

            if (!task.complete) {
                m_layerFlower1HalfOpen.ShowAndFadeIn();
                m_layerFlower2HalfOpen.ShowAndFadeIn();
                m_layerFlower3HalfOpen.ShowAndFadeIn();

                m_layerFlowerClosed1.FadeOutAndHide();
                m_layerFlowerClosed2.FadeOutAndHide();
                m_layerFlowerClosed3.FadeOutAndHide();

                ShowTip("23_fuzzies_go_out");

                // This flag makes ValidateLayers show half-open flowers until each fuzz minigame
                // finishes.
                GameState.Set(GS_DANDELION_CLEAR);
            }
        }, m_animationRobotGoToBlowballForwed, m_animationRobotGoToBlowballBack, () => {
            PlaySound("23/fly");
        });

        // The left light swaps flower 2 to its lit layer and opens leaves 5 and 6. The center and
        // right tasks below follow the same pattern for flower 1 with leaves 3-4 and flower 3 with
        // leaves 1-2.
        Task taskOpenLeavesLeft = AddTriggerTask(m_zoneCorrectLightLeft, (task) => {
            PlaySound(S_OPEN_LEAF);

            m_layerFlower2.FadeOutAndHide();
            m_layerFlowerLight2.ShowAndFadeIn();
            m_zoneCorrectLightLeft.Hide();

            m_layerLeafClosed5.FadeOutAndHide();
            m_layerLeafOpened5.ShowAndFadeIn();
            m_layerLeafClosed6.FadeOutAndHide();
            m_layerLeafOpened6.ShowAndFadeIn();

            GameState.Set(GS_LIGHT_LEFT_CORRECTED);
        });

        Task taskOpenLeavesCenter = AddTriggerTask(m_zoneCorrectLightCenter, (task) => {
            PlaySound(S_OPEN_LEAF);

            m_layerFlower1.FadeOutAndHide();
            m_layerFlowerLight1.ShowAndFadeIn();
            m_zoneCorrectLightCenter.Hide();

            m_layerLeafClosed3.FadeOutAndHide();
            m_layerLeafOpened3.ShowAndFadeIn();
            m_layerLeafClosed4.FadeOutAndHide();
            m_layerLeafOpened4.ShowAndFadeIn();

            GameState.Set(GS_LIGHT_CENTER_CORRECTED);
        });

        Task taskOpenLeavesRight = AddTriggerTask(m_zoneCorrectLightRight, (task) => {
            PlaySound(S_OPEN_LEAF);

            m_layerFlower3.FadeOutAndHide();
            m_layerFlowerLight3.ShowAndFadeIn();
            m_zoneCorrectLightRight.Hide();

            m_layerLeafClosed1.FadeOutAndHide();
            m_layerLeafOpened1.ShowAndFadeIn();
            m_layerLeafClosed2.FadeOutAndHide();
            m_layerLeafOpened2.ShowAndFadeIn();

            GameState.Set(GS_LIGHT_RIGHT_CORRECTED);
        });

        // Fires once all three light tasks are done. The tip appears only on first completion,
        // while the portal and tip-zone changes are also reapplied on restore.
        MakeCompositeTask(CT_OPEN_LEAVES, taskOpenLeavesLeft, taskOpenLeavesCenter, taskOpenLeavesRight).onComplete += (task) => {
            if (!task.complete) {
                ShowTip("23_leaves_complete");
            }

            m_portalHeartTree.Show();
            m_zoneTip.Hide();
        };

        RobotAssistant.ShowBackLightIfNeeded(this);

        // Runs last so the task handlers above already exist when the layers are rebuilt.
        ValidateLayers();
    }

    /// <summary>
    /// A closed zoom or minigame may have changed flags, so the layers are rebuilt.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom) {
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    /// <summary>
    /// Rebuilds the layers from flags alone, so it can run any number of times. Each flower is in
    /// one of three states: fuzz minigame done (open, with the light-correction zone shown until
    /// corrected), dandelion cleared (half-open), or neither (the Awake defaults stay).
    /// </summary>
    private void ValidateLayers() {
        if (GameState.Has(GS_MG_COMPLETE)) {
            m_zoneZoomWell.Hide();
        }

        if (GameState.Has("23_mg_fuzz_scene2_complete")) {
            // All three flowers share this flag, so the tip shows only for whichever flower opens
            // first.
            if (GameState.SetIfNot("23_one_flower_light", true)) {
                ShowTip("23_one_flower_on");
            }

            m_layerFlower1.Show();
            m_layerFlower1HalfOpen.Hide();
            m_layerFlowerClosed1.Hide();
            m_animGrainsCenterFlower.Hide();
            m_zoneMgFuzzCenter.Hide();

            if (!GameState.Has(GS_LIGHT_CENTER_CORRECTED)) {
                m_zoneCorrectLightCenter.Show();
            }
        } else if (GameState.Has(GS_DANDELION_CLEAR)) {
            m_layerFlower1HalfOpen.Show();
            m_layerFlowerClosed1.Hide();
        }

        if (GameState.Has("23_mg_fuzz_scene1_complete")) {
            if (GameState.SetIfNot("23_one_flower_light", true)) {
                ShowTip("23_one_flower_on");
            }

            m_layerFlower2.Show();
            m_layerFlower2HalfOpen.Hide();
            m_animGrainsLeftFlower.Hide();
            m_layerFlowerClosed2.Hide();
            m_zoneMgFuzzLeft.Hide();

            if (!GameState.Has(GS_LIGHT_LEFT_CORRECTED)) {
                m_zoneCorrectLightLeft.Show();
            }
        } else if (GameState.Has(GS_DANDELION_CLEAR)) {
            m_layerFlower2HalfOpen.Show();
            m_layerFlowerClosed2.Hide();
        }


        if (GameState.Has("23_mg_fuzz_scene3_complete")) {
            if (GameState.SetIfNot("23_one_flower_light", true)) {
                ShowTip("23_one_flower_on");
            }

            m_layerFlower3.Show();
            m_layerFlower3HalfOpen.Hide();
            m_animGrainsRightFlower.Hide();
            m_layerFlowerClosed3.Hide();
            m_zoneMgFuzzRight.Hide();
            
            if (!GameState.Has(GS_LIGHT_RIGHT_CORRECTED)) {
                m_zoneCorrectLightRight.Show();
            }
        } else if (GameState.Has(GS_DANDELION_CLEAR)) {
            m_layerFlower3HalfOpen.Show();
            m_layerFlowerClosed3.Hide();
        }

        // робот вернулся с миниквеста на hint
        if ((bool) GameState.Get(GS_ROBOT_RUN, false)) {
            // Allows the zone to accept the synthetic click below.
            m_zoneRobotRun.ignoreMouse = false;
            
            PlaySound("23/fly_robot");
            // Cleared before the click, so later zoom closes do not send the robot again.
            GameState.Set(GS_ROBOT_RUN, false);
            // A simulated click at the origin fires the labyrinth link wired in Awake.
            m_zoneRobotRun.LeftMouseClick(Vector2.zero);            
        } else {
            // With no pending run, the zone is locked again and any robot interactive is stopped.
            m_zoneRobotRun.ignoreMouse = true;
            RobotAssistant.StopRobotInteractive();            
        }
    }
}
