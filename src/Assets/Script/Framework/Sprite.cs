/*
 * Frames are chosen by scaling and offsetting the material's main texture onto one grid cell.
 * UpdateAnimation turns elapsed play time into a frame number according to the play type, and the
 * frame setter clamps that number and calls ShowFrame. DoUpdate drives this unless manualUpdate is
 * set, and HitTest reuses the same cell mapping to test the texture's alpha under a hit.
 */
using System;
using UnityEngine;

// A textured SpriteBase. The texture may hold framesCount frames in colsCount x rowsCount cells (row by row
// from the top left), shown FPS frames a second as the ChangeType says; a MovieTexture plays as a video.
public class Sprite : SpriteBase
{
    [SerializeField]
    private Texture m_texture = null;
    [SerializeField]
    private int m_colsCount = 1;
    [SerializeField]
    private int m_rowsCount = 1;
    [SerializeField]
    private int m_framesCount = 1;
    [SerializeField]
    private float m_fps = 24;
    [SerializeField]
    private ChangeType m_autoPlayType = ChangeType.None;
    [SerializeField]
    private bool m_hitTestBoundsOnly = false;

    private int m_frame = 0;
    /// <summary>
    /// m_playType is the running mode, kept apart from the serialized m_autoPlayType; m_playTime
    /// counts seconds since the last PlayAnimation.
    /// </summary>
    private ChangeType m_playType = ChangeType.None;
    private float m_playTime = 0;

    // set when a CompositionSequence above moves this sprite along (then its frames run with the sequence)
    public bool manualUpdate = false;

    // called when frames started by PlayAnimation have run out (PlayAnimation clears it)
    public Action onFinish;

    public static Sprite Create(string name, Shader shader, Texture texture)
    {
        return Create(name, shader, texture, Vector2.zero, Vector2.zero);
    }

    public static Sprite Create(string name, Shader shader, Texture texture, Vector2 size)
    {
        return Create(name, shader, texture, Vector2.zero, size);
    }

    public static Sprite Create(string name, Shader shader, Texture texture, Vector2 hotSpot, Vector2 size)
    {
        // Size and hotspot are set before Init, so a zero size passed here makes Init call
        // FitToFrame.
        Sprite sprite = new GameObject(name).AddComponent<Sprite>();
        sprite.hotSpot = hotSpot;
        sprite.size = size;
        sprite.Init(shader, texture);
        return sprite;
    }

    // a sprite of no size takes the size of one frame of the texture
    public void Init(Shader shader, Texture texture)
    {
        m_texture = texture;
        if (size == Vector2.zero && texture != null)
        {
            FitToFrame();
        }
        // A null shader falls back to DEFAULT_SHADER, and the material's alpha starts at the
        // element's current opacity.
        Material newMaterial = new Material(shader != null ? shader : Shader.Find(DEFAULT_SHADER));
        newMaterial.mainTexture = texture;
        Color c = newMaterial.color;
        c.a = opacity;
        newMaterial.color = c;
        material = newMaterial;
        ShowFrame();
    }

    public Texture texture
    {
        get { return m_texture; }
        set
        {
            m_texture = value;
            if (material != null)
            {
                material.mainTexture = value;
            }
        }
    }

    public int colsCount
    {
        get { return m_colsCount; }
        set { m_colsCount = Mathf.Max(1, value); ShowFrame(); }
    }

    public int rowsCount
    {
        get { return m_rowsCount; }
        set { m_rowsCount = Mathf.Max(1, value); ShowFrame(); }
    }

    public int framesCount
    {
        get { return m_framesCount; }
        // Kept at 1 or more, so the modulo steps in UpdateAnimation never divide by zero.
        set { m_framesCount = Mathf.Max(1, value); }
    }

    public float FPS
    {
        get { return m_fps; }
        set { m_fps = value; }
    }

    public int frame
    {
        get { return m_frame; }
        set
        {
            // Out-of-range values are pinned: with 8 frames, 9 shows frame 7 and -2 shows frame 0.
            m_frame = Mathf.Clamp(value, 0, m_framesCount - 1);
            ShowFrame();
        }
    }

    // setting it starts the frames that way (None stops them)
    public ChangeType autoPlayType
    {
        get { return m_autoPlayType; }
        set
        {
            m_autoPlayType = value;
            PlayAnimation(value);
        }
    }

    public bool hitTestBoundsOnly
    {
        get { return m_hitTestBoundsOnly; }
        set { m_hitTestBoundsOnly = value; }
    }

    // the size of one frame of the texture
    public void FitToFrame()
    {
        if (m_texture != null)
        {
            // A 512 x 256 texture in 4 columns and 2 rows gives a 128 x 128 sprite.
            size = new Vector2(m_texture.width / (float)m_colsCount, m_texture.height / (float)m_rowsCount);
        }
    }

    public override void Start()
    {
        base.Start();
        // Autoplay is skipped when something already started frames before Start, so that earlier
        // choice is not restarted.
        if (m_autoPlayType != ChangeType.None && m_playType == ChangeType.None)
        {
            PlayAnimation(m_autoPlayType);
        }
    }

    public Sprite PlayAnimation(ChangeType type)
    {
        // onFinish is cleared here, so set it after this call; the returned sprite allows chaining
        // it.
        onFinish = null;
        m_playType = type;
        m_playTime = 0;
        if (type != ChangeType.None)
        {
            frame = 0;
        }
        return this;
    }

    public void StopAnimation()
    {
        m_playType = ChangeType.None;
    }

    public override void DoUpdate(float timeDelta)
    {
        if (!manualUpdate)
        {
            UpdateAnimation(timeDelta);
        }
    }

    // advances the frames by timeDelta seconds; frames started once end framesCount / FPS seconds later
    public virtual void UpdateAnimation(float timeDelta)
    {
        // With no play mode, or an FPS of zero or less, the current frame is held.
        if (m_playType == ChangeType.None || m_fps <= 0)
        {
            return;
        }
        m_playTime += timeDelta;
        int n = m_framesCount;
        // The step is the whole number of frames elapsed since play began: 0.5 s at 24 FPS gives
        // 12.
        int step = (int)(m_playTime * m_fps);
        bool finished = false;
        switch (m_playType)
        {
            case ChangeType.StartToEnd:
                // Past the last frame, a one-shot run rests on that frame and finishes: with 10
                // frames, step 12 shows frame 9.
                if (step >= n)
                {
                    step = n - 1;
                    finished = true;
                }
                break;
            case ChangeType.StartToEndCycled:
                step %= n;
                break;
            default:
                // Other types bounce. With 4 frames the period is 6, and steps 0 to 5 show frames
                // 0, 1, 2, 3, 2, 1. A single frame gives a period of 1 and always frame 0. Only
                // PingPong ends, back on frame 0, after one full period.
                int period = Mathf.Max(1, 2 * n - 2);
                if (m_playType == ChangeType.PingPong && step >= period)
                {
                    step = 0;
                    finished = true;
                }
                step %= period;
                if (step >= n)
                {
                    step = period - step;
                }
                break;
        }
        frame = step;
        if (finished)
        {
            // The mode is cleared before onFinish runs, so a callback that starts a new animation
            // is not undone.
            m_playType = ChangeType.None;
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }

    // the material shows the cell of the current frame
    private void ShowFrame()
    {
        if (material == null)
        {
            return;
        }
        // Row 0 is the top of the texture, whose v axis runs upward: with 4 x 2 cells, frame 1
        // gets offset (0.25, 0.5) and frame 5 gets (0.25, 0).
        int col = m_frame % m_colsCount;
        int row = m_frame / m_colsCount;
        material.mainTextureScale = new Vector2(1f / m_colsCount, 1f / m_rowsCount);
        material.mainTextureOffset = new Vector2(col / (float)m_colsCount, 1 - (row + 1) / (float)m_rowsCount);
    }

    // is the texture (not) transparent at these texture coordinates
    public bool AlphaTest(Vector2 textureCoord, float threshold)
    {
        Texture2D texture2D = m_texture as Texture2D;
        if (texture2D == null)
        {
            // A texture that is not a Texture2D, such as a movie, counts as opaque everywhere.
            return true;
        }
        return texture2D.GetPixelBilinear(textureCoord.x, textureCoord.y).a >= threshold;
    }

    public override bool HitTest(RaycastHit hit)
    {
        // A sprite set to bounds-only, or one with no size, accepts every hit on its collider.
        if (m_hitTestBoundsOnly || size.x <= 0 || size.y <= 0)
        {
            return true;
        }
        Vector3 local = transform.InverseTransformPoint(hit.point);
        // The hit point plus the hotspot, divided by the size, gives the point's fraction across
        // the frame. That fraction is mapped into the current frame's cell as in ShowFrame, and an
        // alpha of 0.1 or more counts as a hit.
        Vector2 inFrame = new Vector2((local.x + hotSpot.x) / size.x, (local.y + hotSpot.y) / size.y);
        Vector2 scale = new Vector2(1f / m_colsCount, 1f / m_rowsCount);
        Vector2 offset = new Vector2((m_frame % m_colsCount) * scale.x, 1 - (m_frame / m_colsCount + 1) * scale.y);
        return AlphaTest(offset + Vector2.Scale(inFrame, scale), 0.1f);
    }

    // a copy beside this sprite (same parent and local placement)
    public Sprite Clone()
    {
        GameObject copy = (GameObject)Instantiate(gameObject);
        // Setting the parent keeps the world placement, so the local values are copied afterwards
        // to match the original.
        copy.transform.parent = transform.parent;
        copy.transform.localPosition = transform.localPosition;
        copy.transform.localRotation = transform.localRotation;
        copy.transform.localScale = transform.localScale;
        return copy.GetComponent<Sprite>();
    }

    public void PlayVideo(bool loop)
    {
        // These video calls do nothing unless the texture is a MovieTexture.
        MovieTexture movie = m_texture as MovieTexture;
        if (movie != null)
        {
            movie.loop = loop;
            movie.Play();
        }
    }

    public void PauseVideo()
    {
        MovieTexture movie = m_texture as MovieTexture;
        if (movie != null)
        {
            movie.Pause();
        }
    }

    public void StopVideo()
    {
        MovieTexture movie = m_texture as MovieTexture;
        if (movie != null)
        {
            movie.Stop();
        }
    }
}
