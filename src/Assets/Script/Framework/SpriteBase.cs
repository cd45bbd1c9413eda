using UnityEngine;

// A rectangle of size pixels drawn with a material; pos is where its hotSpot (from its bottom left corner) lies.
// Unless omitColliderAutoCreation is set it gets a MeshCollider over the rectangle (a quad, as the engine's sprites
// have; code that wants a sprite unclickable destroys its MeshCollider), so App's raycast finds it.
public class SpriteBase : GameElement
{
    [SerializeField]
    private Vector2 m_size = Vector2.zero;
    [SerializeField]
    private Vector2 m_hotSpot = Vector2.zero;
    [SerializeField]
    private bool m_omitColliderAutoCreation = false;
    private bool m_colliderMade = false;

    public const string DEFAULT_SHADER = "Unlit/Transparent";

    public bool omitColliderAutoCreation
    {
        get { return m_omitColliderAutoCreation; }
        set { m_omitColliderAutoCreation = value; }
    }

    public Vector2 size
    {
        get { return m_size; }
        set
        {
            m_size = value;
            Resize();
        }
    }

    public float width
    {
        get { return m_size.x; }
        set { size = new Vector2(value, m_size.y); }
    }

    public float height
    {
        get { return m_size.y; }
        set { size = new Vector2(m_size.x, value); }
    }

    public Vector2 hotSpot
    {
        get { return m_hotSpot; }
        set
        {
            m_hotSpot = value;
            Resize();
        }
    }

    public void HotSpotToCenter()
    {
        hotSpot = m_size / 2;
    }

    public Material material
    {
        get { return renderer != null ? renderer.sharedMaterial : null; }
        set { UseMaterial(value); }
    }

    public Color color
    {
        get { return material != null ? material.color : new Color(1, 1, 1, opacity); }
        set
        {
            if (material != null)
            {
                material.color = value;
            }
            opacity = value.a;
        }
    }

    public virtual void Start()
    {
        // a sprite of the scene comes with its material
        if (renderer == null)
        {
            UseMaterial(new Material(Shader.Find(DEFAULT_SHADER)));
        }
        CreateCollider();
    }

    // for sprites that clean up after themselves
    protected virtual void OnDestroy()
    {
    }

    // puts the material on the object's renderer (made when missing) and the collider over the rectangle
    protected void UseMaterial(Material newMaterial)
    {
        MeshRenderer r = GetComponent<MeshRenderer>();
        if (r == null)
        {
            if (GetComponent<MeshFilter>() == null)
            {
                gameObject.AddComponent<MeshFilter>();
            }
            r = gameObject.AddComponent<MeshRenderer>();
            r.enabled = IsShown(transform);
        }
        r.sharedMaterial = newMaterial;
        CreateCollider();
    }

    // once: a collider that code destroys stays away
    private void CreateCollider()
    {
        if (!m_omitColliderAutoCreation && !m_colliderMade && collider == null)
        {
            gameObject.AddComponent<MeshCollider>().enabled = IsShown(transform);
        }
        m_colliderMade = true;
        Resize();
    }

    // fits the collider to the rectangle (a sprite of no size keeps the collider it has)
    public virtual void Resize()
    {
        BoxCollider box = collider as BoxCollider;
        MeshCollider quad = collider as MeshCollider;
        if (box != null && m_size != Vector2.zero)
        {
            box.center = new Vector3(m_size.x / 2 - m_hotSpot.x, m_size.y / 2 - m_hotSpot.y, 0);
            box.size = new Vector3(m_size.x, m_size.y, 1);
        }
        else if (quad != null && m_size != Vector2.zero)
        {
            Vector3 min = -(Vector3)m_hotSpot, max = min + (Vector3)m_size;
            Mesh mesh = new Mesh();
            mesh.vertices = new Vector3[] { min, new Vector3(max.x, min.y, 0), max, new Vector3(min.x, max.y, 0) };
            mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
            quad.sharedMesh = mesh;
        }
    }
}
