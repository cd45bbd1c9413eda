using UnityEngine;

// Changes transform.localScale from what it is to the given scale.
public class ScaleChanger : Changer
{
    private Vector3 m_from;
    private Vector3 m_to;

    public ScaleChanger Change(Vector3 to, float delay, float duration, ChangeType type)
    {
        m_from = transform.localScale;
        m_to = to;
        Run(delay, duration, type);
        return this;
    }

    protected override void Apply(float t)
    {
        transform.localScale = Vector3.Lerp(m_from, m_to, t);
    }
}
