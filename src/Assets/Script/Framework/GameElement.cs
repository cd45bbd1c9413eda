/*
 * Wraps a scene object with visibility, opacity, transform shortcuts and timed effects. Visibility
 * goes through the visible setter, which switches mouse handling. It then enables or disables
 * every renderer and collider below by walking each one's parent chain. Fades, moves and turns
 * work by adding changer components to the object. Fade first destroys any OpacityChanger already
 * there, so two fades never compete over opacity.
 */
using System;
using UnityEngine;

// An object of the game's view. pos/x/y/z are local (UI pixels), globalPos is world.
// A hidden element ignores the mouse; the renderers and colliders under it are off while it or an element above is hidden.
public class GameElement : MouseResponder
{
    public const float FADE_TIME = 0.5f;

    public Action<GameElement> onToggleVisible;

    private bool m_visible = true;
    private float m_opacity = 1;

    public virtual bool visible
    {
        get { return m_visible; }
        set
        {
            // The early return makes onToggleVisible fire only on a real change.
            if (m_visible == value)
            {
                return;
            }
            m_visible = value;
            // A hidden element stops answering the mouse, and a shown one answers again.
            ignoreMouse = !value;
            ApplyVisibility();
            if (onToggleVisible != null)
            {
                onToggleVisible(this);
            }
        }
    }

    public virtual void Show()
    {
        visible = true;
    }

    public virtual void Hide()
    {
        visible = false;
    }

    protected void ApplyVisibility()
    {
        // The true argument includes inactive children, so they already have the right state when
        // they are activated later.
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = IsShown(r.transform);
        }
        foreach (Collider c in GetComponentsInChildren<Collider>(true))
        {
            c.enabled = IsShown(c.transform);
        }
    }

    protected static bool IsShown(Transform t)
    {
        // Walks from the object up to the root. Any hidden GameElement on the way, including one
        // on the object itself, turns it off. So showing a child under a hidden parent leaves its
        // renderers off.
        for (; t != null; t = t.parent)
        {
            foreach (GameElement element in t.GetComponents<GameElement>())
            {
                if (!element.visible)
                {
                    return false;
                }
            }
        }
        return true;
    }

    // the alpha of the element's own material (its children keep theirs)
    public virtual float opacity
    {
        get
        {
            Renderer r = renderer;
            // Without a renderer or material, the getter returns the last value set instead.
            return r != null && r.sharedMaterial != null ? r.sharedMaterial.color.a : m_opacity;
        }
        set
        {
            // The value is remembered so the getter has something to return when there is no
            // material to hold it.
            m_opacity = value;
            Renderer r = renderer;
            if (r != null && r.sharedMaterial != null)
            {
                Color c = r.sharedMaterial.color;
                c.a = value;
                r.sharedMaterial.color = c;
            }
        }
    }

    public Vector2 pos
    {
        get { return transform.localPosition; }
        // The current z is kept, so setting a 2D position does not change draw depth.
        set { transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z); }
    }

    public Vector2 globalPos
    {
        get { return transform.position; }
        set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
    }

    public float x
    {
        get { return transform.localPosition.x; }
        set { Vector3 p = transform.localPosition; p.x = value; transform.localPosition = p; }
    }

    public float y
    {
        get { return transform.localPosition.y; }
        set { Vector3 p = transform.localPosition; p.y = value; transform.localPosition = p; }
    }

    public float z
    {
        get { return transform.localPosition.z; }
        set { Vector3 p = transform.localPosition; p.z = value; transform.localPosition = p; }
    }

    // degrees, counterclockwise
    public float angle
    {
        get { return transform.localEulerAngles.z; }
        set { Vector3 e = transform.localEulerAngles; e.z = value; transform.localEulerAngles = e; }
    }

    public Vector2 scale
    {
        get { return transform.localScale; }
        set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
    }

    public void FadeIn()
    {
        FadeIn(1);
    }

    // opacity from 0 to the given value in FADE_TIME
    public virtual void FadeIn(float to)
    {
        Fade(0, to);
    }

    public virtual void FadeOut()
    {
        Fade(opacity, 0);
    }

    public void FadeOutAndHide()
    {
        // Hide is attached to onFinish, so the element is hidden only after the fade reaches 0.
        Fade(opacity, 0).onFinish += Hide;
    }

    public void ShowAndFadeIn()
    {
        Show();
        FadeIn();
    }

    private OpacityChanger Fade(float from, float to)
    {
        // DestroyImmediate removes the old fade at once, so it cannot apply its value again after
        // the new one starts.
        foreach (OpacityChanger running in GetComponents<OpacityChanger>())
        {
            DestroyImmediate(running);
        }
        // Jumps to the start value straight away, so FadeIn from a fully shown element starts
        // visibly at 0.
        opacity = from;
        return gameObject.AddComponent<OpacityChanger>().Change(from, to, 0, FADE_TIME, ChangeType.StartToEnd);
    }

    // where a move under way (MoveTo) is taking the element; null when it is not moving
    public Vector2? destination
    {
        get
        {
            LocalPositionChanger move = GetComponent<LocalPositionChanger>();
            // The cast to Vector2 drops the target's z.
            return move != null ? (Vector2?)(Vector2)move.to : null;
        }
    }

    // turns by the given degrees
    public void Rotate(float degrees, float duration)
    {
        gameObject.AddComponent<RotationChanger3D>().Change(degrees, Vector3.forward, 0, duration);
    }

    // makes the element a child of parent, keeping its place in the world
    public void AttachTo(GameObject parent)
    {
        transform.parent = parent.transform;
    }

    public void AttachTo(Component parent)
    {
        AttachTo(parent.gameObject);
    }

    public void Detach()
    {
        transform.parent = null;
    }

    public virtual void Destroy()
    {
        // This destroys the whole game object, children included, not just this component.
        Destroy(gameObject);
    }
}
