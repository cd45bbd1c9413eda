using System;
using UnityEngine;

// A message over the current screen with an OK button. It closes on OK,
// or by itself after timeout seconds (when > 0); the OK button appears after buttonDelay seconds.
public class MessageDialog : Screen
{
    [SerializeField]
    private TextMesh m_text = null;
    [SerializeField]
    private Button m_buttonOK = null;

    private static string s_pendingText = null;
    private static Action<MessageDialog> s_pendingCallback = null;
    private static float s_pendingTimeout = 0;
    private static float s_pendingButtonDelay = 0;

    private Action<MessageDialog> m_onFinish = null;
    private bool m_closed = false;

    public static void DoShow(string sceneName, string text, Action<MessageDialog> onFinish = null, float timeout = 0, float buttonDelay = 0)
    {
        s_pendingText = text;
        s_pendingCallback = onFinish;
        s_pendingTimeout = timeout;
        s_pendingButtonDelay = buttonDelay;
        App.LoadScreen(sceneName);
    }

    public override void Awake()
    {
        base.Awake();

        m_text.text = s_pendingText;
        m_onFinish = s_pendingCallback;
        m_buttonOK.onMouseClick += Close;
        if (s_pendingButtonDelay > 0)
        {
            m_buttonOK.Hide();
            AddTimer(s_pendingButtonDelay, (timer) => m_buttonOK.Show());
        }
        if (s_pendingTimeout > 0)
        {
            AddTimer(s_pendingTimeout, (timer) => Close(null));
        }
        s_pendingText = null;
        s_pendingCallback = null;
        s_pendingTimeout = 0;
        s_pendingButtonDelay = 0;
    }

    public void Close(MouseResponder button)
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
