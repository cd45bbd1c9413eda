/*
 * Repeats an inner action a set number of times, or endlessly when times is negative. A finite
 * repeat steps through ActionInterval, whose clamped fraction Update turns back into elapsed time.
 * An endless one has infinite duration, where that fraction would stay zero, so Step passes the
 * elapsed time straight to Advance. Advance ends and restarts as many inner runs as that time
 * covers, then moves the current run partway.
 */
using UnityEngine;

namespace Actions
{
/** @brief Runs an action a number of times, one run after another; times < 0 repeats for ever. */
public class Repeat : ActionInterval
{
    protected SingleAction m_inner;
    protected int m_times;
    protected int m_count;      // runs of the inner action finished

    public bool InitWithAction(SingleAction action, int times)
    {
        m_inner = action;
        m_times = times;
        return InitWithDuration(times < 0 ? float.PositiveInfinity : action.duration * times);
    }

    public override bool isDone
    {
        get { return m_times >= 0 && base.isDone; }
    }

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_count = 0;
        m_inner.StartWithTarget(aTarget);
    }

    public override void Stop()
    {
        m_inner.Stop();
        base.Stop();
    }

    public override void Step(float dt)
    {
        if (m_times >= 0)
        {
            base.Step(dt);
            return;
        }
        m_elapsed += dt;
        Advance(m_elapsed, false);
    }

    public override void Update(float time)
    {
        Advance(time * m_duration, time >= 1);
    }

    /// <summary>
    /// Example: with an inner duration of 2, times 3 and now 5, runs one and two end at 2 and 4,
    /// and the third gets Update(0.5). When end is set, every run still left is ended.
    /// </summary>
    void Advance(float now, bool end)
    {
        float d = m_inner.duration;
        while (m_times < 0 || m_count < m_times)
        {
            if (!end && now < (m_count + 1) * d)
            {
                m_inner.Update((now - m_count * d) / d);
                return;
            }
            m_inner.Update(1);
            m_inner.Stop();
            m_count++;
            if (m_target == null || (m_times >= 0 && m_count >= m_times))
            {
                return;
            }
            m_inner.StartWithTarget(m_target);
            if (d <= 0 && m_times < 0)
            {
                return;     // an endless repeat of an instant action runs once a step
            }
        }
    }

    protected void Copy(Repeat action)
    {
        base.Copy(action);
        action.InitWithAction((SingleAction)m_inner.Clone(), m_times);
    }

    public static Repeat Create(SingleAction action, int times)
    {
        Repeat repeat = new Repeat();
        repeat.InitWithAction(action, times);
        return repeat;
    }
}
}
