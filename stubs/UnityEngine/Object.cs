// Part of the stand-in for the Unity engine: base of all engine objects, with Unity's null semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;

        int m_instanceId = --s_nextId;
        string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? ""; }

        public int GetInstanceID() { return m_instanceId; }

        // a destroyed object compares equal to null and converts to false, as in Unity
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            // a destroyed object is still itself (so that lists can let it go)
            return ReferenceEquals(this, other) || (o != null && this == o);
        }
        public override int GetHashCode() { return m_instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) EngineHost.ScheduleDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }

        // a copy of an asset (material, texture...) that shares no mutable state with it
        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        // what destroying does for this kind of object (components and game objects do more)
        internal virtual void DestroyNow() { m_destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneAsset();
                copy.m_instanceId = --s_nextId;
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            GameObject clone = CloneTree(go ?? comp.gameObject);
            if (go != null) return clone;
            int index = comp.gameObject.m_components.IndexOf(comp);
            return clone.m_components[index];
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            // CloneTree has already called Activate on the copy, at the original's place, before
            // this runs, whereas Unity puts the copy at the given position and rotation before it
            // wakes.
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        // Copies a game object with its children and components: fields are copied shallowly, references to objects
        // of the copied tree are re-pointed to their copies (also inside arrays and lists); then the copy wakes up.
        static GameObject CloneTree(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
            GameObject root = CloneObject(original, map);
            root.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component) RemapFields(pair.Value, map);
            }
            // the copy is a root object at the original's place in the world (as Unity 4 does)
            root.transform.m_localPosition = original.transform.position;
            root.transform.m_localRotation = original.transform.rotation;
            root.m_activeSelf = original.m_activeSelf;
            if (root.activeInHierarchy) root.Activate(true);
            return root;
        }

        static GameObject CloneObject(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, false);
            copy.m_activeSelf = false;
            copy.m_layer = original.m_layer;
            copy.m_tag = original.m_tag;
            map[original] = copy;
            foreach (Component c in original.m_components)
            {
                if (c.m_destroyed) continue;
                Component cc;
                if (c is Transform)
                {
                    cc = copy.transform;
                    Transform t = (Transform)c;
                    copy.transform.m_localPosition = t.m_localPosition;
                    copy.transform.m_localRotation = t.m_localRotation;
                    copy.transform.m_localScale = t.m_localScale;
                }
                else
                {
                    // Every field, serialized or not, is copied shallowly here; Unity's
                    // Instantiate copies only serialized fields and leaves the others at their
                    // initial values, and it deep-copies serializable class instances, which this
                    // copy shares with the original except for the arrays and lists that
                    // RemapFields replaces.
                    cc = (Component)c.MemberwiseClone();
                    cc.m_instanceId = --s_nextId;
                    cc.m_gameObject = copy;
                    cc.ResetForClone();
                    copy.m_components.Add(cc);
                }
                map[c] = cc;
            }
            foreach (Transform child in original.transform.m_children)
            {
                GameObject cc = CloneObject(child.gameObject, map);
                cc.m_activeSelf = child.gameObject.m_activeSelf;
                cc.transform.m_parent = copy.transform;
                copy.transform.m_children.Add(cc.transform);
            }
            return copy;
        }

        static void RemapFields(Object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(target);
                    if (v is Object o)
                    {
                        if (map.TryGetValue(o, out Object mapped)) f.SetValue(target, mapped);
                    }
                    else if (v is Array arr && !f.FieldType.GetElementType().IsValueType)
                    {
                        Array copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        f.SetValue(target, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list)
                            copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        f.SetValue(target, copy);
                    }
                }
            }
        }

        class RefComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
