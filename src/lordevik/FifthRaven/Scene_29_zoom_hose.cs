/*
 * Runs the hose close-up as three steps in a fixed order: fit the balloon, attach the hose, then
 * open the valve. Each callback hides its own zone and shows the next one. Opening the valve
 * writes 29_ballon_already_opened. The parapet scene reads that key to play the ball inflation and
 * reveal the island zoom. The close-up then disables itself after 1.5.
 */
using UnityEngine;

public class Scene_29_zoom_hose : ZoomSceneTall
{
    private const string T_BALLOON                     = "29_balloon";

    private const string GS_HOSE_ALREADY_ATTACHED      = "29_hose_already_attached";
    private const string GS_BALLOON_ALREADY_OPENED     = "29_ballon_already_opened";

    private const string TIP_BALLON                    = "29_zoom_hose_click_on_balloon_target_place";

    private const string S_INSERT_BALOON              = "29/apply_baloon";

    [SerializeField] private ActiveZone m_zoneApplyBalloon          = null;
    [SerializeField] private ActiveZone m_zoneTriggerAttachHose     = null;
    [SerializeField] private ActiveZone m_zoneTriggerOpenBalloon    = null;

    [SerializeField] private CompositionSequence m_layerValveClosed         = null;
    [SerializeField] private CompositionSequence m_layerValveOpened         = null;
    [SerializeField] private CompositionSequence m_layerHoseAttached        = null;
    [SerializeField] private CompositionSequence m_layerHoseDetached        = null;
    [SerializeField] private CompositionSequence m_animBalloonApplying      = null;

    public override void Awake()
    {
        base.Awake();

        m_zoneApplyBalloon.Show();
        m_zoneTriggerAttachHose.Hide();
        m_zoneTriggerOpenBalloon.Hide();

        // The balloon sequence is stopped but stays visible.
        m_animBalloonApplying.Stop();

        // Only the attached hose and the open valve are hidden. The detached hose and the closed
        // valve are left as set in the scene.
        m_layerHoseAttached.Hide();
        m_layerValveOpened.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_BALLOON, m_zoneApplyBalloon, 
            (task)=> 
            {
                m_zoneApplyBalloon.Hide();

                if (!task.complete)
                {
                    PlaySound(S_INSERT_BALOON);
                    m_zoneTriggerAttachHose.Show();

                    m_inputBlocker.Show();
                    // Input stays blocked until the balloon finishes fitting. The hose zone is
                    // already shown but cannot be clicked until then.
                    m_animBalloonApplying.onFinish = (anim) =>
                    {
                        m_inputBlocker.Hide();
                    };
                    m_animBalloonApplying.Play();
                }
                else
                {
                    m_animBalloonApplying.Rewind(true);
                    m_zoneTriggerAttachHose.Show();
                }
            }, TIP_BALLON);
            
        AddTriggerTask(m_zoneTriggerAttachHose, 
            (task)=> 
            {
                m_zoneTriggerAttachHose.Hide();
                // The valve zone is shown before the branch, so both paths make it available.
                m_zoneTriggerOpenBalloon.Show();
                if (!task.complete)
                {
                    PlaySound("29/join_hose");
                    GameState.Set(GS_HOSE_ALREADY_ATTACHED, true);
                    // The normal path cross-fades the detached hose into the attached one. The
                    // complete path swaps them instantly.
                    m_layerHoseDetached.FadeOutAndHide();
                    m_layerHoseAttached.ShowAndFadeIn();
                }
                else
                {
                    m_layerHoseDetached.Hide();
                    m_layerHoseAttached.Show();
                } 
            }, Cursor.Type.HandAnimated);

        AddTriggerTask(m_zoneTriggerOpenBalloon, 
            (task) => 
            {
                m_zoneTriggerOpenBalloon.Hide();
                if (!task.complete)
                {
                    PlaySound("29/rotate");
                    // This flag is what the parapet's ValidateLayers checks to start the ball
                    // inflation.
                    GameState.Set(GS_BALLOON_ALREADY_OPENED, true);
                    m_layerValveClosed.FadeOutAndHide();
                    m_layerValveOpened.ShowAndFadeIn();
                }
                else
                {
                    m_layerValveClosed.Hide();
                m_layerValveOpened.Show();
                }
                // DisableAt sits outside the branch, so the close-up always ends 1.5 after the
                // valve is handled.
                DisableAt(1.5f);
            }, Cursor.Type.HandAnimated);
    }

}
