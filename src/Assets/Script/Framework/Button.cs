using System;
using UnityEngine;

// A sprite that can be clicked (one made by Create is placed by its centre). A disabled button (Disable, or enabled = false) sends its clicks to onDisabledClick instead of onMouseClick.
public class Button : Sprite
{
    public Action<MouseResponder> onDisabledClick;

    public string MouseEnterSound = null;
    public string MouseClickSound = null;

    public static new Button Create(string name, Shader shader, Texture texture, Vector2 size)
    {
        return Create<Button>(name, shader, texture, size);
    }

    protected static T Create<T>(string name, Shader shader, Texture texture, Vector2 size) where T : Button
    {
        T button = new GameObject(name).AddComponent<T>();
        button.size = size;
        // The hot spot is the centre, so pos places the middle of the button.
        button.HotSpotToCenter();
        button.Init(shader, texture);
        return button;
    }

    public virtual void Enable()
    {
        enabled = true;
    }

    public virtual void Disable()
    {
        enabled = false;
    }

    public override void MouseEntered(Vector2 mp)
    {
        base.MouseEntered(mp);
        // Only the sound is held back from a disabled button; the base still gets the entry.
        if (enabled && !string.IsNullOrEmpty(MouseEnterSound))
        {
            AudioSystem.PlaySound(MouseEnterSound);
        }
    }

    public override void LeftMouseClick(Vector2 mp)
    {
        // A disabled button plays no sound and does not pass the click on.
        if (!enabled)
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
