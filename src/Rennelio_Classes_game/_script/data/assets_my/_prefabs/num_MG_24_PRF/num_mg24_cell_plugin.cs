/*
 * A sprite piece that can sit on a cell and carries its own serialized side permissions, flow
 * tables, cell type and pairs of fill and idle animations. A cell copies its data through
 * AllowingWaysByPlugin and forwards PlayAnim and StopAllAnim here. Start hides every used
 * animation and chains each fill animation to its idle partner at the same index, so a played fill
 * is followed by a looping idle state.
 */
using UnityEngine;

public class num_mg24_cell_plugin : Sprite
{
    [SerializeField]
    bool m_allow_Top;
    [SerializeField]
    bool m_allow_TopLeft;
    [SerializeField]
    bool m_allow_ButtomLeft;
    [SerializeField]
    bool m_allow_Buttom;
    [SerializeField]
    bool m_allow_ButtomRight;
    [SerializeField]
    bool m_allow_TopRight;

    [SerializeField] 
    num_mg24_cell.HexDirections[] m_flowToOnTLeft;
    [SerializeField]
    num_mg24_cell.HexDirections[] m_flowToOnTRight;
    [SerializeField]
    num_mg24_cell.HexDirections[] m_flowToOnBLeft;
    [SerializeField]
    num_mg24_cell.HexDirections[] m_flowToOnBRight;

    [SerializeField]
    CompositionSequence[] m_animationFill;
    [SerializeField]
    CompositionSequence[] m_animationIdle;
    [SerializeField]
    int m_index = -1;
    [SerializeField]
    private num_mg24_cell.CellType m_cellType;
    /// <summary>
    /// Runtime-only references, hidden in the inspector and assigned from outside this class.
    /// </summary>
    [HideInInspector]
    public num_mg24_cell applayedCell;
    [SerializeField]
    Vector3 m_skipPos = Vector3.zero;
    [HideInInspector]
    public Vector3 prevPos = Vector3.zero;


    [HideInInspector]
    public int cellIndex = -1;
    public Vector3 skipPos
    {
        get { return m_skipPos; }
    }

    public bool allowTop
    {
        get { return m_allow_Top; }

    }

    public bool allowTopLeft
    {
        get { return m_allow_TopLeft; }
    }

    public bool allowButtomLeft
    {
        get { return m_allow_ButtomLeft; }
    }

    public bool allowButtom
    {
        get { return m_allow_Buttom; }
    }

    public bool allowButtomRight
    {
        get { return m_allow_ButtomRight; }
    }

    public bool allowTopRight
    {
        get { return m_allow_TopRight; }
    }

    public num_mg24_cell.HexDirections[] flowToOnTLeft
    {
        get { return m_flowToOnTLeft; }
    }

    public num_mg24_cell.HexDirections[] flowToOnTRight
    {
        get { return m_flowToOnTRight; }
    }

    public num_mg24_cell.HexDirections[] flowToOnBLeft
    {
        get { return m_flowToOnBLeft; }
    }

    public num_mg24_cell.HexDirections[] flowToOnBRight
    {
        get { return m_flowToOnBRight; }
    }

    public num_mg24_cell.CellType cellType
    {
        get { return m_cellType; }
    }

    public int index
    {
        get { return m_index; }
    }


    public override void Awake()
    {
        base.Awake();

    }

    /// <summary>
    /// Pair 0 is always touched, so both arrays need at least one entry. Pair 1 of m_animationIdle
    /// is read whenever m_animationFill has two or more entries, so the two arrays need matching
    /// lengths.
    /// </summary>
    public override void Start()
    {
        base.Start();

        m_animationFill[0].StopAndHide();
        m_animationIdle[0].StopAndHide();


        // onFinish is assigned with =, so it replaces any handler set before Start.
        m_animationFill[0].onFinish = (CompositionSequence a) =>
        {
            m_animationFill[0].StopAndHide();
            m_animationIdle[0].ShowAndPlay();
        };

        if(m_animationFill.Length > 1)
        {
            m_animationFill[1].StopAndHide();
            m_animationIdle[1].StopAndHide();

            m_animationFill[1].onFinish = (CompositionSequence a) =>
            {
                m_animationFill[1].StopAndHide();
                m_animationIdle[1].ShowAndPlay();

            };
        }
    }

    /// <summary>
    /// Only a split cell uses indexAnim. Any other type always plays fill 0, for example index 1 on
    /// a plain cell still plays m_animationFill[0].
    /// </summary>
    public void PlayAnim(int indexAnim = 0)
    {
        if(m_cellType == num_mg24_cell.CellType.splitedCell)
        {
            m_animationFill[indexAnim].ShowAndPlay();
        }
        else
        {
            m_animationFill[0].ShowAndPlay();
        }
    }
    /// <summary>
    /// Index 2 stops and hides every fill and idle animation. Any other value stops only that pair
    /// and throws if the index is outside either array.
    /// </summary>
    public void StopAllAnim(int tAnimIndex = 2)
    {
        if(tAnimIndex == 2)
        {
            foreach (var a in m_animationFill)
            {
                a.StopAndHide();
            }
            foreach (var a in m_animationIdle)
            {
                a.StopAndHide();
            }
        }
        else
        {
            m_animationFill[tAnimIndex].StopAndHide();
			m_animationIdle[tAnimIndex].StopAndHide();
        }
    }
}
