// A whole-number point or size: screen and view sizes, cells of minigame fields.
public struct Point
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Point operator +(Point a, Point b)
    {
        return new Point(a.x + b.x, a.y + b.y);
    }

    public static Point operator -(Point a, Point b)
    {
        return new Point(a.x - b.x, a.y - b.y);
    }

    /// <summary>
    /// Each coordinate is divided as a float and truncated toward zero, so (7, -7) / 2 gives (3,
    /// -3).
    /// </summary>
    public static Point operator /(Point a, float d)
    {
        return new Point((int)(a.x / d), (int)(a.y / d));
    }

    public static bool operator ==(Point a, Point b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Point a, Point b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return obj is Point && this == (Point)obj;
    }

    public override int GetHashCode()
    {
        // Points that are equal by == get equal hashes, so Point works as a dictionary key; for
        // example, (1, 2) gives 7921.
        return x * 7919 + y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
