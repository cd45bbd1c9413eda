/*
 * Moves the target in its parent's space in a straight line, from wherever it stands when started
 * to a fixed local position.
 */
using UnityEngine;

namespace Actions
{
/** @brief Moves the target to a position in its parent. */
public class LocalMoveTo : ActionInterval
{
    protected Vector3 m_start;
    protected Vector3 m_end;

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        // The start is read here and not at Create, so an instance placed later in a sequence
        // begins from the position at that moment.
        m_start = aTarget.transform.localPosition;
    }

    public override void Update(float time)
    {
        m_target.transform.localPosition = m_start + (m_end - m_start) * time;
    }

    protected void Copy(LocalMoveTo action)
    {
        base.Copy(action);
        action.m_end = m_end;
    }

    public static LocalMoveTo Create(float duration, Vector3 position)
    {
        LocalMoveTo move = new LocalMoveTo();
        move.InitWithDuration(duration);
        move.m_end = position;
        return move;
    }
}
}
