/*
 * A link between two cells, each end naming the side of its cell it attaches to, with a flow
 * sprite that can be faded in or out. Show and Hide go through the isVisible flag so repeated
 * calls do not restart the fade. ConnectorHasWater combines the two cells' side permissions and
 * fill flags to decide whether water passes through this link.
 */
using UnityEngine;

public class num_mg24_connector : GameElement
{

    [SerializeField]
    num_mg24_cell m_cell1Ref;
    [SerializeField]
    num_mg24_cell m_cell2Ref;
    [SerializeField]
    Sprite m_animationFlow;
    [SerializeField]
    num_mg24_cell.HexDirections m_cell1ConnSide = num_mg24_cell.HexDirections.none;
    [SerializeField]
    num_mg24_cell.HexDirections m_cell2ConnSide = num_mg24_cell.HexDirections.none;
    /// <summary>
    /// Starts false and is changed only by ShowAnim and HideAnim.
    /// </summary>
    bool m_isVisible;

    /// <summary>
    /// Cleared by Hide and HideAnim; nothing in this class sets it to true.
    /// </summary>
    public bool alreadyUsed = false;

	public num_mg24_cell cell1
	{
		get { return m_cell1Ref; }
	}

	public num_mg24_cell cell2
	{
		get { return m_cell2Ref; }
	}
	

	public num_mg24_cell.HexDirections cell1ConnSide
	{
		get { return m_cell1ConnSide; }
	}

	public num_mg24_cell.HexDirections cell2ConnSide
	{
		get { return m_cell2ConnSide; }
	}

	public bool isVisible
	{
		get { return m_isVisible; }
	}

    /// <summary>
    /// Unconditional; Show is the guarded entry point.
    /// </summary>
    public void ShowAnim()
    {	
		m_isVisible = true;
        m_animationFlow.Show();
        m_animationFlow.FadeIn();
    }

    public void HideAnim()
    {
        alreadyUsed = false;
		m_isVisible = false;
		m_animationFlow.Hide();
        m_animationFlow.FadeOut();
    }

    /// <summary>
    /// alreadyUsed is reset even when the connector is already hidden; the fade-out only runs if it
    /// was visible.
    /// </summary>
    public void Hide()
    {
        alreadyUsed = false;
        if (isVisible)
        {
            HideAnim();
        }
    }

    public void Show()
    {
        if (!isVisible)
        {
            ShowAnim();
        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public void Start()
    {
		
    }

    /// <summary>
    /// Both cells must be set and must accept this connector's side through AllowEnterDir before
    /// any fill flag is read. On a split cell, a top-diagonal side reads isHasWater2 and a
    /// bottom-diagonal side reads isHasWater1; on other types either flag is enough. Both ends must
    /// qualify. For example, a split cell1 on TopLeft with only isHasWater1 set fails, so the
    /// result is false.
    /// </summary>
    public bool ConnectorHasWater()
    {
        bool tFirstCond = false;
        bool tSecondCond = false;

        if (m_cell1Ref != null && m_cell2Ref != null && m_cell1Ref.AllowEnterDir(cell1ConnSide) && m_cell2Ref.AllowEnterDir(cell2ConnSide) )
		{

            if (m_cell1Ref.cellType == num_mg24_cell.CellType.splitedCell)
            {
                // Top and Buttom never reach here, because AllowEnterDir already returned false
                // for them.
                if (cell1ConnSide == num_mg24_cell.HexDirections.TopLeft ||
                   cell1ConnSide == num_mg24_cell.HexDirections.TopRight)
                {
                    if(m_cell1Ref.isHasWater2)
                    {
                        tFirstCond = true;
                    }
                }
                if (cell1ConnSide == num_mg24_cell.HexDirections.ButtomLeft ||
                    cell1ConnSide == num_mg24_cell.HexDirections.ButtomRight)
                {
                    if (m_cell1Ref.isHasWater1)
                    {
                        tFirstCond = true;
                    }
                }
            }
            else if (m_cell1Ref.isHasWater1 || m_cell1Ref.isHasWater2)
            {
                tFirstCond = true;
            }


			if(m_cell2Ref.cellType == num_mg24_cell.CellType.splitedCell)
			{
				if (cell2ConnSide == num_mg24_cell.HexDirections.TopLeft ||
				   cell2ConnSide == num_mg24_cell.HexDirections.TopRight)
				{
					if (m_cell2Ref.isHasWater2)
					{
						tSecondCond = true;
					}
				}
				if (cell2ConnSide == num_mg24_cell.HexDirections.ButtomLeft ||
					cell2ConnSide == num_mg24_cell.HexDirections.ButtomRight)
				{
					if (m_cell2Ref.isHasWater1)
					{
						tSecondCond = true;
					}
				}
			}
			else if(m_cell2Ref.isHasWater1 || m_cell2Ref.isHasWater2)
			{
				tSecondCond = true;
			}


			return tFirstCond && tSecondCond;
        }

        return false;
    }
}
