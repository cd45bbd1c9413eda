/*
 * Holds the field's numbers and maps between cells and view positions. Columns run left to right
 * from bounds.xMin and rows top to bottom from bounds.yMax. InitByOtherField copies another
 * field's numbers, rectangle and depth. Until it is called the map is 0 by 0, so cellWidth divides
 * 0 by 0.
 */
using UnityEngine;

namespace MG_Tools
{
// The cells of a minigame field as numbers (0 = free), m_map[y, x]; row 0 is the top row.
// Takes its size and place from another field (a Field_component) with InitByOtherField.
public class Field_matrix : IField
{
    protected int[,] m_map = new int[0, 0];
    protected Rect m_bounds;
    protected float m_depth;

    public Field_matrix()
    {
    }

    public int[,] map
    {
        get { return m_map; }
    }

    public int width
    {
        // The first array dimension is the row, so width comes from dimension 1.
        get { return m_map.GetLength(1); }
    }

    public int height
    {
        get { return m_map.GetLength(0); }
    }

    public int WIDTH
    {
        get { return width; }
    }

    public int HEIGHT
    {
        get { return height; }
    }

    public Rect bounds
    {
        get { return m_bounds; }
    }

    public float depth
    {
        get { return m_depth; }
    }

    public float cellWidth
    {
        get { return m_bounds.width / width; }
    }

    public float cellHeight
    {
        get { return m_bounds.height / height; }
    }

    // a cell outside the field reads as taken (-1); writing there does nothing
    public virtual int this[int y, int x]
    {
        get { return IsInBounds(new Point(x, y)) ? m_map[y, x] : -1; }
        set
        {
            if (IsInBounds(new Point(x, y)))
            {
                m_map[y, x] = value;
            }
        }
    }

    public virtual int this[Point p]
    {
        get { return this[p.y, p.x]; }
        set { this[p.y, p.x] = value; }
    }

    public void InitByOtherField(IField other)
    {
        // A new array replaces the old one, so an array obtained earlier through map keeps the old
        // numbers.
        m_map = new int[other.height, other.width];
        for (int y = 0; y < other.height; ++y)
        {
            for (int x = 0; x < other.width; ++x)
            {
                m_map[y, x] = other[y, x];
            }
        }
        m_bounds = other.bounds;
        m_depth = other.depth;
    }

    public bool IsInBounds(Point p)
    {
        return p.x >= 0 && p.y >= 0 && p.x < width && p.y < height;
    }

    // the row counted from the bottom
    public int RevertCoordY(int y)
    {
        // With height 5, row 0 becomes 4 and row 4 becomes 0.
        return height - 1 - y;
    }

    public Point GetCoordByCenter(Vector3 pos)
    {
        return CoordInBounds(m_bounds, width, height, pos);
    }

    public Vector3 GetNearestPos(Point coord)
    {
        return CellCenter(m_bounds, width, height, coord, m_depth);
    }

    public void ClearMap()
    {
        // Keeps the size but makes a new array of zeros, so every cell is free again.
        m_map = new int[height, width];
    }

    public void ShowMap()
    {
        for (int y = 0; y < height; ++y)
        {
            string line = string.Empty;
            for (int x = 0; x < width; ++x)
            {
                line += m_map[y, x] + " ";
            }
            Debug.Log(line);
        }
    }

    // the cell that holds pos (outside the field: a coordinate out of bounds)
    public static Point CoordInBounds(Rect bounds, int width, int height, Vector3 pos)
    {
        // Example: bounds from x 0 to 10 and y 0 to 10, width 10, height 5, pos (3.5, 7): x =
        // floor(3.5) = 3, y = floor(3*5/10) = 1. Points left of or above the rectangle give
        // negative coordinates, which IsInBounds rejects.
        return new Point(Mathf.FloorToInt((pos.x - bounds.xMin) * width / bounds.width),
                         Mathf.FloorToInt((bounds.yMax - pos.y) * height / bounds.height));
    }

    public static Vector3 CellCenter(Rect bounds, int width, int height, Point coord, float depth)
    {
        // The inverse at the cell centre: with the same numbers, coord (3, 1) gives x 0 + 3.5*1 =
        // 3.5 and y 10 - 1.5*2 = 7.
        return new Vector3(bounds.xMin + (coord.x + 0.5f) * bounds.width / width,
                           bounds.yMax - (coord.y + 0.5f) * bounds.height / height, depth);
    }
}
}
