// Part of the stand-in for the Unity engine: colliders that rays can hit (box, sphere, mesh), in world space.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool m_enabled = true;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get; set; }

        // the world-space box around the collider
        public abstract Bounds bounds { get; }

        // world-space hit of a ray (direction normalized): distance along the ray, uv
        internal abstract bool Intersect(Ray ray, out float distance, out Vector2 uv);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!m_enabled || m_gameObject == null || !m_gameObject.activeInHierarchy) return false;
            // as in PhysX, a shape whose transform is not finite (a scale of x/0) is out of the scene
            Bounds b = bounds;
            if (!IsFinite(b.min) || !IsFinite(b.max)) return false;
            float d;
            Vector2 uv;
            // Unity's raycasts miss a collider that contains the ray's origin; here a box or
            // sphere around the origin reports a hit at distance 0.
            if (!Intersect(new Ray(ray.origin, ray.direction), out d, out uv) || d > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(d), d, uv);
            return true;
        }

        static bool IsFinite(Vector3 v)
        {
            return float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z);
        }

        internal static Bounds BoundsOf(Transform t, Vector3 localMin, Vector3 localMax)
        {
            Bounds b = new Bounds(t.TransformPoint(localMin), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? localMax.x : localMin.x,
                    (i & 2) != 0 ? localMax.y : localMin.y, (i & 4) != 0 ? localMax.z : localMin.z)));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_center = Vector3.zero;
        Vector3 m_size = Vector3.one;

        public BoxCollider()
        {
            // as Unity, a box added beside a mesh fits the mesh
            MeshFilter filter = m_gameObject != null ? m_gameObject.GetComponent<MeshFilter>() : null;
            if (filter != null && filter.sharedMesh != null)
            {
                m_center = filter.sharedMesh.bounds.center;
                m_size = filter.sharedMesh.bounds.size;
            }
        }

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 size { get { return m_size; } set { m_size = value; } }

        public override Bounds bounds { get { return BoundsOf(transform, m_center - m_size * 0.5f, m_center + m_size * 0.5f); } }

        internal override bool Intersect(Ray ray, out float distance, out Vector2 uv)
        {
            // oriented box in world space; a box flat in one axis (size or scale 0) is a rectangle and still hit
            Transform t = transform;
            Quaternion rot = t.rotation;
            Vector3 scale = t.lossyScale;
            Vector3 c = t.TransformPoint(m_center);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            uv = Vector2.zero;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = rot * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
                float h = Math.Abs(m_size[i] * scale[i]) * 0.5f;
                float e = Vector3.Dot(axis, c - ray.origin), f = Vector3.Dot(axis, ray.direction);
                if (Math.Abs(f) > 1e-9f)
                {
                    float t1 = (e - h) / f, t2 = (e + h) / f;
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tmin) tmin = t1;
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax + 1e-4f) return false;
                }
                else if (Math.Abs(e) > h + 1e-4f) return false;
            }
            if (tmax < 0f) return false;
            distance = Math.Max(tmin, 0f);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        Vector3 m_center = Vector3.zero;
        float m_radius = 0.5f;

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public float radius { get { return m_radius; } set { m_radius = value; } }

        float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds { get { float r = worldRadius; return new Bounds(transform.TransformPoint(m_center), new Vector3(r, r, r) * 2f); } }

        internal override bool Intersect(Ray ray, out float distance, out Vector2 uv)
        {
            Vector3 c = transform.TransformPoint(m_center);
            float r = worldRadius;
            Vector3 oc = ray.origin - c, d = ray.direction;
            // in double: the game casts from 10000 away, where float loses the sphere
            double b = (double)oc.x * d.x + (double)oc.y * d.y + (double)oc.z * d.z;
            double q = (double)oc.x * oc.x + (double)oc.y * oc.y + (double)oc.z * oc.z - (double)r * r;
            double disc = b * b - q;
            distance = 0f;
            uv = Vector2.zero;
            if (disc < 0) return false;
            double sq = Math.Sqrt(disc);
            double t = -b - sq;
            if (t < 0) t = q <= 0 ? 0 : -b + sq;
            if (t < 0) return false;
            distance = (float)t;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public MeshCollider()
        {
            MeshFilter filter = m_gameObject != null ? m_gameObject.GetComponent<MeshFilter>() : null;
            if (filter != null) sharedMesh = filter.sharedMesh;
        }

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds mb = sharedMesh.bounds;
                return BoundsOf(transform, mb.min, mb.max);
            }
        }

        // Möller–Trumbore against each triangle (both faces), nearest hit wins
        internal override bool Intersect(Ray ray, out float distance, out Vector2 uv)
        {
            // Back faces count here as well. Unity's physics queries skip the back faces of mesh
            // colliders unless Physics.queriesHitBackfaces is set.
            distance = float.PositiveInfinity;
            uv = Vector2.zero;
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.vertices;
            int[] tri = sharedMesh.triangles;
            Vector2[] uvs = sharedMesh.uv;
            Vector3[] w = new Vector3[v.Length];
            Transform t = transform;
            for (int i = 0; i < v.Length; i++) w[i] = t.TransformPoint(v[i]);
            bool hit = false;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = w[tri[i]], e1 = w[tri[i + 1]] - a, e2 = w[tri[i + 2]] - a;
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 s = ray.origin - a;
                float bu = Vector3.Dot(s, p) * inv;
                if (bu < 0f || bu > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float bv = Vector3.Dot(ray.direction, q) * inv;
                if (bv < 0f || bu + bv > 1f) continue;
                float d = Vector3.Dot(e2, q) * inv;
                if (d < 0f || d >= distance) continue;
                hit = true;
                distance = d;
                if (uvs != null && uvs.Length == v.Length)
                    uv = uvs[tri[i]] * (1f - bu - bv) + uvs[tri[i + 1]] * bu + uvs[tri[i + 2]] * bv;
            }
            return hit;
        }
    }
}
