/*
 * Handles the box close-up: applying the crowbar opens the box, and taking the bellows out of it
 * closes the close-up. The crowbar callback writes 29_box_open and the pickup writes
 * 29_bellows_on_island_found. The parapet scene reads both keys to hide its cover and pump layers.
 * The pickup zone stays hidden until the crowbar task runs, so the bellows cannot be taken from a
 * closed box.
 */
using UnityEngine;

public class Scene_29_zoom_box : ZoomSceneWide
{
    private const string GS_BOX_OPEN                = "29_box_open";
    private const string GS_BELLOWS_ON_ISLAND_FOUND = "29_bellows_on_island_found";
    private const string T_BELLOWS                  = "29_bellows";
    private const string T_CROWBAR                  = "29_crowbar";

    [SerializeField] private ActiveZone m_zoneApplyCrowbar = null;
    [SerializeField] private ActiveZone m_zoneTakePump     = null;
    [SerializeField] private Sprite m_pump5                = null;
    [SerializeField] private CompositionSequence m_openBox2 = null;
    public override void Awake()
    {
        base.Awake();

        m_zoneTakePump.Hide();
        m_openBox2.Stop();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_CROWBAR, m_zoneApplyCrowbar,
            (task) =>
            {
                m_zoneApplyCrowbar.Hide();

                if (!task.complete)
                {
                    m_inputBlocker.Show();
                    m_zoneTakePump.Show();
                    // The active tool is dropped in the same step that opens the box.
                    GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
                    GameState.Set(GS_BOX_OPEN, true);
                    PlaySound("29/open_box");
                    m_openBox2.Play();
                    // Input stays blocked for the whole open animation, and the sequence is hidden
                    // when it ends.
                    m_openBox2.onFinish += (sequence) =>
                    {
                        m_inputBlocker.Hide();
                        m_openBox2.StopAndHide();
                    };
                }
                else
                {
                    // The opening sequence is hidden without playing, and only the pickup zone is
                    // restored.
                    m_openBox2.StopAndHide(); 
                    m_zoneTakePump.Show(); 
                }              
            }, "29_box", true);

        AddFindToolTask("29_bellows#2", m_pump5.gameObject, m_zoneTakePump,
            (task)=>
            {
                if (!task.complete)
                {
                    // The found flag is written only on the normal pickup. Disable runs in both
                    // cases, so taking the bellows always ends this close-up.
                    GameState.Set(GS_BELLOWS_ON_ISLAND_FOUND, true);
                }
                Disable();
            });
    }
}
