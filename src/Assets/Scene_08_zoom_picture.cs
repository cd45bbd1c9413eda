/*
 * Sets up the zoomed picture view: one zone shows a tip when clicked, another opens the globe
 * minigame, and two picture layers start hidden. On start, the saved globe flags decide which
 * layers and zones appear.
 */
using UnityEngine;

public class Scene_08_zoom_picture : ZoomSceneWide
{

    private const string GS_MG_GLOBE_SOLVED = "08_mg_globe_solved";
    private const string GS_MG_GLOBE_COMPLETE = "08_mg_globe_complete";
    private const string LVL_MG_GLOBE = "08_mg_globe";
    private const string TIP_PICTURE = "08_picture_with_ship";

    [SerializeField] ActiveZone     m_zoneGlobe = null;
    [SerializeField] ActiveZone     m_zoneTip   = null;
    [SerializeField] Sprite m_layerBook = null;
    [SerializeField] Sprite m_layerOpenGlobe = null;

    public override void Awake()
    {
        base.Awake();
        ShowTipOnClick(m_zoneTip, TIP_PICTURE );
        CreateMGLink(m_zoneGlobe, LVL_MG_GLOBE, Cursor.Type.Zoom);

        m_layerBook.Hide();
        m_layerOpenGlobe.Hide();
    }

    public override void Start()
    {
        base.Start();
        Profiles.current.journal.GoalsAdd("wiki/viki_11");

        // This check runs before the complete check. A completed globe therefore first shows both
        // layers, and then the book layer and the globe zone are hidden again.
        if (GameState.Has(GS_MG_GLOBE_SOLVED))
        {
            m_layerOpenGlobe.Show();
            m_layerBook.Show();
        }

        if (GameState.Has(GS_MG_GLOBE_COMPLETE))
        {
            m_layerBook.Hide();
            m_zoneGlobe.Hide();
        }

    }

}
