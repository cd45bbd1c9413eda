// Part of the stand-in for the Unity engine: ray casts against the colliders of active objects; layer names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static readonly HashSet<long> s_ignoredLayers = new HashSet<long>();
        static readonly List<KeyValuePair<Collider, Collider>> s_ignoredPairs = new List<KeyValuePair<Collider, Collider>>();

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if ((layerMask & (1 << go.m_layer)) == 0 || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                {
                    Collider col = c as Collider;
                    RaycastHit hit;
                    if (col != null && !col.m_destroyed && col.Raycast(ray, out hit, distance)) hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), distance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        // collisions are not simulated here (what was asked is kept, and spares a pair its trigger messages)
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            s_ignoredPairs.RemoveAll(p => (p.Key == collider1 && p.Value == collider2) || (p.Key == collider2 && p.Value == collider1));
            if (ignore) s_ignoredPairs.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            long key = Math.Min(layer1, layer2) * 32L + Math.Max(layer1, layer2);
            if (ignore) s_ignoredLayers.Add(key); else s_ignoredLayers.Remove(key);
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return s_ignoredLayers.Contains(Math.Min(layer1, layer2) * 32L + Math.Max(layer1, layer2));
        }

        // the pairs (a rigidbody's collider, another collider) touching after the last fixed step, one of them a trigger
        static List<KeyValuePair<Collider, Collider>> s_touching = new List<KeyValuePair<Collider, Collider>>();

        // after each fixed step, as PhysX reports them: a collider on a rigidbody's object and another collider, one of
        // them a trigger, touch while their boxes overlap (and their collision is not ignored); OnTriggerEnter goes to
        // the behaviours of both objects on the first step, OnTriggerStay on the next ones, OnTriggerExit when they part
        // (a collider turned off or destroyed just stops touching, without OnTriggerExit)
        internal static void UpdateTriggers()
        {
            List<Collider> colliders = new List<Collider>();
            bool bodies = false;
            foreach (GameObject go in EngineHost.AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                    {
                        if (c is Collider && !c.m_destroyed && ((Collider)c).enabled) colliders.Add((Collider)c);
                        bodies |= c is Rigidbody;
                    }
            if (!bodies && s_touching.Count == 0) return;
            List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                if (a.m_gameObject.GetComponent<Rigidbody>() == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    if (b.m_gameObject == a.m_gameObject || !(a.isTrigger || b.isTrigger)) continue;
                    if (j < i && b.m_gameObject.GetComponent<Rigidbody>() != null) continue;
                    if (GetIgnoreLayerCollision(a.m_gameObject.m_layer, b.m_gameObject.m_layer) || Ignored(a, b)) continue;
                    if (a.bounds.Intersects(b.bounds)) touching.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            }
            List<KeyValuePair<Collider, Collider>> before = s_touching;
            s_touching = touching;
            foreach (KeyValuePair<Collider, Collider> p in touching)
                SendTrigger(before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter", p.Key, p.Value);
            foreach (KeyValuePair<Collider, Collider> p in before)
                if (!touching.Contains(p) && colliders.Contains(p.Key) && colliders.Contains(p.Value)) SendTrigger("OnTriggerExit", p.Key, p.Value);
        }

        static bool Ignored(Collider a, Collider b)
        {
            return s_ignoredPairs.Exists(p => (p.Key == a && p.Value == b) || (p.Key == b && p.Value == a));
        }

        static void SendTrigger(string message, Collider a, Collider b)
        {
            foreach (Component c in a.m_gameObject.m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) ((MonoBehaviour)c).Send(message, b);
            foreach (Component c in b.m_gameObject.m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) ((MonoBehaviour)c).Send(message, a);
        }

        internal static void Reset()
        {
            s_ignoredLayers.Clear();
            s_ignoredPairs.Clear();
            s_touching.Clear();
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, plus the user layers this game names ("GUI" holds the cursors, left out of App's picking mask)
        static readonly string[] s_names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "GUI",
            "", "", "", "", "", "BookLayer", "", "",
            "", "", "", "", "", "", "", "" };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName);
        }
    }

    public class Rigidbody : Component
    {
        // no collisions or gravity are simulated: forces change the velocity (mass 1), which moves a non-kinematic body each
        // fixed step, and the drag slows it down (each step by drag * fixedDeltaTime of it, as PhysX damps it)
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public float drag { get; set; }

        public void AddForce(Vector3 force) { if (!isKinematic) velocity += force * Time.fixedDeltaTime; }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            float m = d.magnitude;
            if (explosionRadius > 0f && m > explosionRadius) return;
            float k = explosionRadius > 0f ? 1f - m / explosionRadius : 1f;
            AddForce((m > 0f ? d / m : Vector3.up) * explosionForce * k);
        }

        public void MovePosition(Vector3 position) { transform.position = position; }

        internal void FixedStep(float dt)
        {
            if (isKinematic) return;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            transform.position += velocity * dt;
        }
    }
}
