/*
 * Ends once, on whichever comes first: the timer set in Awake, or a click on the screen or the
 * logo. Finish runs the optional callback, then loads the next level.
 */
using System;
using UnityEngine;

// Shows m_logo for m_duration seconds (a click cuts it short), then loads m_nextLevel.
public class LogoScreen : Screen
{
    [SerializeField]
    protected Sprite m_logo = null;
    [SerializeField]
    protected float m_duration = 3f;
    [SerializeField]
    protected string m_nextLevel = "loading";

    protected Timer m_endTimer = null;
    protected bool m_finishing = false;
    protected Action m_onFinish = null;

    public override void Awake()
    {
        base.Awake();
        InitTimer();
    }

    public override void Start()
    {
        base.Start();
        onMouseClick += Finish;
        m_logo.onMouseClick += Finish;
    }

    protected void InitTimer()
    {
        m_endTimer = AddTimer(m_duration, (timer) => Finish());
    }

    protected virtual void Finish(MouseResponder mrsp = null)
    {
        // Later triggers, such as the timer firing after a click, return here without loading the
        // level twice.
        if (m_finishing)
        {
            return;
        }
        m_finishing = true;
        if (m_onFinish != null)
        {
            m_onFinish();
        }
        App.LoadLevel(m_nextLevel);
    }
}
