/*
 * Runs the snake minigame, in which the player drags the head ball and the chain of balls follows
 * it across the board. A two-sprite counter shows the ball count, and a lamp turns from red to
 * green on success. While a drag is active, DoUpdate turns each frame's mouse movement into a
 * direction and a distance and passes both to the chain. Releasing the button ends the drag and
 * checks the board for a win. The reset button rewinds the chain step by step with accelerating
 * tweens and then rebuilds it through Init, and OnSkip replaces the chain with a fixed finished
 * layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class minigame_10_snake : MinigameScene
{
    #region fields
    const float CLICK_RANGE = 186f;

    /// <summary>
    /// Direction type used by the drag logic in this class and assigned to ball.Dir.
    /// </summary>
    public enum Direction
    {
        Left,
        Right,
        Up,
        Down,
        None
    }

    #region serialized
    [SerializeField]
    mg10_restButton m_resetButton;
    [SerializeField]
    Sprite m_digits10;
    [SerializeField]
    Sprite m_digits1;
    [SerializeField]
    Sprite m_greenLight;
    [SerializeField]
    Sprite m_redLight;
    #endregion
    /// <summary>
    /// Holds the dragged ball and the mouse position from the last frame. DoUpdate measures each
    /// frame's movement from mouseBindPos and then moves the binding to the current mouse position.
    /// </summary>
    private class Drag
    {
        public mg10_ball ball;
        public Vector2 mouseBindPos;

        public Drag(mg10_ball aBall)
        {
            Init(aBall);
        }

        private void Init(mg10_ball aBall)
        {
            ball = aBall;
        }
    }

    #region public
    /// <summary>
    /// Static access to the active board; Init points it at this scene's _board.
    /// </summary>
    public static mg10_board Board = null;
    /// <summary>
    /// @Tag: Magic
    /// Contains hardcoded magic number
    /// </summary>
    public static readonly Point START_POIN = new Point(5, 1);

    #endregion
    #region private
    private mg10_board _board = new mg10_board();
    private Direction mMouseDirection = Direction.None;
    private bool m_isPlaySound = false;

    #region UnwindingBall
    private List<Vector3> _interpolatePositions = new List<Vector3>();
    /// <summary>
    /// Duration of the current rewind step in seconds. It shrinks by TIME_ACCELERATION per step and
    /// goes back to TIME_STEP when a rewind ends.
    /// </summary>
    private float _timeStepVar = 0.15f;
    /// <summary>
    /// Last non-None drag direction, used to keep moving along it when the mouse turns into a
    /// blocked direction.
    /// </summary>
    private Direction mLastActiveDirection = Direction.None;
    private bool m_lightsOn;
    
    const float TIME_STEP = 0.15f;
    const float TIME_ACCELERATION = 0.003f;
    #endregion

    private Drag _drag;
    private mg10_chain _chain;
    #endregion
    #endregion

    #region properties
    private bool lightsOn
    {
        get
        {
            return m_lightsOn;
        }
        set
        {
            // Either value swaps the two lamp sprites and plays the switch sound, even when the
            // value does not change.
            if (value == true)
            {
                m_greenLight.Show();
                PlaySound("10/10_mg_snake/swichon_lamp", false);
                m_redLight.Hide();
            }
            else 
            {
                m_greenLight.Hide();
                m_redLight.Show();
                PlaySound("10/10_mg_snake/swichon_lamp", false);
            }
            m_lightsOn = value;
        }
    }
    #endregion

    #region methods
    public void SetDigits(int num)
    {
        // Digit frames are offset by one, so digit d uses frame d - 1 and frame 9 shows zero. For
        // 21, the tens sprite gets frame 1 and the ones sprite frame 0. For 7, the tens sprite
        // shows zero and the ones sprite gets frame 6.
        if (num < 10)
        {
            m_digits10.frame = 9;
            num = num % 10;
        }
        else
        {
            m_digits10.frame = num / 10 - 1;
            num = num % 10;
        }
        m_digits1.frame = (num == 0)? 9: num - 1;
    }

    private int SetMouseDirection(Vector2 startPos)
    {
        // Keeps the dominant axis of the mouse movement since startPos. A move of (-12, 5) sets
        // Left and returns 12. Less than 1 unit on both axes, or equal movement on both, gives
        // None and 0.
        float min = Mathf.Min(startPos.x, App.mousePosition.x);
        float max = Mathf.Max(startPos.x, App.mousePosition.x);
        float xDif = max - min;

        min = Mathf.Min(startPos.y, App.mousePosition.y);
        max = Mathf.Max(startPos.y, App.mousePosition.y);
        float yDif = max - min;

        if (yDif < 1f && xDif < 1f)
        {
            mMouseDirection = Direction.None;
            return 0;
        }
        else if (xDif > yDif)
        {
            if (startPos.x > App.mousePosition.x)
            {
                mMouseDirection = Direction.Left;
            }
            else
            {
                mMouseDirection = Direction.Right;
            }

            return (int)xDif;
        }
        else if (xDif < yDif)
        {
            if (startPos.y > App.mousePosition.y)
            {
                mMouseDirection = Direction.Down;
            }
            else
            {
                mMouseDirection = Direction.Up;
            }
            return (int)yDif;
        }

        mMouseDirection = Direction.None;
        return 0;
    }

    /// <summary>
    /// Освобождение змейки
    /// </summary>
    void Unbind()
    {
        // Ends a drag by restoring the cursor, recomputing and drawing the chain, and clearing the
        // drag before checking the board. On a win, the lamps go green, the reset button stops
        // taking clicks, the station state is activated and OnComplete runs one second later.
        App.OverrideCursor(null);
        _chain.Update();
        _chain.Render();
        mMouseDirection = Direction.None;
        _drag = null;
        if (_board.IsWin())
        {
            Debug.Log("Is Win!!!");
            if (_chain != null)
            {
                _chain.SwichGreen(true);
                lightsOn = true;
            }
            m_resetButton.ignoreMouse = true;
            Scene_10_station.stateMachine.ActiveteRemote("state_mg_snake");
            Invoke("OnComplete", 1.0f);
        }
    }

    /// <summary>
    /// Инициализация элементов нужных для работы
    /// </summary>
    void Init()
    {
        // Builds a fresh two-ball chain from the scene sprites Ball1, added first as the head, and
        // Ball2. SetDigits is wired as the chain's counter callback. UnwindToStartStep also calls
        // this to rebuild after a rewind.
        Board = _board;

        _board.RefreshMatrix();

        _chain = new mg10_chain();
        _chain.SetDigits = SetDigits;
        mg10_board.Init();

        mg10_ball head = new mg10_ball(this.GetObject<Sprite>("Ball1"));
        _chain.AddBall(head);
        mg10_ball tail = new mg10_ball(this.GetObject<Sprite>("Ball2"));
        _chain.AddBall(tail);
        _chain.UpdateThreads();
        
        _chain.Render();

        SetDigits(_chain.Balls.Count);
    }

    public override void Awake()
    {
        base.Awake();
        m_returnLocationID = "10_station";
    }

    public override void Start()
    {
        base.Start();
        lightsOn = false;

        GenericPanel<InventoryPanel>.Show();
        GenericPanel<MinigamePanel>.Hide();

        readyToPlay = false;

        readyToPlay = true;


        // Every reset click plays the sound, but UnwindToStart returns early when the head is at
        // its start cell or a rewind is already running.
        m_resetButton.onMouseClick += (a) => 
        {
            PlaySound("10/10_mg_snake/reset", false);
            UnwindToStart();
        };

        GenericPanel<InventoryPanel>.Hide();

        // Init must run before the handlers below, because they attach to the head sprite of the
        // chain it builds.
        Init();

        // При нажатии на головку змейки, формируем данные драга
        _chain.Head.Sp.GetObject<ActiveZone>(string.Empty).onMouseDown += delegate(MouseResponder responder)
        {
            // A Vector3Changer on the zone's parent marks a running rewind tween
            // (UnwindToStartStep adds them), so no drag starts then.
            if (responder.transform.parent.gameObject.GetComponent<Vector3Changer>() != null)
            {
                return;
            }

            // The Hand cursor is what DoUpdate checks to keep dragging, and mouseBindPos is the
            // reference for the first frame's movement.
            App.OverrideCursor(Cursor.Type.Hand);
            _drag = new Drag(_chain.Head);
            _drag.mouseBindPos = App.mousePosition;
            _chain.SetDirections(true);
        };

        _chain.Head.Sp.GetObject<ActiveZone>(string.Empty).onMouseEnter += delegate(MouseResponder responder)
        {
            if (App.currentCursor == Cursor.Type.Default)
            {
                App.OverrideCursor(Cursor.Type.HandAnimated);
            }
        };

        _chain.Head.Sp.GetObject<ActiveZone>(string.Empty).onMouseUp += delegate(MouseResponder responder)
        {
            App.OverrideCursor(Cursor.Type.HandAnimated);
        };

        GenericPanel<MinigamePanel>.Show();
    }

    bool IsOppositeDir(Direction dir1, Direction dir2)
    {
        if (dir1 == Direction.Left && dir2 == Direction.Right || dir1 == Direction.Right && dir2 == Direction.Left)
        {
            return true;
        }

        if (dir1 == Direction.Up && dir2 == Direction.Down || dir1 == Direction.Down && dir2 == Direction.Up)
        {
            return true;
        }

        return false;
    }

    void FillInterpolatePositions()
    {
        // Snapshots every ball's position; the next rewind step tweens each ball toward the
        // snapshot of the ball after it.
        _interpolatePositions.Clear();

        for (int i = 0; i < _chain.Balls.Count; i++)
        {
            _interpolatePositions.Add(_chain.Balls[i].Position);
        }
    }

    void UnwindToStartStep(float time)
    {
        Vector3Changer changer = null;
        // Every ball except the last is tweened over time seconds to where the next ball was, so
        // the chain slides one slot along itself. Only the first ball's tween is kept, to chain
        // the next step.
        for (int i = 0; i < _chain.Balls.Count - 1; i++)
        {
            Vector3Changer vc = _chain.Balls[i].Sp.gameObject.AddComponent<Vector3Changer>().Change(_chain.Balls[i], "Position", _interpolatePositions[i + 1], 0f, time);
            if (i == 0)
            {
                changer = vc;
            }
        }

        // When the last ball's position equals that of ball 1, the rewind is over. The step time
        // is reset, the chain is deleted and rebuilt by Init, and the redraw ticker is removed.
        if (_chain.Balls[_chain.Balls.Count - 1].Position == _chain.Balls[1].Position)
        {
            _timeStepVar = TIME_STEP;
            _chain.Delete();
            _chain = null;
            Init();
            Destroy(Scene.CurrentScene.GetComponent<Ticker>());
            return;
        }

        SetDigits(_chain.Balls.Count);
        // Когда закончит сдвигать - сдвигаем
        changer.onFinish += delegate()
        {
            _chain.UpdateThreads();
            _chain.CenteredPositionsAndRender_unwindVersion();
            FillInterpolatePositions();

            if (_timeStepVar > 0.03f)
            {
                _timeStepVar -= TIME_ACCELERATION;
            }
            UnwindToStartStep(_timeStepVar);
            
        };
    }

    /// <summary>
    /// Перемотка до головы.
    /// </summary>
    void UnwindToStart()
    {
        // Returns early when the head is on (START_POIN.x, START_POIN.y - 1), that is (5, 0), or
        // while a tween is moving it.
        if (_chain.Head.GetCoordByCenter() == new Point(START_POIN.x, START_POIN.y - 1)
            || _chain.Head.Sp.gameObject.GetComponent<Vector3Changer>() != null)
        {
            Debug.Log("firstCondition!!!");
            return;
        }

        // If the tail's world y is above that of START_POIN's cell centre, one extra ball is
        // created before the snapshot.
        if (_chain.Tail.Position.y > mg10_board.GetNearestPos(new Point(START_POIN.x, START_POIN.y)).y)
        {
            Debug.LogWarning("sdsdsdsd");
            _chain.CreateNewBall(false);
        }
        
        FillInterpolatePositions();
        
        SetDigits(_chain.Balls.Count);

        // The step time is shortened here only when it is above TIME_STEP, so a fresh rewind
        // starts at 0.15 s.
        if (_timeStepVar > TIME_STEP)
        {
            _timeStepVar -= TIME_ACCELERATION;
        }
        UnwindToStartStep(_timeStepVar);


        // Ticker - спасает от мигания спрайтов, если упадает fps
        Scene.CurrentScene.gameObject.AddComponent<Ticker>().Initialize(99, 100).onTick += delegate() 
        {
            if (_chain != null)
            {
                if (_chain.Balls.Count <= 2)
                {
                    Destroy(Scene.CurrentScene.gameObject.GetComponent<Ticker>());
                }
                _chain.UpdateThreads();
                _chain.Render();
            }
        };
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        // При отпускании кнопки мыши - отключаем драг
        if (Input.GetMouseButtonUp(0))
        {
            // Release is handled before the drag step, so the frame the button goes up ends the
            // drag without a further move.
            if(_drag != null)
                Unbind();
        }

        // Драгаем.
        if (App.currentCursor == Cursor.Type.Hand)
        {
            if (_drag != null)
            {
                // The previous frame's direction is remembered before SetMouseDirection overwrites
                // it.
                if (mMouseDirection != Direction.None)
                {
                    mLastActiveDirection = mMouseDirection;
                }

                int dif = SetMouseDirection(_drag.mouseBindPos);
                // If the chain forbids the new direction, a reversal or the lack of an earlier
                // direction stops the move with distance 0. A sideways turn keeps moving along the
                // last direction with this frame's distance.
                if (!_drag.ball.Chain_.IsAllowDirection(mMouseDirection))
                {
                    if (IsOppositeDir(mMouseDirection, mLastActiveDirection) || mLastActiveDirection == Direction.None)
                    {
                        dif = 0;
                        mMouseDirection = Direction.None;
                    }
                    else 
                    {
                        mMouseDirection = mLastActiveDirection;
                    }
                }
                _drag.ball.Dir = mMouseDirection;
                // The chain moves by this frame's whole mouse distance in the chosen direction.
                _drag.ball.Chain_.Move(dif);
                // The movement sound restarts only after the previous one has finished, so it does
                // not stack each frame.
                if (!m_isPlaySound)
                {
                    m_isPlaySound = true;
                    PlaySound("10/10_mg_snake/moving_caps", false).onFinish = (a) =>
                    {
                        m_isPlaySound = false;
                    };
                }

                // While the chain moves, a turn onto the other axis recomputes the allowed
                // directions. Once it stops, the remembered direction is cleared so the next frame
                // may take any allowed direction.
                if (!_drag.ball.Chain_.IsStoped)
                {
                    if (IsChangeAxis(mLastActiveDirection, mMouseDirection))
                    {
                        _chain.SetDirections(true);
                    }
                }
                else
                {
                    mLastActiveDirection = Direction.None;
                    _drag.ball.Chain_.SetDirections(true);
                }

                // Rebinding to the current mouse position makes each frame's distance incremental.
                _drag.mouseBindPos = App.mousePosition;
            }
        }
    }

    public override void OnLeave()
    {
        base.OnLeave();
    }

    public override void OnResignTop()
    {
        base.OnResignTop();
    }

    protected override void ReturnToParentLocation()
    {
        // Clears any cursor override left from hovering or dragging before leaving.
        App.OverrideCursor();
        base.ReturnToParentLocation();
    }

    static bool IsChangeAxis(Direction oldDir, Direction newDir)
    {
        // True only for a turn from horizontal to vertical or back; None on either side gives
        // false.
        if ((oldDir == Direction.Left || oldDir == Direction.Right) && (newDir == Direction.Up || newDir == Direction.Down) ||
           (oldDir == Direction.Up || oldDir == Direction.Down) && (newDir == Direction.Left || newDir == Direction.Right))
        {
            return true;
        }
        return false;
    }

    public override void OnSkip()
    {
        // The station state and counter are set on every call, before the m_complete guard, so
        // repeated skips only repeat these two steps.
        Scene_10_station.stateMachine.ActiveteRemote("state_mg_snake");

        SetDigits(21);

        if (m_complete)
        {
            return;
        }
        else
        {
            m_complete = true;
        }

        m_greenLight.Show();
        m_redLight.Hide();
        m_resetButton.ignoreMouse = true;

        // Twenty cells, each receiving a clone of the tail segment; the head is placed separately
        // at (1, 7).
        Point[] winSequence = new Point[] 
        { 
            new Point(5, 2), new Point(5, 3), new Point(5, 4), new Point(5, 5), new Point(5, 6), new Point(4, 6), new Point(3, 6), new Point(3, 5),
            new Point(3, 4), new Point(4, 4), new Point(4, 3), new Point(3, 3), new Point(2, 3), new Point(1, 3), new Point(1, 4), new Point(1, 5),
            new Point(2, 5), new Point(2, 6), new Point(1, 6), new Point(1, 7) 
        };

        OpacityChanger ochanger = null;
        // Every ball except the last fades out over 0.3 s. Only the first fader is kept, to run
        // the rebuild when it finishes.
        for (int i = 0; i < _chain.Balls.Count - 1 ; i++)
        {
            if (i == 0)
            {
                ochanger = _chain.Balls[i].Sp.gameObject.AddComponent<OpacityChanger>().Change(0f, 0f, 0.3f);
            }
            else
            {
                _chain.Balls[i].Sp.gameObject.AddComponent<OpacityChanger>().Change(0f, 0f, 0.3f);
            }
        }

        ochanger.onFinish += () =>
            {
                // Faded balls other than Ball1 are collected and removed after the loop, so the
                // list is not changed while it is indexed. The last ball is left untouched.
                List<mg10_ball> toDel = new List<mg10_ball>();
                for (int i = 0; i < _chain.Balls.Count - 1; i++)
                {
                    if (_chain.Balls[i].Name == "Ball1")
                    {
                        continue;
                    }
                    mg10_ball ball = _chain.Balls[i];
                    toDel.Add(ball);
                    DestroyImmediate(ball.Sp.gameObject);
                }

                foreach (mg10_ball item in toDel)
                {
                    _chain.Balls.Remove(item);
                }

                int counter = 0;
                // The remaining tail is hidden and serves as the template for the clones below.
                // The head is parked on (1, 7), lit green and made unclickable.
                _chain.Tail.Sp.opacity = 0;
                _chain.Head.Position = mg10_board.GetNearestPos(new Point(1, 7));;
                _chain.Head.Sp.transform.localPosition = mg10_board.GetNearestPos(new Point(1, 7));
                _chain.Head.Sp.ignoreMouse = true;
                _chain.Head.Sp.GetObject<Sprite>("light_green").Show();
                _chain.Head.Sp.GetObject<Sprite>("light_red").Hide();
                _chain.Head.Sp.GetObject<ActiveZone>("zone").Hide();

                foreach (Point pos in winSequence)
                {
                    // Each clone copies the tail sprite, then gets its Sprite, light_green and
                    // light_red children cloned and reparented under it by name, so GetObject can
                    // find them on the new ball.
                    Sprite newChain = _chain.Tail.Sp.Clone();
                    newChain.transform.localPosition = mg10_board.GetNearestPos(pos);

                    Sprite clSprite = _chain.Tail.Sp.GetObject<Sprite>("Sprite").Clone();
                    clSprite.name = "Sprite";
                    clSprite.transform.parent = newChain.transform;

                    Sprite clGreenLight = _chain.Tail.Sp.GetObject<Sprite>("light_green").Clone();
                    clGreenLight.name = "light_green";
                    clGreenLight.transform.parent = newChain.transform;

                    Sprite clRedLight = _chain.Tail.Sp.GetObject<Sprite>("light_red").Clone();
                    clRedLight.name = "light_red";
                    clRedLight.transform.parent = newChain.transform;

                    _chain.AddBall(new mg10_ball(newChain));

                    newChain.GetObject<Sprite>("light_green").Show();
                    newChain.GetObject<Sprite>("light_red").Hide();

                    counter++;
                }

                // OnComplete is scheduled 0.5 s ahead, while the fade-in below runs for 0.3 s.
                Invoke("OnComplete", 0.5f);

                // Every ball except the last in the list fades from 0 to full opacity over 0.3 s.
                for (int i = 0; i < _chain.Balls.Count - 1; i++)
                {
                    ochanger = _chain.Balls[i].Sp.gameObject.AddComponent<OpacityChanger>().Change(0f, 1f, 0f, 0.3f);
                }

                _chain.UpdateThreads();
                _chain.Render();

            };
    }
    #endregion
}
