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

        // collisions are not simulated here; what was asked is kept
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

        // trigger contacts, once a fixed step: two enabled colliders of active objects whose boxes overlap, at least one a
        // trigger and at least one with a Rigidbody on its object or above (as Unity asks); the behaviours of each object get
        // OnTriggerEnter(other) when the contact begins, OnTriggerStay(other) while it lasts, OnTriggerExit(other) when it ends
        static List<KeyValuePair<Collider, Collider>> s_touching = new List<KeyValuePair<Collider, Collider>>();

        internal static void StepTriggers()
        {
            List<Collider> all = new List<Collider>();
            foreach (GameObject go in EngineHost.AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (c is Collider && !c.m_destroyed && ((Collider)c).enabled) all.Add((Collider)c);
            List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                if (!all[i].isTrigger) continue;
                Bounds bi = all[i].bounds;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if ((b.isTrigger && j <= i) || a.m_gameObject == b.m_gameObject) continue;
                    Rigidbody bodyA = BodyOf(a.transform), bodyB = BodyOf(b.transform);
                    if ((bodyA == null && bodyB == null) || bodyA == bodyB) continue;
                    if (GetIgnoreLayerCollision(a.m_gameObject.m_layer, b.m_gameObject.m_layer)) continue;
                    if (s_ignoredPairs.Exists(p => (p.Key == a && p.Value == b) || (p.Key == b && p.Value == a))) continue;
                    if (bi.Intersects(b.bounds)) now.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            }
            List<KeyValuePair<Collider, Collider>> before = s_touching;
            s_touching = now;
            foreach (KeyValuePair<Collider, Collider> pair in before)
                if (!now.Contains(pair)) SendContact("OnTriggerExit", pair);
            foreach (KeyValuePair<Collider, Collider> pair in now)
                SendContact(before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair);
        }

        static Rigidbody BodyOf(Transform t)
        {
            for (; t != null; t = t.m_parent)
            {
                Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                if (body != null) return body;
            }
            return null;
        }

        static void SendContact(string message, KeyValuePair<Collider, Collider> pair)
        {
            foreach (Collider[] ab in new[] { new[] { pair.Key, pair.Value }, new[] { pair.Value, pair.Key } })
            {
                if (ab[0].m_destroyed || ab[1].m_destroyed) continue;
                foreach (Component c in ab[0].m_gameObject.m_components.ToArray())
                    if (c is MonoBehaviour && !c.m_destroyed && ab[0].m_gameObject.activeInHierarchy) ((MonoBehaviour)c).Send(message, ab[1]);
            }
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
        // no collisions or gravity are simulated: forces change the velocity (mass 1), which moves a non-kinematic body each fixed step
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }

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
            transform.position += velocity * dt;
        }
    }
}
