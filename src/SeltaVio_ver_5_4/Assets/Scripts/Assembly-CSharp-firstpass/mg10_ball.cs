/*
 * Models one ball of the snake-like chain on a 155-unit grid. It converts between local positions
 * and board cells through mg10_board's static Bounds_ and its flipped row numbering. Each Move
 * call steps the ball one unit along its Dir, keeping it on the row or column of its Coords cell,
 * and the ball turns when the ball ahead has turned. Move changes only mPosition and movengLength;
 * Render then caps the visible step, writes the sprite position and places the lights and the
 * thread from UpdateThreadByOtherBall. Only the head checks the board matrix and shifts the
 * chain's Coords through mg10_chain.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Direction = minigame_10_snake.Direction;

public class mg10_ball
{
    public const float BALL_DIAMETER = 155.0f;
    public const float BALL_RADIUS = 77.5f;
    /// <summary>
    /// Largest distance per axis that Render lets the sprite advance since the previous Render.
    /// </summary>
    const int m_speedLimit = 30;
    public float ThreadAngle;
    public Sprite Sp;//Ball sprite
    public Point Coords;//Ball coordinates
    public mg10_chain Chain_;
    private Sprite mThread;//Sprite thread betwin balls
    public Sprite m_lightGreen;//Green light sprite
    public Sprite m_lightRed;//Red light sprite
    /// <summary>
    /// Sum of the unit steps made by Move since the last Render; Render reads it and resets it to
    /// zero.
    /// </summary>
    Vector3 movengLength = Vector3.zero;
    /// <summary>
    /// Logical position in the sprite's local space; it reaches the sprite transform only in
    /// Render.
    /// </summary>
    Vector3 mPosition = new Vector3();
    public Vector3 ThreadPos = new Vector3();
    Direction mPrevDir = Direction.None;
    Direction mDir = Direction.None;
    
    public mg10_ball(Sprite sp)
    {
        Sp = sp;
        mPosition = sp.transform.localPosition;
        // Snaps mPosition to the centre of the cell the sprite sits in; Coords below is read from
        // the sprite's transform, which Render has not changed yet.
        CenteredPosition();
        Coords = GetCoordByCenter();
        // The thread and both lights are child objects looked up by these exact names, so the
        // children must carry them.
        mThread = Sp.GetObject<Sprite>("Sprite");
        m_lightGreen = Sp.GetObject<Sprite>("light_green");
        m_lightRed = Sp.GetObject<Sprite>("light_red");
        m_lightRed.Show();
        m_lightGreen.Hide();
        // Starts with the red light on and moves the hidden green light onto the red one.
        m_lightGreen.transform.position = m_lightRed.transform.position;

    }
    public Vector3 Position
    {
        get
        {
            return mPosition;
        }
        set
        {
            mPosition = value;
        }
    }

    /// <summary>
    /// Setting a different real direction while already moving records the old one in mPrevDir and
    /// recentres the ball fully on its Coords cell, so every turn starts from an exact cell centre;
    /// setting None, or setting from None, does not recentre.
    /// </summary>
    public Direction Dir
    {
        get
        {
            return mDir;
        }
        set
        {
            if ((mDir != Direction.None) && (mPrevDir == Direction.None) && (mDir != value))
            {
                mPrevDir = mDir;
            }
            if ((mDir != value) && (mDir != Direction.None) && (value != Direction.None))
            {
                mPrevDir = mDir;
                CenteredPositionByCoord(Orientation.none);
            }
            mDir = value;
        }
    }
    public string Name
    {
        get
        {
            return Sp.name;
        }
    }
    /// <summary>
    /// Inclusive tolerance test: with the default eps, 10.05 matches 10 but 10.2 does not.
    /// </summary>
    public static bool IsSame(float val1, float val2, float eps = 0.1f)
    {
        if ((val1 >= val2 - eps) && (val1 <= val2 + eps))
            return true;
        else
            return false;
    }
    /// <summary>
    /// Sprite's local position measured from the lower-left corner of Bounds_; it reads the
    /// transform, so it lags mPosition until Render runs.
    /// </summary>
    public Vector2 PositionOnField
    {
        get
        {
            return new Vector2(Sp.transform.localPosition.x - mg10_board.Bounds_.xMin, Sp.transform.localPosition.y - mg10_board.Bounds_.yMin);
        }
    }

    /// <summary>
    /// Places this ball's thread halfway to the given ball at depth -50 and stores the angle from
    /// this ball to it in radians; a ball 155 units straight above gives π/2, which Render turns
    /// into 90 degrees.
    /// </summary>
    public void UpdateThreadByOtherBall(mg10_ball ball)
    {
        Vector2 b = new Vector2(ball.Position.x - Position.x, ball.Position.y - Position.y);
        Vector2 a = new Vector2(Position.x + b.x / 2f, Position.y + b.y / 2f);
        ThreadPos = new Vector3(a.x , a.y, -50.0f);
        ThreadAngle = Mathf.Atan2(b.y, b.x);
    }
    
    //Convert float to int
    static public int Roundf(float val)
    {
        // For non-negative values this rounds half up, e.g. 232.5 gives 233 and 232.4 gives 232;
        // negative values are truncated toward zero, e.g. -0.7 gives 0.
        if (val - (int)val >= 0.5f)
            return ((int)val) + 1;
        else
            return (int)val;
    }
    
    //Gets coordinates on board, where the ball is located.
    public Point GetCoordByCenter()
    {
        // Rounds the field offset, divides by the ball diameter with integer division and flips
        // the row so row 0 is at the top: an offset of (232.5, 1317.5) gives column 233 / 155 = 1
        // and row 1318 / 155 = 8, flipped to 0.
        return new Point( Roundf(PositionOnField.x) / (int)BALL_DIAMETER, mg10_board.RevertCoordY(Roundf(PositionOnField.y) / (int)BALL_DIAMETER));
    }

    static private Vector2 GetPositionOnField(Vector2 pos)
    {
        return new Vector2(pos.x - mg10_board.Bounds_.xMin, pos.y - mg10_board.Bounds_.yMin);
    }

    /// <summary>
    /// Finds the cell under the leading edge of a ball at pos moving in dir by shifting half a
    /// diameter along the travel axis before truncating: moving Right at field x 300, (300 + 77.5)
    /// / 155 = 2.4 gives column 2, where the centre alone would give column 1. Any other direction
    /// uses the centre, truncated without Roundf.
    /// </summary>
    static public Point GetCoordByDir(Vector2 pos, Direction dir)
    {
        if (dir == Direction.Right)
            return new Point((int)((GetPositionOnField(pos).x + BALL_RADIUS) / BALL_DIAMETER)
                , mg10_board.RevertCoordY((int)(GetPositionOnField(pos).y/ BALL_DIAMETER)));
        if (dir == Direction.Left)
            return new Point((int)((GetPositionOnField(pos).x - BALL_RADIUS) / BALL_DIAMETER)
                , mg10_board.RevertCoordY((int)(GetPositionOnField(pos).y / BALL_DIAMETER)));
        if (dir == Direction.Up)
            return new Point((int)(GetPositionOnField(pos).x / BALL_DIAMETER)
                , mg10_board.RevertCoordY((int)((GetPositionOnField(pos).y + BALL_RADIUS) / BALL_DIAMETER)));
        if (dir == Direction.Down)
            return new Point((int)(GetPositionOnField(pos).x / BALL_DIAMETER)
                , mg10_board.RevertCoordY((int)((GetPositionOnField(pos).y - BALL_RADIUS) / BALL_DIAMETER)));
        return new Point((int)(GetPositionOnField(pos).x / BALL_DIAMETER)
                , mg10_board.RevertCoordY((int)(GetPositionOnField(pos).y/ BALL_DIAMETER)));
    }


    /// <summary>
    /// Align the ball on the center of cell
    /// </summary>
    public void CenteredPosition()
    {
        // Uses the cell under the sprite's current transform rather than Coords.
        mPosition = mg10_board.GetNearestPos(GetCoordByCenter());
    }
    /// <summary>
    /// Align the ball to the center of the cell determined by its coordinates 
    /// </summary>
    public void CenteredPositionByCoord()
    {
        Position = mg10_board.GetNearestPos(Coords);
    }
    /// <summary>
    /// Align the ball to the center of the cell determined by its coordinates
    /// </summary>
    /// <param name="tOr"> Orientation(horizontal,vertical,none)</param>
    public void CenteredPositionByCoord(Orientation tOr)
    {
        // Horizontal keeps the current x and takes only the row's y, so a ball moving sideways
        // stays on its row line; vertical keeps y and takes the column's x. Depth always comes
        // from the cell centre.
        Vector3 pos = mg10_board.GetNearestPos(Coords);
        switch (tOr)
        {
            case Orientation.horizontal: { Position = new Vector3(Position.x, pos.y, pos.z); break; }
            case Orientation.vertical: { Position = new Vector3(pos.x, Position.y, pos.z); break; }
            case Orientation.none: { Position = pos; break; }
        }
    }

    public enum Orientation
    {
        vertical, horizontal, none
    }

    /// <summary>
    /// Picks the dominant axis of the offset to next_ball; equal offsets fall to the vertical
    /// branch, where a zero vertical offset yields Down.
    /// </summary>
    public Direction BestWay(mg10_ball next_ball)
    {
        float xdif = next_ball.PositionOnField.x - PositionOnField.x;
        float ydif = next_ball.PositionOnField.y - PositionOnField.y;
        if (Mathf.Abs(xdif) > Mathf.Abs(ydif))
        {
            if (xdif > 0) return Direction.Right;
            else return Direction.Left;
        }
        else
        {
            if (ydif > 0) return Direction.Up;
            else return Direction.Down;
        }
    }
    /// <summary>
    /// Set direction for ball that follow next_ball.
    /// </summary>
    /// <param name="nextBallPos"> Next ball position</param>
    public void SetDirection(Vector2 nextBallPos)
    {
        // Changes Dir only when the ball ahead lies on the same row or column within IsSame's 0.1
        // tolerance and more than 1 unit away along the other axis; otherwise the current Dir is
        // kept.
        if (Position.x - 1 > nextBallPos.x)
            if (IsSame(Position.y, nextBallPos.y))
            {
                Dir = Direction.Left;
                return;
            }
        if (Position.x + 1 < nextBallPos.x)
            if (IsSame(Position.y, nextBallPos.y))
            {
                Dir = Direction.Right;
                return;
            }
        if (Position.y + 1 < nextBallPos.y)
            if (IsSame(Position.x, nextBallPos.x))
            {
                Dir = Direction.Up;
                return;
            }
        if (Position.y - 1 > nextBallPos.y)
            if (IsSame(Position.x, nextBallPos.x))
            {
                Dir = Direction.Down;
                return;
            }
    }
    /// <summary>
    /// updating position
    /// </summary>
    /// <param name="dir"> move direction</param>
    /// <returns> position offset</returns>
    public Vector2 Move(Direction dir)
    {
        dir = Dir;
        Vector2 Move = new Vector2(0, 0);
        // Before the one-unit step, the ball is snapped across the travel axis onto the row or
        // column of its Coords cell, removing drift left by earlier turns.
        if (dir == Direction.Left)
        {
            Move += new Vector2(-1, 0);
            CenteredPositionByCoord(Orientation.horizontal);
        }
        else if (dir == Direction.Right)
        {
            Move += new Vector2(1, 0);
            CenteredPositionByCoord(Orientation.horizontal);
        }
        else if (dir == Direction.Up)
        {
            Move += new Vector2(0, 1);
            CenteredPositionByCoord(Orientation.vertical);
        }
        else if (dir == Direction.Down)
        {
            Move += new Vector2(0, -1);
            CenteredPositionByCoord(Orientation.vertical);
        }
        // Probes the cell touched by the leading edge of the position one unit ahead; the board
        // matrix is indexed [row, column].
        Point currCoord = GetCoordByDir(new Vector2(Position.x, Position.y) + Move, dir);
        // Only the head checks for blockers: any non-zero cell, including cells marked by balls,
        // stops the whole chain and this step is dropped.
        if (this == Chain_.Head && minigame_10_snake.Board.Matrix[currCoord.y, currCoord.x] != 0)
        {
            Chain_.IsStoped = true;
            return new Vector2(0, 0);
        }
        else
        {
            // When the head's centre enters a new cell, every following ball first takes the
            // Coords of the ball ahead of it, and only then does the head take the new cell, so
            // ball 1 inherits the head's previous cell.
            if (this == Chain_.Head && Coords != GetCoordByCenter())//if _currentcoord updates(only the head).
            {
                Chain_.UpdateCoords();
                Coords = GetCoordByCenter();
            }
        }
        // The step goes into mPosition at once; Render decides how much of it the sprite shows.
        movengLength += new Vector3(Move.x, Move.y, 0);
        mPosition += new Vector3(Move.x, Move.y, 0);
        return Move;

    }
    
    
    //Movin ball visualize
    public void Render()
    {
        Vector3 lastMove = new Vector3();
        // Lets the sprite advance at most m_speedLimit units per axis since the last Render by
        // pulling Position back by the excess: after 76 unit steps to the right, lastMove.x is 46
        // and the net advance is 30. The excess is dropped, not carried over, because movengLength
        // is reset below.
        if (movengLength.x > 0 && movengLength.x > m_speedLimit)
        {
            lastMove.x = movengLength.x - m_speedLimit;
        }
        else
            if (movengLength.x < 0 && movengLength.x < -m_speedLimit)
            {
                lastMove.x = movengLength.x + m_speedLimit;
            }
        if (movengLength.y > 0 && movengLength.y > m_speedLimit)
        {
            lastMove.y = movengLength.y - m_speedLimit;
        }
        else
            if (movengLength.y < 0 && movengLength.y < -m_speedLimit)
            {
                lastMove.y = movengLength.y + m_speedLimit;
            }
        Position = new Vector3(Position.x - lastMove.x, Position.y - lastMove.y, Position.z);
        Sp.transform.localPosition = Position;
        movengLength = new Vector3();
        // Lights and thread are placed only when the thread child was found; the lights keep their
        // own depth, and the thread angle is converted from radians at 57.29578 degrees per
        // radian.
        if (mThread != null)
        {
            m_lightGreen.transform.position = new Vector3(Sp.transform.position.x, Sp.transform.position.y, m_lightGreen.transform.position.z);
            m_lightRed.transform.position = new Vector3(Sp.transform.position.x, Sp.transform.position.y, m_lightRed.transform.position.z);
            mThread.transform.position = ThreadPos;
            mThread.transform.localRotation = Quaternion.AngleAxis(ThreadAngle * 57.29578f, new Vector3(0, 0, 1));
        }
    }
    
    public void Update()
    {
        // Snaps the ball fully onto the centre of its Coords cell.
        CenteredPositionByCoord();
    }

    /// <summary>
    /// Turns this ball into the perpendicular direction of the ball ahead once it reaches that
    /// ball's column (when moving left or right) or row (when moving up or down), within IsSame's
    /// tolerance. Because the Dir setter then recentres on Coords, the ball ends on its Coords cell
    /// centre. Same, opposite or None directions leave Dir unchanged.
    /// </summary>
    public void RecalcDirByNextBall(mg10_ball nextBall)
    {
        if (Dir == Direction.Left && nextBall.Dir == Direction.Down)
        {
            if (IsSame(Position.x, nextBall.Position.x))
            {
                mPosition.x = nextBall.Position.x;
                Dir = Direction.Down;
                return;
            }
        }
        if (Dir == Direction.Left && nextBall.Dir == Direction.Up)
        {
            if (IsSame(Position.x, nextBall.Position.x))
            {
                mPosition.x = nextBall.Position.x;
                Dir = Direction.Up;
                return;
            }
        }
        if (Dir == Direction.Right && nextBall.Dir == Direction.Down)
        {
            if (IsSame(Position.x, nextBall.Position.x))
            {
                mPosition.x = nextBall.Position.x;
                Dir = Direction.Down;
                return;
            }
        }
        if (Dir == Direction.Right && nextBall.Dir == Direction.Up)
        {
            if (IsSame(Position.x, nextBall.Position.x))
            {
                mPosition.x = nextBall.Position.x;
                Dir = Direction.Up;
                return;
            }
        }
        if (Dir == Direction.Down && nextBall.Dir == Direction.Right)
        {
            if (IsSame(Position.y, nextBall.Position.y))
            {
                mPosition.y = nextBall.Position.y;
                Dir = Direction.Right;
                return;
            }
        }
        if (Dir == Direction.Down && nextBall.Dir == Direction.Left)
        {
            if (IsSame(Position.y, nextBall.Position.y))
            {
                mPosition.y = nextBall.Position.y;
                Dir = Direction.Left;
                return;
            }
        }
        if (Dir == Direction.Up && nextBall.Dir == Direction.Left)
        {
            if (IsSame(Position.y, nextBall.Position.y))
            {
                mPosition.y = nextBall.Position.y;
                Dir = Direction.Left;
                return;
            }
        }
        if (Dir == Direction.Up && nextBall.Dir == Direction.Right)
        {
            if (IsSame(Position.y, nextBall.Position.y))
            {
                mPosition.y = nextBall.Position.y;
                Dir = Direction.Right;
                return;
            }
        }
    }
}
