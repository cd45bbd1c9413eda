/*
 * Runs a snake-style lock puzzle in which the player drags the head of a chain of caps across a
 * grid, the body follows, and the puzzle is won once every cell holding 0 is covered by a cap.
 * DoUpdate turns mouse drags into grid directions with GetDirection, drops those that
 * SnakeField.GetUnallowDirections blocks, and moves the Chain; on release the chain snaps to cells
 * and IsWin is checked. The static s_field and s_chain, set in Start, are the shared state that
 * the nested classes and the win check read. Reset and skip both unwind the chain to its start
 * cell in timed steps, and skip then drives a fixed route in SkipAnim until it wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MG_Tools;
using Actions;
using Action = System.Action;

public class minigame_10_snake_lock : MinigameScene
{
    [SerializeField] private MG_Tools.Field_component m_fieldComponent;
    [SerializeField] private mg10_restButton m_resetButton;
    [SerializeField] private Sprite m_digits10;
    [SerializeField] private Sprite m_digits1;
    [SerializeField] private Sprite m_greenLight;
    [SerializeField] private Sprite m_redLight;
    [SerializeField] private mg10_snake_cap m_ball1;
    [SerializeField] private mg10_snake_cap m_ball2;
    [SerializeField] private ActiveZone m_zoneCapDrag;

    /// <summary>
    /// True from a mouse press inside m_zoneCapDrag until the button is released.
    /// </summary>
    private bool m_isDrag = false;
    /// <summary>
    /// Stops new drags from starting while the chain is unwinding or the skip route is playing;
    /// UnwindToStart and UnwindingBack clear it again.
    /// </summary>
    private bool m_blocked = false;
    /// <summary>
    /// Guards the moving sound so only one plays at a time; each sound's onFinish callback clears
    /// it.
    /// </summary>
    private bool m_isPlaySound = false;

    /// <summary>
    /// Set by onUnwindEnd after a skip's unwind completes; from then on DoUpdate ignores the mouse
    /// and calls SkipAnim every frame.
    /// </summary>
    private bool m_skipMode = false;
    /// <summary>
    /// Index of the SkipAnim waypoint being driven, from 0 to 11; it only grows, and at 11 no
    /// waypoint matches any more.
    /// </summary>
    private int m_skipStep = 0;
    /// <summary>
    /// Called once UnwindingBack has returned the chain to its start; only OnSkip assigns it.
    /// </summary>
    private Action onUnwindEnd;
    private bool m_isSkip = false;

    private SnakeField m_field = new SnakeField();
    private Chain m_chaine = new Chain();
    
    private Vector3 m_prevPos = Vector3.zero;

    /// <summary>
    /// Static so SnakeField, Chain and the win check can reach the active field and chain without
    /// holding a reference; Start points them at this instance's objects.
    /// </summary>
    public static SnakeField s_field;
    public static Chain s_chain;

    /// <summary>
    /// Collects the cell under each cap's centre, removes those cells from the list of all cells
    /// holding 0, and wins only if nothing remains. Duplicate cap cells are harmless, because
    /// List.Remove deletes one entry and finds nothing the second time.
    /// </summary>
    public bool IsWin() 
    {
        List<Point> completeCaps = new List<Point>();
        List<Point> allCaps = new List<Point>();
        foreach (var item in s_chain.caps)
        {
            completeCaps.Add(s_field.GetCoordByCenter(item.transform.position));
        }

        for (int i = 0; i < s_field.height; i++)
        {
            for (int j = 0; j < s_field.width; j++)
            {
                if (s_field[i, j] == 0) // is not hole
                {
                    allCaps.Add(new Point(j, i));
                }
            }
        }

        foreach (var item in completeCaps)
        {
            allCaps.Remove(item);
        }

        // An open cell with no cap on it means the puzzle is not solved yet, so none of the
        // completion effects below run.
        if (allCaps.Count > 0) 
        {
            return false;
        }

        s_chain.SwitchGreen();
        m_greenLight.Show();
        m_redLight.Hide();
        m_resetButton.ignoreMouse = true;

        PlaySound("10/10_mg_snake/swichon_lamp");
        Scene_10_station.stateMachine.ActiveteRemote("state_mg_snake");

        // OnComplete runs 0.2 s later, which leaves time for the green switch and the lamp sound
        // first.
        Invoke("OnComplete", 0.2f);

        return true;
    }

    public override void Awake() 
    {
        base.Awake();
        m_returnLocationID = "10_station";
    }
    
    public override void Start()
    {
        base.Start();
        // The field component is reinitialised and copied into m_field before the statics are
        // published, so anything reading s_field sees the current layout.
        m_fieldComponent.ReInit();
        m_field.InitByOtherField(m_fieldComponent);
        s_field = m_field;

        s_chain = m_chaine;

        m_ball1.AlignByMap();
        m_ball2.AlignByMap();

        // Order fixes the roles: m_ball1 at index 0 is the head and m_ball2 is the tail.
        s_chain.caps.Add(m_ball1);
        s_chain.caps.Add(m_ball2);
        // Links ball 2 to ball 1: ball 1 triggers ball 2's alignment through onPrevAlign, and ball
        // 2's spring is attached to ball 1. CreateNewBall extends the same pattern to each new
        // tail.
        m_ball1.onPrevAlign = m_ball2.OnAlignByPrev;
        m_ball2.spring.SetEdges(gameObject: m_ball2.gameObject, target: m_ball1.gameObject);

        m_greenLight.Hide();
        m_redLight.Show();

        // Reset blocks new drags right away; UnwindToStart unblocks at once if the head is already
        // at the start cell, otherwise the unwind unblocks when it finishes.
        m_resetButton.onMouseClick += (MouseResponder a) => {
            PlaySound("10/10_mg_snake/reset");
            m_blocked = true;
            UnwindToStart();
        };

        // Two caps give a counter value of 1, since the counter always shows caps.Count - 1.
        SetDigits(1);
    }

    /// <summary>
    /// onUnwindEnd is set before the unwind starts so that reaching the start switches DoUpdate
    /// into SkipAnim. m_isSkip makes only the first call mark the game complete and start
    /// unwinding.
    /// </summary>
    public override void OnSkip()
    {
        onUnwindEnd = () => {
            m_skipMode = true;
        };

        if (!m_isSkip)
        {
            m_resetButton.ignoreMouse = true;
            m_isSkip = true;
            GameState.SetIfNot(name + "_complete", true); 
            UnwindingBack();
        }
    }

    /// <summary>
    /// Picks the dominant axis of the mouse movement. For example, prev (0,0) and curr (3,1) give
    /// diffX 3 &gt; diffY 1, and since x grew the result is Right. A movement under 1 unit on both
    /// axes, or with equal deltas, gives None. Mouse y growing means Up, which matches the field,
    /// where Up lowers the row index.
    /// </summary>
    public Direction GetDirection(Vector2 tPrevPos, Vector2 tCurrPos)
    {
        float diffX;

        float minX = Mathf.Min(tPrevPos.x, tCurrPos.x);
        float maxX = Mathf.Max(tPrevPos.x, tCurrPos.x);
        diffX = maxX - minX;

        float minY = Mathf.Min(tPrevPos.y, tCurrPos.y);
        float maxY = Mathf.Max(tPrevPos.y, tCurrPos.y);
        float diffY = maxY - minY;

        if (diffY < 1f && diffX < 1f)
        {
            return Direction.None;
        }
        else
        {
            if (diffX > diffY)
            {
                if (tPrevPos.x > tCurrPos.x)
                {
                    return Direction.Left;
                }
                else
                {
                    return Direction.Right;
                }
            }
            else if (diffX < diffY)
            {
                if (tPrevPos.y > tCurrPos.y)
                {
                    return Direction.Down;
                }
                else
                {
                    return Direction.Up;
                }
            }
        }

        return Direction.None;
    }

    /// <summary>
    /// Called every frame in skip mode, it drives the head through a fixed list of waypoint cells.
    /// A step moves the chain 15 units per call toward its waypoint until the head is within 5
    /// units of that cell's position; it then snaps the caps, updates the counter and advances
    /// m_skipStep. The checks run in sequence, so several steps can advance in one frame when the
    /// head is already close.
    /// </summary>
    public void SkipAnim()
    {
        m_blocked = true;
        m_resetButton.ignoreMouse = true;

        // Step 0 runs from the start cell (5,1) down column 5 to (5,5); the later steps follow
        // (3,5), (3,3), (4,3), (4,2), (1,2), (1,4), (2,4), (2,5), (1,5) and (1,6).
        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(5, 5))) > 5f && m_skipStep == 0)
        {
            s_chain.Move(Direction.Down, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        } else
        {
            if (m_skipStep == 0)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(3, 5))) > 5f && m_skipStep == 1)
        {
            s_chain.Move(Direction.Left, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        }
        else
        {
            if (m_skipStep == 1)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(3, 3))) > 5f && m_skipStep == 2)
        {
            s_chain.Move(Direction.Up, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        } else
        {
            if (m_skipStep == 2)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(4, 3))) > 5f && m_skipStep == 3)
        {
            s_chain.Move(Direction.Right, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        } else
        {
            if (m_skipStep == 3)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(4, 2))) > 5f && m_skipStep == 4)
        {
            s_chain.Move(Direction.Up, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        }
        else
        {
            if (m_skipStep == 4)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(1, 2))) > 5f && m_skipStep == 5)
        {
            s_chain.Move(Direction.Left, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        }
        else
        {
            if (m_skipStep == 5)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(1, 4))) > 5f && m_skipStep == 6)
        {
            s_chain.Move(Direction.Down, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        }
        else
        {
            if (m_skipStep == 6)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(2, 4))) > 5f && m_skipStep == 7)
        {
            s_chain.Move(Direction.Right, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        }
        else
        {
            if (m_skipStep == 7)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(2, 5))) > 5f && m_skipStep == 8)
        {
            s_chain.Move(Direction.Down, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        }
        else
        {
            if (m_skipStep == 8)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(1, 5))) > 5f && m_skipStep == 9)
        {
            s_chain.Move(Direction.Left, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        } 
        else
        {
            if (m_skipStep == 9)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
            }
        }

        if (Vector2.Distance(m_chaine.head.transform.position, m_field.GetNearestPos(new Point(1, 6))) > 5f && m_skipStep == 10)
        {
            s_chain.Move(Direction.Down, 15f);
            if (!m_isPlaySound)
            {
                m_isPlaySound = true;
                PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                    m_isPlaySound = false;
                };
            }
        }
        else
        {
            if (m_skipStep == 10)
            {
                s_chain.AlignCaps();
                SetDigits(s_chain.caps.Count - 1);
                m_skipStep++;
                // The last waypoint completes the route, so the win check runs here instead of on
                // a mouse release.
                IsWin();
            }
        }    
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        
        if (!m_skipMode)
        {
            // A drag can start only on a fresh press inside the cap drag zone and only while no
            // reset or skip unwind is running.
            if(Input.GetMouseButtonDown(0)
            && !m_isDrag 
            && MG_Tool_Functions.MeshCast(m_zoneCapDrag.collider, App.mousePosition2D)
            && !m_blocked
            ) 
            {
                m_isDrag = true;
                m_prevPos = App.mousePosition2D;
            }

            if (Input.GetMouseButton(0) && m_isDrag)
            {
                // The direction comes from the mouse motion since the last consumed position.
                // Direction.None is never in the blocked list, so a movement under one unit also
                // takes this branch and resets m_prevPos.
                Direction inputDir = GetDirection(m_prevPos, App.mousePosition2D);
                if (!s_field.GetUnallowDirections(s_chain.head.posOnField).Contains(inputDir))
                {
                    s_chain.Move(inputDir, Vector2.Distance(m_prevPos, App.mousePosition2D));

                    m_prevPos = App.mousePosition2D;

                    if (!m_isPlaySound)
                    {
                        m_isPlaySound = true;
                        PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                            m_isPlaySound = false;
                        };
                    }
                }
                else if (!s_field.GetUnallowDirections(s_chain.head.posOnField).Contains(s_chain.head.currDirMovment))
                {
                    s_chain.Move(s_chain.head.currDirMovment, Vector2.Distance(m_prevPos, App.mousePosition2D));
                    m_prevPos = App.mousePosition2D;
                    if (!m_isPlaySound)
                    {
                        m_isPlaySound = true;
                        PlaySound("10/10_mg_snake/moving_caps").onFinish = (AudioItem a) => {
                            m_isPlaySound = false;
                        };
                    }
                }

                SetDigits(s_chain.caps.Count - 1);
            }

            if (Input.GetMouseButtonUp(0))
            {
                // Clearing the head's target and direction, then snapping, leaves every cap on a
                // whole cell before IsWin maps cap centres to cells.
                m_isDrag = false;

                s_chain.head.moveTo = new Point(-1, -1);
                s_chain.head.currDirMovment = Direction.None;
                s_chain.AlignCaps();

                SetDigits(s_chain.caps.Count - 1);
                if (IsWin())
                {
                    Debug.Log("Win!!!");
                }
            }
        } else
        {
            SkipAnim();
        }
    }

    /// <summary>
    /// Does nothing except unblock input when the head already sits on the start cell (5,1);
    /// otherwise it starts the repeating unwind.
    /// </summary>
    public void UnwindToStart()
    {
        if (s_field.GetCoordByCenter(s_chain.head.transform.position) != new Point(5, 1))
        {
            UnwindingBack();
        }
        else
        {
            m_blocked = false;
        }
    }

    /// <summary>
    /// Each pass starts a 0.1 s move of every cap except the tail onto the current position of the
    /// cap behind it, so the head retreats one slot along the body. After 0.12 s, slightly longer
    /// than the move, it checks the head's cell and either repeats or finishes. Finishing destroys
    /// the extra caps, puts the tail at (5,0), resets the two remaining caps, refreshes the
    /// counter, unblocks input and runs onUnwindEnd.
    /// </summary>
    private void UnwindingBack()
    {
        for (int i = m_chaine.caps.Count - 2; i >= 0; i--)
        {
            m_chaine.caps[i].RunAction(MoveTo.Create(0.1f, m_chaine.caps[i+1].transform.position));
        }
        
        AddTimer(0.12f, (Timer timer) => {
            if (s_field.GetCoordByCenter(s_chain.head.transform.position) != new Point(5, 1))
            {
                UnwindingBack();
            }
            else
            {
                s_chain.Delete();
                m_chaine.tail.posOnField = new Point(5, 0);
                for (int i = 0; i < m_chaine.caps.Count; i++)
                {
                    m_chaine.caps[i].Reset();
                }
                
                SetDigits(s_chain.caps.Count - 1);
                m_blocked = false;
                if (onUnwindEnd != null) onUnwindEnd();
            }
        });
    }

    /// <summary>
    /// Frames 0–8 show digits 1–9 and frame 9 shows 0, so a digit d uses frame d - 1, or 9 when d
    /// is 0. For example, 23 gives a tens frame of 1 and a ones frame of 2. Below 10 the tens
    /// sprite gets frame 9, the same frame as a zero digit.
    /// </summary>
    public void SetDigits(int num)
    {
        if (num < 10)
        {
            m_digits10.frame = 9;
        } 
        else
        {
            m_digits10.frame = (num / 10) - 1;
            num %= 10;
        }

        m_digits1.frame = num == 0 ? 9 : num - 1;
    }

    public class SnakeField : Field_matrix
    {
        public SnakeField() {}

        /// <summary>
        /// Returns the neighbouring cell in the given direction, where Up lowers y and Down raises
        /// it. Moves above row 0, left of column 0, and any other direction value all return the
        /// sentinel (-1,-1).
        /// </summary>
        public Point FindeNextCellByDir(Point tCurrPos, Direction tDir)
        {
            switch (tDir)
            {
                case Direction.Up:
                    if ((tCurrPos.y - 1) >= 0)
                    {
                        return new Point(tCurrPos.x, tCurrPos.y - 1);
                    }
                    else return new Point(-1, -1);

                case Direction.Left:
                    if ((tCurrPos.x - 1) >= 0)
                    {
                        return new Point(tCurrPos.x - 1, tCurrPos.y);
                    }
                    else return new Point(-1, -1);

                case Direction.Right:
                    if ((tCurrPos.x) < width)
                    {
                        return new Point(tCurrPos.x + 1, tCurrPos.y);
                    }
                    else return new Point(-1, -1);

                case Direction.Down:
                    if ((tCurrPos.y) < height)
                    {
                        return new Point(tCurrPos.x, tCurrPos.y + 1);
                    }
                    else return new Point(-1, -1);

                default:
                    return new Point(-1, -1);
            }
        }

        /// <summary>
        /// A direction is blocked when a cap already sits in the neighbouring cell or that cell's
        /// value is not 0. The method reads the static s_chain and s_field rather than this
        /// instance, so it needs Start to have run. The list never contains Direction.None.
        /// </summary>
        public List<Direction> GetUnallowDirections(Point tCurPos)
        {
            List<Direction> blockDirections = new List<Direction>();

            if (s_chain.GetCapByPos(s_field.FindeNextCellByDir(tCurPos, Direction.Down)) || 
            s_field[s_field.FindeNextCellByDir(tCurPos, Direction.Down)] != 0)
            {
                blockDirections.Add(Direction.Down);
            }

            if (s_chain.GetCapByPos(s_field.FindeNextCellByDir(tCurPos, Direction.Left)) || 
            s_field[s_field.FindeNextCellByDir(tCurPos, Direction.Left)] != 0)
            {
                blockDirections.Add(Direction.Left);
            }

            if (s_chain.GetCapByPos(s_field.FindeNextCellByDir(tCurPos, Direction.Right)) || 
            s_field[s_field.FindeNextCellByDir(tCurPos, Direction.Right)] != 0)
            {
                blockDirections.Add(Direction.Right);
            }

            if (s_chain.GetCapByPos(s_field.FindeNextCellByDir(tCurPos, Direction.Up)) || 
            s_field[s_field.FindeNextCellByDir(tCurPos, Direction.Up)] != 0)
            {
                blockDirections.Add(Direction.Up);
            }

            return blockDirections;
        }
    }

    /// <summary>
    /// An ordered list of caps with the head at index 0 and the tail last; head and tail return
    /// null when the list is empty.
    /// </summary>
    public class Chain
    {
        public List<mg10_snake_cap> caps = new List<mg10_snake_cap>();
        public Action<int> onSetDigits;

        public Chain() {}

        public mg10_snake_cap head
        {
            get
            {
                if (caps.Count > 0)
                {
                    return caps[0];
                }

                return null;
            }
        }

        public mg10_snake_cap tail
        {
            get
            {
                if (caps.Count > 0)
                {
                    return caps[caps.Count - 1];
                }

                return null;
            }
        }

        public void AddBall(mg10_snake_cap tCap)
        {
            caps.Add(tCap);
        }

        public void AddHead(mg10_snake_cap tCap)
        {
            caps.Insert(0, tCap);
        }

        /// <summary>
        /// Appends a clone of the current tail, places it on cell (5,0), then relinks alignment and
        /// the spring so the new tail follows the previous one. It needs a non-empty chain and
        /// s_field already set.
        /// </summary>
        public void CreateNewBall()
        {
            mg10_snake_cap newBall = tail.Clone();
            AddBall(newBall);

            tail.transform.position = s_field.GetNearestPos(new Point(5, 0)); // position for new cap
            tail.posOnField = new Point(5, 0);
            tail.AlignByMap();
            caps[caps.Count-2].onPrevAlign = tail.OnAlignByPrev; // change prev trigger
            tail.spring.SetEdges(gameObject: tail.gameObject, target: caps[caps.Count-2].gameObject);
        }

        /// <summary>
        /// Keeps only the caps named Ball1 and Ball2 and destroys the GameObjects of all others.
        /// The surviving tail's onPrevAlign is cleared because it may still point at a destroyed
        /// cap.
        /// </summary>
        public void Delete()
        {
            List<mg10_snake_cap> deletedCaps = caps.FindAll(cp => cp.name != "Ball1" && cp.name != "Ball2");
            
            caps.RemoveAll(cp => cp.name != "Ball1" && cp.name != "Ball2");

            foreach (var item in deletedCaps)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
            deletedCaps.Clear();

            tail.onPrevAlign = null;
        }

        /// <summary>
        /// The head moves first; each following cap then moves toward its predecessor's cell by the
        /// percentage that predecessor has covered. Looping from head to tail lets each cap read a
        /// predecessor that has already been updated in this call.
        /// </summary>
        public void Move(Direction tDirection, float tDistance)
        {
            head.Move(tDirection, tDistance);

            for (int i = 1; i < caps.Count; i++)
            {
                caps[i].MoveByPercentage(caps[i-1].posOnField, caps[i-1].currentMovmentPercentage);
            }
        }

        public void SwitchGreen()
        {
            foreach (var item in caps)
            {
                item.SwitchGreen();
            }
        }

        /// <summary>
        /// Only the head is aligned directly; the other caps are linked to their predecessor
        /// through onPrevAlign.
        /// </summary>
        public void AlignCaps()
        {
            head.AlignByMap();
        }

        /// <summary>
        /// Returns the first cap on the given cell, or null, which GetUnallowDirections reads as a
        /// free cell.
        /// </summary>
        public mg10_snake_cap GetCapByPos(Point tPosOnField)
        {
            return caps.Find(cp => cp.posOnField == tPosOnField);
        }
    }
}
