/*
 * Keeps one responder's mouse state, which App's picking drives through the virtual enter, leave,
 * down and up methods, and passes each event on to the matching delegate field. Entering pushes
 * the responder's cursor on App's stack and leaving or disabling pops it, with m_cursorPushed
 * keeping the pushes and pops paired. A press sets a flag that the matching release reads to
 * decide whether a click happened, and leaving clears both flags. Responders that are frozen
 * ignore presses and releases but still follow enter and leave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// What App's mouse picking talks to. A left (right) button pressed and released on the same responder is a click.
// While the mouse is over it the responder's cursor is pushed on App's cursor stack.
public class MouseResponder : MonoBehaviourEx
{
    /// <summary>
    /// Each delegate is checked for null before it is called and gets the responder itself, so one
    /// handler can serve several responders.
    /// </summary>
    public Action<MouseResponder> onMouseClick;
    public Action<MouseResponder> onMouseDown;
    public Action<MouseResponder> onMouseUp;
    public Action<MouseResponder> onMouseEnter;
    public Action<MouseResponder> onMouseLeave;
    public Action<MouseResponder> onRightMouseDown;
    public Action<MouseResponder> onRightMouseClick;

    private bool m_ignoreMouse = false;
    private Cursor.Type m_cursor = Cursor.Type.Default;
    private Dictionary<string, object> m_userInfo = null;
    private bool m_mouseOver = false;
    private bool m_cursorPushed = false;
    private bool m_leftPressed = false;
    private bool m_rightPressed = false;

    public bool ignoreMouse
    {
        get { return m_ignoreMouse; }
        set { m_ignoreMouse = value; }
    }

    public Cursor.Type cursor
    {
        get { return m_cursor; }
        set
        {
            // An unchanged value returns early, so App's cursor stack is not popped and pushed for
            // nothing.
            if (m_cursor == value)
            {
                return;
            }
            m_cursor = value;
            // While the cursor is pushed, one pop and one push swap in the new type and keep the
            // stack depth as it was.
            if (m_cursorPushed)
            {
                App.PopCursor();
                App.PushCursor(m_cursor);
            }
        }
    }

    public Dictionary<string, object> userInfo
    {
        get
        {
            // The dictionary is made on the first read, so responders that never use userInfo hold
            // none.
            if (m_userInfo == null)
            {
                m_userInfo = new Dictionary<string, object>();
            }
            return m_userInfo;
        }
    }

    public bool mouseOver
    {
        get { return m_mouseOver; }
    }

    /// <summary>
    /// The base class accepts every hit; subclasses can override this to turn a hit down.
    /// </summary>
    public virtual bool HitTest(RaycastHit hit)
    {
        return true;
    }

    public virtual void MouseEntered(Vector2 mp)
    {
        m_mouseOver = true;
        // The guard keeps a single push even if MouseEntered comes twice without MouseLeft
        // between.
        if (!m_cursorPushed)
        {
            m_cursorPushed = true;
            App.PushCursor(m_cursor);
        }
        if (onMouseEnter != null)
        {
            onMouseEnter(this);
        }
    }

    public virtual void MouseMoved(Vector2 mp)
    {
    }

    public virtual void MouseLeft(Vector2 mp)
    {
        m_mouseOver = false;
        // Clearing the press flags means a button pressed here, dragged off and released after
        // coming back is no click: down, leave, enter, up gives onMouseUp but no onMouseClick.
        m_leftPressed = false;
        m_rightPressed = false;
        ReleaseCursor();
        if (onMouseLeave != null)
        {
            onMouseLeave(this);
        }
    }

    public virtual void LeftMouseDown(Vector2 mp)
    {
        if (frozen)
        {
            return;
        }
        m_leftPressed = true;
        if (onMouseDown != null)
        {
            onMouseDown(this);
        }
    }

    public virtual void LeftMouseUp(Vector2 mp)
    {
        if (frozen)
        {
            return;
        }
        // onMouseUp fires on every release that is not frozen, even when the press happened
        // elsewhere, but a click follows only a press on this responder.
        bool click = m_leftPressed;
        m_leftPressed = false;
        if (onMouseUp != null)
        {
            onMouseUp(this);
        }
        if (click)
        {
            LeftMouseClick(mp);
        }
    }

    public virtual void LeftMouseClick(Vector2 mp)
    {
        if (onMouseClick != null)
        {
            onMouseClick(this);
        }
    }

    public virtual void RightMouseDown(Vector2 mp)
    {
        if (frozen)
        {
            return;
        }
        m_rightPressed = true;
        if (onRightMouseDown != null)
        {
            onRightMouseDown(this);
        }
    }

    public virtual void RightMouseUp(Vector2 mp)
    {
        // Unlike the left button, a right release without a right press on this responder is
        // dropped entirely, and no right-up delegate exists.
        if (frozen || !m_rightPressed)
        {
            return;
        }
        m_rightPressed = false;
        if (onRightMouseClick != null)
        {
            onRightMouseClick(this);
        }
    }

    // two-finger pinch on touch screens (App calls these)
    public virtual void BegamZoom()
    {
    }

    public virtual void Zoom(float factor)
    {
    }

    // a responder that goes away under the mouse gives its cursor back
    private void OnDisable()
    {
        // Disabling counts as leaving for the cursor, but the press flags and onMouseLeave are
        // left alone.
        m_mouseOver = false;
        ReleaseCursor();
    }

    private void ReleaseCursor()
    {
        if (m_cursorPushed)
        {
            // The flag is cleared before the pop, so OnDisable after MouseLeft pops only once.
            m_cursorPushed = false;
            App.PopCursor();
        }
    }
}
