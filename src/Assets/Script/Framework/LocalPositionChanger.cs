/*
 * Moves in a straight line: Change records the start before Run, and Apply maps progress t to a
 * point, so t = 0.5 gives the midpoint.
 */
using UnityEngine;

// Moves transform.localPosition from where it is to the given point.
public class LocalPositionChanger : Changer
{
    private Vector3 m_from;
    private Vector3 m_to;

    public Vector3 to
    {
        get { return m_to; }
    }

    public LocalPositionChanger Change(Vector3 to, float delay, float duration, ChangeType type)
    {
        m_from = transform.localPosition;
        m_to = to;
        Run(delay, duration, type);
        return this;
    }

    protected override void Apply(float t)
    {
        transform.localPosition = Vector3.Lerp(m_from, m_to, t);
    }
}
