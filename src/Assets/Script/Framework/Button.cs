using System;
using UnityEngine;

// A sprite that can be clicked (one made by Create is placed by its centre). A disabled button sends its clicks to onDisabledClick instead of onMouseClick.
public class Button : Sprite
{
    public Action<MouseResponder> onDisabledClick;

    public string MouseEnterSound = null;
    public string MouseClickSound = null;

    protected bool m_disabled = false;

    public static new Button Create(string name, Shader shader, Texture texture, Vector2 size)
    {
        return Create<Button>(name, shader, texture, size);
    }

    protected static T Create<T>(string name, Shader shader, Texture texture, Vector2 size) where T : Button
    {
        T button = new GameObject(name).AddComponent<T>();
        button.size = size;
        button.HotSpotToCenter();
        button.Init(shader, texture);
        return button;
    }

    public virtual void Enable()
    {
        m_disabled = false;
    }

    public virtual void Disable()
    {
        m_disabled = true;
    }

    public override void MouseEntered(Vector2 mp)
    {
        base.MouseEntered(mp);
        if (!m_disabled && !string.IsNullOrEmpty(MouseEnterSound))
        {
            AudioSystem.PlaySound(MouseEnterSound);
        }
    }

    public override void LeftMouseClick(Vector2 mp)
    {
        if (m_disabled)
        {
            if (onDisabledClick != null)
            {
                onDisabledClick(this);
            }
            return;
        }
        if (!string.IsNullOrEmpty(MouseClickSound))
        {
            AudioSystem.PlaySound(MouseClickSound);
        }
        base.LeftMouseClick(mp);
    }
}
