/*
 * Stores keys in a list kept sorted by time and reads any time by linear interpolation, holding
 * the first and last values outside the keyed span.
 */
using System.Collections.Generic;
using UnityEngine;

// Keys (time, value) of one animated property, kept in time order; values between keys are interpolated linearly.
public class AnimTraceVector2
{
    public class Key
    {
        public float time;
        public Vector2 value;
    }

    private List<Key> m_keys = new List<Key>();

    public int keysCount
    {
        get { return m_keys.Count; }
    }

    public Key GetKey(int index)
    {
        return m_keys[index];
    }

    public void SetKey(float time, Vector2 value)
    {
        int i = 0;
        // A linear scan finds the first key not earlier than time; a key at an equal time is
        // overwritten rather than duplicated.
        while (i < m_keys.Count && m_keys[i].time < time)
        {
            ++i;
        }
        if (i < m_keys.Count && m_keys[i].time == time)
        {
            m_keys[i].value = value;
            return;
        }
        Key key = new Key();
        key.time = time;
        key.value = value;
        m_keys.Insert(i, key);
    }

    public Vector2 Evaluate(float time)
    {
        // With no keys m_keys[0] throws, so Animator checks keysCount first.
        if (time <= m_keys[0].time)
        {
            return m_keys[0].value;
        }
        for (int i = 1; i < m_keys.Count; ++i)
        {
            if (time < m_keys[i].time)
            {
                Key a = m_keys[i - 1];
                Key b = m_keys[i];
                // Keys 0 at time 0 and 10 at time 2 give 5 at time 1.
                return Vector2.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
            }
        }
        return m_keys[m_keys.Count - 1].value;
    }
}
