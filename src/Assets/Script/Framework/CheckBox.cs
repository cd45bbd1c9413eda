using System;
using UnityEngine;

// A button that a click turns on or off; the click (not setting Value) calls onChange.
public class CheckBox : Button
{
    public Action<CheckBox> onChange;

    private bool m_value = false;

    public bool Value
    {
        get { return m_value; }
        set { m_value = value; }
    }

    public override void LeftMouseClick(Vector2 mp)
    {
        // The value flips before onChange, so the handler reads the new one; a disabled box keeps
        // its value.
        if (enabled)
        {
            m_value = !m_value;
            if (onChange != null)
            {
                onChange(this);
            }
        }
        base.LeftMouseClick(mp);
    }
}
