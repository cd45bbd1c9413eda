/*
 * Runs a zoom in which applying the horn tool swaps the first ring layers for horn and second ring
 * layers and opens a zone for taking the ring. Taking the ring schedules the zoom to be disabled.
 * Awake sets the starting layout. Start registers both tasks. Their callbacks check task.complete:
 * when it is set, they rebuild the solved layout without sound.
 */
using UnityEngine;

public class Scene_105_zoom_minotaur : ZoomSceneWide
{
    private const string T_HORN = "104_horn";
    private const string T_RING = "105_ring";
    private const string TIP_HORN = "105_zoom_01_click_on_head";
    private const string TIP_RING = "105_zoom_01_click_on_ring";

    [SerializeField]
    private ActiveZone m_zoneApplyHorns;
    [SerializeField]
    private ActiveZone m_zoneTakeRing;
    [SerializeField]
    private ActiveZone m_zoneTipRing;
    [SerializeField]
    private Sprite m_layerHorn1;
    [SerializeField]
    private Sprite m_layerHorn2;
    [SerializeField]
    private Sprite m_layerRing1;
    [SerializeField]
    private Sprite m_layerRing12;
    [SerializeField]
    private Sprite m_layerRing13;
    [SerializeField]
    private Sprite m_layerRing2;
    [SerializeField]
    private Sprite m_layerRing22;
    [SerializeField]
    private Sprite m_layerRing23;

    //---------------------------------------------------
    // Methods
    //---------------------------------------------------

    public override void Awake()
    {
        base.Awake();
        // Starting layout: no horns, ring set "2" shown and ring set "1" hidden. The take-ring
        // zone stays hidden until the horns are applied.
        m_layerHorn1.Hide();
        m_layerHorn2.Hide();
        m_layerRing2.Show();
        m_layerRing22.Show();
        m_layerRing23.Show();
        m_layerRing1.Hide();
        m_layerRing12.Hide();
        m_layerRing13.Hide();

        m_zoneTakeRing.Hide();
    }

    public override void Start()
    {
        base.Start();
        ShowTipOnClick(m_zoneTipRing, TIP_RING);
        // Sets the same layout both on a fresh application and when restoring. Only the sound
        // depends on task.complete.
        AddApplyToolTask(T_HORN, m_zoneApplyHorns, delegate(Task task)
        {
            m_zoneApplyHorns.Hide();
            m_zoneTipRing.Hide();
            m_zoneTakeRing.Show();
            m_layerHorn1.Show();
            m_layerHorn2.Show();
            m_layerRing2.Hide();
            m_layerRing22.Hide();
            m_layerRing23.Hide();
            m_layerRing1.Show();
            m_layerRing12.Show();
            m_layerRing13.Show();

            // The insert sound plays only when the horns are applied now, not when the view is
            // rebuilt for a task that is already done.
            if(!task.complete)
                PlaySound("105/insert_horns");
        },
        TIP_HORN);

        // When the ring task is already complete, this disables the zoom 1.5 seconds after start.
        AddFindToolTask(T_RING, m_layerRing1.gameObject, m_zoneTakeRing, delegate(Task task)
        {
            if (task.complete)
                DisableAt(1.5f);
        });
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        // On a fresh pickup the zoom is disabled after the same 1.5-second delay that the task
        // callback uses.
        if (tool.name == T_RING)
            DisableAt(1.5f);
    }
}
