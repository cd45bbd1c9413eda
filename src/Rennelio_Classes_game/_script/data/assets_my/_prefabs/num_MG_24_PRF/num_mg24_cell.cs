/*
 * A hex-grid puzzle cell that keeps serialized links to its six neighbours and the connectors
 * touching it. It also holds the side permissions and flow tables it copies from a plugin piece
 * through AllowingWaysByPlugin, plus two fill flags. FindePlugByDir scans m_connectors to find
 * what lies across one side and returns that far end as a Plug. PlayAnim and StopAllAnim forward
 * to the attached plugin and update isHasWater1 and isHasWater2, which
 * num_mg24_connector.ConnectorHasWater reads. Split cells track the two flags separately, and
 * other cell types set or clear both together.
 */
using System.Collections.Generic;
using UnityEngine;

public class num_mg24_cell : ActiveRegion
{
	[SerializeField]
	int m_index = -1;

	
	[SerializeField]
	private num_mg24_cell m_joint_Top = null;
	[SerializeField]
	private num_mg24_cell m_joint_TLeft = null;
	[SerializeField]
	private num_mg24_cell m_joint_BLeft = null;
	[SerializeField]
	private num_mg24_cell m_joint_Buttom = null;
	[SerializeField]
	private num_mg24_cell m_joint_BRight = null;
	[SerializeField]
	private num_mg24_cell m_joint_TRight = null;

    /// <summary>
    /// These stay null until AllowingWaysByPlugin copies the plugin's arrays in.
    /// </summary>
    private HexDirections[] m_flowToOnTLeft;
    private HexDirections[] m_flowToOnTRight;
    private HexDirections[] m_flowToOnBLeft;
    private HexDirections[] m_flowToOnBRight;
    private CellType m_cellType = CellType.cell;
    /// <summary>
    /// FindePlugByDir iterates this array with foreach, so it must be assigned before that call or
    /// it throws.
    /// </summary>
    public num_mg24_connector[] m_connectors = null;

    [HideInInspector]
    public num_mg24_cell_plugin cellPlugin;
    [HideInInspector]
    public List<HexDirections> enterFrom = new List<HexDirections>();
    [HideInInspector]
    public int pluginIndex = -1;

    public bool isHasWater1 { get; protected set; }

    public bool isHasWater2 { get; protected set; }

    public bool captured = false;

    /// <summary>
    /// The first connector whose end on this cell faces tDir wins, and the result describes the
    /// other end of that connector. For example, a connector with cell1 == this, cell1ConnSide
    /// TopLeft, cell2 X and cell2ConnSide ButtomRight gives Plug(X, ButtomRight, conn) for tDir
    /// TopLeft. Returns null when no connector matches.
    /// </summary>
    public Plug FindePlugByDir(HexDirections tDir)
    {
        foreach(num_mg24_connector conn in m_connectors)
        {
            if(conn.cell1 == this && conn.cell1ConnSide == tDir)
            {
                return new Plug(conn.cell2, conn.cell2ConnSide, conn);
            }
            else if(conn.cell2 == this && conn.cell2ConnSide == tDir)
            {
                return new Plug(conn.cell1, conn.cell1ConnSide, conn);
            }
        }

        return null;
    }

    /// <summary>
    /// Only the four diagonal sides are looked up, so Top, Buttom and none always give false,
    /// whatever allowTop or allowButtom hold. The flags are read through virtual properties, so
    /// num_mg24_external_cell answers from its own fields.
    /// </summary>
    public bool AllowEnterDir(HexDirections tDir)
    {
        switch (tDir)
        {
            case HexDirections.ButtomLeft:
                return allowButtomLeft;
            case HexDirections.ButtomRight:
                return allowButtomRight;
            case HexDirections.TopLeft:
                return allowTopLeft;
            case HexDirections.TopRight:
                return allowTopRight;
            default:
                return false;
        }
    }

    /// <summary>
    /// Does nothing without a plugin. On a split cell, index 0 sets isHasWater1 and any other index
    /// sets isHasWater2. Every other type sets both flags whatever the index.
    /// </summary>
    public virtual void PlayAnim(int indexAnim = 0)
    {
        if (cellPlugin != null)
        {
            cellPlugin.PlayAnim(indexAnim);
            if (cellType == CellType.splitedCell)
            {
                if (indexAnim == 0)
                {
                    isHasWater1 = true;
                }
                else
                {
                    isHasWater2 = true;
                }
            }
            else
            {
                isHasWater1 = true;
                isHasWater2 = true;
            }
        }
    }

    /// <summary>
    /// On a split cell the default of 2 clears both flags. Index 0 clears only isHasWater1: 0 != 1
    /// is true and 0 != 0 is false. Index 1 clears only isHasWater2. Other types clear both.
    /// Nothing changes when cellPlugin is unset.
    /// </summary>
    public virtual void StopAllAnim(int tAnimIndex = 2)
    {
        if (cellPlugin)
        {
            cellPlugin.StopAllAnim(tAnimIndex);
            if (cellType == CellType.splitedCell)
            {
                if (tAnimIndex != 1)
                {
                    isHasWater1 = false;
                }
                if (tAnimIndex != 0)
                {
                    isHasWater2 = false;
                }
            }
            else
            {
                isHasWater1 = false;
                isHasWater2 = false;
            }
        }
    }

    public enum HexDirections
    {
        Top,
        TopLeft,
        ButtomLeft,
        Buttom,
        ButtomRight,
        TopRight,
        none
    }

    public enum CellType
    {
        cell,
        splitedCell,
        externalCell
    }

    /// <summary>
    /// These are virtual so the external cell can return its serialized tables instead. The private
    /// setters are used only by AllowingWaysByPlugin.
    /// </summary>
    public virtual HexDirections[] flowToOnTLeft { get { return m_flowToOnTLeft; } private set { m_flowToOnTLeft = value; } }
    public virtual HexDirections[] flowToOnTRight { get { return m_flowToOnTRight; } private set { m_flowToOnTRight = value; } }
    public virtual HexDirections[] flowToOnBLeft { get { return m_flowToOnBLeft; } private set { m_flowToOnBLeft = value; } }
    public virtual HexDirections[] flowToOnBRight { get { return m_flowToOnBRight; } private set { m_flowToOnBRight = value; } }

    public virtual bool allowTop { get; private set; }
    public virtual bool allowTopLeft { get; private set; }
    public virtual bool allowButtomLeft { get; private set; }
    public virtual bool allowButtom { get; private set; }
    public virtual bool allowButtomRight { get; private set; }
    public virtual bool allowTopRight { get; private set; }

    public virtual num_mg24_cell jointTop { get { return m_joint_Top; } }
    public virtual num_mg24_cell jointTopLeft { get { return m_joint_TLeft; } }
    public virtual num_mg24_cell jointButtomLeft { get { return m_joint_BLeft; } }
    public virtual num_mg24_cell jointButtom { get { return m_joint_Buttom; } }
    public virtual num_mg24_cell jointButtomRight { get { return m_joint_BRight; } }
    public virtual num_mg24_cell jointTopRight { get { return m_joint_TRight; } }


    public HexDirections[] CanGoTo(HexDirections tFrom)
    {

        switch (tFrom)
        {
            case HexDirections.ButtomLeft:

                break;
			case HexDirections.ButtomRight:

				break;
			case HexDirections.TopLeft:

				break;
			case HexDirections.TopRight:

				break;
        }

        return null;
    }

    public int index
    {
        get { return m_index; }
    }

    public CellType cellType
    {
        get { return m_cellType; }
        set { m_cellType = value; }
    }

    /// <summary>
    /// Base Awake runs first, then the single none entry is added to enterFrom.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        enterFrom.Add(HexDirections.none);
    }


    /// <summary>
    /// The flow arrays are assigned by reference, so later edits to the plugin's arrays show
    /// through here. All six allow flags are rewritten on each call, so permissions from a
    /// previously applied plugin never carry over.
    /// </summary>
    public void AllowingWaysByPlugin(num_mg24_cell_plugin plugin)
    {
        flowToOnBLeft = plugin.flowToOnBLeft;
		flowToOnBRight = plugin.flowToOnBRight;
		flowToOnTLeft = plugin.flowToOnTLeft;
		flowToOnTRight = plugin.flowToOnTRight;
		
		if (plugin.allowButtom)
		{
			allowButtom = true;
		}
		else { allowButtom = false; }


		if (plugin.allowButtomLeft)
		{
			allowButtomLeft = true;
		}
		else {	allowButtomLeft = false; }

		if (plugin.allowButtomRight)
		{
			allowButtomRight = true;
		}
		else { allowButtomRight = false; }

		if (plugin.allowTop)
		{
			allowTop = true;
		}
		else { allowTop = false; }

		if (plugin.allowTopLeft)
		{
			allowTopLeft = true;
		}
		else { allowTopLeft = false; }

		if (plugin.allowTopRight)
		{
			allowTopRight = true;
		}
		else { allowTopRight = false; }


    }


    /// <summary>
    /// One end of a connector: the cell at that end, the side of that cell the connector attaches
    /// to, and the connector itself.
    /// </summary>
    public class Plug
    {
        private num_mg24_cell m_cell;
        private HexDirections m_dir;
        private num_mg24_connector m_connector;

        public Plug(num_mg24_cell tCell, HexDirections tDir, num_mg24_connector tConnector)
        {
            m_cell = tCell;
            m_dir = tDir;
            m_connector = tConnector;
        }

        public num_mg24_cell cell
        {
            get { return m_cell; }
        }

        public HexDirections dir
        {
            get { return m_dir; }
        }

        public num_mg24_connector connector
        {
            get { return m_connector; }
        }

        /// <summary>
        /// Returns the opposite end of the same connector. Returns null when m_cell is neither
        /// endpoint. If both endpoints are the same cell, the cell2 end is returned.
        /// </summary>
        public Plug OtherSide()
        {
            if(connector.cell1 == m_cell)
            {
                return new Plug(connector.cell2, connector.cell2ConnSide, m_connector);
            }
            else if(connector.cell2 == m_cell)
            {
                return new Plug(connector.cell1, connector.cell1ConnSide, m_connector);
            }

            return null;
        }
    }
}
