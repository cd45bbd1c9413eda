// Part of the stand-in for the Unity engine: renderers keep their state (enabled, materials); nothing is drawn.
namespace UnityEngine
{
    public abstract class Renderer : Component
    {
        Material m_material;
        bool m_instanced;       // m_material is this renderer's own copy (made by .material)
        bool m_enabled = true;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }

        // as Unity: reading .material gives this renderer its own copy of the shared material
        public Material material
        {
            get
            {
                if (!m_instanced)
                {
                    m_material = m_material == null ? new Material(Shader.Find("Diffuse")) : new Material(m_material);
                    m_material.name = m_material.name + " (Instance)";
                    m_instanced = true;
                }
                return m_material;
            }
            set { m_material = value; m_instanced = true; }
        }

        public Material sharedMaterial
        {
            get { return m_material; }
            set { m_material = value; m_instanced = false; }
        }

        // world box of what is rendered: the mesh of the object's MeshFilter, else a point at the object
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds mb = filter.sharedMesh.bounds;
                return Collider.BoundsOf(transform, mb.min, mb.max);
            }
        }

        internal override void ResetForClone() { m_instanced = false; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];

        public Color startColor { get; private set; } = Color.white;
        public Color endColor { get; private set; } = Color.white;
        public float startWidth { get; private set; } = 1f;
        public float endWidth { get; private set; } = 1f;

        public void SetVertexCount(int count) { System.Array.Resize(ref m_positions, count); }
        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }
}
