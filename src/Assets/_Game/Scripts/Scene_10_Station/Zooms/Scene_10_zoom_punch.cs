/*
 * A cover zoom where a fuse must be taken before the lever works, then the cover opens to reveal a
 * burner, and taking the burner unlocks a minigame link. Clicking the fake lever before
 * GS_FUSE_TAKED is set plays a failing animation and a tip. Tweezers take the fuse, add it to the
 * tools and reveal the real lever. The lever sets GS_COVER_OPEN and reveals the burner zone. Once
 * the minigame flag is present, closing a zoom hides the link and disables this zoom.
 */
using UnityEngine;

public class Scene_10_zoom_punch: ZoomSceneTall {
    
    private const string GS_COVER_OPEN      = "10_cover_open";
    private const string GS_MG_PUNCH_COMPLETE = "10_mg_punch_done";
    private const string GS_FUSE_TAKED      = "10_fuse_taked";

    private const string T_FUSE             = "10_fuse";
    private const string T_TWEEZERS         = "10_tweezers";
    private const string T_EMPTY_GAS_BURNER = "10_empty_gas_burner";

    private const string LVL_MG_PUNCH       = "10_mg_punch";
        
    private const string TIP_LEVER          = "10_zoom_punch_lever";
    private const string TIP_FUSE           = "10_zoom_punch_fuse";

    [SerializeField]
    private ActiveZone      m_zoneLever;
    [SerializeField]
    private ActiveZone      m_zoneLeverFake;
    [SerializeField]
    private ActiveZone      m_zoneApplyTweezers;
    [SerializeField]
    private ActiveZone      m_mgPunch;
    [SerializeField]
    private ActiveZone      m_zoneTakeBurner;

    [SerializeField]
    private Sprite          m_layerBurner;
 
    [SerializeField]
    private CompositionSequence m_animationNotOpen;
    [SerializeField]
    private CompositionSequence m_animationOpen;
    [SerializeField]
    private CompositionSequence m_animationTakeFuse;

    /// <summary>
    /// The minigame link is created here but stays hidden until the burner is taken.
    /// </summary>
    override public void Awake()
    {
        base.Awake();
        m_zoneLever.Hide();
        m_animationNotOpen.Stop();
        m_animationTakeFuse.StopAndHide();
        m_animationOpen.StopAndHide();
        m_mgPunch.Hide();
        m_zoneTakeBurner.Hide();

        CreateMGLink(m_mgPunch, LVL_MG_PUNCH, Cursor.Type.Zoom);
    }

    override public void Start()
    {
        base.Start(); 

        m_zoneLeverFake.cursor = Cursor.Type.HandAnimated;
        // This handler is wired directly, not as a task, so it never completes. After
        // GS_FUSE_TAKED is set, clicks on it do nothing. Both the fake lever and the tweezers zone
        // are hidden during the animation so neither can be retriggered midway.
        m_zoneLeverFake.onMouseClick += responder => {
            if (!GameState.Has(GS_FUSE_TAKED)) {
                PlaySound("10/handle_fail");
                m_zoneLeverFake.Hide();
                m_zoneApplyTweezers.Hide();
                m_animationNotOpen.ShowAndPlay();
                // Assigning onFinish replaces any earlier handler, so repeated fails do not stack
                // tips.
                m_animationNotOpen.onFinish = new System.Action<CompositionSequence>((CompositionSequence sequence) => {
                    m_zoneLeverFake.Show();
                    m_zoneApplyTweezers.Show();
                    ShowTip(TIP_LEVER);
                });
            }
        };

        AddApplyToolTask(T_TWEEZERS, m_zoneApplyTweezers, task => {
            m_zoneApplyTweezers.Hide();
            m_zoneLeverFake.Hide();
            
            if (!task.complete) {
                PlaySound("10/fuse_taking");
                m_zoneLever.Hide();
                m_animationNotOpen.StopAndHide();
                m_animationTakeFuse.ShowAndPlay();
                // GS_FUSE_TAKED is set and the fuse is granted only after the taking animation
                // ends. Then the real lever appears with the open sequence shown at its rewound
                // frame.
                m_animationTakeFuse.onFinish = new System.Action<CompositionSequence>((CompositionSequence sequence) => {
                    GameState.Set(GS_FUSE_TAKED, true);
                    m_zoneLever.Show();
                    m_animationTakeFuse.StopAndHide();
                    m_animationOpen.Rewind(false);
                    m_animationOpen.Show();
                    ToolFoundScreen.Show(Tools.Add(T_FUSE));
                });
            } else {
                m_zoneLever.Show();
                m_animationOpen.Rewind(false);
                m_animationOpen.Show();
                // The flag check keeps the fuse from being added and announced a second time when
                // this path runs after it was already taken.
                if (!GameState.Has(GS_FUSE_TAKED)) {
                    GameState.Set(GS_FUSE_TAKED, true);
                    ToolFoundScreen.Show(Tools.Add(T_FUSE));
                }
                m_animationNotOpen.StopAndHide();
                m_animationTakeFuse.StopAndHide();
            }
        }, TIP_FUSE, false);

        // Pulling the lever blocks input until the open animation ends and reveals the burner zone
        // at once. The already-complete path shows the sequence through Rewind(true) instead of
        // playing it.
        AddTriggerTask(m_zoneLever, task => {
            m_zoneLever.Hide();

            if (!task.complete) {                    
                PlaySound("10/door_opening");
                GameState.Set(GS_COVER_OPEN, true);
                m_zoneTakeBurner.Show();
                m_inputBlocker.Show();
                m_animationOpen.ShowAndPlay();
                // Unlike the other handlers in this class, this one is added with +=, so it joins
                // any handler already on the sequence.
                m_animationOpen.onFinish += sequence => {
                    m_inputBlocker.Hide();
                };
            } else {
                m_zoneTakeBurner.Show();
                m_animationOpen.Rewind(true);
                m_animationOpen.Show();
            }
        }, Cursor.Type.HandAnimated); 

        // Taking the empty burner only hides its zone and reveals the minigame link.
        AddFindToolTask(T_EMPTY_GAS_BURNER, m_layerBurner.gameObject, m_zoneTakeBurner, task => {
            m_zoneTakeBurner.Hide();         
            m_mgPunch.Show();
        });
    }

    /// <summary>
    /// This runs for any zoom closing. It acts only once GS_MG_PUNCH_COMPLETE is set, then hides
    /// the link and disables this zoom after 1.5 s.
    /// </summary>
    override public void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);

        if (GameState.Has(GS_MG_PUNCH_COMPLETE)) {
            m_mgPunch.Hide();
            DisableAt(1.5f);
        }        
    }
}
