/*
 * Chains actions on one target: its duration is the sum of theirs, and Update turns the overall
 * 0..1 time into a local time for the current child. m_done and m_started track progress, so each
 * child is started once, brought to 1 and stopped once, in order, even when one frame jumps past
 * several children. Stop is passed on to the running child.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Actions
{
/** @brief Runs its actions one after another; each starts when the one before ends. */
public class Sequence : ActionInterval
{
    protected SingleAction[] m_actions;
    protected int m_done;        // actions before this index have finished
    protected bool m_started;    // the action at m_done has started

    public bool InitWithActions(SingleAction[] actions)
    {
        // Children of zero duration add nothing to the total but are still run in their turn by
        // Update.
        float d = 0;
        foreach (SingleAction a in actions)
        {
            d += a.duration;
        }
        m_actions = actions;
        return InitWithDuration(d);
    }

    public override void StartWithTarget(GameObject aTarget)
    {
        base.StartWithTarget(aTarget);
        m_done = 0;
        m_started = false;
        // the first action starts with the sequence (as Spawn's do), so that it takes the target as it is now
        if (m_actions.Length > 0)
        {
            m_actions[0].StartWithTarget(aTarget);
            m_started = true;
        }
    }

    public override void Stop()
    {
        // Only a child that has started and not finished is stopped here; finished ones were
        // stopped in Update.
        if (m_started)
        {
            m_actions[m_done].Stop();
            m_started = false;
        }
        base.Stop();
    }

    public override void Update(float time)
    {
        // Back to seconds: with children of 1 and 2 seconds (duration 3), time 0.5 gives now 1.5,
        // inside the second child at local time (1.5 - 1) / 2 = 0.25.
        float now = time * m_duration;
        float start = 0;
        for (int i = 0; i < m_actions.Length; ++i)
        {
            SingleAction a = m_actions[i];
            float end = start + a.duration;
            if (i >= m_done)
            {
                // Waits while the next child's slot has not begun; at time 1 every remaining child
                // is forced through.
                if (now < start && time < 1)
                {
                    return;
                }
                if (!m_started)
                {
                    a.StartWithTarget(m_target);
                    m_started = true;
                }
                if (now < end && time < 1)
                {
                    a.Update((now - start) / a.duration);
                    return;
                }
                // Runs for every child whose end was passed this frame, so a skipped child still
                // reaches 1 and stops before the next starts.
                a.Update(1);
                a.Stop();
                m_done = i + 1;
                m_started = false;
                if (m_target == null)
                {
                    return;     // stopped by what the action did
                }
            }
            start = end;
        }
    }

    protected void Copy(Sequence action)
    {
        base.Copy(action);
        SingleAction[] actions = new SingleAction[m_actions.Length];
        for (int i = 0; i < actions.Length; ++i)
        {
            actions[i] = (SingleAction)m_actions[i].Clone();
        }
        action.InitWithActions(actions);
    }

    public static Sequence Create(List<SingleAction> actions)
    {
        return Create(actions.ToArray());
    }

    public static Sequence Create(params SingleAction[] actions)
    {
        Sequence sequence = new Sequence();
        sequence.InitWithActions(actions);
        return sequence;
    }
}
}
