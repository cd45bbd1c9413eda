/*
 * Scroll bar variant that moves its knob along an arc and shows the current value as a numbered
 * sprite frame.
 */
using UnityEngine;

public class ArcSlider : ScrollBar
{
    [SerializeField] private Sprite m_spriteNumbers = null;

    public ArcSlider()
    {
    }

//** Functions:
    protected override void UpdateKnobPosition()
    {
        // Value 0..1 maps to v in -0.5..0.5, with x = v*range and y = 15*cos(v*pi). The knob
        // therefore sits 15 units up at Value 0.5 and at 0 at either end.
        float v = Value - 0.5f;
        float f = v * Mathf.PI;

        slider.x = v * range;
        slider.y = 15 * Mathf.Cos(f);

        if (m_spriteNumbers != null)
        {
            // The frame is Value times 10, truncated: 0.37 gives frame 3 and 1 gives frame 10.
            m_spriteNumbers.frame = (int)(Value * 10f);
        }
    }
}
