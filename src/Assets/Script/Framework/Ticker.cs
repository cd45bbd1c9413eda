using System;
using UnityEngine;

// Calls onTick ticksPerSecond times a second (several times in one frame when frames are slow),
// ticksCount times in all (endless if negative), then removes itself.
public class Ticker : MonoBehaviourEx
{
    public Action onTick;

    private int m_ticksLeft = -1;
    private float m_interval = 0;
    private float m_time = 0;

    public Ticker Initialize(int ticksCount, int ticksPerSecond)
    {
        m_ticksLeft = ticksCount;
        m_interval = 1f / ticksPerSecond;
        m_time = 0;
        return this;
    }

    public override void DoUpdate(float timeDelta)
    {
        m_time += timeDelta;
        while (m_time >= m_interval && m_ticksLeft != 0)
        {
            m_time -= m_interval;
            if (m_ticksLeft > 0)
            {
                --m_ticksLeft;
            }
            if (onTick != null)
            {
                onTick();
            }
        }
        if (m_ticksLeft == 0)
        {
            Destroy(this);
        }
    }
}
