/*
 * Spreads t evenly over the segments of a path, giving each segment the same share of time
 * whatever its length. The single-target Change takes the present position as the start when it is
 * called, not when the delay ends.
 */
using UnityEngine;

// Moves transform.position from where it is to the given point, or along the given path.
public class PositionChanger : Changer
{
    private Vector3[] m_path;

    public PositionChanger Change(Vector3 to, float delay, float duration, ChangeType type = ChangeType.StartToEnd)
    {
        return Change(new Vector3[] { transform.position, to }, delay, duration, type);
    }

    public PositionChanger Change(Vector3[] path, float delay, float duration, ChangeType type)
    {
        m_path = path;
        Run(delay, duration, type);
        return this;
    }

    protected override void Apply(float t)
    {
        if (m_path.Length == 1)
        {
            transform.position = m_path[0];
            return;
        }
        // With 3 points and t = 0.75, at is 1.5 and i is 1, so the object sits halfway between
        // points 1 and 2. At t = 1, i is clamped to 1, giving the last point.
        float at = t * (m_path.Length - 1);
        int i = Mathf.Min((int)at, m_path.Length - 2);
        transform.position = Vector3.Lerp(m_path[i], m_path[i + 1], at - i);
    }
}
