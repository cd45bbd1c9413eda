// Part of the stand-in for the Unity engine: what the host program (player, tests) uses to run the engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        // each Debug.Log* line: "Log: ...", "Warning: ...", "Error: ...", "Exception: ..."
        public static List<string> log = new List<string>();
        // names of the loaded scenes whose root object is still there
        public static List<string> loadedScenes = new List<string>();
        // set by Application.Quit
        public static bool quitRequested;

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static float s_fixedAccumulator;

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        // a fresh world: all objects destroyed, time, input, screen and the engine's statics cleared
        public static void Reset(string dataPath, string persistentDataPath)
        {
            foreach (GameObject go in AllObjects())
                if (go.transform.m_parent == null) go.DestroyNow();
            s_objects.Clear();
            s_behaviours.Clear();
            s_destroys.Clear();
            s_invokes.Clear();
            s_fixedAccumulator = 0f;
            log.Clear();
            loadedScenes.Clear();
            quitRequested = false;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Random.Reset();
            Application.Reset(dataPath, persistentDataPath);
            Scenes.Reset();
            Physics.Reset();
            Resources.Reset();
            AudioSource.Reset();
            RenderTexture.active = null;
        }

        // one frame
        public static void Step(float dt = 1f / 30f)
        {
            Time.s_frameCount++;
            Time.s_deltaTime = dt * Time.timeScale;
            Time.s_time += Time.s_deltaTime;
            Time.s_realtime += dt;
            Input.BeginFrame();
            Scenes.LoadPending();

            StartPending();
            s_fixedAccumulator += Time.s_deltaTime;
            // Unlike Unity, which clamps a frame's delta time to Time.maximumDeltaTime, this stub
            // does not clamp it, so a single large dt runs as many FixedUpdate steps as fit in it.
            while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                SendToRunning("FixedUpdate");
                foreach (GameObject go in AllObjects())
                {
                    Rigidbody body = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
                    if (body != null) body.FixedStep(Time.fixedDeltaTime);
                }
                Physics.UpdateTriggers();
            }
            SendToRunning("Update");
            RunInvokes();
            RunCoroutines();
            SendToRunning("LateUpdate");
            AudioSource.AdvanceAll(Time.s_deltaTime);
            DestroyDue();
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t < seconds - dt * 0.001f; t += dt) Step(dt);
        }

        // the mouse in screen pixels (origin bottom-left), as Input.mousePosition reports it
        public static void SetMouse(Vector2 screenPixels) { Input.s_mousePosition = new Vector3(screenPixels.x, screenPixels.y, 0f); }

        // press or release a mouse button: seen by Input at the next Step
        public static void MouseButton(int button, bool down) { Key(KeyCode.Mouse0 + button, down); }

        public static void Key(KeyCode key, bool down) { Input.s_pending.Add(new KeyValuePair<KeyCode, bool>(key, down)); }

        // OnApplicationFocus(focus) then OnApplicationPause(!focus) to all behaviours
        public static void Focus(bool focus)
        {
            SendToAll("OnApplicationFocus", focus);
            SendToAll("OnApplicationPause", !focus);
        }

        // OnApplicationQuit to all behaviours, then (as Unity) all objects are destroyed;
        // false, and nothing destroyed, when one of them called Application.CancelQuit
        public static bool Quit()
        {
            Application.s_quitCancelled = false;
            SendToAll("OnApplicationQuit", null);
            bool cancelled = Application.s_quitCancelled;
            Application.s_quitCancelled = false;
            quitRequested = false;
            if (cancelled) return false;
            // as Unity unloads: every object is disabled while all still exist, then all are destroyed
            foreach (GameObject go in Roots()) go.SetActive(false);
            foreach (GameObject go in Roots()) go.DestroyNow();
            return true;
        }

        // all live game objects, in creation order
        public static List<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>(s_objects.Count);
            foreach (GameObject go in s_objects)
                if (!go.m_destroyed) all.Add(go);
            return all;
        }

        // the live objects without a parent
        public static List<GameObject> Roots()
        {
            return AllObjects().FindAll(go => go.transform.m_parent == null);
        }

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static void Unregister(GameObject go) { s_objects.Remove(go); }
        internal static void AddBehaviour(MonoBehaviour mb) { s_behaviours.Add(mb); }

        static bool Running(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy;
        }

        static void StartPending()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (mb.m_started || !Running(mb)) continue;
                    mb.m_started = true;
                    any = true;
                    mb.Send("Start");
                }
            }
        }

        static void SendToRunning(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.m_started && Running(mb)) mb.Send(message);
        }

        static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) mb.Send(message, arg);
        }

        static void RunCoroutines()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (mb.m_destroyed || mb.m_coroutines.Count == 0) continue;
                    foreach (Coroutine c in mb.m_coroutines.ToArray())
                    {
                        if (!c.ready) continue;
                        any = true;
                        c.Advance();
                    }
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(e => e.target == target && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Exists(e => e.target == target && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e) || e.time > Time.time) continue;
                if (e.target.m_destroyed) { s_invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.time += e.repeat; else s_invokes.Remove(e);
                MethodInfo m = MonoBehaviour.FindMethod(e.target.GetType(), e.method);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                e.target.Send(e.method);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        // end of frame: what Destroy was asked for (and is due) goes now
        static void DestroyDue()
        {
            foreach (KeyValuePair<Object, float> d in s_destroys.ToArray())
            {
                if (d.Value > Time.time) continue;
                s_destroys.Remove(d);
                if (d.Key) d.Key.DestroyNow();
            }
        }
    }
}
