using UnityEngine;

namespace Actions
{
/** @brief Base class for actions that run over a duration: Step(dt) advances the elapsed time and calls Update(0..1). */
public class ActionInterval : SingleAction
{
    protected float m_elapsed;

    public float elapsed
    {
        get { return m_elapsed; }
    }

    public bool InitWithDuration(float d)
    {
        m_duration = d;
        m_elapsed = 0;
        return true;
    }

    public override bool isDone
    {
        get { return m_elapsed >= m_duration; }
    }

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_elapsed = 0;
    }

    public override void Step(float dt)
    {
        m_elapsed += dt;
        Update(m_duration > 0 ? Mathf.Clamp01(m_elapsed / m_duration) : 1);
    }

    protected void Copy(ActionInterval action)
    {
        base.Copy(action);
        action.InitWithDuration(m_duration);
    }
}
}
