/*
 * A countdown component. Init sets the period, the callback and the number of firings, and arms
 * the timer through timeToFire. While the timer runs and its owner is not frozen, DoUpdate
 * subtracts frame time until the countdown reaches zero. At each firing the count decides whether
 * the timer rearms. A finished timer that has an owner destroys itself; one without an owner
 * stays, stopped, until timeToFire is set again.
 */
using System;
using UnityEngine;

// Calls onFire when timeToFire has run out; repeats as asked. Setting timeToFire (re)arms it.
public class Timer : MonoBehaviourEx
{
    public Action<Timer> onFire;

    private float m_interval = 0;
    private float m_timeToFire = 0;
    private int m_repeatCount = 1;     // firings wanted, -1 = endless
    private int m_firedCount = 0;
    private bool m_running = false;
    private MonoBehaviourEx m_owner = null;

    // set by MonoBehaviourEx.AddTimer: the timer waits while its owner is frozen and goes away when done
    public MonoBehaviourEx owner
    {
        get { return m_owner; }
        set { m_owner = value; }
    }

    public void Init(float time, Action<Timer> onFire, bool repeat = false)
    {
        Init(time, onFire, repeat ? -1 : 1);
    }

    public void Init(float time, Action<Timer> onFire, int repeatCount)
    {
        this.onFire = onFire;
        m_interval = time;
        m_repeatCount = repeatCount;
        m_firedCount = 0;
        timeToFire = time;
    }

    public float timeToFire
    {
        get { return m_timeToFire; }
        set
        {
            m_timeToFire = value;
            m_running = true;
        }
    }

    public override void DoUpdate(float timeDelta)
    {
        if (!m_running || (m_owner != null && m_owner.frozen))
        {
            return;
        }
        m_timeToFire -= timeDelta;
        if (m_timeToFire > 0)
        {
            return;
        }
        ++m_firedCount;
        // A repeatCount of 0 behaves like 1. A count of 3 fires three times and then stops.
        m_running = m_repeatCount < 0 || m_firedCount < m_repeatCount;
        if (m_running)
        {
            // The period is added to the overshoot, so repeats keep their rhythm. Example:
            // interval 1 and a 1.2 s frame leave 0.8 s.
            m_timeToFire += m_interval;
        }
        // The callback runs before the destroy check, so setting timeToFire from it keeps the
        // timer alive.
        if (onFire != null)
        {
            onFire(this);
        }
        // ReferenceEquals counts an owner that Unity has destroyed as still present, so the timer
        // is removed anyway.
        if (!m_running && !ReferenceEquals(m_owner, null))
        {
            Destroy(this);
        }
    }
}
