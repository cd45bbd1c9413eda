/*
 * Builds a button with a text caption on a child object and recolours the caption as the button's
 * state changes. Each override first lets Button do its own handling, then picks a colour. Pointer
 * colours change only while the component is enabled.
 */
using UnityEngine;

// A button with a caption (m_text, the child "name") coloured after the button's state.
public class TextButton : Button
{
    public TextMesh m_text = null;

    public Color m_defaultColor = Color.white;
    public Color m_overColor = Color.white;
    public Color m_pressedColor = Color.gray;
    public Color m_disableColor = Color.gray;

    public static new TextButton Create(string name, Shader shader, Texture texture, Vector2 size)
    {
        TextButton button = Create<TextButton>(name, shader, texture, size);
        button.m_text = TextMeshExtensions.CreateTextMesh(string.Empty, "mvboli_40", 10, false, 0, "name");
        button.m_text.anchor = TextAnchor.MiddleCenter;
        button.m_text.transform.parent = button.transform;
        // With z -1 the caption sits just in front of the button's face.
        button.m_text.transform.localPosition = new Vector3(0, 0, -1);
        // This uses the field's default white, since no caller can have changed it yet.
        button.SetTextColor(button.m_defaultColor);
        return button;
    }

    private void SetTextColor(Color color)
    {
        // This does nothing while there is no caption or material. It tints the renderer's shared
        // material.
        Renderer r = m_text != null ? m_text.renderer : null;
        if (r != null && r.sharedMaterial != null)
        {
            r.sharedMaterial.color = color;
        }
    }

    public override void Enable()
    {
        base.Enable();
        SetTextColor(m_defaultColor);
    }

    public override void Disable()
    {
        base.Disable();
        SetTextColor(m_disableColor);
    }

    public override void MouseEntered(Vector2 mp)
    {
        base.MouseEntered(mp);
        if (enabled)
        {
            SetTextColor(m_overColor);
        }
    }

    public override void MouseLeft(Vector2 mp)
    {
        base.MouseLeft(mp);
        if (enabled)
        {
            SetTextColor(m_defaultColor);
        }
    }

    public override void LeftMouseDown(Vector2 mp)
    {
        base.LeftMouseDown(mp);
        if (enabled)
        {
            SetTextColor(m_pressedColor);
        }
    }

    public override void LeftMouseUp(Vector2 mp)
    {
        base.LeftMouseUp(mp);
        if (enabled)
        {
            // On release, the caption goes back to the hover colour if the pointer is still over
            // the button, otherwise to the default colour.
            SetTextColor(mouseOver ? m_overColor : m_defaultColor);
        }
    }
}
