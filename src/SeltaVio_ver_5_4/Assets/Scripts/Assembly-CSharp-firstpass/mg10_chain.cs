using System;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using Direction = minigame_10_snake.Direction;

/// <summary>
/// Ordered chain of balls. Index 0 is the head.
/// </summary>
public class mg10_chain
{
    public Action<int> SetDigits;//Method for updates number of balls
    public List<mg10_ball> Balls = new List<mg10_ball>();
    public bool IsStoped = true;

    /// <summary>
    /// Head and Tail throw on an empty list.
    /// </summary>
    public mg10_ball Tail//return the tail (last) ball of the chain
    {
        get
        {
            return Balls[Balls.Count - 1];
        }
    }
    public mg10_ball Head//return the head (first) ball of the chain
    {
        get
        {
            return Balls[0];
        }
    }

    public void AddBall(mg10_ball ball)
    {
        ball.Chain_ = this;
        Balls.Add(ball);
    }
    public void AddHead(mg10_ball ball)
    {
        ball.Chain_ = this;
        Balls.Insert(0,ball);
    }
    
    public void Render()
    {
        foreach (mg10_ball ball in Balls)
        {
            ball.Render();
        }
    }

    public void RecalcDirections()
    {
        // Needs at least one ball. Each follower, from the tail forward, is turned against the
        // ball ahead of it.
        for (int i = Balls.Count - 1; i != 0; i--)
        {
            Balls[i].RecalcDirByNextBall(Balls[i - 1]);
        }
    }
    /// <summary>
    /// Gets list of direction that is unwanted, because there is another ball .
    /// </summary>
    /// <param name="b1Position">Position of ball, which direction want to check</param>
    /// <param name="b2Position">Position of another ball, which obstruct the movement</param>
    /// <param name="range"> Extra collision range</param>
    static List<Direction> GetUnallowDirection(Vector3 b1Position, Vector3 b2Position, int range = 0)
    {
        List<Direction> un = new List<Direction>();
        // Comparisons use truncated coordinates. If b1 is right of b2, Right is excluded. Here
        // that stops the head reversing onto the ball behind it.
        if ((int)b1Position.x > (int)(b2Position.x) + range)
            un.Add(Direction.Right);
        if ((int)b1Position.x < (int)(b2Position.x) - range)
            un.Add(Direction.Left);
        if ((int)b1Position.y > (int)(b2Position.y) + range)
            un.Add(Direction.Up);
        if ((int)b1Position.y < (int)(b2Position.y) - range)
            un.Add(Direction.Down);
        return un;
    }
    /// <summary>
    /// Checks, if dir is unallow direction
    /// </summary>
    /// <param name="dir">direction of snake head</param>
    public bool IsAllowDirection(Direction dir)
    {
        // Needs at least two balls.
        if(GetUnallowDirection(Balls[1].Position, Balls[0].Position).Contains(dir))
            return false;
        else
            return true;
    }

    /// <summary>
    /// Refreh threads between the balls
    /// </summary>
    public void UpdateThreads()
    {
        if (Balls.Count < 2)
            return;
        for (int i = Balls.Count - 1; i != 0; i--)
        {
            Balls[i].UpdateThreadByOtherBall(Balls[i - 1]);
        }
    }
    /// <summary>
    /// Aligned all ball position, during the stopping
    /// </summary>
    public void Update()
    {
        CenteredPositions();
    }
    /// <summary>
    /// Refreh _currentCoords properties of ball to neccessary values
    /// </summary>
    public void UpdateCoords()
    {
        // Copying from the tail forward gives each ball the old Coords of the one ahead. Going
        // forward would copy one value down the whole chain. The head's Coords is not changed
        // here.
        for (int i = Balls.Count - 1; i != 0; i--)
        {
            Balls[i].Coords = Balls[i - 1].Coords;
        }
    }
    /// <summary>
    /// Lignes all balls to the center of cell
    /// </summary>
    private void CenteredPositions()
    {
        bool moreBalls = false;
        foreach (mg10_ball ball in Balls)
        {
            ball.CenteredPositionByCoord(mg10_ball.Orientation.none);
            // If the tail is not at cell (4, 2) after snapping, one more ball is spawned.
            if (ball == Tail)
                if (minigame_10_snake.Board.GetCoordByCenter(ball.Sp.transform.position) != new Point(4, 2))
                    moreBalls = true;

        }
        if (moreBalls)
            CreateNewBall();
        UpdateThreads();
    }
    /// <summary>
    /// Aligns all balls to the center of their cells, refreshes threads and renders
    /// </summary>
    public void CenteredPositionsAndRender_unwindVersion()
    {
        foreach (mg10_ball ball in Balls)
        {
            ball.CenteredPosition();
        }
        UpdateThreads();
        Render();
    }
    /// <summary>
    /// Checks directions for each ball.
    /// </summary>
    /// <param name="withUpdate">align the balls before setting directions</param>
    public void SetDirections(bool withUpdate = true)
    {
        if (withUpdate)
        {
            CenteredPositions();
        }
        for (int i = 1; i < Balls.Count; i++)
        {
            Balls[i].SetDirection(Balls[i - 1].Position);
        }
    }

    /// <summary>
    /// Creates new balls
    /// </summary>
    /// <param name="onEnd"> Creats ball on head position(true) or after the Tail (false)</param>
    public void CreateNewBall(bool onEnd = false)
    {
        // The new ball's constructor finds its children by these exact names, so they must not
        // change.
        GameObject mObj = Tail.Sp.Clone().gameObject;
        mObj.transform.parent = Tail.Sp.gameObject.transform.parent;
        // Delete keeps only "Ball1" and "Ball2" and destroys the rest.
        mObj.name = "Ball" + (Balls.Count + 1);

        Sprite mNewSprite = Tail.Sp.GetObject<Sprite>("Sprite").Clone() ;
        mNewSprite.name = "Sprite";
        mNewSprite.transform.parent = mObj.transform;

        Sprite m_lightGreen = Tail.Sp.GetObject<Sprite>("light_green").Clone();
        m_lightGreen.name = "light_green";
        m_lightGreen.transform.parent = mObj.transform;

        Sprite m_lightRed = Tail.Sp.GetObject<Sprite>("light_red").Clone();
        m_lightRed.name = "light_red";
        m_lightRed.transform.parent = mObj.transform;

        mg10_ball mBall = new mg10_ball(mObj.GetComponent<Sprite>());
        if (onEnd)
        {
            AddHead(mBall);
            // A new head goes one matrix row above END_POINT. The constructor's snap is
            // overridden.
            mBall.Position = mg10_board.GetNearestPos(new Point(mg10_board.END_POINT.x, mg10_board.END_POINT.y - 1));
            mBall.Coords = new Point(mg10_board.END_POINT.x, mg10_board.END_POINT.y - 1);
        }
        else
        {
            AddBall(mBall);
            mBall.Position = mg10_board.GetNearestPos(minigame_10_snake.START_POIN);
            mBall.Coords = minigame_10_snake.START_POIN;
        }
        if (SetDigits != null)
            SetDigits(Balls.Count);
        UpdateThreads();
        Render();
        // false skips CenteredPositions, which could call CreateNewBall again.
        SetDirections(false);
    }

    
    /// <summary>
    /// deleting all balls, which are're not in first frame.
    /// </summary>
    public void Delete()
    {
        // Only GameObjects are destroyed. The Balls list itself is not changed.
        for (int i = 0; i < Balls.Count; i++)
        {
            if (Balls[i].Name != "Ball1" && Balls[i].Name != "Ball2")
                GameObject.Destroy(Balls[i].Sp.gameObject);
        }
    }
    public void Move(int distance)
    {
        if (distance == 0)
        {
            return;
        }
        // Values from 78 up become 76, so one call moves each ball by less than one radius.
        if (distance >= mg10_ball.BALL_RADIUS)
        {
            distance = 76;
        }
        IsStoped = false;
        // Each pass moves every ball 1 unit, head first.
        for (int i = 0; i < distance; i++)
        {
            for (int j = 0; j < Balls.Count; j++)
            {
                Balls[j].Move(Balls[j].Dir);

                if (Balls[j] != Head)
                    minigame_10_snake.Board.Matrix[Balls[j].GetCoordByCenter().y, Balls[j].GetCoordByCenter().x] = 1; //Balls blocks cell
                // Once the tail is more than 172 units below the start cell centre, a ball is
                // spawned.
                if (Tail.Position.y < mg10_board.GetNearestPos(new Point(minigame_10_snake.START_POIN.x, minigame_10_snake.START_POIN.y)).y - 172f )
                {
                    CreateNewBall();
                }
                // The head's Move sets IsStoped. The balls after it skip this unit, and the chain
                // renders and returns.
                if (IsStoped)
                {
                    Render();
                    return;
                }
            }
            // Threads and turns are recomputed only after every ball has taken the unit step.
            UpdateThreads();
            RecalcDirections();
        }
        Render();
    }

    public void SwichGreen(bool green)
    {
        if (green)
        {
            foreach (mg10_ball ball in Balls)
            {
                ball.m_lightGreen.Show();
                ball.m_lightRed.Hide();
            }
        }
        else
        {
            foreach (mg10_ball ball in Balls)
            {
                ball.m_lightGreen.Hide();
                ball.m_lightRed.Show();
            }
        }
    }
}
