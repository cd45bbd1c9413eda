/*
 * Tweens the GameElement's angle to a given angle by the signed shortest difference, worked out
 * once when started.
 */
using UnityEngine;

namespace Actions
{
/** @brief Turns the target's game element to an angle (degrees) the shorter way round. */
public class RotateTo : ActionInterval
{
    protected float m_start;
    protected float m_delta;
    protected float m_end;

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_start = aTarget.GetComponent<GameElement>().angle;
        // Maps the difference into [-180, 180): start 350 and end 10 give Repeat(-160, 360) - 180
        // = 20, a 20-degree turn rather than 340 back.
        m_delta = Mathf.Repeat(m_end - m_start + 180, 360) - 180;
    }

    public override void Update(float time)
    {
        // At the end m_end is written itself, since m_start + m_delta may be a full turn off (370
        // instead of 10).
        m_target.GetComponent<GameElement>().angle = time >= 1 ? m_end : m_start + m_delta * time;
    }

    protected void Copy(RotateTo action)
    {
        base.Copy(action);
        action.m_end = m_end;
    }

    public static RotateTo Create(float duration, float angle)
    {
        RotateTo rotate = new RotateTo();
        rotate.InitWithDuration(duration);
        rotate.m_end = angle;
        return rotate;
    }
}
}
