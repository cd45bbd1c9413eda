/*
 * Runs the altar zoom. Applying the crystal ball fades in a light layer and opens the hasp, which
 * reveals the zone for finding the glass sun. Finding the sun closes the zoom after 1.5 seconds.
 * On a first application, the find zone and the pulsing light start only when the hasp animation
 * finishes; for an already complete task they are set straight away and the hasp is rewound.
 */
using UnityEngine;

public class Scene_14_zoom_altar : ZoomSceneWide
{
    private const string T_CRYSTAL_BOLL = "15_crystal_boll";
    private const string T_GLASS_SUN = "14_glass_sun";

    private const string TIP_BALL = "14_zoom_altar_ball";

    private const string S_INSERT_BALL = "14/apply_ball";
    
    [SerializeField]
    ActiveZone m_zoneApplyCrystalBoll, m_zoneFindGlassSun;

    [SerializeField]
    Sprite m_layerCrystalLight, m_layerSun;

    [SerializeField]
    CompositionSequence m_animHaspOpening;

    public override void Awake()
    {
        base.Awake();

        m_zoneFindGlassSun.Hide();
        m_layerCrystalLight.Hide();
        m_animHaspOpening.Stop();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_CRYSTAL_BOLL, m_zoneApplyCrystalBoll, (Task task) =>
        {
            m_layerCrystalLight.ShowAndFadeIn();

            if (!task.complete)
            {
                PlaySound(S_INSERT_BALL);

                m_animHaspOpening.onFinish += (CompositionSequence anim) =>
                {
                    m_zoneFindGlassSun.Show();
                    // The light then keeps pulsing in a ping-pong cycle, driven by both an opacity
                    // changer and a shininess changer.
                    m_layerCrystalLight.gameObject.AddComponent<OpacityChanger>().Change(0.5f, 1.0f, 0, 1, ChangeType.PingPongCycled);
                    m_layerCrystalLight.gameObject.AddComponent<ShininessChanger>().Change(0.5f, 0, 1, ChangeType.PingPongCycled);
                };
                m_animHaspOpening.Play();
            }
            else
            {
                m_zoneFindGlassSun.Show();
                m_animHaspOpening.Rewind();
                m_layerCrystalLight.gameObject.AddComponent<OpacityChanger>().Change(0.5f, 1.0f, 0, 1, ChangeType.PingPongCycled);
                m_layerCrystalLight.gameObject.AddComponent<ShininessChanger>().Change(0.5f, 0, 1, ChangeType.PingPongCycled);
            }

            m_zoneApplyCrystalBoll.Hide();
        },TIP_BALL);

        AddFindToolTask(T_GLASS_SUN, m_layerSun.gameObject, m_zoneFindGlassSun, (Task task) =>
        {
            m_zoneFindGlassSun.Hide();

            // Taking the sun sets 18_planets_ready_to_play, but only if 18_mg_telescope_complete
            // is already set and the ready flag is not.
            if (!GameState.Has("18_planets_ready_to_play") && GameState.Has("18_mg_telescope_complete"))
                GameState.Set("18_planets_ready_to_play", true);

            if (task.complete)
                DisableAt(1.5f);
        });
    }

    /// <summary>
    /// Also closes the zoom once the glass-sun pickup finishes, alongside the complete branch of
    /// the find task.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_GLASS_SUN)
            DisableAt(1.5f);
    }
}
