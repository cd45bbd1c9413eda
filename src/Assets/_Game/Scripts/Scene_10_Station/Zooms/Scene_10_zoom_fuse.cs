/*
 * A fuse-repair zoom built as a chain of five tasks, each revealing the next one's zone: press the
 * button, which blows the fuse; break the glass with the iron bone; pull out the broken fuse;
 * insert a new fuse; press the button again. Each callback has two paths. When the task is not yet
 * complete it plays sounds and animations. When the task is already complete it only sets the end
 * visuals. The input blocker is shown while a live animation runs and is hidden again from that
 * animation's onFinish handler.
 */
using UnityEngine;

public class Scene_10_zoom_fuse : ZoomSceneWide {

    private const string GS_FUSE_DONE   = "10_fuse_done";

    private const string T_IRON_BONE    = "10_iron_bone";
    private const string T_FUSE         = "10_fuse";

    private const string S_DESTROY_FUSE = "10/destroy_fuse";
    private const string S_PRESS_BUTTON = "10/press_button";
    private const string S_BROKEN_GLASS = "10/broken_glass";
    private const string S_FURE_APPLYING = "10/fuse_applying";

    private const string TIP_BROKEN_FUSE = "10_zoom_fuse_broken_fuse";
    private const string TIP_GLASS = "10_zoom_fuse_glass";
    private const string TIP_FUSE = "10_zoom_fuse_fuse_place";
    
    [SerializeField]
    private ActiveZone      m_zoneButtonPress1;
    [SerializeField]
    private ActiveZone      m_zoneButtonPress2;
    [SerializeField]
    private ActiveZone      m_zoneRemoveBrokenFuse;
    [SerializeField]
    private ActiveZone      m_zoneBrokGalss;
    [SerializeField]
    private ActiveZone      m_zoneApplyFuse;

    [SerializeField]
    private Sprite          m_layerButtonPressed;
    [SerializeField]
    private Sprite          m_layerButtonRealesed;
    [SerializeField]
    private Sprite          m_layerNotBrokenGlass;
    [SerializeField]
    private Sprite          m_layerBrokenFuse;
    [SerializeField]
    private Sprite          m_layerNotBrokenFuse;
    [SerializeField]
    private CompositionSequence m_animationBrokingGlass;
    [SerializeField]
    private CompositionSequence m_animationSmoke;
    [SerializeField]
    private CompositionSequence m_animationProgressbar;

    /// <summary>
    /// Every later zone and every effect starts hidden, leaving only the first button zone
    /// clickable, so the task order is enforced purely by visibility.
    /// </summary>
    override public void Awake()
    {
        base.Awake();

        m_layerBrokenFuse.Hide();
        m_layerButtonPressed.Hide();
        m_animationBrokingGlass.StopAndHide();
        m_animationProgressbar.StopAndHide();
        m_animationSmoke.StopAndHide();
        m_zoneButtonPress2.Hide();
        m_zoneBrokGalss.Hide();
        m_zoneRemoveBrokenFuse.Hide();
        m_zoneApplyFuse.Hide();
    }

    override public void Start()
    {
        base.Start();

        // The first press runs on timers: smoke starts at 2 s, and at 3 s the fuse sprite swaps to
        // broken and the progress bar is rewound. Input stays blocked until the smoke finishes.
        AddTriggerTask(m_zoneButtonPress1, task => {
            m_zoneButtonPress1.Hide();
            if (!task.complete) {
                m_inputBlocker.Show();
                m_zoneBrokGalss.Show();
                PlaySound(S_DESTROY_FUSE);
                PlaySound(S_PRESS_BUTTON);
                m_layerButtonPressed.Show();
                m_layerButtonRealesed.Hide();
                m_animationProgressbar.ShowAndPlay();
                AddTimer(2f, (timer) => {
                    m_animationSmoke.ShowAndPlay();
                });
                AddTimer(3f, (timer) => {
                    m_layerNotBrokenFuse.Hide();
                    m_layerBrokenFuse.Show();
                    m_animationProgressbar.Rewind(7f);
                    PlaySound("10/destroy_fuse_2");
                });

                // Ending the progress bar returns the button to its released sprite.
                m_animationProgressbar.onFinish = (sequence) => {
                    m_animationProgressbar.StopAndHide();
                    m_layerButtonPressed.Hide();
                    m_layerButtonRealesed.Show();
                };

                // The smoke ends last, so it is the one that shows the broken-fuse tip and
                // releases input.
                m_animationSmoke.onFinish = (sequence) => {
                    ShowTip(TIP_BROKEN_FUSE);
                    m_animationSmoke.StopAndHide();
                    m_inputBlocker.Hide();
                };
            } else {
                // The already-complete path skips the sounds and timers and only leaves the fuse
                // shown as broken, with the glass zone open.
                m_zoneBrokGalss.Show();
                m_layerNotBrokenFuse.Hide();
                m_layerBrokenFuse.Show();
            }
        }, Cursor.Type.HandAnimated);
    
        // The iron bone is dropped from the active-tool slot only on the live path. In both paths
        // the glass sprite is hidden and the remove-fuse zone is revealed.
        AddApplyToolTask(T_IRON_BONE, m_zoneBrokGalss, task => {
            m_zoneBrokGalss.Hide();
            m_layerNotBrokenGlass.Hide();
             
            if (!task.complete) {
                GenericPanel<InventoryPanel>.instance.DropActiveTool();
                PlaySound(S_BROKEN_GLASS);
                m_zoneRemoveBrokenFuse.Show();
                m_inputBlocker.Show();
                m_animationBrokingGlass.ShowAndPlay();
                m_animationBrokingGlass.onFinish = (sequence) => {
                    m_inputBlocker.Hide();
                };
            } else {
                // The glass animation is shown through Rewind(true) rather than played, so the
                // broken-glass visual appears without sound or blocking.
                m_animationBrokingGlass.Show();
                m_animationBrokingGlass.Rewind(true);
                m_zoneRemoveBrokenFuse.Show();
            }
        }, TIP_GLASS, true);

        // Removing the broken fuse reveals the apply-fuse zone on both paths. Only the sound
        // depends on the task being new.
        AddTriggerTask(m_zoneRemoveBrokenFuse, task => {
            m_zoneRemoveBrokenFuse.Hide();
            m_layerBrokenFuse.Hide();
            m_zoneApplyFuse.Show();

            if (!task.complete) {
                PlaySound("10/remove_fuse");
            }
        }, Cursor.Type.HandAnimated);

        // Inserting the fuse restores the intact-fuse sprite and reveals the second button zone.
        AddApplyToolTask(T_FUSE, m_zoneApplyFuse, task => {
            m_zoneApplyFuse.Hide();
            m_layerNotBrokenFuse.Show();
            m_zoneButtonPress2.Show();

            if (!task.complete) {
                PlaySound(S_FURE_APPLYING);
            }
        }, TIP_FUSE, false);

        // On both paths the button is left in its pressed sprite. Only a new completion plays the
        // progress bar, activates "state_fuse" on the station state machine and disables this zoom
        // after 1.5 s.
        AddTriggerTask(m_zoneButtonPress2, task => {
            m_zoneButtonPress2.Hide();
            m_layerButtonPressed.Show();
            m_layerButtonRealesed.Hide();  

            if (!task.complete) {
                PlaySound(S_PRESS_BUTTON);
                m_animationProgressbar.ShowAndPlay();
                if (!task.complete)
                    Scene_10_station.stateMachine.ActiveteRemote("state_fuse");

                DisableAt(1.5f);
            }
        }, Cursor.Type.HandAnimated);
    }
}
