/*
 * Animates a Vector3 member through reflection. Change looks for a public or non-public instance
 * property of that name, and otherwise a field, and reads the start value once. The Changer base
 * then drives Apply, which sets the member to the interpolation between the start and target
 * values.
 */
using System.Reflection;
using UnityEngine;

// Changes a Vector3 property (or field) of any object, found by name, from its value to the given one.
public class Vector3Changer : Changer
{
    private object m_target;
    private PropertyInfo m_property;
    private FieldInfo m_field;
    private Vector3 m_from;
    private Vector3 m_to;

    public Vector3Changer Change(object target, string name, Vector3 to, float delay, float duration)
    {
        m_target = target;
        m_property = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        m_field = m_property == null ? target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
        // An unknown name leaves both the property and the field null, so this line throws; a
        // member that is not a Vector3 fails the cast.
        m_from = (Vector3)(m_property != null ? m_property.GetValue(target, null) : m_field.GetValue(target));
        m_to = to;
        Run(delay, duration, ChangeType.StartToEnd);
        return this;
    }

    protected override void Apply(float t)
    {
        // Vector3.Lerp clamps t to 0..1. Example: from (0,0,0) to (10,0,0) at t 0.5 gives (5,0,0).
        Vector3 value = Vector3.Lerp(m_from, m_to, t);
        if (m_property != null)
        {
            m_property.SetValue(m_target, value, null);
        }
        else
        {
            m_field.SetValue(m_target, value);
        }
    }
}
