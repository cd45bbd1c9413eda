/*
 * Horizontal 0..1 slider that can be dragged by its knob or stepped by 0.1 with optional side
 * buttons. Every change goes through the Value setter, which clamps the value, moves the knob,
 * rescales the progress sprite and fires onChange only when the value actually changes. Disable
 * blocks only mouse input, not code that assigns Value.
 */
using System;
using UnityEngine;

public class LinearSlider : MonoBehaviourEx
{
    private const float m_offset = 20.0f;
    private float m_prevValue;

    public Sprite slider;
    public Sprite progressScale;
    public Sprite leftButton;
    public Sprite rightButton;

    public float range = 200f;

    private bool m_isEnabled = true;
    /// <summary>
    /// Starts at -1, outside the clamped range, so the first assignment always counts as a change
    /// and positions the knob.
    /// </summary>
    private float m_value = -1;

    public Action<LinearSlider> onChange;

    public LinearSlider()
    {
    }

//** Properties:
    public float Value
    {
        get
        {
            return m_value;
        }

        set
        {
            float v = Mathf.Clamp01(value);
            // Equal values are ignored, so setting the same value again, or stepping past an end
            // that clamps back to it, raises no onChange.
            if (m_value != v) {

                m_value = v;
                UpdateKnobPosition();
                RecalcProgressScale();

                if (onChange != null) {
                    onChange(this);
                }
            }
        }
    }

//** Functions:
    public void Start()
    {
        // The step buttons are wired only when both are assigned; stepping up from 0.95, for
        // example, clamps to 1.
        if (this.leftButton != null && this.rightButton != null)
        {
            this.leftButton.onMouseClick += (MouseResponder click) =>
                {
                    if (!this.m_isEnabled)
                        return;
                    this.Value -= 0.1f;
                };
            this.rightButton.onMouseClick += (MouseResponder click) =>
                {
                    if (!this.m_isEnabled)
                        return;
                    this.Value += 0.1f;
                };
        }

        this.slider.onMouseDown += (MouseResponder responder) =>
            {
                if (!this.m_isEnabled)
                    return;

                App.OverrideCursor(Cursor.Type.Hand);
                // The drag is handed to App.TrackMouse, with UpdateTracking for mouse positions
                // and FinishTracking to restore the cursor.
                App.TrackMouse(UpdateTracking, FinishTracking);
            };
    }

    void UpdateTracking(Vector2 mp)
    {
        // Mouse x relative to the slider's centre is spread over range. With range 200, a mouse 50
        // units right of centre gives 50/200 + 0.5 = 0.75.
        Value = Mathf.Clamp01((mp.x - transform.position.x) / range + 0.5f);
    }

    void FinishTracking(Vector2 mp)
    {
        App.OverrideCursor();
    }

    protected virtual void UpdateKnobPosition()
    {
        // Maps 0..1 to -range/2..range/2 around the centre.
        this.slider.x = (m_value - 0.5f) * range;
    }

    protected virtual void RecalcProgressScale()
    {
        if (this.progressScale == null)
            return;

        // The bar is stretched to range/width times Value, so range 200, width 20 and Value 0.5
        // give an x scale of 5. Its x is pinned at -width - 20 whatever the value.
        float scaleFactor = range / progressScale.width * Value;
        this.progressScale.transform.localScale = new Vector3(scaleFactor, 1f, 1f);

        Vector3 pos = this.progressScale.transform.localPosition;
        this.progressScale.transform.localPosition = new Vector3(-progressScale.width - m_offset, pos.y, pos.z);
    }

    public void Enable()
    {
        m_isEnabled = true;
    }

    public void Disable()
    {
        m_isEnabled = false;
    }
}
