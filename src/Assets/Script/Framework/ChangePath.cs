/*
 * Turns a short list of base points into a denser list of points along a smooth curve. Curvize
 * always rebuilds mCurvePoints from scratch out of mBasePoints, so it has to run again after the
 * base points change. The number of points per segment and whether the path closes come from its
 * arguments.
 */
using System.Collections.Generic;
using UnityEngine;

// A path through base points; Curvize makes a smooth curve through them (Catmull-Rom), mGranularity points a segment.
public class ChangePath : MonoBehaviour
{
    public List<Vector3> mBasePoints = new List<Vector3>();
    public List<Vector3> mCurvePoints = new List<Vector3>();
    public int mGranularity = 10;
    public bool mIsClosed;
    public bool mIsCurve;
    public int pos = -1;        // the base point chosen in the editor

    public void Curvize(int granularity, bool closed)
    {
        mCurvePoints = new List<Vector3>();
        int n = mBasePoints.Count;
        // With fewer than two points there is no segment to bend, so the curve is just a copy of
        // the base points (possibly empty).
        if (n < 2)
        {
            mCurvePoints.AddRange(mBasePoints);
            return;
        }
        // A closed path adds the segment from the last point back to the first: 4 base points give
        // 4 segments when closed and 3 when open.
        int segments = closed ? n : n - 1;
        for (int i = 0; i < segments; ++i)
        {
            // On an open path the missing neighbour at each end is the end point itself (for the
            // first segment p0 equals p1). On a closed path the indices wrap around.
            Vector3 p0 = mBasePoints[closed ? (i - 1 + n) % n : Mathf.Max(i - 1, 0)];
            Vector3 p1 = mBasePoints[i];
            Vector3 p2 = mBasePoints[(i + 1) % n];
            Vector3 p3 = mBasePoints[closed ? (i + 2) % n : Mathf.Min(i + 2, n - 1)];
            for (int j = 0; j < granularity; ++j)
            {
                // t never reaches 1, so each segment's end is left to the next segment's start.
                // With granularity 10 and 3 open points this gives 20 points plus the final one,
                // 21 in all.
                float t = (float)j / granularity;
                mCurvePoints.Add(((p1 * 2) + (p2 - p0) * t + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (t * t)
                    + (p1 * 3 - p0 - p2 * 3 + p3) * (t * t * t)) * 0.5f);
            }
        }
        // Adds the end point that the t < 1 loop never reaches. On a closed path that end point is
        // the first point again.
        mCurvePoints.Add(closed ? mBasePoints[0] : mBasePoints[n - 1]);
    }
}
