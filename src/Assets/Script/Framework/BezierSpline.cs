using UnityEngine;

public static class BezierSpline
{
    // pointsCount points of the cubic Bezier curve from start (pulled towards startControl) to end (coming from endControl)
    public static Vector3[] MakeSimpleSpline(Vector3 start, Vector3 startControl, Vector3 end, Vector3 endControl, int pointsCount)
    {
        Vector3[] points = new Vector3[Mathf.Max(2, pointsCount)];
        for (int i = 0; i < points.Length; ++i)
        {
            float t = i / (float)(points.Length - 1);
            float u = 1 - t;
            points[i] = u * u * u * start + 3 * u * u * t * startControl + 3 * u * t * t * endControl + t * t * t * end;
        }
        return points;
    }
}
