/*
 * Tweens a named Vector3 member of any object by reflection, between from and to fixed at Create
 * rather than a start value read from the target.
 */
using UnityEngine;

namespace Actions
{
/** @brief Changes a named Vector3 property (or field) of an object from one value to another. */
public class Vector3Action : ActionInterval
{
    protected string m_name;
    protected object m_object;
    protected Vector3 m_from;
    protected Vector3 m_to;

    public override void Update(float time)
    {
        // The Vector3 is boxed to object for SetMember, so the member must be of type Vector3 or
        // SetValue throws.
        FloatAction.SetMember(m_object, m_name, m_from + (m_to - m_from) * time);
    }

    protected void Copy(Vector3Action action)
    {
        base.Copy(action);
        action.m_name = m_name;
        action.m_object = m_object;
        action.m_from = m_from;
        action.m_to = m_to;
    }

    public static Vector3Action Create(string name, object obj, float duration, Vector3 from, Vector3 to)
    {
        Vector3Action action = new Vector3Action();
        action.InitWithDuration(duration);
        action.m_name = name;
        action.m_object = obj;
        action.m_from = from;
        action.m_to = to;
        return action;
    }
}
}
