/*
 * Sets one coordinate of a Transform's position or localPosition, writing the whole vector back
 * because Vector3 is a struct.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void SetX(this Transform transform, float x)
    {
        Vector3 p = transform.position;
        p.x = x;
        transform.position = p;
    }

    public static void SetLocalY(this Transform transform, float y)
    {
        Vector3 p = transform.localPosition;
        p.y = y;
        transform.localPosition = p;
    }
}
