/*
 * Tweens one float member of any object, found by name through reflection. Each Update writes from
 * + (to - from) * time, so time 0.5 between 0 and 10 writes 5. SetMember is shared with
 * Vector3Action and tries a property before a field.
 */
using System.Reflection;

namespace Actions
{
/** @brief Changes a named float property (or field) of an object from one value to another. */
public class FloatAction : ActionInterval
{
    protected string m_name;
    protected object m_object;
    protected float m_from;
    protected float m_to;

    public override void Update(float time)
    {
        SetMember(m_object, m_name, m_from + (m_to - m_from) * time);
    }

    // sets a property or field of any visibility by name
    public static void SetMember(object obj, string name, object value)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // A property wins over a field of the same name; if neither exists, GetField returns null
        // and the SetValue call on it throws.
        PropertyInfo property = obj.GetType().GetProperty(name, flags);
        if (property != null)
        {
            property.SetValue(obj, value, null);
        }
        else
        {
            obj.GetType().GetField(name, flags).SetValue(obj, value);
        }
    }

    protected void Copy(FloatAction action)
    {
        base.Copy(action);
        action.m_name = m_name;
        action.m_object = m_object;
        action.m_from = m_from;
        action.m_to = m_to;
    }

    public static FloatAction Create(string name, object obj, float duration, float from, float to)
    {
        FloatAction action = new FloatAction();
        action.InitWithDuration(duration);
        action.m_name = name;
        action.m_object = obj;
        action.m_from = from;
        action.m_to = to;
        return action;
    }
}
}
