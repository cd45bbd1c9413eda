/*
 * Zoom onto the cabin where the empty power box is picked up. DisableAt(1.5f) is scheduled both
 * when the find finishes and when Start sees the find task already complete.
 */
using UnityEngine;

public class Scene_13_zoom_cabin : ZoomSceneWide
{
    const string T_EMPTY_POWER_BOX = "13_empty_power_box";

    [SerializeField]
    ActiveZone m_zoneTakeElement;

    [SerializeField]
    Sprite m_layerElement;
    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        AddFindToolTask(T_EMPTY_POWER_BOX, m_layerElement.gameObject, m_zoneTakeElement, task =>
        {
            if (task.complete)
                DisableAt(1.5f);
        });
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (tool.name == T_EMPTY_POWER_BOX)
        {
            DisableAt(1.5f);
        }
    }
}
