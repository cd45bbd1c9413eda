// Part of the stand-in for the Unity engine: GameObject (name, layer, active state, components, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal int m_layer;
        internal string m_tag = "Untagged";
        internal bool m_dontDestroyOnLoad;
        internal string m_sceneName;     // set on the root object of a loaded scene
        internal bool m_destroying;
        Transform m_transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool unused)
        {
            this.name = name;
            m_transform = (Transform)AttachComponent(typeof(Transform));
            EngineHost.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any integer is stored as the layer here, while Unity logs an error for a layer outside 0
        /// to 31. Any string is stored as the tag, while Unity throws a UnityException for a tag
        /// not defined in the project.
        /// </summary>
        public int layer { get { return m_layer; } set { m_layer = value; } }
        public string tag { get { return m_tag; } set { m_tag = value; } }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_activeSelf && !m_destroying && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) Activate(value);
        }

        // the object's activeInHierarchy changed: wake/enable or disable its behaviours and those of its children
        internal void Activate(bool active)
        {
            foreach (Component c in m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                if (active) mb.OnBecameActive(); else mb.OnBecameInactive();
                if (m_destroyed || activeInHierarchy != active) return;
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (!child.m_destroyed && child.gameObject.m_activeSelf && child.m_parent == m_transform)
                    child.gameObject.Activate(active);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add a component of type '" + componentType.Name + "' to '" + name + "'");
                return null;
            }
            // This stub ignores the RequireComponent and DisallowMultipleComponent attributes.
            // Unity adds the required components first and refuses a second component of a
            // disallowed type.
            Component c = AttachComponent(componentType);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy) mb.OnBecameActive();
            return c;
        }

        // creates the component on this object without waking it
        internal Component AttachComponent(Type componentType)
        {
            Component.s_constructingFor = this;
            try
            {
                Component c = (Component)Activator.CreateInstance(componentType, true);
                c.m_gameObject = this;
                m_components.Add(c);
                return c;
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
            finally
            {
                Component.s_constructingFor = null;
            }
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return ToArray<T>(GetComponents(typeof(T))); }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in m_transform.m_children)
            {
                c = child.gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
            foreach (Transform child in m_transform.m_children)
                if (!child.m_destroyed) child.gameObject.CollectInChildren(type, includeInactive, found);
        }

        static T[] ToArray<T>(Component[] components)
        {
            T[] result = new T[components.Length];
            for (int i = 0; i < components.Length; i++) result[i] = (T)(object)components[i];
            return result;
        }

        // legacy accessors of Unity 4
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        // finds an active object by name, or by path from a root ("a/b/c")
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in EngineHost.AllObjects())
                {
                    if (go.transform.m_parent != null || go.name != rootName || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in EngineHost.AllObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed || m_destroying) return;
            bool active = activeInHierarchy;
            m_destroying = true;
            if (active) Activate(false);
            foreach (Component c in m_components.ToArray())
                if (!c.m_destroyed && c is MonoBehaviour) ((MonoBehaviour)c).OnDestroyed();
            foreach (Transform child in m_transform.m_children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in m_components)
                c.m_destroyed = true;
            if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
            m_destroyed = true;
            EngineHost.Unregister(this);
            if (m_sceneName != null) EngineHost.loadedScenes.Remove(m_sceneName);
        }
    }
}
