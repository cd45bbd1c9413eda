/*
 * Tweens the target's local scale from its value when started to a fixed scale, each axis on its
 * own; the float overload makes a uniform scale.
 */
using UnityEngine;

namespace Actions
{
/** @brief Scales the target (its local scale) to a given scale. */
public class ScaleTo : ActionInterval
{
    protected Vector3 m_start;
    protected Vector3 m_end;

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_start = aTarget.transform.localScale;
    }

    public override void Update(float time)
    {
        // Each axis is interpolated linearly: from (1,1,1) to (2,2,2), time 0.25 gives
        // (1.25,1.25,1.25).
        m_target.transform.localScale = m_start + (m_end - m_start) * time;
    }

    protected void Copy(ScaleTo action)
    {
        base.Copy(action);
        action.m_end = m_end;
    }

    public static ScaleTo Create(float duration, Vector3 scale)
    {
        ScaleTo scaleTo = new ScaleTo();
        scaleTo.InitWithDuration(duration);
        scaleTo.m_end = scale;
        return scaleTo;
    }

    public static ScaleTo Create(float duration, float scale)
    {
        return Create(duration, new Vector3(scale, scale, scale));
    }
}
}
