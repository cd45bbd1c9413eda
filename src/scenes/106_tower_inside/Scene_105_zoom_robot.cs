/*
 * Runs a round zoom with one gear to collect. When the gear task is already complete, it is
 * disabled 1.5 seconds after start. Otherwise the callback sets a completion flag. Finding the
 * gears also disables it after 1.5 seconds.
 */
using UnityEngine;

public class Scene_105_zoom_robot : ZoomSceneRound
{
    private const string GS_ZOOM_ROBOT_COMPLETE = "105_zoom_robot_complete";
    private const string T_GEARS = "105_gears";

    [SerializeField]
    private ActiveZone m_zoneTakeGear;
    [SerializeField]
    private Sprite m_layerGear;


    //---------------------------------------------------
    // Methods
    //---------------------------------------------------

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        AddFindToolTask(T_GEARS, m_layerGear.gameObject, m_zoneTakeGear, delegate(Task task)
        {
            // When complete, the zoom is disabled after 1.5 seconds. Otherwise
            // GS_ZOOM_ROBOT_COMPLETE is set to true.
            if (task.complete) 
                DisableAt(1.5f);
            else
                GameState.Set(GS_ZOOM_ROBOT_COMPLETE, true);
        });

    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_GEARS)
            DisableAt(1.5f);
    }
}
