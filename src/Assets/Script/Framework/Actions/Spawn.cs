/*
 * Runs children in parallel on one target: all start together, the duration is the longest
 * child's, and Update gives each child its own local time from the elapsed seconds. m_finished
 * marks children already brought to 1 and stopped, so neither Update nor Stop touches them again.
 */
using UnityEngine;

namespace Actions
{
/** @brief Runs its actions at the same time; it lasts as long as the longest. */
public class Spawn : ActionInterval
{
    protected SingleAction[] m_actions;
    protected bool[] m_finished;

    public bool InitWithActions(SingleAction[] actions)
    {
        float d = 0;
        foreach (SingleAction a in actions)
        {
            // Durations 1 and 3 give 3.
            d = Mathf.Max(d, a.duration);
        }
        m_actions = actions;
        m_finished = new bool[actions.Length];
        return InitWithDuration(d);
    }

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        for (int i = 0; i < m_actions.Length; ++i)
        {
            m_finished[i] = false;
            m_actions[i].StartWithTarget(aTarget);
        }
    }

    public override void Stop()
    {
        for (int i = 0; i < m_actions.Length; ++i)
        {
            if (!m_finished[i])
            {
                m_finished[i] = true;
                m_actions[i].Stop();
            }
        }
        base.Stop();
    }

    public override void Update(float time)
    {
        float now = time * m_duration;
        for (int i = 0; i < m_actions.Length; ++i)
        {
            if (m_finished[i])
            {
                continue;
            }
            SingleAction a = m_actions[i];
            // Shorter children end early: with durations 1 and 3, time 0.5 means now 1.5, so the
            // first is held at 1 and stopped while the second gets 0.5.
            float t = (time >= 1 || now >= a.duration) ? 1 : now / a.duration;
            a.Update(t);
            // Checked again because a Stop called during the child's Update has already flagged
            // and stopped it.
            if (t >= 1 && !m_finished[i])
            {
                m_finished[i] = true;
                a.Stop();
            }
        }
    }

    protected void Copy(Spawn action)
    {
        base.Copy(action);
        SingleAction[] actions = new SingleAction[m_actions.Length];
        for (int i = 0; i < actions.Length; ++i)
        {
            actions[i] = (SingleAction)m_actions[i].Clone();
        }
        action.InitWithActions(actions);
    }

    public static Spawn Create(params SingleAction[] actions)
    {
        Spawn spawn = new Spawn();
        spawn.InitWithActions(actions);
        return spawn;
    }
}
}
