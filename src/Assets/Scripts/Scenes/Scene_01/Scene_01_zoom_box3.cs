/*
 * Holds two findable items, a bolt and a crystal part, joined into one composite task. The
 * box-closed flag is set only through the composite's onComplete, so taking a single item leaves
 * the scene open. OnToolFoundFinish disables the scene 1.5 after a found screen ends, but only
 * once that flag exists.
 */
using UnityEngine;

public class Scene_01_zoom_box3 : ZoomSceneWide
{
    private const string GS_BOX_3_CLOSE = "01_box3_close";

    private const string T_BOLT = "01_bolt_lamb";
    private const string T_CRYSTAL_PART_1 = "01_crystal#1";

    private const string CT_NAME = "01_zoom_box_ct";

    [SerializeField]
    private ActiveZone m_zoneTakeBolt;
    [SerializeField]
    private ActiveZone m_zoneTakeCrystal;
    [SerializeField]
    private Sprite m_layerBolt;
    [SerializeField]
    private Sprite m_layerCrystal;

    public override void Start()
    {
        base.Start();
        Task taskBolt = AddFindToolTask(T_BOLT, m_layerBolt.gameObject, m_zoneTakeBolt);
        Task taskCrystal = AddFindToolTask(T_CRYSTAL_PART_1, m_layerCrystal.gameObject, m_zoneTakeCrystal);

        Task task = MakeCompositeTask(CT_NAME, taskBolt, taskCrystal);

        // Attached to the composite rather than to either child. When the composite is already
        // complete, the scene disables directly instead of setting the flag.
        task.onComplete = delegate (Task tsk)
        {
            if (!tsk.complete)
            {
                GameState.Set(GS_BOX_3_CLOSE, true);
            }
            else
            {
                DisableAt(1.5f);
            }
        };

    }


    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (GameState.Has(GS_BOX_3_CLOSE))
        {
            DisableAt(1.5f);
        }
    }
}
