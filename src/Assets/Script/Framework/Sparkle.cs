using UnityEngine;

// The twinkle drawing attention to an object: the sprite on its object lights up and dies down
// in SHINE_TIME, then waits pause seconds, and again.
public class Sparkle : MonoBehaviourEx
{
    public const float SHINE_TIME = 1f;

    public float pause = 2f;

    private float m_time = 0;

    // a sparkle is never clicked: what it sits on is
    public override void Awake()
    {
        base.Awake();
        SpriteBase sprite = GetComponent<SpriteBase>();
        if (sprite != null)
        {
            sprite.omitColliderAutoCreation = true;
        }
        if (collider != null)
        {
            DestroyImmediate(collider);
        }
    }

    public override void DoUpdate(float timeDelta)
    {
        m_time += timeDelta;
        if (m_time >= SHINE_TIME + pause)
        {
            m_time = 0;
        }
        Sprite sprite = GetComponent<Sprite>();
        if (sprite != null)
        {
            sprite.opacity = m_time < SHINE_TIME ? Mathf.Sin(Mathf.PI * m_time / SHINE_TIME) : 0;
        }
    }
}
