/*
 * Value clamps to 0..1 and, only when the value changes, moves the knob and calls onChange.
 * Pressing the knob passes UpdateTracking to App.TrackMouse.
 */
using System;
using UnityEngine;

// A value from 0 to 1 set by dragging the slider knob along range pixels (centred on the bar).
public class ScrollBar : MonoBehaviourEx
{
    public Sprite slider;
    public float range = 200f;

    public Action<ScrollBar> onChange;

    /// <summary>
    /// Starting at -1 makes the first set of any in-range value count as a change.
    /// </summary>
    private float m_value = -1;

    public float Value
    {
        get { return m_value; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (m_value != v)
            {
                m_value = v;
                UpdateKnobPosition();
                if (onChange != null)
                {
                    onChange(this);
                }
            }
        }
    }

    public virtual void Start()
    {
        slider.onMouseDown += (MouseResponder responder) => App.TrackMouse(UpdateTracking);
    }

    private void UpdateTracking(Vector2 mp)
    {
        // With range 200, the bar at x 500 and the mouse at 550: 50 / 200 + 0.5 = 0.75, and the
        // knob goes 50 right of centre.
        Value = (mp.x - transform.position.x) / range + 0.5f;
    }

    protected virtual void UpdateKnobPosition()
    {
        slider.x = (m_value - 0.5f) * range;
    }
}
