/*
 * A 896x672 zoom window shifted up 50 units, with its own close-button placement and sounds.
 * Unlike the tall variant, it adds the border animation in Awake.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ZoomSceneWide : ZoomSceneSquare
{
    public override void Awake()
    {
        // Set before base.Awake because that method reads offset.
        this.offset = new Vector2(0.0f, 50.0f);
        base.Awake();

        gameObject.AddComponent<ZoomBorderAnimation>();

        m_closeButton.transform.parent = transform;
        m_closeButton.transform.localPosition = new Vector3(1442.381f, 854.7192f, -976.6736f);

        m_closeButton.MouseEnterSound = "main_menu/button_enter";
        m_closeButton.MouseClickSound = "main_menu/button_click";
    }

    protected override Point zoomSize
    {
        get { return new Point(896, 672); }
    }
}
