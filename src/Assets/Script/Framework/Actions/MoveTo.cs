/*
 * The same straight-line tween as LocalMoveTo but in world space, through transform.position, so
 * the parent's moves do not shift the end point.
 */
using UnityEngine;

namespace Actions
{
/** @brief Moves the target to a world position. */
public class MoveTo : ActionInterval
{
    protected Vector3 m_start;
    protected Vector3 m_end;

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        // Read when started; Update at time 1 lands exactly on m_end.
        m_start = aTarget.transform.position;
    }

    public override void Update(float time)
    {
        m_target.transform.position = m_start + (m_end - m_start) * time;
    }

    protected void Copy(MoveTo action)
    {
        base.Copy(action);
        action.m_end = m_end;
    }

    public static MoveTo Create(float duration, Vector3 position)
    {
        MoveTo move = new MoveTo();
        move.InitWithDuration(duration);
        move.m_end = position;
        return move;
    }
}
}
