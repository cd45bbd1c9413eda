/*
 * Maps one coordinate of a point to the other by linear interpolation along a path of points.
 * Awake picks the point list once: the base points, optionally extended from a PathCurve
 * component, or the curvized points when the path is a curve. GetPointInCurve asks
 * FindMinMaxPoints for the segment around the point and interpolates along it. Editor gizmos draw
 * both point sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PathFolower : ChangePath
{
    [SerializeField]
    bool m_genFromCurvePath;
    /// <summary>
    /// Refers to mBasePoints or mCurvePoints itself rather than a copy, and stays null until Awake
    /// runs.
    /// </summary>
    List<Vector3> m_points;

    public void Awake()
    {
        // PathCurve points are appended before curvizing, so the curve includes them.
        if (m_genFromCurvePath)
        {
            MG_Tools.PathCurve path = GetComponent<MG_Tools.PathCurve>();
            mBasePoints.AddRange(path.path);
        }

        if (mIsCurve)
        {
            Curvize(mGranularity, mIsClosed);
            m_points = mCurvePoints;
        }
        else
        {
            m_points = mBasePoints;
        }
    }

    public void Start()
    {
    }

    /// <summary>
    /// With isX it returns y for point.x, otherwise x for point.y. Example: segment (0,0)-(10,20)
    /// with point.x 5 gives normalized 0.5 and y 10.
    /// </summary>
    public float GetPointInCurve(Vector2 point, bool isX = true)
    {
        float difX = 0;
        float subDif = 0;
        float normalized = 0;

        Vector2 left, right;
        FindMinMaxPoints(out left, out right, point, isX);

        // In that case the point's own other coordinate comes back unchanged; this also covers an
        // empty or null point list, where both ends are equal.
        if (left.x == right.x) // точка за пределами крайней точки пути
        {
            return isX ? point.y : point.x;
        }

        if (isX)
        {
            difX = right.x - left.x;
            subDif = point.x - left.x;
            normalized = subDif / difX;
            return (right.y - left.y) * normalized + left.y;
        }

        difX = right.y - left.y;
        subDif = point.y - left.y;
        normalized = subDif / difX;
        return (right.x - left.x) * normalized + left.x;    
    }

    /// <summary>
    /// Left is the point with the largest coordinate strictly below value on the chosen axis; right
    /// is the point after it in list order, or left itself at the end of the list. Example: x
    /// values 0, 10, 20 with value 15 give 10 and 20, and value 25 gives 20 twice.
    /// </summary>
    void FindMinMaxPoints(out Vector2 left, out Vector2 right, Vector2 value, bool isX = true)
    {
        Vector2 maxp = new Vector2(Single.MinValue, Single.MinValue);
        Vector2 pp = new Vector2(Single.MinValue, Single.MinValue);

        if (m_points == null)
        {
            left = Vector2.zero; 
            right = Vector2.zero;
            return;
        }

        for (int i = 0; i < m_points.Count; i++)
        {
            Vector3 p = m_points[i]; 
            if ((p.x < value.x && p.x > pp.x  && isX) || (p.y < value.y && p.y > pp.y  && !isX))
            {
                pp = p;

                if (i + 1 < m_points.Count)
                {
                    maxp = m_points[i + 1];
                }
                else
                {
                    maxp = pp;
                }
            }
        }

        // точка за пределами правоого края пути
        if (pp.x == Single.MinValue && m_points.Count > 0)
        {
            // When no point lies below value, both ends become the first point, so value -5 in the
            // example above gives the first point twice.
            pp = maxp = m_points[0];
        }

        left = pp;
        right = maxp;
    }

    /// <summary>
    /// Draws base points in yellow (cyan at index pos) joined by green lines, and curve points
    /// joined by red lines. If the curve list is still empty, it is curvized first.
    /// </summary>
    void OnDrawGizmos()
    {
        for (int i = 0; i < mBasePoints.Count; i++)
        {
            if (pos == i && pos != -1)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawSphere(transform.localToWorldMatrix * mBasePoints[pos], 5f);
            }
            else
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(transform.localToWorldMatrix * mBasePoints[i], 5f);
            }

            if (i < mBasePoints.Count - 1)
            {
                Gizmos.color = Color.green;
                Vector3 start = transform.localToWorldMatrix * mBasePoints[i];
                Vector3 end = transform.localToWorldMatrix * mBasePoints[i + 1];
                Gizmos.DrawLine(start, end);
            }
        }

        if (mIsCurve && mCurvePoints.Count == 0)
            Curvize(mGranularity, mIsClosed);

        for (int i = 0; i < mCurvePoints.Count; i++)
        {
            if (i < mCurvePoints.Count - 1)
            {
                Gizmos.color = Color.red;
                Vector3 start = transform.localToWorldMatrix * mCurvePoints[i];
                Vector3 end = transform.localToWorldMatrix * mCurvePoints[i + 1];
                Gizmos.DrawLine(start, end);
            }
        }
    }
}
