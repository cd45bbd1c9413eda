using UnityEngine;

namespace Actions
{
/** @brief Moves the target by an offset from where it starts (as cocos2d's MoveBy: moves of the same offset started
    together on one target go in step, they do not add up). */
public class MoveBy : ActionInterval
{
    protected Vector3 m_delta;
    protected Vector3 m_start;

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_start = aTarget.transform.localPosition;
    }

    public override void Update(float time)
    {
        m_target.transform.localPosition = m_start + m_delta * time;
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
