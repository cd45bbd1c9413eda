/*
 * Drives a subclass's Apply with a 0..1 value over time. A subclass stores its own from/to values
 * and then calls Run. After that, DoUpdate advances the clock each frame. Until Run is called,
 * DoUpdate does nothing.
 */
using System;
using UnityEngine;

// Base of the changers: after delay, runs Apply(0..1) over duration as the ChangeType says,
// then (unless cycled) calls onFinish and removes itself.
public abstract class Changer : MonoBehaviourEx
{
    public Action onFinish;

    private float m_delay = 0;
    private float m_duration = 0;
    private float m_elapsed = 0;
    private ChangeType m_type = ChangeType.StartToEnd;
    private bool m_started = false;

    protected void Run(float delay, float duration, ChangeType type)
    {
        m_delay = delay;
        m_duration = duration;
        m_type = type;
        m_elapsed = 0;
        m_started = true;
        if (delay <= 0)
        {
            Apply(0);
        }
    }

    protected abstract void Apply(float t);

    public override void DoUpdate(float timeDelta)
    {
        if (!m_started)
        {
            return;
        }
        if (m_delay > 0)
        {
            m_delay -= timeDelta;
            if (m_delay > 0)
            {
                return;
            }
            // The part of the frame beyond the delay counts as running time: with 0.1 s of delay
            // left and a 0.3 s frame, 0.2 s is added.
            timeDelta = -m_delay;
        }
        m_elapsed += timeDelta;
        bool pingPong = m_type == ChangeType.PingPong || m_type == ChangeType.PingPongCycled;
        bool cycled = m_type == ChangeType.StartToEndCycled || m_type == ChangeType.PingPongCycled;
        // Ping-pong goes there and back, so one pass takes twice the duration.
        float length = m_duration * (pingPong ? 2 : 1);
        if (!cycled && m_elapsed >= length)
        {
            // The last frame lands exactly on the end value (1, or back at 0 for ping-pong)
            // however far the time overshot.
            Apply(pingPong ? 0 : 1);
            m_started = false;
            if (onFinish != null)
            {
                onFinish();
            }
            Destroy(this);
            return;
        }
        // Example: PingPongCycled with duration 1 and 1.5 s elapsed gives t = 1.5, so Apply(0.5)
        // on the way back. A zero duration gives t = 1 and skips the division.
        float t = m_duration > 0 ? (m_elapsed % length) / m_duration : 1;
        Apply(t > 1 ? 2 - t : t);
    }
}
