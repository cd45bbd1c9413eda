/*
 * Shows the zoom content through a circular window. Awake moves the child sprites to layer 20 and
 * adds a camera that sees only that layer and renders into a 480x480 texture. It then builds a
 * 50-point disc mesh textured with that render. The fades drive the disc's opacity alongside the
 * base overlay fades, and OnDrawGizmos outlines the same circle.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ZoomSceneRound : ZoomScene
{
    private RenderTexture m_renderTexture;
    private GameObject m_bigSprite = null;

    public override void Awake()
    {
        base.Awake();

        // Only sprites present when Awake runs are moved to the camera's layer.
        Sprite[] sprites = GetComponentsInChildren<Sprite>();
        foreach (Sprite sp in sprites)
        {
            sp.gameObject.layer = 20;
        }

        // camera if for taking screenshot of top window
        GameObject gameObject = new GameObject("zoom_cam");
        gameObject.transform.parent = transform;
        Camera renderCamera = gameObject.AddComponent<Camera>();
        renderCamera.orthographic = true;
        // Half of 480 makes the view 480 units tall. With aspect 1 it is 480 wide, so each texel
        // covers one unit.
        renderCamera.orthographicSize = 480.0f / 2.0f;
        renderCamera.transform.position = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -999.0f);
        renderCamera.far = 11000.0f;
        // Only the depth buffer is cleared, so the colour from earlier frames is not wiped by this
        // camera.
        renderCamera.clearFlags = CameraClearFlags.Depth;
        renderCamera.cullingMask = 1 << 20;
        // Renders before cameras with a higher depth.
        renderCamera.depth = -10.0f;

        // 480x480 matches the disc's 240 radius, so the whole disc maps onto the texture.
        m_renderTexture = new RenderTexture(480, 480, 24);
        renderCamera.aspect = 1.0f;
        renderCamera.targetTexture = m_renderTexture;
        gameObject.AddComponent<AlphaFill>();

        // root sprite for rendering screenshot of top window
        m_bigSprite = new GameObject("root_sprite");
        m_bigSprite.transform.parent = transform;
        m_bigSprite.transform.localPosition = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -900.0f);

        MeshFilter m_filter = m_bigSprite.AddComponent<MeshFilter>();
        Mesh mesh = new Mesh();

        int vertCount = 50;
        float radius = 480.0f / 2.0f;
        Vector3[] verts = new Vector3[vertCount];
        Vector2[] uvs = new Vector2[vertCount];
        for (int i = 0; i < vertCount; i++)
        {
            // Each step is 2π/50, or 7.2°. For example, i = 0 gives vertex (240, 0) with uv (1,
            // 0.5), and i = 25 gives (-240, 0) with uv (0, 0.5). The UVs map the unit circle onto
            // the full texture.
            float angle = 1.0f * i / vertCount * Mathf.PI * 2.0f;

            float x = Mathf.Cos(angle);
            float y = Mathf.Sin(angle);
            verts[i] = new Vector2(radius * x, radius * y);
            uvs[i] = new Vector2(0.5f * (x + 1.0f), 0.5f * (y + 1.0f));
        }

        mesh.vertices = verts;
        mesh.uv = uvs;

        // A fan from vertex 0 covers the convex 50-gon with 48 triangles (0, i+1, i+2), which is
        // 144 indices.
        int triCount = vertCount - 2;

        int[] tri = new int[triCount * 3];
        for (int i = 0; i < triCount; i++)
        {
            tri[i * 3] = 0;
            tri[i * 3 + 1] = i + 1;
            tri[i * 3 + 2] = i + 2;
        }

        mesh.triangles = tri;

        mesh.RecalculateBounds();

        Bounds bounds = mesh.bounds;
        bounds.center = Vector3.zero;
        mesh.bounds = bounds;
        m_filter.mesh = mesh;

        MeshRenderer m_renderer = m_bigSprite.AddComponent<MeshRenderer>();

        m_renderer.material = new Material(Shader.Find("evnodor/Sprites/Normal"));
        m_renderer.material.mainTexture = m_renderTexture;
        m_bigSprite.AddComponent<GameElement>();
        
        m_closeButton.transform.parent = transform;
        // The close button is reparented to this scene and placed at a fixed local position.
        m_closeButton.transform.localPosition = new Vector3(1230.0f, 710.0f, -992.0f);

        m_closeButton.MouseEnterSound = "main_menu/button_enter";
        m_closeButton.MouseClickSound = "main_menu/button_click";
    }

    public override void Start()
    {
        base.Start();

        gameObject.AddComponent<ZoomBorderAnimation>();
    }

    public override void FadeOut()
    {
        base.FadeOut();

        if (m_bigSprite != null)
        {
            // Any running opacity change is destroyed first so two changers don't drive the disc
            // at once. The fade starts from the current opacity.
            OpacityChanger sam = m_bigSprite.gameObject.GetComponent<OpacityChanger>();
            if (sam != null)
            {
                Object.DestroyImmediate(sam);
            }
            m_bigSprite.gameObject.AddComponent<OpacityChanger>().Change(m_bigSprite.GetComponent<GameElement>().opacity, 0.0f, 0.0f, 0.5f, ChangeType.StartToEnd);
        }
    }

    public override void FadeIn(float to)
    {
        base.FadeIn(to);

        if (m_bigSprite != null)
        {
            OpacityChanger sam = m_bigSprite.gameObject.GetComponent<OpacityChanger>();
            if (sam != null)
            {
                Object.DestroyImmediate(sam);
            }
            // The disc fades in over 0.25 s, half the 0.5 s used by the base overlay parts.
            m_bigSprite.gameObject.AddComponent<OpacityChanger>().Change(0.0f, to, 0.0f, 0.25f, ChangeType.StartToEnd);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;

        int vertCount = 50;

        Vector2 ctr = new Vector2(App.ScreenWidth / 2, App.ScreenHeight / 2);
        float radius = 480.0f / 2.0f;

        Vector3 lastPoint = Vector3.zero;
        // The loop runs to vertCount inclusive, so the last segment returns to the start and
        // closes the outline.
        for (int i = 0; i <= vertCount; i++)
        {
            float angle = 1.0f * i / vertCount * Mathf.PI * 2.0f;

            Vector3 point = (Vector3)(ctr + new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle)));
            if (i > 0)
            {
                Gizmos.DrawLine(lastPoint, point);
            }
            lastPoint = point;
        }
    }
}
