/*
 * Sets GS_BIG_ARMOR_SHOWED if it is not already set, and disables the zoom when its portal zone is
 * clicked.
 */
using UnityEngine;

public class Scene_31_zoom_large_armor : ZoomSceneWide
{
    const string GS_BIG_ARMOR_SHOWED = "31_big_armor_showed";
    [SerializeField]
    ActiveZone m_portalToZoom;

    public override void Awake()
    {
        base.Awake();    
    }
    public override void Start()
    {
        base.Start();
        GameState.SetIfNot(GS_BIG_ARMOR_SHOWED, true);
        AddTriggerTask(m_portalToZoom, t=> Disable(),Cursor.Type.Zoom);


    }
}
