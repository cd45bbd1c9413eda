using UnityEngine;

// Turns the object by the given degrees about the given local axis.
public class RotationChanger3D : Changer
{
    private Quaternion m_from;
    private float m_degrees;
    private Vector3 m_axis;

    public RotationChanger3D Change(float degrees, Vector3 axis, float delay, float duration)
    {
        m_from = transform.localRotation;
        m_degrees = degrees;
        m_axis = axis;
        Run(delay, duration, ChangeType.StartToEnd);
        return this;
    }

    protected override void Apply(float t)
    {
        transform.localRotation = m_from * Quaternion.AngleAxis(m_degrees * t, m_axis);
    }
}
