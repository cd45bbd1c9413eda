/*
 * Fire shield zoom holding splinter #2 and the pliers; it closes 1.5 seconds after both are taken,
 * in either order. The crystal is recorded as 110_zoom_fire_shield_crystal_taked, which the
 * laboratory reads for its crystal layer, and the pliers are checked with Tools.Have, which the
 * laboratory also reads for its tongs layer.
 */
using UnityEngine;

public class Scene_110_zoom_fireshield : ZoomSceneRound
{
    public const string GS_CRYSTAL_TAKED = "110_zoom_fire_shield_crystal_taked";

    private const string T_PLIERS = "110_pliers";

    private const string T_CRYSTAL = "110_splinter";

    private const string TIP_CRYSTALS_FINISHED = "110_on_crystals_finished";

    [SerializeField]
    private ActiveZone m_zoneTakeCrystal;

    [SerializeField]
    private ActiveZone m_zoneTakePliers;

    [SerializeField]
    private Sprite m_layerCrystal;

    [SerializeField]
    private Sprite m_layerPliers;

    public override void Start()
    {
        base.Start();
        // In the true branch the zoom closes only when the pliers are also held; in the false
        // branch it sets the flag and may show the all-splinters tip.
        AddFindToolTask("110_splinter#2", m_layerCrystal.gameObject, m_zoneTakeCrystal, delegate (Task task)
        {
            if (task.complete && Tools.Have("110_pliers"))
            {
                DisableAt(1.5f);
            }
            else if (!task.complete)
            {
                GameState.Set("110_zoom_fire_shield_crystal_taked", value: true);
                if (Tools.ReadyToUse("110_splinter"))
                {
                    ShowTip("110_on_crystals_finished");
                }
            }
        });
        AddFindToolTask("110_pliers", m_layerPliers.gameObject, m_zoneTakePliers, delegate (Task task)
        {
            if (task.complete && GameState.Has("110_zoom_fire_shield_crystal_taked"))
            {
                DisableAt(1.5f);
            }
        });
    }

    /// <summary>
    /// Covers the case where both conditions hold only once the second found screen ends.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (GameState.Has("110_zoom_fire_shield_crystal_taked") && Tools.Have("110_pliers"))
        {
            DisableAt(1.5f);
        }
    }
}
