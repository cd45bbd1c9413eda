using System;
using UnityEngine;

// A dialog screen that asks the player for a value: DoShow loads its scene over the current screen;
// when the player answers, Close hands it (with result) to the callback and takes it off the stack.
public class RequestDialog<T> : Screen
{
    [SerializeField]
    protected TextMesh m_text = null;

    private static Action<RequestDialog<T>> s_pendingCallback = null;
    private static string s_pendingText = null;
    private static bool s_pendingDisableCancel = false;

    protected Action<RequestDialog<T>> m_onFinish = null;
    protected bool m_disableCancel = false;
    private T m_result = default(T);
    private bool m_closed = false;

    public T result
    {
        get { return m_result; }
        set { m_result = value; }
    }

    // disableCancel: the player must answer (no way out without a value)
    public static void DoShow(string sceneName, Action<RequestDialog<T>> onFinish, string text = null, bool disableCancel = false)
    {
        s_pendingCallback = onFinish;
        s_pendingText = text;
        s_pendingDisableCancel = disableCancel;
        App.LoadScreen(sceneName);
    }

    public override void Awake()
    {
        base.Awake();

        m_onFinish = s_pendingCallback;
        m_disableCancel = s_pendingDisableCancel;
        if (s_pendingText != null && m_text != null)
        {
            m_text.text = s_pendingText;
        }
        s_pendingCallback = null;
        s_pendingText = null;
        s_pendingDisableCancel = false;
    }

    protected void Close()
    {
        if (m_closed)
        {
            return;
        }
        m_closed = true;
        // the answer first, so the screen below is up to date when it becomes top again
        if (m_onFinish != null)
        {
            m_onFinish(this);
        }
        if (m_screenStack != null)
        {
            m_screenStack.Pop(this);
        }
    }
}
