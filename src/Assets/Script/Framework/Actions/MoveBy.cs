using UnityEngine;

namespace Actions
{
/** @brief Moves the target by an offset, step by step, so that it adds to other moves of the target. */
public class MoveBy : ActionInterval
{
    protected Vector3 m_delta;
    protected float m_done;     // the part of the offset already moved

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_done = 0;
    }

    public override void Update(float time)
    {
        m_target.transform.localPosition += m_delta * (time - m_done);
        m_done = time;
    }

    protected void Copy(MoveBy action)
    {
        base.Copy(action);
        action.m_delta = m_delta;
    }

    public static MoveBy Create(float duration, Vector3 delta)
    {
        MoveBy move = new MoveBy();
        move.InitWithDuration(duration);
        move.m_delta = delta;
        return move;
    }
}
}
