/*
 * Drives the main laboratory room: Awake wires a back exit to the hall and eight zoom links, and
 * ValidateLayers redraws the room from GameState flags and inventory checks. Several of those
 * flags are written by the zoom scenes; for example, the discharger lever sets 110_dischanger_run
 * and the colb zoom sets 110_all_crystal_picked. ValidateLayers therefore runs in Start and again
 * each time a zoom closes, so the room picks up what the zoom changed. It also plays the crystal
 * breaking sequence once 110_zoom_discharger_disabled is present.
 */
using UnityEngine;

public class Scene_110_laboratory : QuestScene
{
    private const string GS_ALL_CRYSTALS_PICKED = "110_all_crystal_picked";

    private const string GS_TIP_CRYSTAL_ALREADY_CREATED = "110_crystal_already_created";

    private const string LVL_109_HALL = "109_hall";

    private const string LVL_Z_COLB = "110_zoom_colb";

    private const string LVL_Z_CRYOMASHINE = "110_zoom_cryomashine";

    private const string LVL_Z_DISCHANGER = "110_zoom_discharger";

    private const string LVL_Z_FIRESHIELD = "110_zoom_fireshield";

    private const string LVL_Z_GRID = "110_zoom_grid";

    private const string LVL_Z_HEADS = "110_zoom_heads";

    private const string LVL_Z_HOLE = "110_zoom_hole";

    private const string LVL_Z_POWERBOX = "110_zoom_powerbox";

    private const string TIP_CRYSTAL = "110_click_on_crystal_parts";

    private const string TIP_CRYSTAL_ALREADY_CREATED = "110_on_crystal_parts_created";

    private const string T_FULL_BALLOON = "110_full_balloon";

    private const string T_BALLOON = "109_balloon";

    private const string T_PLIERS = "110_pliers";

    private const string S_MAIN_INTERNOISE = "110/110_main_internoise";

    private const string S_CRYSTAL = "110/110_main_crystall";

    [SerializeField]
    private ActiveZone m_portalBack;

    [SerializeField]
    private ActiveZone m_zoneTipCrystal;

    [SerializeField]
    private ActiveZone m_zoneZoomColb;

    [SerializeField]
    private ActiveZone m_zoneZoomCryomashine;

    [SerializeField]
    private ActiveZone m_zoneZoomDischarger;

    [SerializeField]
    private ActiveZone m_zoneZoomFireshield;

    [SerializeField]
    private ActiveZone m_zoneZoomGrid;

    [SerializeField]
    private ActiveZone m_zoneZoomHelms;

    [SerializeField]
    private ActiveZone m_zoneZoomHole;

    [SerializeField]
    private ActiveZone m_zoneZoomPowerbox;

    [SerializeField]
    private Sprite m_layerBalloon;

    [SerializeField]
    private Sprite m_layerCrystal;

    [SerializeField]
    private Sprite m_layerCrystal2;

    [SerializeField]
    private Sprite m_layerTongs;

    [SerializeField]
    private Sprite m_layerZoom02Light;

    [SerializeField]
    private Sprite m_layerZoom31;

    [SerializeField]
    private Sprite m_layerZoom32;

    [SerializeField]
    private Sprite m_layerZoomCrystal;

    /// <summary>
    /// Crystal breaking sequence; it is stopped and hidden in Awake and played only by the branch
    /// of ValidateLayers where SetIfNot on 110_crystal_already_created returns true.
    /// </summary>
    [SerializeField]
    private CompositionSequence m_animCrystalBreaking;

    public override void Awake()
    {
        base.Awake();
        scrolled = true;
        CreateLevelLink(m_portalBack, LVL_109_HALL, Cursor.Type.MoveDown);
        CreateZoomLink(m_zoneZoomColb, LVL_Z_COLB);
        CreateZoomLink(m_zoneZoomCryomashine, LVL_Z_CRYOMASHINE);
        CreateZoomLink(m_zoneZoomDischarger, LVL_Z_DISCHANGER);
        CreateZoomLink(m_zoneZoomFireshield, LVL_Z_FIRESHIELD);
        CreateZoomLink(m_zoneZoomGrid, LVL_Z_GRID);
        CreateZoomLink(m_zoneZoomHelms, LVL_Z_HEADS);
        CreateZoomLink(m_zoneZoomHole, LVL_Z_HOLE);
        CreateZoomLink(m_zoneZoomPowerbox, LVL_Z_POWERBOX);
        // The colb zoom link starts hidden because ValidateLayers only ever shows it, and only
        // when the discharger has run while 110_all_crystal_picked is still unset. Once shown, it
        // stays visible for the rest of this scene instance.
        m_zoneZoomColb.Hide();
        m_animCrystalBreaking.StopAndHide();
    }

    public override void Start()
    {
        base.Start();
        AudioSystem.PlayInternoise("110/110_main_internoise");
        AudioSystem.PlayMusic("episode_4");
        ShowTipOnClick(m_zoneTipCrystal, "110_click_on_crystal_parts");
        // Applies saved progress to the room on entry; OnZoomClose repeats this because the zooms
        // change the same flags and tools.
        ValidateLayers();
    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    /// <summary>
    /// Recomputes every layer from current state rather than tracking changes, so repeated calls
    /// give the same result for the same state, apart from the crystal sequence guarded by
    /// SetIfNot.
    /// </summary>
    private void ValidateLayers()
    {
        if (GameState.Has("110_dischanger_run") && !GameState.Has("110_all_crystal_picked"))
        {
            m_zoneZoomColb.Show();
        }
        // The crystal tip zone stays clickable until the discharger zoom's disabled flag appears.
        m_zoneTipCrystal.visible = !GameState.Has("110_zoom_discharger_disabled");
        if (GameState.Has("110_zoom_discharger_disabled"))
        {
            // When SetIfNot returns true, the tip, the breaking animation and its sound play, and
            // the added handler hides the animation when it ends; otherwise the animation is only
            // hidden.
            if (GameState.SetIfNot("110_crystal_already_created"))
            {
                ShowTip("110_on_crystal_parts_created");
                m_animCrystalBreaking.onFinish += delegate
                {
                    m_animCrystalBreaking.Hide();
                };
                m_animCrystalBreaking.ShowAndPlay();
                PlaySound("110/110_main_crystall");
            }
            else
            {
                m_animCrystalBreaking.Hide();
            }
        }
        // Example: 109_balloon has already been used but 110_full_balloon is not held, so the
        // balloon shows; once the full balloon is held it hides.
        m_layerBalloon.visible = Tools.AlreadyBeenUsed("109_balloon") && !Tools.Have("110_full_balloon");
        m_layerCrystal2.visible = !GameState.Has("110_dischanger_run");
        m_layerTongs.visible = !Tools.Have("110_pliers");
        m_layerZoom02Light.visible = GameState.Has("110_dischanger_run");
        m_layerZoom31.visible = GameState.Has("110_zoom_grid_grid_opened");
        m_layerZoom32.visible = GameState.Has("110_zoom_grid_grid_opened");
        // Example: the discharger has run and the colb zoom is not disabled, so the zoomed crystal
        // shows; either flag changing hides it. m_layerCrystal2 and m_layerZoom02Light are always
        // opposite, as both follow the run flag.
        m_layerZoomCrystal.visible = (GameState.Has("110_dischanger_run") && !GameState.Has("110_zoom_colb_disabled"));
        m_layerCrystal.visible = !GameState.Has("110_zoom_fire_shield_crystal_taked");
    }
}
