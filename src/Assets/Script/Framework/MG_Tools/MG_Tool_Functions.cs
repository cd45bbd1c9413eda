using UnityEngine;

namespace MG_Tools
{
// Small geometry helpers of the minigames (some also as extensions: angle.IsSame(360, 5), collider.MeshCast(pos)).
public static class MG_Tool_Functions
{
    public static bool IsNear(Vector2 a, Vector2 b, float distance)
    {
        return Vector2.Distance(a, b) <= distance;
    }

    public static bool IsSame(this float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }

    // does the ray from pos along direction hit the collider
    public static bool MeshCast(Collider collider, Vector3 pos, Vector3 direction)
    {
        RaycastHit hit;
        return collider != null && collider.Raycast(new Ray(pos, direction), out hit, float.MaxValue);
    }

    // is the point of the view pos (x, y) over the collider, seen from in front as App picks
    public static bool MeshCast(this Collider collider, Vector3 pos)
    {
        return MeshCast(collider, new Vector3(pos.x, pos.y, -10000), Vector3.forward);
    }

    public static bool MeshCast(GameObject obj, Vector3 pos)
    {
        return MeshCast(obj.GetComponent<Collider>(), pos);
    }

    // the point on the way from from to to that lies at distance before to (the callers give the distance still to go)
    public static Vector2 CalculateContainedPoint(Vector2 from, Vector2 to, float distance)
    {
        return to + (from - to).normalized * distance;
    }

    // the point of the line through a and b whose x is x
    public static Vector3 FindeDotBetweenByX(Vector3 a, Vector3 b, float x)
    {
        return a + (b - a) * ((x - a.x) / (b.x - a.x));
    }

    public static Vector3 FindeDotBetweenByY(Vector3 a, Vector3 b, float y)
    {
        return a + (b - a) * ((y - a.y) / (b.y - a.y));
    }
}
}
