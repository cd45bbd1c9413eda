/*
 * Forwards mouse and key queries to the engine's input and adds a two-finger pinch test on top.
 */
using UnityEngine;

// The game's input: the engine's, plus the two-finger zoom gesture.
public static class Input
{
    public static Vector3 mousePosition
    {
        get { return UnityEngine.Input.mousePosition; }
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return UnityEngine.Input.GetKeyDown(key);
    }

    public static bool GetKeyUp(KeyCode key)
    {
        return UnityEngine.Input.GetKeyUp(key);
    }

    public static bool GetMouseButton(int button)
    {
        return UnityEngine.Input.GetMouseButton(button);
    }

    public static bool GetMouseButtonDown(int button)
    {
        return UnityEngine.Input.GetMouseButtonDown(button);
    }

    public static bool GetMouseButtonUp(int button)
    {
        return UnityEngine.Input.GetMouseButtonUp(button);
    }

    public static bool ZoomGestur(out float factor)
    {
        float delta;
        return ZoomGestur(out factor, out delta);
    }

    // two fingers moving apart (factor > 1) or together: factor = new distance / old one, delta = their difference
    public static bool ZoomGestur(out float factor, out float delta)
    {
        factor = 1;
        delta = 0;
        if (UnityEngine.Input.touchCount != 2)
        {
            return false;
        }
        Touch a = UnityEngine.Input.GetTouch(0);
        Touch b = UnityEngine.Input.GetTouch(1);
        // One of the two fingers moving is enough to count as a gesture.
        if (a.phase != TouchPhase.Moved && b.phase != TouchPhase.Moved)
        {
            return false;
        }
        float now = Vector2.Distance(a.position, b.position);
        // The last frame's positions are rebuilt by subtracting each touch's deltaPosition.
        // Fingers 100 px apart before and 150 px now give a factor of 1.5 and a delta of 50.
        float before = Vector2.Distance(a.position - a.deltaPosition, b.position - b.deltaPosition);
        // Two fingers that were on the same spot would mean dividing by zero, so that frame
        // reports no gesture.
        if (before <= 0)
        {
            return false;
        }
        factor = now / before;
        delta = now - before;
        return true;
    }
}
