using UnityEngine;

namespace MG_Tools
{
// A minigame field placed in the scene: m_width x m_height cells of m_cellSize, the top left corner at the object's position.
// ReInit takes the place of the object; a Field_matrix copies it with InitByOtherField.
public class Field_component : MonoBehaviour, IField
{
    [SerializeField] int m_width = 1;
    [SerializeField] int m_height = 1;
    [SerializeField] Vector2 m_cellSize = new Vector2(100, 100);
    [SerializeField] int[] m_cells = new int[0];      // row by row from the top; empty: all free

    Rect m_bounds;
    Vector3 m_initedAt;
    bool m_inited;

    public int width
    {
        get { return m_width; }
    }

    public int height
    {
        get { return m_height; }
    }

    public Rect bounds
    {
        get
        {
            if (needReInit)
            {
                ReInit();
            }
            return m_bounds;
        }
    }

    public float depth
    {
        get
        {
            if (needReInit)
            {
                ReInit();
            }
            return m_initedAt.z;
        }
    }

    public int this[int y, int x]
    {
        // Row by row: in a field 5 wide, row 2, column 3 is m_cells[13]. With no cells given every
        // cell reads 0.
        get { return m_cells.Length > 0 ? m_cells[y * m_width + x] : 0; }
    }

    public bool needReInit
    {
        // Moving the object makes the bounds stale; they are rebuilt on the next read.
        get { return !m_inited || m_initedAt != transform.position; }
    }

    public void ReInit()
    {
        m_initedAt = transform.position;
        // Rect's y is its bottom, and the position is the top left: at (0, 500) with 3 rows of 100
        // the field spans y 200 to 500.
        m_bounds = new Rect(m_initedAt.x, m_initedAt.y - m_cellSize.y * m_height, m_cellSize.x * m_width, m_cellSize.y * m_height);
        m_inited = true;
    }

    public Point GetCoordByCenter(Vector3 pos)
    {
        if (needReInit)
        {
            ReInit();
        }
        return Field_matrix.CoordInBounds(m_bounds, m_width, m_height, pos);
    }

    public Vector3 GetNearestPos(Point coord)
    {
        if (needReInit)
        {
            ReInit();
        }
        return Field_matrix.CellCenter(m_bounds, m_width, m_height, coord, depth);
    }
}
}
