// Part of the stand-in for the Unity engine: MonoBehaviour (lifecycle messages by name, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_enableSent;     // OnEnable sent and OnDisable not yet
        internal List<Coroutine> m_coroutines = new List<Coroutine>();

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Unity's way of finding a message: the most derived type that declares a method of that name (any visibility)
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_methods)
            {
                Dictionary<string, MethodInfo> byName;
                if (!s_methods.TryGetValue(type, out byName)) s_methods[type] = byName = new Dictionary<string, MethodInfo>();
                MethodInfo found;
                if (byName.TryGetValue(name, out found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n == 0 || (n == 1 && found == null)) found = m;
                    }
                }
                byName[name] = found;
                return found;
            }
        }

        // sends a message; exceptions of game code are logged as Unity does and do not propagate
        internal bool Send(string message, object arg = null)
        {
            MethodInfo m = FindMethod(GetType(), message);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            try
            {
                m.Invoke(this, ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        internal void OnBecameActive()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                EngineHost.AddBehaviour(this);
                Send("Awake");
                if (m_destroyed || !m_gameObject.activeInHierarchy) return;
            }
            if (m_enabled && !m_enableSent)
            {
                m_enableSent = true;
                Send("OnEnable");
            }
        }

        internal void OnBecameInactive()
        {
            StopAllCoroutines();
            if (m_enableSent)
            {
                m_enableSent = false;
                Send("OnDisable");
            }
        }

        internal override void OnEnabledChanged()
        {
            if (!m_awoken || m_destroyed || !m_gameObject.activeInHierarchy) return;
            if (m_enabled && !m_enableSent)
            {
                m_enableSent = true;
                Send("OnEnable");
            }
            else if (!m_enabled && m_enableSent)
            {
                m_enableSent = false;
                Send("OnDisable");
            }
        }

        internal void OnDestroyed()
        {
            StopAllCoroutines();
            CancelInvoke();
            if (m_awoken) Send("OnDestroy");
            m_destroyed = true;
        }

        internal override void ResetForClone()
        {
            m_awoken = m_started = m_enableSent = false;
            m_coroutines = new List<Coroutine>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            m_coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && m_coroutines.Remove(routine)) routine.m_done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_coroutines) c.m_done = true;
            m_coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return EngineHost.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
