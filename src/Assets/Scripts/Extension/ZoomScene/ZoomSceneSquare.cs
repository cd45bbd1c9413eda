/*
 * Shows the zoom content through a rectangular window sized by zoomSize and shifted by offset.
 * Awake uses the same layer-20 camera and render texture as the round variant, but draws the
 * result on a Sprite. It then moves the scene by offset and moves the fade, input blocker and
 * close zone back by the same amount, so they stay put on screen. isPointInside and OnDrawGizmos
 * use the same shifted rectangle.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ZoomSceneSquare : ZoomScene
{
    private RenderTexture m_renderTexture;
    /// <summary>
    /// The initial value is replaced by zoomSize in Awake and in OnDrawGizmos.
    /// </summary>
    protected Point m_zoomSize = new Point(640, 480);

    private Sprite m_rootSprite;

    public override void Awake()
    {
        base.Awake();

        m_zoomSize = zoomSize;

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
        // For 640x480 this gives 240, so the view is 480 units tall. A 640:480 target makes it 640
        // wide, which is one unit per pixel.
        renderCamera.orthographicSize = m_zoomSize.y / 2;
        // Only the x part of offset moves the camera. The y shift comes from moving the whole
        // scene afterwards.
        renderCamera.transform.position = new Vector3(App.ScreenWidth / 2 + offset.x, App.ScreenHeight / 2, -999.0f);
        renderCamera.far = 11000.0f;
        renderCamera.clearFlags = CameraClearFlags.Depth;
        renderCamera.cullingMask = 1 << 20;
        renderCamera.depth = -10.0f;
        
        m_renderTexture = new RenderTexture(m_zoomSize.x, m_zoomSize.y, 24);
        renderCamera.targetTexture = m_renderTexture;
        gameObject.AddComponent<AlphaFill>();

        // root sprite for rendering screenshot of top window
        GameObject sprite = new GameObject("root_sprite");
        sprite.transform.parent = transform;
        sprite.transform.localPosition = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -900.0f);
        m_rootSprite = sprite.AddComponent<Sprite>();
        // Centres the sprite on its screen-centre position.
        m_rootSprite.hotSpot = new Vector2(m_zoomSize.x / 2, m_zoomSize.y / 2);
        m_rootSprite.omitColliderAutoCreation = true;
        m_rootSprite.width = m_zoomSize.x;
        m_rootSprite.height = m_zoomSize.y;
        m_rootSprite.Init(Shader.Find("evnodor/Sprites/Normal"), m_renderTexture);

        renderCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

        // For example, with offset (0, 55) the scene moves up 55 while the full-screen parts move
        // down 55 locally, so they stay where they were.
        x += offset.x;
        y += offset.y;
        m_fade.x -= offset.x;
        m_fade.y -= offset.y;
        m_inputBlocker.x -= offset.x;
        m_inputBlocker.y -= offset.y;
        m_closeZone.x -= offset.x;
        m_closeZone.y -= offset.y;
    }

    public override void FadeIn(float to)
    {
        base.FadeIn(to);

        if (m_rootSprite != null)
        {
            m_rootSprite.gameObject.AddComponent<OpacityChanger>().Change(0.0f, to, 0.0f, 0.25f, ChangeType.StartToEnd);
        }
    }

    public override void FadeOut()
    {
        base.FadeOut();
        m_rootSprite.FadeOut();
    }

    protected override bool isPointInside(Vector2 point)
    {
        // The rectangle is centred at screen centre plus offset. For example, a 1024-wide screen
        // with a 640 zoom and offset.x = 0 accepts x between 192 and 832, exclusive.
        return (point.x < (App.ScreenWidth + m_zoomSize.x)/ 2 +offset.x) 
            && (point.x > (App.ScreenWidth - m_zoomSize.x) / 2 +offset.x) 
            && (point.y < (App.ScreenHeight + m_zoomSize.y) / 2 + offset.y) 
            && (point.y > (App.ScreenHeight - m_zoomSize.y) / 2 + offset.y);
    }

    /// <summary>
    /// Defaults to 640x480. Subclasses override it to set the window size used by Awake,
    /// isPointInside and the gizmo.
    /// </summary>
    protected virtual Point zoomSize
    {
        get { return new Point(640, 480); }
    }

    void OnDrawGizmos()
    {
        m_zoomSize = zoomSize; //in case the designer forgot to call method from awake yet

        Gizmos.color = Color.magenta;
        // Draws the four edges of the same rectangle that isPointInside tests.
        Gizmos.DrawLine(new Vector3((App.ScreenWidth - m_zoomSize.x) / 2 + offset.x, (App.ScreenHeight - m_zoomSize.y) / 2 + offset.y),
            new Vector3((App.ScreenWidth + m_zoomSize.x) / 2 + offset.x, (App.ScreenHeight - m_zoomSize.y) / 2 + offset.y));
        Gizmos.DrawLine(new Vector3((App.ScreenWidth + m_zoomSize.x) / 2 + offset.x, (App.ScreenHeight - m_zoomSize.y) / 2 + offset.y),
            new Vector3((App.ScreenWidth + m_zoomSize.x) / 2 + offset.x, (App.ScreenHeight + m_zoomSize.y) / 2 + offset.y));
        Gizmos.DrawLine(new Vector3((App.ScreenWidth + m_zoomSize.x) / 2 + offset.x, (App.ScreenHeight + m_zoomSize.y) / 2 + offset.y),
            new Vector3((App.ScreenWidth - m_zoomSize.x) / 2 + offset.x, (App.ScreenHeight + m_zoomSize.y) / 2 + offset.y));
        Gizmos.DrawLine(new Vector3((App.ScreenWidth - m_zoomSize.x) / 2 + offset.x, (App.ScreenHeight + m_zoomSize.y) / 2 + offset.y),
            new Vector3((App.ScreenWidth - m_zoomSize.x) / 2 + offset.x, (App.ScreenHeight - m_zoomSize.y) / 2 + offset.y));
    }
}
