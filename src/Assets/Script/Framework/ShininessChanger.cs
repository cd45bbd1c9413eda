/*
 * Change records the start and end values before calling Run. Apply then lerps between them with
 * the t it receives and writes the result into the material.
 */
using UnityEngine;

// Changes the "_Shininess" of the object's material (how much a sprite is lit up).
public class ShininessChanger : Changer
{
    private const string PROPERTY = "_Shininess";

    private float m_from;
    private float m_to;

    public ShininessChanger Change(float to, float delay, float duration, ChangeType type)
    {
        // Starts from the material's current value, or from 0 when there is no renderer, no
        // material or no such property.
        Material material = renderer != null ? renderer.sharedMaterial : null;
        return Change(material != null && material.HasProperty(PROPERTY) ? material.GetFloat(PROPERTY) : 0, to, delay, duration, type);
    }

    public ShininessChanger Change(float from, float to, float delay, float duration, ChangeType type)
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
            // Writes to the shared material, so every renderer using that material changes
            // together.
            renderer.sharedMaterial.SetFloat(PROPERTY, Mathf.Lerp(m_from, m_to, t));
        }
    }
}
