// Part of the stand-in for the Unity engine: coroutines and what they can wait for.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        public bool isDone { get { return m_isDone; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal bool m_done;
        float m_resumeTime = float.NegativeInfinity;
        object m_waitFor;       // Coroutine, AsyncOperation or WWW being waited for
        int m_frame = -1;       // frame of the last step: a routine steps at most once a frame

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

        internal bool ready
        {
            get { return !m_done && m_frame != Time.frameCount && Time.time >= m_resumeTime && WaitOver(); }
        }

        bool WaitOver()
        {
            if (m_waitFor is Coroutine c) return c.m_done;
            if (m_waitFor is AsyncOperation op) return op.isDone;
            if (m_waitFor is WWW w) return w.isDone;
            return true;
        }

        // runs the routine up to its next yield that has to wait
        internal void Advance()
        {
            m_frame = Time.frameCount;
            while (!m_done)
            {
                m_waitFor = null;
                m_resumeTime = float.NegativeInfinity;
                bool more;
                try
                {
                    more = m_routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (m_done) return;
                if (!more)
                {
                    m_done = true;
                    m_owner.m_coroutines.Remove(this);
                    return;
                }
                object y = m_routine.Current;
                if (y is IEnumerator nested) y = m_owner.StartCoroutine(nested);
                if (y is WaitForSeconds s) m_resumeTime = Time.time + s.m_seconds;
                else if (y is Coroutine || y is AsyncOperation || y is WWW) { m_waitFor = y; if (WaitOver()) continue; }
                return;
            }
        }
    }
}
