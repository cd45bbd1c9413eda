// Part of the stand-in for the Unity engine: ray and raycast hit.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_origin;
        Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
        public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }

        public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }

        public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", m_origin, m_direction); }
    }

    public struct RaycastHit
    {
        Collider m_collider;
        Vector3 m_point;
        float m_distance;
        Vector2 m_uv;

        internal RaycastHit(Collider collider, Vector3 point, float distance, Vector2 uv)
        {
            m_collider = collider; m_point = point; m_distance = distance; m_uv = uv;
        }

        public Collider collider { get { return m_collider; } }
        public Transform transform { get { return m_collider != null ? m_collider.transform : null; } }
        public Vector3 point { get { return m_point; } }
        public float distance { get { return m_distance; } }
        // uv of the hit point (mesh colliders whose mesh has uv); zero otherwise
        public Vector2 textureCoord { get { return m_uv; } }
    }
}
