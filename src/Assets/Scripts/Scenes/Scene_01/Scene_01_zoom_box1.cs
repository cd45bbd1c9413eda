/*
 * Holds one findable wing part. Finding it sets the box-closed flag in GameState. Once a found
 * screen finishes while that flag exists, the scene disables itself 1.5 later. When the task is
 * already complete, the callback schedules disabling immediately instead.
 */
using UnityEngine;

public class Scene_01_zoom_box1 : ZoomSceneWide
{
    private const string GS_BOX_1_CLOSE = "01_box1_close";

    private const string T_WING_PART_1 = "01_wing_fan#1";
    private const string T_PRINCE = "01_prince";

    [SerializeField]
    private ActiveZone m_zoneTakeWing;
    [SerializeField]
    private Sprite m_layerWing;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        AddFindToolTask(T_WING_PART_1, m_layerWing.gameObject, m_zoneTakeWing, delegate (Task task)
        {
            if (!task.complete)
            {
                GameState.Set(GS_BOX_1_CLOSE, true);
            }
            else
            {
                DisableAt(1.5f);
            }
        } );
    }


    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (GameState.Has(GS_BOX_1_CLOSE))
        {
            DisableAt(1.5f);
        }
    }
}
