/*
 * Applies the gears in the gear close-up and then calls DisableAt. How the animation ends depends
 * on whether the main scene has already started the correct water. Once this zoom closes,
 * Scene_108_elevator reruns ValidateLayers, which picks up the used gears.
 */
using UnityEngine;

public class Scene_108_zoom_gear : ZoomSceneWide {
    const string T_GEARS = "105_gears";

    const string TIP_GEARS = "108_zoom_01_click_on_gear_target_place";

    const string GS_108_WATER_NORMAL_ALREADY_STARDED = "108_water_normal_already_started";

    const string S_GEAR_APPLY_GEAR = "108/108_zoom_gear_apply_gear";

    [SerializeField]
    ActiveZone m_zoneApplyGears;
    [SerializeField]
    CompositionSequence m_animApplyingGear;

    public override void Awake() {
        base.Awake();
        m_animApplyingGear.Stop();
    }

    public override void Start() {
        base.Start();

        AddApplyToolTask(T_GEARS, m_zoneApplyGears, task => {
            m_zoneApplyGears.Hide();
            if (!task.complete)
            {
                if (GameState.Has(GS_108_WATER_NORMAL_ALREADY_STARDED))
                {
                    // Water already running: the full animation plays, and DisableAt is set 1.5 s
                    // past its length.
                    DisableAt(m_animApplyingGear.duration + 1.5f);
                    m_animApplyingGear.Play();
                    PlaySound(S_GEAR_APPLY_GEAR, false);
                }
                else
                {
                    // Water not running: DisableAt is set 0.3 s past the length and the animation
                    // is stopped 1.2 s before its end; with a 4 s animation it stops at 2.8 s and
                    // DisableAt is at 4.3 s.
                    DisableAt(m_animApplyingGear.duration + 0.3f);
                    m_animApplyingGear.Play();
                    PlaySound(S_GEAR_APPLY_GEAR, false);
                    m_animApplyingGear.AddTimer(m_animApplyingGear.duration - 1.2f, t => { m_animApplyingGear.Stop(); });
                }
            }
            else
            {
                m_animApplyingGear.Rewind(true);
                DisableAt(1.5f);
            }
        }, TIP_GEARS);
    }
}
