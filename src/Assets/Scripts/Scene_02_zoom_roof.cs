/*
 * Runs the roof zoom: the canvas trigger reveals the rope, the canvas, the photo zone and the
 * zones for bird part 1 and the board. The board found here is the one applied in the laydown
 * zoom. Clicking the photo zone shows a tip and the large photo postcard.
 */
using UnityEngine;

public class Scene_02_zoom_roof : ZoomSceneWide {
    private const string S_ROOF_CANVAS = "02/zoom_roof_canvas";

    private const string T_BIRD_PART_1 = "03_bird#1";
    private const string T_BOARD = "02_board";

    private const string CT_NAME = "02_zoom_roof_unused";

    [SerializeField] ActiveZone m_zoneTakeBird;
    [SerializeField] ActiveZone m_zoneTakeBoard;
    [SerializeField] ActiveZone m_zoneTakeOffCanvas;
    [SerializeField] ActiveZone m_zoneClickOnZone;

    [SerializeField] Sprite m_layerBird;
    [SerializeField] Sprite m_layerBoard;
    [SerializeField] Sprite m_layerRope;
    [SerializeField] Sprite m_layerCanvas;
    [SerializeField] Sprite m_layerPhotoBig;

    [SerializeField] CompositionSequence m_animationTakeOffCanvas;

    public override void Awake()
    {
        base.Awake();

        m_layerRope.Hide();
        m_layerCanvas.Hide();
        // The canvas animation is stopped, not hidden, so it shows the covered roof until the
        // trigger plays it.
        m_animationTakeOffCanvas.Stop();

        m_zoneTakeBird.Hide();
        m_zoneTakeBoard.Hide();
        m_zoneClickOnZone.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddTriggerTask(m_zoneTakeOffCanvas, task => 
        {
            m_zoneTakeOffCanvas.Hide();

            // A fresh trigger plays the take-off, and the end state appears on finish. A completed
            // task restores that end state at once.
            if (!task.complete)
            {
                PlaySound(S_ROOF_CANVAS);
                m_animationTakeOffCanvas.Play();
                m_animationTakeOffCanvas.onFinish = sequence => 
                {
                    m_zoneClickOnZone.Show();
                    m_animationTakeOffCanvas.Hide();
                    m_layerRope.Show();
                    m_layerCanvas.Show();

                    m_zoneTakeBird.Show();
                    m_zoneTakeBoard.Show();
                };
            }
            else
            {
                m_zoneClickOnZone.Show();
                m_animationTakeOffCanvas.Hide();
                m_layerRope.Show();
                m_layerCanvas.Show();

                m_zoneTakeBird.Show();
                m_zoneTakeBoard.Show();
            }
        }, Cursor.Type.HandAnimated);

        AddFindToolTask(T_BIRD_PART_1, m_layerBird.gameObject, m_zoneTakeBird);
        AddFindToolTask(T_BOARD, m_layerBoard.gameObject, m_zoneTakeBoard);

        m_zoneClickOnZone.onMouseClick += responder => 
        {
            ShowTip("02_photo");
            ShowPostCard(m_layerPhotoBig);
        };

        m_zoneClickOnZone.cursor = Cursor.Type.Zoom;
    }
}
