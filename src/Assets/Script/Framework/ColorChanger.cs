/*
 * Fades a material's colour between two values by lerping in Apply. Change stores both ends,
 * starts the run and returns the changer so onFinish can be attached.
 */
using UnityEngine;

// Changes the colour of the object's material.
public class ColorChanger : Changer
{
    private Color m_from;
    private Color m_to;

    public ColorChanger Change(Color from, Color to, float delay, float duration, ChangeType type)
    {
        m_from = from;
        m_to = to;
        Run(delay, duration, type);
        return this;
    }

    protected override void Apply(float t)
    {
        if (renderer != null && renderer.sharedMaterial != null)
        {
            // This writes to sharedMaterial, so every renderer using that material changes colour
            // too.
            renderer.sharedMaterial.color = Color.Lerp(m_from, m_to, t);
        }
    }
}
