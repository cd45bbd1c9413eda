/*
 * Adds a fixed angle to the GameElement's angle over the duration, counted from the angle read
 * when started; nothing wraps, so 350 plus 20 ends at 370.
 */
using UnityEngine;

namespace Actions
{
/** @brief Turns the target's game element by an angle (degrees) from where it starts. */
public class RotateBy : ActionInterval
{
    protected float m_start;
    protected float m_delta;

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_start = aTarget.GetComponent<GameElement>().angle;
    }

    public override void Update(float time)
    {
        // With start 10 and delta 90, time 0.5 writes 55.
        m_target.GetComponent<GameElement>().angle = m_start + m_delta * time;
    }

    protected void Copy(RotateBy action)
    {
        base.Copy(action);
        action.m_delta = m_delta;
    }

    public static RotateBy Create(float duration, float angle)
    {
        RotateBy rotate = new RotateBy();
        rotate.InitWithDuration(duration);
        rotate.m_delta = angle;
        return rotate;
    }
}
}
