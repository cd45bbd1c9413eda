using UnityEngine;

namespace Actions
{
/** @brief Brings the opacity of the target's game element from where it is to a given value. */
public class IlluminateTo : ActionInterval
{
    protected float m_start;
    protected float m_end;

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_start = aTarget.GetComponent<GameElement>().opacity;
    }

    public override void Update(float time)
    {
        m_target.GetComponent<GameElement>().opacity = m_start + (m_end - m_start) * time;
    }

    protected void Copy(IlluminateTo action)
    {
        base.Copy(action);
        action.m_end = m_end;
    }

    public static IlluminateTo Create(float duration, float opacity)
    {
        IlluminateTo illuminate = new IlluminateTo();
        illuminate.InitWithDuration(duration);
        illuminate.m_end = opacity;
        return illuminate;
    }
}
}
