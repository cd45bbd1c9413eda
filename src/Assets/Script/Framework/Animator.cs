/*
 * Holds four key traces and writes them onto the GameElement on the same object through ApplyTime.
 * Time advances by DoUpdate while playing, unpaused and not under manual control, or by setting
 * animationTime. Rotation and opacity keys store one number in both vector parts and only x is
 * read back.
 */
using UnityEngine;

// Key frames of a game element (position, rotation, opacity, scale) within its life time.
// A CompositionSequence above the element sets its time (manualUpdate); otherwise, once played, it runs by itself.
public class Animator : MonoBehaviourEx
{
    public enum Trace
    {
        Position,
        Rotation,
        Opacity,
        Scale,
    }

    public AnimTraceVector2 m_positionTrace = new AnimTraceVector2();
    public AnimTraceVector2 m_rotationTrace = new AnimTraceVector2();
    public AnimTraceVector2 m_opacityTrace = new AnimTraceVector2();
    public AnimTraceVector2 m_scaleTrace = new AnimTraceVector2();

    /// <summary>
    /// When true, DoUpdate leaves the time alone and animationTime must be set from outside.
    /// </summary>
    public bool manualUpdate = false;
    public bool paused = false;
    public bool m_lifeTimeDefined = false;
    public float m_lifeTimeStart = 0;
    public float m_lifeTimeEnd = 0;

    private bool m_playing = false;
    /// <summary>
    /// The unclamped time: it keeps growing past the life time while the element rests on its end
    /// values.
    /// </summary>
    private float m_animationTime = 0;

    public float animationTime
    {
        get { return m_animationTime; }
        // Setting goes through ApplyTime, so the element moves at once.
        set { ApplyTime(value); }
    }

    public void SetLifeTime(float start, float end)
    {
        m_lifeTimeStart = start;
        m_lifeTimeEnd = end;
        m_lifeTimeDefined = true;
    }

    public void SetKey(Trace trace, float time, float value)
    {
        SetKey(trace, time, new Vector2(value, value));
    }

    public void SetKey(Trace trace, float time, Vector2 value)
    {
        TraceOf(trace).SetKey(time, value);
    }

    private AnimTraceVector2 TraceOf(Trace trace)
    {
        switch (trace)
        {
            case Trace.Position: return m_positionTrace;
            case Trace.Rotation: return m_rotationTrace;
            case Trace.Opacity: return m_opacityTrace;
            // Scale and any other value fall through to the scale trace.
            default: return m_scaleTrace;
        }
    }

    public void Play()
    {
        m_playing = true;
        // Applies the current time right away, so the element shows its pose before the next
        // frame.
        ApplyTime(m_animationTime);
    }

    public override void DoUpdate(float timeDelta)
    {
        if (!manualUpdate && m_playing && !paused)
        {
            ApplyTime(m_animationTime + timeDelta);
        }
    }

    // puts the element where its keys say at this time (held within the life time)
    public void ApplyTime(float time)
    {
        m_animationTime = time;
        GameElement element = GetComponent<GameElement>();
        if (element == null)
        {
            return;
        }
        if (m_lifeTimeDefined)
        {
            // Only the lookup is clamped: with life time 1 to 3, a stored time of 5 is evaluated
            // as 3.
            time = Mathf.Clamp(time, m_lifeTimeStart, m_lifeTimeEnd);
        }
        if (m_positionTrace.keysCount > 0)
        {
            element.pos = m_positionTrace.Evaluate(time);
        }
        if (m_rotationTrace.keysCount > 0)
        {
            element.angle = m_rotationTrace.Evaluate(time).x;
        }
        if (m_opacityTrace.keysCount > 0)
        {
            element.opacity = m_opacityTrace.Evaluate(time).x;
        }
        if (m_scaleTrace.keysCount > 0)
        {
            element.scale = m_scaleTrace.Evaluate(time);
        }
    }
}
