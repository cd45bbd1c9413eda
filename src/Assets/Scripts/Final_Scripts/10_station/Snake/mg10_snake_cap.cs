/*
 * Moves one segment sprite of the snake along the field grid and keeps track of its current,
 * previous, source and target cells. The sprite moves either in discrete steps toward a target
 * cell or to a fraction of the way between two cells, and it snaps back onto a cell centre when a
 * step completes. After each non-reset snap it raises onPrevAlign, so a listening segment can move
 * into the cell this one left, and the alignment passes down the chain that way. The field and
 * chain come from static members of minigame_10_snake_lock, which must be set before any movement
 * or alignment call. Clone copies the sprite together with its thread and both light sprites.
 */
using UnityEngine;
using MG_Tools;

/// <summary>
/// Обертка для спрайта головки змейки, на которой содержится вся основная логика
/// В основном содержит одну головку и несколько дубликатов ее заполняющих хвост змейки
/// </summary>
public class mg10_snake_cap : GameElement
{
    #region fields
    #region serialized
    [SerializeField]
    private Sprite m_thread;

    [SerializeField]
    private Sprite m_lightGreen;

    [SerializeField]
    private Sprite m_lightRed;
    #endregion

    #region public
    #endregion

    #region private
    /// <summary>
    /// Позиция ячейки, в которой змейка стояла до этого
    /// </summary>
    private Point m_prevPosOnField = new Point(-1, -1);
    
    /// <summary>
    /// Позиция ячейки, в которой сейчас находится спрайт
    /// </summary>
    private Point m_posOnfield = new Point(-1, -1);

    /// <summary>
    /// Последняя точка с которой ползла змейка
    /// </summary>
    private Point m_moveFrom = new Point(-1, -1);

    /// <summary>
    /// ТОчка до которой ползет змейка
    /// </summary>
    private Point m_moveTo = new Point(-1, -1);

    /// <summary>
    /// Set when a discrete step reaches its target. The next Move call then starts a new step from
    /// the current cell instead of moving further.
    /// </summary>
    private bool m_flag = false;
    #endregion
    #endregion
    #region methods

    public Sprite selfSprite
    {
        get
        {
            // Looks the Sprite up on this game object on every access.
            return GetComponent<Sprite>();
        }
    }
    
    public Point posOnField
    {
        get
        {
            return m_posOnfield;
        }
        set
        {
            // The previous cell is updated only on a real change of cell, and never to (0, 0) or
            // the (-1, -1) unset marker. Resets and repeated assignments therefore keep the last
            // distinct cell, which followers align to.
            if (value != new Point(0, 0) && value != new Point(-1, -1) && m_posOnfield != value)
            {
                m_prevPosOnField = m_posOnfield;
            }
            m_posOnfield = value;
        }
    }

    public Point moveTo
    {
        get
        {
            return m_moveTo;
        }
        set
        {
            m_moveTo = value;
        }
    }

    public Point prevPosOnField
    {
        get
        {
            return m_prevPosOnField;
        }
        set
        {
            if (value == new Point(0, 0))
            {
                Debug.LogWarning("fdfdffgdg");
            }
            m_prevPosOnField = value;
        }
    }

    public Point moveFrom
    {
        get
        {
            return m_moveFrom;
        }
        private set
        {
            m_moveFrom = value;
        }
    }

    public MG_Tools.Direction currDirMovment { get; set; }
    /// <summary>
    /// Отображает насколько далеко фигура преодолела от пункта а до пункта б. Выражается число в процентах.
    /// </summary>
    public float currentMovmentPercentage
    {
        // Returns the remaining distance to moveTo as a fraction of the whole step, currentDist /
        // totalDistanse. With cells 10 units apart and the sprite 2.5 units from moveTo, it yields
        // 0.25, so the value falls toward 0 as the sprite approaches.
        get 
        {
            Vector3 posB = minigame_10_snake_lock.s_field.GetNearestPos(moveTo);
            Vector3 posA = minigame_10_snake_lock.s_field.GetNearestPos(moveFrom);
            float totalDistanse = Vector2.Distance(posB, posA);

            float currentDist = Vector2.Distance(posB, transform.position);

            return 1.0f / (totalDistanse / currentDist);
        }
    }

    public bool isTail
    {
        get
        {
            return minigame_10_snake_lock.s_chain.tail == this ? true : false;
        }
    }

    public bool isHead
    {
        get
        {
            return minigame_10_snake_lock.s_chain.head == this ? true : false;
        }
    }

    public Spring spring
    {
        get
        {
            // Reads the Spring from the thread sprite; Clone adds one to each cloned thread.
            return m_thread.GetComponent<Spring>();
        }
    }

	public override void Awake ()
    {
		base.Awake ();
	}

    public void Start()
    {
        // Each segment starts with the red light shown and the green one hidden; SwitchGreen swaps
        // them.
        if (m_lightGreen != null)
        {
            m_lightGreen.Hide();
        }

        if (m_lightRed != null)
        {
            m_lightRed.Show();
        }
    }

    public mg10_snake_cap Clone()
    {
        // A fresh mg10_snake_cap is added to a copy of this sprite, so the clone starts with the
        // (-1, -1) cell defaults and no onPrevAlign handler. The thread and both lights are cloned
        // and reparented under it so they move with the new segment.
        Sprite clonedSelf = selfSprite.Clone();

        mg10_snake_cap cnp =  clonedSelf.gameObject.AddComponent<mg10_snake_cap>();

        cnp.m_thread = m_thread.Clone();
        cnp.m_thread.transform.parent = cnp.transform;
        cnp.m_thread.gameObject.AddComponent<Spring>();

        cnp.m_lightGreen = m_lightGreen.Clone();
        cnp.m_lightGreen.transform.parent = cnp.transform;

        cnp.m_lightRed = m_lightRed.Clone();
        cnp.m_lightRed.transform.parent = cnp.transform;

        return cnp;
    }

    public void AddThread(Sprite tThread)
    {
        m_thread = tThread;
    }
    
    public void UpdateThread()
    {
    }

    /// <summary>
    /// Двигает змейку дискретно
    /// </summary>
    public void Move(Point tNextPointOnfield, float tDistance)
    {
        // Starts a new step without moving when no step is active (either end is still (-1, -1))
        // or the last step has just ended. The step runs from the current cell to
        // tNextPointOnfield.
        if (moveTo == new Point(-1, -1) || moveFrom == new Point(-1, -1) || m_flag)
        {
            moveFrom = posOnField;
            moveTo = tNextPointOnfield;
            m_flag = false;
        }
        else
        {
            Vector2 posA = new Vector2(transform.position.x, transform.position.y);
            Vector2 posB = minigame_10_snake_lock.s_field.GetNearestPos(moveTo);
            float distToTarget = Vector2.Distance(posA, posB);
            // When the remaining distance is shorter than tDistance the sprite would overshoot. It
            // is placed exactly on the target and snapped to the grid, which updates the cells and
            // notifies the follower, and m_flag ends the step.
            if (tDistance > distToTarget || distToTarget == 5.0f)
            {
                transform.position = new Vector3(posB.x, posB.y, transform.position.z);

                AlignByMap();
                m_flag = true;
            }
            else
            {
                // The direction comes from the difference of the two cells' grid coordinates, with
                // y passed through RevertCoordY, and is normalised so tDistance is the world
                // distance moved. For example, from (2, 3) to (3, 3) the sprite moves tDistance
                // along +x.
                transform.position += (new Vector3(moveTo.x, minigame_10_snake_lock.s_field.RevertCoordY(moveTo.y)) -
                                       new Vector3(moveFrom.x, minigame_10_snake_lock.s_field.RevertCoordY(moveFrom.y))).normalized * tDistance;
            }
            
            UpdateThread();
        }
    }

    public void Move(MG_Tools.Direction tDirection, float tDistance)
    {
        // The field picks the neighbour of the current cell in tDirection. The direction is stored
        // after the step so currDirMovment reflects the last request.
        Move(minigame_10_snake_lock.s_field.FindeNextCellByDir(posOnField, tDirection), tDistance);
        currDirMovment = tDirection;
    }

    public void StopDraging()
    {         
        // Clearing both ends makes the next Move call begin a fresh step from the current cell.
        moveTo = new Point(-1, -1);
        moveFrom = new Point(-1, -1);
    }

    /// <summary>
    /// Плавно двигает спрайт головки относительно ее координат на поле
    /// </summary>
    public void MoveByPercentage(Point tNextPointOnField, float tPercentage)
    {
        // Fractions of 0.1 or less snap the sprite back onto its own cell. Larger ones place it
        // that far along the line between the two cell centres; for example, 0.5 gives the
        // midpoint. The step ends are then recorded.
        if (tPercentage > 0.1f)
        {
            Vector3 newPos = CalculateContainedPointByPercentage(
                                                                    minigame_10_snake_lock.s_field.GetNearestPos(posOnField),
                                                                    minigame_10_snake_lock.s_field.GetNearestPos(tNextPointOnField),
                                                                    tPercentage
                                                                );
            newPos.z = transform.position.z;
            transform.position = newPos;
            moveFrom = posOnField;
            moveTo = tNextPointOnField;
        }
        else
        {
            AlignByMap();
        }
        UpdateThread();
    }

    public void SwitchGreen()
    {
        m_lightRed.Hide();
        m_lightGreen.Show();
    }

    public void Reset()
    {
        // prevPosOnField is cleared first because the posOnField setter ignores the (-1, -1)
        // marker. AlignByMap(true) then reads the cell under the sprite, without notifying
        // followers or adding a ball.
        prevPosOnField = new Point(-1, -1);
        posOnField = new Point(-1, -1);
        currDirMovment = MG_Tools.Direction.None;
        moveTo = new Point(-1, -1);
        moveFrom = new Point(-1, -1);

        AlignByMap(true);
    }

    public void AlignByMap(bool tReseting = false)
    {
        // With no current cell, as after Reset, the previous cell becomes the cell under the
        // sprite, so previous equals current and followers take the AlignByMovingFromPos branch.
        if (posOnField == new Point(-1, -1))
        {
            prevPosOnField = minigame_10_snake_lock.s_field.GetCoordByCenter(transform.position);
        }
        else if (prevPosOnField != posOnField)
        {
            prevPosOnField = posOnField;
        }

        posOnField = minigame_10_snake_lock.s_field.GetCoordByCenter(transform.position);

        Vector3 newPosition = minigame_10_snake_lock.s_field.GetNearestPos(posOnField);
        newPosition.z = transform.position.z;
        transform.position = newPosition;

        // tReseting suppresses both the follower callback and tail growth, so a reset neither
        // ripples through the chain nor creates balls.
        if (onPrevAlign != null && tReseting == false)
        {
            onPrevAlign(this);
        }

        if (tReseting == false)
        {
            AddBallIfNeed();
        }
    }

    public void AlignByMap(Point tPos)
    {
        // Places the segment on a given cell rather than the one under it. Through the setter, the
        // old cell becomes prevPosOnField whenever it changes.
        posOnField = tPos;

        Vector3 newPosition = minigame_10_snake_lock.s_field.GetNearestPos(posOnField);
        newPosition.z = transform.position.z;
        transform.position = newPosition;

        if (onPrevAlign != null)
        {
            onPrevAlign(this);
        }

        AddBallIfNeed();
    }

    /// посчитает какая координата между @from и @to будет иметь final. 
    /// 0 < percetage < 1; 
    public Vector2 CalculateContainedPointByPercentage(Vector2 from, Vector2 to, float percentage)
    {
        // The distance argument works out to the full from-to distance times percentage, because
        // the /100 and *100 cancel. For example, 8 units at 0.25 gives 2 units along the line.
        return MG_Tool_Functions.CalculateContainedPoint(from,
                                                        to,
                                                        (Vector2.Distance(from, to) * 1.0f / 100.0f) * (percentage * 100.0f));
    }

    /// <summary>
    /// @init: метод вызывается колбеком с @tPrevCap; выравнивание по предыдущей позиции.
    /// </summary>
    public void OnAlignByPrev(mg10_snake_cap tPrevCap)
    {
        // If the leading segment changed cell, this one moves into the cell the leader left, so
        // the chain follows cell by cell. If the leader stayed put, this one only re-centres on
        // its own cell.
        if (tPrevCap.prevPosOnField != tPrevCap.posOnField)
        {
            AlignByMap(tPrevCap.prevPosOnField);
        }
        else
        {
            AlignByMovingFromPos();
        }
    }

    public void AlignByMovingFromPos()
    {
        // Does nothing until a step has been recorded. After that it re-centres on the current
        // cell without changing cells and still passes the alignment on to its follower.
        if (moveFrom != new Point(-1, -1))
        {
            Vector3 newPosition = minigame_10_snake_lock.s_field.GetNearestPos(posOnField);
            newPosition.z = transform.position.z;
            transform.position = newPosition;

            AddBallIfNeed();

            if (onPrevAlign != null)
            {
                onPrevAlign(this);
            }
        }
    }

    public void AddBallIfNeed()
    {
        // Only the tail grows the chain, and not while it sits on cell (5, 0). Because this runs
        // after every non-reset alignment, each landing of the tail elsewhere asks the chain for a
        // new ball.
        if (isTail && posOnField != new Point(5, 0))
        {
            minigame_10_snake_lock.s_chain.CreateNewBall();
        }
    }

    /// <summary>
    /// Receives this segment after it has aligned, so a handler such as another segment's
    /// OnAlignByPrev can read its prevPosOnField.
    /// </summary>
    public System.Action<mg10_snake_cap> onPrevAlign;
 
	public override void DoUpdate (float timeDelta)
    {
        base.DoUpdate(timeDelta);
    }
    #endregion
}
