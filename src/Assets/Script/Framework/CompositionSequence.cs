using System;
using System.Collections.Generic;
using UnityEngine;

// A timed animation of parts: its time runs from 0 to duration (backwards too) and puts every part below it
// (CompositionElements with manualUpdate, inner sequences included) where their Animators say.
// At the end it calls onFinish (and destroys itself if destroysOnEnd), or starts again if cyclic (onRestart).
public class CompositionSequence : CompositionElement
{
    public new Action<CompositionSequence> onFinish;
    public Action<CompositionSequence> onRestart;

    public bool cyclic = false;
    public bool destroysOnEnd = false;
    public bool m_durationDefined = false;
    public bool m_speedDefined = false;

    [SerializeField]
    private float m_duration = 0;
    [SerializeField]
    private float m_speed = 1;

    private float m_time = 0;
    private float m_delay = 0;
    private bool m_playing = false;
    private bool m_backwards = false;

    public static CompositionSequence Create()
    {
        GameObject obj = new GameObject("composition");
        obj.AddComponent<Animator>().manualUpdate = true;
        CompositionSequence sequence = obj.AddComponent<CompositionSequence>();
        sequence.manualUpdate = true;
        // a holder of parts drawn by code: it takes no clicks over its rectangle
        sequence.omitColliderAutoCreation = true;
        return sequence;
    }

    // set: as given; else: the end of the longest life time of the parts
    public float duration
    {
        get
        {
            if (m_durationDefined)
            {
                return m_duration;
            }
            float end = 0;
            foreach (Animator part in GetObjects<Animator>(true))
            {
                end = Mathf.Max(end, part.m_lifeTimeEnd);
            }
            return end;
        }
        set
        {
            m_duration = value;
            m_durationDefined = true;
        }
    }

    // used while m_speedDefined
    public float speed
    {
        get { return m_speed; }
        set { m_speed = value; }
    }

    public float currentTime
    {
        get { return m_time; }
    }

    public bool isPlaying
    {
        get { return m_playing; }
    }

    public void Play()
    {
        PlayFrom(0);
    }

    public void PlayFrom(float time)
    {
        m_delay = 0;
        m_backwards = false;
        m_playing = true;
        SetTime(time, 0);
    }

    // plays from the start after delay seconds
    public void PlayAt(float delay)
    {
        Play();
        m_delay = delay;
    }

    // back to the start from where it is (from the end when at the start)
    public void PlayBackwards()
    {
        m_delay = 0;
        m_backwards = true;
        m_playing = true;
        SetTime(m_time > 0 ? m_time : duration, 0);
    }

    public void Stop()
    {
        m_playing = false;
        m_delay = 0;
    }

    public void ShowAndPlay()
    {
        Show();
        Play();
    }

    public void StopAndHide()
    {
        Stop();
        Hide();
    }

    // to the end (to the start if false); stops. Callers spell the flag to_end, loop or instantly.
    public void Rewind(bool to_end = true, bool loop = true, bool instantly = true)
    {
        Rewind(to_end && loop && instantly ? duration : 0);
    }

    public void Rewind(float time)
    {
        Stop();
        SetTime(time, 0);
    }

    public override void UpdateAnimation(float timeDelta)
    {
        base.UpdateAnimation(timeDelta);
        if (!m_playing)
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
            timeDelta = -m_delay;
            m_delay = 0;
        }
        float step = timeDelta * (m_speedDefined ? m_speed : 1);
        float length = duration;
        float time = m_time + (m_backwards ? -step : step);
        bool ended = m_backwards ? time <= 0 : time >= length;
        if (ended && cyclic && length > 0)
        {
            SetTime(m_backwards ? time + length : time - length, step);
            if (onRestart != null)
            {
                onRestart(this);
            }
            return;
        }
        SetTime(Mathf.Clamp(time, 0, length), step);
        if (ended)
        {
            m_playing = false;
            if (onFinish != null)
            {
                onFinish(this);
            }
            if (destroysOnEnd)
            {
                Destroy(gameObject);
            }
        }
    }

    // puts the parts where they are at this time; their own frames run on by timeDelta
    private void SetTime(float time, float timeDelta)
    {
        m_time = time;
        Drive(transform, timeDelta);
    }

    private void Drive(Transform parent, float timeDelta)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            CompositionElement part = child.GetComponent<CompositionElement>();
            if (part == null)
            {
                Drive(child, timeDelta);
                continue;
            }
            if (!part.manualUpdate)
            {
                continue;
            }
            Animator animator = part.GetComponent<Animator>();
            if (animator != null)
            {
                animator.ApplyTime(m_time);
            }
            CompositionSequence inner = part as CompositionSequence;
            if (inner == null)
            {
                part.UpdateAnimation(timeDelta);
                Drive(child, timeDelta);
                continue;
            }
            float local = m_time - (animator != null && animator.m_lifeTimeDefined ? animator.m_lifeTimeStart : 0);
            float length = inner.duration;
            local = inner.cyclic && length > 0 ? Mathf.Repeat(local, length) : Mathf.Clamp(local, 0, length);
            inner.SetTime(local, timeDelta);
        }
    }

    // children named as keys go under the children named as values
    public void ResolveParentInfo(Dictionary<string, string> parentsInfo)
    {
        foreach (KeyValuePair<string, string> info in parentsInfo)
        {
            GameObject child = GetChild(info.Key, true);
            GameObject parent = GetChild(info.Value, true);
            if (child != null && parent != null)
            {
                child.transform.parent = parent.transform;
            }
        }
    }

    // moves the parts (and their position keys) so that this sequence's hotSpot is its origin
    public void CorrectChildPosForHotSpot()
    {
        CorrectPosForHotSpot(this);
    }

    private static void CorrectPosForHotSpot(CompositionElement element)
    {
        Vector2 shift = element.hotSpot;
        foreach (CompositionElement item in element.GetObjects<CompositionElement>(false))
        {
            item.pos = item.pos - shift;
            AnimTraceVector2 trace = item.animator.m_positionTrace;
            for (int i = 0; i < trace.keysCount; ++i)
            {
                trace.GetKey(i).value -= shift;
            }
            CorrectPosForHotSpot(item);
        }
    }
}
