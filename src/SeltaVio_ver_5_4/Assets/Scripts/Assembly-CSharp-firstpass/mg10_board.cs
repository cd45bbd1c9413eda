/*
 * Holds the 7-by-9 cell grid for the snake minigame: 9 marks outer walls, 8 inner obstacles and 0
 * free cells, and mg10_chain writes 1 into Matrix for cells covered by balls. Init must run first,
 * since every conversion between positions and cells reads the static Bounds_ taken from the
 * "bounds" collider. Matrix rows run top-down while positions grow upward, and RevertCoordY flips
 * between the two.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class mg10_board
{
    public static readonly Point END_POINT = new Point(1, 7);
    public const int WIDTH = 7;
    public const int HEIGHT = 9;
    public const int BALL_DEPTH = -100;
    public static Rect Bounds_;
    /// <summary>
    /// Copy of the layout that RefreshMatrix restores Matrix from.
    /// </summary>
    public int[,] ConstMatrix = new int[HEIGHT,WIDTH]{
	{9, 9, 9, 9, 9, 9, 9},
	{9, 9, 9, 9, 9, 9, 9},
	{9, 8, 8, 8, 8, 0, 9},
	{9, 0, 0, 0, 0, 0, 9},
	{9, 0, 8, 0, 0, 0, 9},
	{9, 0, 0, 0, 8, 0, 9},
	{9, 0, 0, 0, 0, 0, 9},
	{9, 0, 8, 8, 8, 8, 9},
	{9, 9, 9, 9, 9, 9, 9} 
	};
    public int[,] Matrix = new int[HEIGHT, WIDTH]{
	{9, 9, 9, 9, 9, 9, 9},
	{9, 9, 9, 9, 9, 9, 9},
	{9, 8, 8, 8, 8, 0, 9},
	{9, 0, 0, 0, 0, 0, 9},
	{9, 0, 8, 0, 0, 0, 9},
	{9, 0, 0, 0, 8, 0, 9},
	{9, 0, 0, 0, 0, 0, 9},
	{9, 0, 8, 8, 8, 8, 9},
	{9, 9, 9, 9, 9, 9, 9} 
	};
    
    public static void Init() 
    {
        BoxCollider col = GameObject.Find("bounds").GetComponent<BoxCollider>();
        Bounds_ = new Rect(col.bounds.min.x, col.bounds.min.y, col.bounds.size.x, col.bounds.size.y);
    }
    
    /// <summary>
    /// Spreads the bounds over 7 rows and 5 columns rather than the full 9 and 7.
    /// </summary>
    public float cellHeight { get { return (Bounds_.yMax - Bounds_.yMin) / ((float)HEIGHT - 2f); } }
    public float cellWidth { get { return (Bounds_.xMax - Bounds_.xMin) / ((float)WIDTH - 2f); } }

    /// <summary>
    /// Maps row 0 to 8 and row 8 to 0; for -1 the absolute value gives 9.
    /// </summary>
    public static int RevertCoordY(int val)
    {
        return (int)Mathf.Abs(val - (HEIGHT-1));
    }
    
    public static Vector3 GetNearestPos(Point coord)
    {
        // Cell centre is coord.x * 155 + xMin + 77.5, with the flipped row computed the same way
        // from yMin, each truncated to whole units, at depth BALL_DEPTH.
        return new Vector3((float)(int)((coord.x) * mg10_ball.BALL_DIAMETER + Bounds_.xMin + mg10_ball.BALL_RADIUS), (float)(int)((RevertCoordY(coord.y)) * mg10_ball.BALL_DIAMETER + Bounds_.yMin + mg10_ball.BALL_RADIUS), mg10_board.BALL_DEPTH);
    }
    
    public bool IsWin()
    {
        for (int i = 0; i < HEIGHT; i++)
        {
            for (int j = 0; j < WIDTH; j++)
            {
                // A win needs every free cell covered except END_POINT, which is 0 at Matrix[7,
                // 1].
                if (Matrix[i, j] == 0 && new Point(j, i) != END_POINT)
                    return false;
            }
        }
        return true;

    }
    
    public void RefreshMatrix()
    {
        // Clone gives Matrix its own array, so marking cells leaves ConstMatrix as it was.
        Matrix = (int[,])ConstMatrix.Clone();
    }
    
    public Vector2 PositionOnField(Vector3 m_currentCoord)
    {
        return new Vector2(m_currentCoord.x - Bounds_.xMin, m_currentCoord.y - Bounds_.yMin);
    }
    

    //Method for getting coordinate for cell , where is mouse.
    public Point GetCoordByCenter(Vector3 m_currentCoord)
    {
        Point p = new Point();
        // Divides by cellWidth and cellHeight rather than the ball diameter; a value between -1
        // and 0 becomes -1, while lower values truncate toward zero, so -1.7 also becomes -1.
        float x1 = PositionOnField(m_currentCoord).x / this.cellWidth;
        if (x1 >= 0f)
			p.x = (int)(x1);
		else
            if (x1 < 0f && x1 > -1.0f)
            {
				p.x = -1;
            }
            else
                if (x1 <= -1.0f)
                {
					p.x = -(int)(Mathf.Abs(x1));
                }
        float y1 = PositionOnField(m_currentCoord).y / this.cellHeight;
        if (y1 >= 0f)
			p.y = (int)(y1);
		else
            if (y1 < 0f && y1 > -1.0f)
            {
				p.y = -1;
            }
            else
                if (y1 <= -1.0f)
                {
					p.y = -(int)(Mathf.Abs(y1));
                }
        // The row is flipped last, so the result matches Matrix's top-down row indexing.
        p.y =mg10_board.RevertCoordY(p.y);
		return p;
    }
}
