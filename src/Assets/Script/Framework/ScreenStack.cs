using System.Collections.Generic;
using UnityEngine;

// The screens shown over each other; only the top one is live, the ones under it are frozen
// (unless the top one's freezesStackOnPush is false). A pushed screen goes in front of the one under it:
// a scene (a zoom, a minigame) stays where it is, as its scripts give its objects absolute depths (a zoom's close zone
// at z +1, a dragged piece at -1150), and the screens under it go back while it is on the stack.
public class ScreenStack
{
    // more than the depth of a screen's own objects (its input blocker included)
    public const float DEPTH_STEP = 2000f;
    // a screen of the interface (a menu, a dialog: not a Scene) pushed over another goes in front of
    // the in-game and inventory panels (z -5000, -5500), as the game's own menus do (in-game menu -7000, journal -8000)
    public const float INTERFACE_Z = -6000f;

    private List<Screen> m_screens = new List<Screen>();
    // how far the screens under a scene went back when it was pushed
    private Dictionary<Screen, float> m_shifts = new Dictionary<Screen, float>();

    // bottom first
    public List<Screen> screens
    {
        // Destroyed screens are dropped before each read; a copy is returned, so changing it
        // leaves the stack as it is.
        get { m_screens.RemoveAll(screen => screen == null); return new List<Screen>(m_screens); }
    }

    public Screen Top()
    {
        m_screens.RemoveAll(screen => screen == null);
        return m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null;
    }

    public void Push(Screen screen)
    {
        Screen below = Top();
        m_screens.Add(screen);
        screen.screenStack = this;
        if (below != null)
        {
            if (screen is Scene)
            {
                float nearest = below.z;
                foreach (Screen under in Under(screen))
                {
                    nearest = Mathf.Min(nearest, under.z);
                }
                // The nearest screen under the scene ends at least DEPTH_STEP behind it: scene at
                // 0, nearest under at 500, shift 1500, so that one goes to 2000. Never negative.
                float shift = Mathf.Max(0f, screen.z + DEPTH_STEP - nearest);
                // Kept so the same screens come forward by the same amount when the scene leaves.
                m_shifts[screen] = shift;
                foreach (Screen under in Under(screen))
                {
                    under.z += shift;
                }
            }
            else
            {
                // A screen that is not a scene goes DEPTH_STEP in front of the one below and at
                // least to INTERFACE_Z: over a screen at 0 it goes to -2000, then -6000.
                if (screen.z > below.z - DEPTH_STEP)
                {
                    screen.z = below.z - DEPTH_STEP;
                }
                if (screen.z > INTERFACE_Z)
                {
                    screen.z = INTERFACE_Z;
                }
            }
            below.OnResignTop();
            if (screen.freezesStackOnPush)
            {
                foreach (Screen under in Under(screen))
                {
                    under.Freeze();
                }
            }
            else
            {
                // A screen that does not freeze the stack leaves the one below live.
                below.UnFreeze();
            }
        }
        screen.UnFreeze();
        // (its OnBecameTop comes from Screen.Start, once what its Start added has started)
    }

    public void Pop()
    {
        Screen top = Top();
        if (top != null)
        {
            Pop(top);
        }
    }

    // the screen leaves the stack and is destroyed (at the end of the frame);
    // the one under it becomes top again if it was on top
    public void Pop(Screen screen)
    {
        // Leave returns false for a screen not on the stack; that one is destroyed all the same.
        if (!Leave(screen, true) && screen != null)
        {
            screen.Destroy();
        }
    }

    // a screen destroyed by other means leaves the stack
    internal void Remove(Screen screen)
    {
        Leave(screen, false);
    }

    private bool Leave(Screen screen, bool destroy)
    {
        int index = m_screens.IndexOf(screen);
        if (index < 0)
        {
            return false;
        }
        bool wasTop = index == m_screens.Count - 1;
        float shift;
        if (m_shifts.TryGetValue(screen, out shift))
        {
            // the screens that went back under it come forward again
            foreach (Screen under in Under(screen))
            {
                under.z -= shift;
            }
            m_shifts.Remove(screen);
        }
        m_screens.RemoveAt(index);
        // Off the stack before OnLeave, so OnLeave sees no stack.
        screen.screenStack = null;
        if (destroy)
        {
            screen.Destroy();
        }
        screen.OnLeave();
        Screen top = Top();
        if (wasTop && top != null)
        {
            top.UnFreeze();
            // Going down, each screen is unfrozen while the one above it did not freeze the stack.
            for (int i = m_screens.Count - 2; i >= 0 && !m_screens[i + 1].freezesStackOnPush; i--)
            {
                m_screens[i].UnFreeze();
            }
            top.OnBecameTop();
        }
        return true;
    }

    // the screens under one on the stack, still there
    private List<Screen> Under(Screen screen)
    {
        return m_screens.GetRange(0, m_screens.IndexOf(screen)).FindAll(under => under != null);
    }

    // all screens leave, the top one first
    public void Clear()
    {
        // Depth shifts are not undone here, and no screen becomes top again.
        m_shifts.Clear();
        while (m_screens.Count > 0)
        {
            Screen screen = m_screens[m_screens.Count - 1];
            m_screens.RemoveAt(m_screens.Count - 1);
            if (screen != null)
            {
                screen.screenStack = null;
                screen.Destroy();
                screen.OnLeave();
            }
        }
    }
}
