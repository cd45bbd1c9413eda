/*
 * A 600x800 portrait zoom window shifted up 55 units, with its own close-button placement and
 * click sounds. The border animation is added in Start.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ZoomSceneTall : ZoomSceneSquare
{
    public override void Awake()
    {
        // Must be set before base.Awake, which reads offset to place the camera and shift the
        // scene.
        offset = new Vector2(0.0f, 55.0f);
        base.Awake();

        m_closeButton.transform.parent = transform;
        m_closeButton.transform.localPosition = new Vector3(1293.0f, 900.0f, -992.0f);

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
    }

    public override void FadeIn(float to)
    {
        base.FadeIn(to);
    }

    protected override Point zoomSize
    {
        get { return new Point(600, 800); }
    }
}
