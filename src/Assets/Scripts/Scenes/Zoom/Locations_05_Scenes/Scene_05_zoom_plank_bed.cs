/*
 * A close-up where clicking the coverlet pulls it back and reveals a lamp to collect. The lamp
 * pickup writes GS_LIGHTS_PICKED when it happens now. On a completed task it closes the zoom
 * instead. OnToolFoundFinish also closes it 1.5 s after the lamp is found.
 */
using UnityEngine;
using GarveNor;

//zoom_plank_bed
public class Scene_05_zoom_plank_bed : ZoomSceneRound
{
    const string GS_RAG_OPEN = "05_rag_open";
    const string GS_LIGHTS_PICKED = "05_lights_picked";

    const string T_LAMP = "05_lamps";

    const string CT_NAME = "05_zoom_plank_bed_ct";

    [SerializeField] ActiveZone m_zoneLamp1;
    [SerializeField] ActiveZone m_zoneCoverlet;
    [SerializeField] Sprite m_layerLamp2;
    [SerializeField] Sprite m_layerCoverlet;
    [SerializeField] Sprite m_layerCoverletOpen;
    
    public override void Awake()
    {
        base.Awake();
        m_layerCoverletOpen.Hide();

        m_zoneLamp1.Hide();
    }

    public override void Start()
    {
        base.Start();

        // Swaps the coverlet layers and shows the lamp zone on both branches; GS_RAG_OPEN is
        // written only on the live path.
        AddTriggerTask(m_zoneCoverlet, task =>
        {
            m_zoneCoverlet.Hide();
            m_zoneLamp1.Show();
            m_layerCoverletOpen.Show();
            m_layerCoverlet.Hide();

            if (!task.complete)
                GameState.Set(GS_RAG_OPEN, true);

        }, Cursor.Type.HandAnimated );

        // Live pickup records the flag; the complete path schedules closing instead.
        AddFindToolTask( T_LAMP, m_layerLamp2.gameObject, m_zoneLamp1, task =>
            {
                if( !task.complete )
                    GameState.Set( GS_LIGHTS_PICKED, true );
                else
                    DisableAt( 1.5f );
            } );
    }

    protected override void OnToolFoundFinish( Tool tool )
    {
        base.OnToolFoundFinish( tool );

        if( tool.name == T_LAMP )
        {
            DisableAt( 1.5f );
        }
    }
}
