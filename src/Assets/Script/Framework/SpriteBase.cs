using UnityEngine;

// A rectangle of size pixels drawn with a material; pos is where its hotSpot (from its bottom left corner) lies.
// Unless omitColliderAutoCreation is set it gets a BoxCollider over the rectangle, so App's raycast finds it.
public class SpriteBase : GameElement
{
    [SerializeField]
    private Vector2 m_size = Vector2.zero;
    [SerializeField]
    private Vector2 m_hotSpot = Vector2.zero;
    [SerializeField]
    private bool m_omitColliderAutoCreation = false;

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

    private void CreateCollider()
    {
        if (!m_omitColliderAutoCreation && collider == null)
        {
            gameObject.AddComponent<BoxCollider>().enabled = IsShown(transform);
        }
        Resize();
    }

    // fits the collider to the rectangle (a sprite of no size keeps the collider it has)
    public virtual void Resize()
    {
        BoxCollider box = collider as BoxCollider;
        if (box != null && m_size != Vector2.zero)
        {
            box.center = new Vector3(m_size.x / 2 - m_hotSpot.x, m_size.y / 2 - m_hotSpot.y, 0);
            box.size = new Vector3(m_size.x, m_size.y, 1);
        }
    }
}
