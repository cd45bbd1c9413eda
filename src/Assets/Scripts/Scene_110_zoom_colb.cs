/*
 * Crystal collection zoom: six find-tool tasks, for splinter pieces #5 to #10, are bundled into
 * the composite task 110_zoom_colb_ct. When the composite completes it records
 * 110_all_crystal_picked, which the laboratory reads when deciding whether to show this zoom. The
 * zoom then closes itself after 1.5 seconds, either from the composite's true branch or from
 * OnToolFoundFinish once the flag exists.
 */
using UnityEngine;

public class Scene_110_zoom_colb : ZoomSceneRound
{
    private const string GS_ALL_CRYSTALS_PICKED = "110_all_crystal_picked";

    private const string T_SPLINER = "110_splinter";

    private const string CT_NAME = "110_zoom_colb_ct";

    private const string TIP_CRYSTALS_FINISHED = "110_on_crystals_finished";

    [SerializeField]
    private ActiveZone m_zoneTakeCrystal1;

    [SerializeField]
    private ActiveZone m_zoneTakeCrystal2;

    [SerializeField]
    private ActiveZone m_zoneTakeCrystal3;

    [SerializeField]
    private ActiveZone m_zoneTakeCrystal4;

    [SerializeField]
    private ActiveZone m_zoneTakeCrystal5;

    [SerializeField]
    private ActiveZone m_zoneTakeCrystal6;

    [SerializeField]
    private Sprite m_layerCrystal3;

    [SerializeField]
    private Sprite m_layerCrystal5;

    [SerializeField]
    private Sprite m_layerCrystal6;

    [SerializeField]
    private Sprite m_layerCrystal7;

    [SerializeField]
    private Sprite m_layerCrystal8;

    [SerializeField]
    private Sprite m_layerCrystal9;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        // Each find task pairs the sprite that shows a piece with the zone that picks it up. In
        // the composite callback, the false branch records the flag and may show the finished tip,
        // while the true branch only schedules closing.
        MakeCompositeTask("110_zoom_colb_ct", base.AddFindToolTask("110_splinter#5", m_layerCrystal3.gameObject, m_zoneTakeCrystal1), base.AddFindToolTask("110_splinter#6", m_layerCrystal5.gameObject, m_zoneTakeCrystal2), base.AddFindToolTask("110_splinter#7", m_layerCrystal6.gameObject, m_zoneTakeCrystal3), base.AddFindToolTask("110_splinter#8", m_layerCrystal7.gameObject, m_zoneTakeCrystal4), base.AddFindToolTask("110_splinter#9", m_layerCrystal8.gameObject, m_zoneTakeCrystal5), base.AddFindToolTask("110_splinter#10", m_layerCrystal9.gameObject, m_zoneTakeCrystal6)).onComplete += delegate (Task task)
        {
            if (!task.complete)
            {
                GameState.Set("110_all_crystal_picked", value: true);
                // The same ReadyToUse check follows splinter pickups in the cryomachine, fire
                // shield and grid zooms, so the finished tip appears in whichever of those scenes
                // takes a piece while the splinter is ready.
                if (Tools.ReadyToUse("110_splinter"))
                {
                    ShowTip("110_on_crystals_finished");
                }
            }
            else
            {
                DisableAt(1.5f);
            }
        };
    }

    /// <summary>
    /// Once the all-picked flag is present, every finished found-tool screen schedules closing
    /// after 1.5 seconds.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (GameState.Has("110_all_crystal_picked"))
        {
            DisableAt(1.5f);
        }
    }
}
