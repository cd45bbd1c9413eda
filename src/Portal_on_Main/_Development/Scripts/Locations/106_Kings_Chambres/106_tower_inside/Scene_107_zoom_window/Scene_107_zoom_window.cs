/*
 * Applying bedsheets reveals the bedsheet layer and the kettle pickup zone. Finding the kettle
 * reveals the ladder pickup zone. Finding the ladder plays a rope sound and closes the zoom after
 * 1.5 seconds. A tip zone over the ladder appears once bedsheets are applied and hides again when
 * the kettle is found.
 */
using UnityEngine;
public class Scene_107_zoom_window : ZoomSceneTall
{
    const string T_BEDSHEETS = "104_bedsheets";
    const string T_KETTLE = "107_kettle";
    const string T_LADDER = "107_ladder";

    const string TIP_BEDSHEETS = "107_zoom_03_click_on_ladder_or_teapot";
    const string TIP_LADDER = "107_zoom_03_click_on_ladder_if_teapot_not_have_yet";

    const string S_APPLY_BEDSHEET = "107/107_zoom_window_apply_bedsheets";

    [SerializeField]

    ActiveZone m_zoneApplyBedsheets;

    [SerializeField]
    ActiveZone m_zoneFindKettle;
    [SerializeField]
    ActiveZone m_zoneFindLadder;
    [SerializeField]
    ActiveZone m_zoneTipLadder;

    [SerializeField]
    Sprite m_layerBedsheet;
    [SerializeField]
    Sprite m_layerKettle;
    [SerializeField]
    Sprite m_layerLadder;

    public override void Awake()
    {
        base.Awake();

        m_zoneApplyBedsheets.Show();
        m_zoneFindKettle.Hide();
        m_zoneFindLadder.Hide();
        // Everything except the bedsheets apply zone starts hidden, which enforces the order
        // bedsheets, then kettle, then ladder.
        m_zoneTipLadder.Hide();
        m_layerBedsheet.Hide();
    }

    public override void Start()
    {
        base.Start();

        // The tip is registered now, but it is clickable only while m_zoneTipLadder is shown by
        // the bedsheets task.
        ShowTipOnClick(m_zoneTipLadder, TIP_LADDER);

        AddApplyToolTask(T_BEDSHEETS, m_zoneApplyBedsheets, delegate (Task task)
        {
            m_zoneTipLadder.Show();
            m_zoneApplyBedsheets.Hide();
            // The two branches differ only in the bedsheet sound.
            if (!task.complete)
            {
                PlaySound(S_APPLY_BEDSHEET);
                m_zoneFindKettle.Show();
                m_layerBedsheet.Show();
            }
            else
            {
                m_zoneFindKettle.Show();
                m_layerBedsheet.Show();
            }
        }, TIP_BEDSHEETS);

        AddFindToolTask(T_KETTLE, m_layerKettle.gameObject, m_zoneFindKettle, delegate (Task task)
        {
            // The ladder becomes available only after the kettle is taken, and the ladder tip is
            // then no longer needed.
            m_zoneFindLadder.Show();
            m_zoneTipLadder.Hide();
        });

        AddFindToolTask(T_LADDER, m_layerLadder.gameObject, m_zoneFindLadder, delegate (Task task) {
            PlaySound("107/107_create_rope");
        });
    } //Start

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_LADDER)
        {
            DisableAt(1.5f);
        }
    } //OnToolFoundFinish
}
