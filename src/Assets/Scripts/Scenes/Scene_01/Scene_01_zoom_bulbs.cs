/*
 * Applies kettle water to the bulbs, which frees a bird part that can then be collected. Awake
 * hides the bird zone and the second bird and kettle sequences. The kettle callback replaces the
 * first bird loop with the kettle sequence, and when that finishes, with the second bird loop,
 * keeping input blocked in between. Clicking the kettle zone with no active tool shows a hint
 * instead. Taking the bird records its flag, and any finished found screen disables the scene 1.5
 * later.
 */
using UnityEngine;

public class Scene_01_zoom_bulbs : ZoomSceneTall
{
    private const string GS_BULBS_DONE = "01_bulbs_done";
    private const string GS_BIRD_PICKED = "01_bird_picked";

    private const string T_KITTLE_WATER = "03_kettle_water";
    private const string T_BIRDS_PART_3 = "03_bird#3";

    private const string TIP_BIRD_BULB = "01_zoom_bulbs_bird";

    private const string S_KETTLE_APPLY = "01/apply_kettle";

    [SerializeField]
    private ActiveZone m_zoneApplyKettle;
    [SerializeField]
    private ActiveZone m_zoneTakeBird;
    [SerializeField]
    private CompositionSequence m_layerBird;
    [SerializeField]
    private CompositionSequence m_animationBirdSecond;
    [SerializeField]
    private CompositionSequence m_animationBirdFirst;
    [SerializeField]
    private CompositionSequence m_animationApplyKettle;

    public override void Awake()
    {
        base.Awake();
        m_zoneTakeBird.Hide();
        m_animationBirdSecond.StopAndHide();
        m_animationApplyKettle.StopAndHide();
    }

    public override void Start()
    {
        base.Start();
        m_zoneApplyKettle.onMouseClick += delegate (MouseResponder responder)
        {
            // The hint appears only when nothing is selected in the inventory panel, so dropping a
            // tool on the zone does not also show it.
            if (GenericPanel<InventoryPanel>.instance.activeTool == null)
            {
                ShowTip(TIP_BIRD_BULB);
            }
        };
        AddApplyToolTask(T_KITTLE_WATER, m_zoneApplyKettle, delegate (Task task)
        {
            m_zoneApplyKettle.Hide();
            m_animationBirdFirst.StopAndHide();            
            
            if (!task.complete)
            {
                // Input stays blocked until the kettle sequence's onFinish hides the blocker,
                // after the second bird loop has started.
                m_inputBlocker.Show();
                m_zoneTakeBird.Show();
                GameState.Set(GS_BULBS_DONE, true);
                PlaySound(S_KETTLE_APPLY, false);
                m_animationApplyKettle.ShowAndPlay();
                m_animationApplyKettle.onFinish = delegate (CompositionSequence finish) {

                    m_animationApplyKettle.Hide();
                    m_animationBirdSecond.ShowAndPlay();
                    m_inputBlocker.Hide();
                };
            } else
            {
                // Already-complete path: the kettle sound and sequence are skipped and the second
                // bird loop starts at once with the bird zone available.
                m_animationBirdSecond.ShowAndPlay();
                m_zoneTakeBird.Show();
            }
        }, false) ;

        AddFindToolTask(T_BIRDS_PART_3, m_layerBird.gameObject, m_zoneTakeBird, delegate(Task task)
        {
            if (!task.complete)
            {
                GameState.Set(GS_BIRD_PICKED, true);
            } else
            {
                DisableAt(1.5f);
            }
        } );
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        // Runs for every found screen in this scene, with no check on tool name or flag.
        DisableAt(1.5f);
    }
}
