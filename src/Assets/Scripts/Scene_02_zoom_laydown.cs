/*
 * Runs the laydown zoom: applying the board reveals the iron and sets GS_BOARD_PLACED, which the
 * outside scene reads to show its board layer. Bracket part 3 and the iron form a composite task;
 * taking the bracket sets the flag that hides the outside scene's bracket layer. The zoom closes
 * itself through DisableAt(1.5f) once both are found.
 */
using UnityEngine;

public class Scene_02_zoom_laydown : ZoomSceneWide {
    private const string GS_BOARD_PLACED = "02_board_placed";
    private const string GS_TAKED_BRACKED = "02_zoom_laydown_taked_bracket";

    private const string S_LAYDOWN_IDLE = "02/zoom_laydown_idle";

    private const string TIP_LAYDOWN_IRON = "02_zoom_laydown_iron";

    private const string T_BAORD = "02_board";
    private const string T_BRACKET_PART_3 = "01_bracket#3";
    private const string T_IRON = "02_iron";

    private const string CT_NAME = "02_zoom_laydown_unused";

    [SerializeField] ActiveZone m_zoneTakeBracket;
    [SerializeField] ActiveZone m_zoneTakeIron;
    [SerializeField] ActiveZone m_zoneApplyBoard;

    [SerializeField] Sprite m_layerBracket;
    [SerializeField] Sprite m_layerIron;
    [SerializeField] Sprite m_layerBoard;

    public override void Awake()
    {
        base.Awake();

        m_zoneTakeIron.Hide();

        m_layerBoard.Hide();
    }

    public override void Start()
    {
        base.Start();

        PlaySound(S_LAYDOWN_IDLE, true);

        ShowTipOnClick(m_zoneApplyBoard, TIP_LAYDOWN_IRON);

        AddApplyToolTask(T_BAORD, m_zoneApplyBoard, task => 
        {
            m_zoneApplyBoard.Hide();
            m_zoneTakeIron.Show();

            // ShowItemForTask sets the board layer for the task, whether it completes now or is
            // restored.
            ShowItemForTask(m_layerBoard, task);

            // The sound and flag apply only on a fresh completion.
            if (!task.complete)
            {
                PlaySound("02/apply_board");
                GameState.Set(GS_BOARD_PLACED, true);
            }
        });

        MakeCompositeTask(CT_NAME,
                          AddFindToolTask(T_BRACKET_PART_3, 
                                          m_layerBracket.gameObject,
                                          m_zoneTakeBracket,
                                          task => GameState.Set(GS_TAKED_BRACKED, true)),
                          AddFindToolTask(T_IRON, 
                                          m_layerIron.gameObject,
                                          m_zoneTakeIron)).onComplete
                                                                += task => 
        {
            if (task.complete)
                DisableAt(1.5f);
        };
    }

    /// <summary>
    /// Also closes the zoom when the iron is found while "01_bracket" is held, or when a tool named
    /// "01_bracket" is found while the iron is held.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if ((tool.name == T_IRON && Tools.Have("01_bracket")) ||
            (tool.name == "01_bracket" && Tools.Have(T_IRON)))
        {
            DisableAt(1.5f);
        }
    }
}
