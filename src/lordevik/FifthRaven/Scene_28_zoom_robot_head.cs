/*
 * Runs the robot head close-up as a three-step chain: open the helmet, find the spring, then
 * insert the crystal. Each step's task callback hides its own zone and reveals the next one, so
 * the steps can only happen in that order. Each callback either plays its animation with sound or,
 * when task.complete is set, jumps straight to the same end state. Inserting the crystal ends the
 * close-up through DisableAt once the closing animation has had time to play.
 */
using UnityEngine;

public class Scene_28_zoom_robot_head : ZoomSceneTall
{
    private const string T_CRYSTAL_28                           = "28_crystal";
    private const string T_CRYSTAL_26                           = "26_crystal";
    private const string T_SPRING                               = "27_spring";

    private const string GS_ROBOT_HELMET_OPENED                 = "28_robot_helmet_opened";
    private const string GS_28_ZOOM_HEAD_CRYSTAL_APPLIED        = "28_zoom_head_crystal_applied";

    private const string TIP_CLICK_ON_CRYSTAL_TARGET_PLACE      = "28_zoom_head_click_on_crystal_target_place";

    private const string S_OPEN_HEAD                            = "27/open_head";
    private const string S_CLOSE_HEAD                           = "27/close_head";
    private const string S_INSERT_CRYSTAL                       = "27/insert_crystal";

    [SerializeField] private ActiveZone m_zoneApplyCrystal26       = null;
    [SerializeField] private ActiveZone m_zoneTriggerOpenHelmet    = null;
    [SerializeField] private ActiveZone m_zoneFindSpring           = null;

    [SerializeField] private CompositionSequence m_animClose            = null;
    [SerializeField] private CompositionSequence m_animCrystalApplying  = null;
    [SerializeField] private CompositionSequence m_animCrystalIdle      = null;
    [SerializeField] private CompositionSequence m_animOpen             = null;

    [SerializeField] private Sprite m_layerSpring = null;

    public override void Awake()
    {
        base.Awake();

        // At start only the helmet trigger is usable. The crystal zone stays hidden until the
        // spring is found.
        m_zoneTriggerOpenHelmet.Show();
        m_zoneApplyCrystal26.Hide();

        m_animClose.StopAndHide();
        m_animCrystalApplying.StopAndHide();
        m_animCrystalIdle.StopAndHide();
        // The open sequence is only stopped, not hidden, so it stays visible as the closed head.
        // The other three sequences stay hidden until the helmet is opened.
        m_animOpen.Stop();

        m_zoneFindSpring.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddTriggerTask(m_zoneTriggerOpenHelmet,
            (task) =>
            {
                m_zoneTriggerOpenHelmet.Hide();
                m_zoneFindSpring.Show();

                // The flag is set before the branch, so both the animated path and the complete
                // path record the opened helmet.
                GameState.Set(GS_ROBOT_HELMET_OPENED, true);

                if (!task.complete)
                {
                    PlaySound(S_OPEN_HEAD);
                    // The open sequence and the later sequences run one after another because they
                    // are chained through onFinish. This handler swaps in the open-head pose once
                    // the open animation has ended.
                    m_animOpen.onFinish += (anim) =>
                    {
                        m_animOpen.Hide();
                        // ShowAndPlay followed at once by Stop leaves the close sequence visible
                        // but not running. It runs again only after the crystal is inserted.
                        m_animClose.ShowAndPlay();
                        m_animClose.Stop();
                        // The crystal sequence is shown but not played here. It plays when the
                        // crystal is applied.
                        m_animCrystalApplying.Show();
                    };
                    m_animOpen.Play();
                }
                else
                {
                    // This is the same end state as the onFinish handler above, set directly with
                    // no sound or animation.
                    m_animOpen.Hide();
                    m_animClose.ShowAndPlay();
                    m_animClose.Stop();
                    m_animCrystalApplying.Show();

                }
            },
            Cursor.Type.HandAnimated);

        AddFindToolTask(T_SPRING, 
            m_layerSpring.gameObject,
            m_zoneFindSpring,
            (task) =>
            {
                // Finding the spring is what reveals the crystal zone, so the crystal cannot be
                // applied before the spring is taken.
                m_zoneApplyCrystal26.Show();
            });

        AddApplyToolTask(T_CRYSTAL_26,
            m_zoneApplyCrystal26,
            (task) =>
            {
                m_zoneApplyCrystal26.Hide();
                GameState.Set(GS_28_ZOOM_HEAD_CRYSTAL_APPLIED, true);

                if (!task.complete)
                {
                    PlaySound(S_INSERT_CRYSTAL);
                    // The disable time covers the whole insert animation plus 1.5 more. For
                    // example, a duration of 2 gives DisableAt(3.5).
                    DisableAt(m_animCrystalApplying.duration+ 1.5f);

                    // The closing steps wait for the insert animation: the close sound, the
                    // glowing crystal loop and the helmet closing all start from its onFinish.
                    m_animCrystalApplying.onFinish += (anim) =>
                    {
                        PlaySound(S_CLOSE_HEAD);
                        m_animCrystalIdle.ShowAndPlay();
                        m_animClose.ShowAndPlay();
                    };
                    m_animCrystalApplying.ShowAndPlay();

                }
                else
                {
                    // This branch skips the insert animation and shows the closed head at once. It
                    // still leaves the 1.5 delay before disabling.
                    m_animCrystalApplying.Hide();
                    m_animCrystalIdle.ShowAndPlay();
                    m_animClose.ShowAndPlay();
                    DisableAt(1.5f);
                }
            }, TIP_CLICK_ON_CRYSTAL_TARGET_PLACE);
    }
}
