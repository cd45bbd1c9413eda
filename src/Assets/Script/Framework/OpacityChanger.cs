/*
 * Keeps the start and end opacity, then Changer's Run calls Apply with the progress t, and Apply
 * blends between the two. The GameElement is looked up on every Apply, so an object without one is
 * left unchanged. The short Change starts from 1 when there is no element.
 */
using UnityEngine;

// Changes the opacity of the game element on its object.
public class OpacityChanger : Changer
{
    private float m_from;
    private float m_to;

    // from the present opacity
    public OpacityChanger Change(float to, float delay, float duration)
    {
        GameElement element = GetComponent<GameElement>();
        return Change(element != null ? element.opacity : 1, to, delay, duration);
    }

    public OpacityChanger Change(float from, float to, float delay, float duration, ChangeType type = ChangeType.StartToEnd)
    {
        m_from = from;
        m_to = to;
        Run(delay, duration, type);
        return this;
    }

    protected override void Apply(float t)
    {
        GameElement element = GetComponent<GameElement>();
        if (element != null)
        {
            // Mathf.Lerp clamps t to 0..1, so a t outside that range cannot go past either end
            // value.
            element.opacity = Mathf.Lerp(m_from, m_to, t);
        }
    }
}
