/*
 * Drives the mine-entrance location: it wires the zooms, exits and rocket minigame, then runs a
 * two-step puzzle. The player mounts the rocket on the trolley and lights it with matches, and
 * only then does the way into the mine open. Awake gives every layer and zone a starting state,
 * and Start registers the tool tasks. ValidateLayers then recomputes visibility from GameState
 * flags and inventory, at start and whenever a zoom closes, so progress made inside zooms shows up
 * here.
 */
using System;
using UnityEngine;

public class Scene_112_mine_entrance : QuestScene {

    const string LVL_113_MINE = "113_mine";
    const string LVL_103_CATACOMB = "103_catacomb";

    //zooms
    const string LVL_Z_TROLLEY = "112_zoom_trolley";
    const string LVL_Z_EXTINGUISHER = "112_zoom_extinguisher";
    const string LVL_Z_SAFE = "112_zoom_safe";
    const string LVL_MG_ROCKET = "112_mg_rocket";

    //gamestate
    const string GS_ON_COMPLETE = "112_code_complete";
    const string GS_ROCKET_PART_2_ALREADY_HAVE = "112_zoom_safe_rocket_part_already_have";
    const string GS_NIPPERS_ALDEDY_BEAN_USED_ON_LOCATION_112 = "112_nippers_already_bean_used";

    //tools
    const string T_ROCKET_PART = "112_rocket_parts";
    const string T_GUNPOWDER = "104_gunpowder";
    const string T_MATCHES = "102_matches";
    const string T_ROCKET = "112_rocket";
    const string T_NIPPERS = "113_nippers";
    const string T_EXTINGUISHER = "112_extinguisher";
    const string T_TNT = "112_tnt";
    const string T_SHOVEL = "108_shovel";

    // tips
    const string TIP_ROCKET = "112_click_on_trolley_if_trolley_zoom_disabled";
    const string TIP_MATCHES = "112_maches";
    const string TIP_GATE = "112_click_on_gate";
    const string TIP_GATE_OPENED = "112_on_gate_opened";
    const string TIP_ON_ROCKET_PLACE = "112_zoom_03_click_on_rocket_target_place";

    //sound
    const string S_MAIN_IDLE = "112/112_main_idle";
    const string S_MAIN_TROLLEY_RUN = "112/112_main_trolley_run";

    /// <summary>
    /// Clickable zones; several start hidden and are shown only by the tool tasks or by
    /// ValidateLayers.
    /// </summary>
    [SerializeField] ActiveZone m_portalBack;
    [SerializeField] ActiveZone m_portalMine;
    [SerializeField] ActiveZone m_zoneApplyMatches;
    [SerializeField] ActiveZone m_zoneApplyRocket;
    [SerializeField] ActiveZone m_zoneMgRocket;
    [SerializeField] ActiveZone m_zoneTipGate;
    [SerializeField] ActiveZone m_zoneTipOnTrolley;
    [SerializeField] ActiveZone m_zoneZoomExtinguisher;
    [SerializeField] ActiveZone m_zoneZoomSafe;
    [SerializeField] ActiveZone m_zoneZoomTrolley;

    /// <summary>
    /// Layers showing the rocket mounted on the trolley; hidden until the rocket tool is applied.
    /// </summary>
    [SerializeField] CompositionElement[] m_layersRocketOnTrolley;
    [SerializeField] Sprite m_layerDetailInSafe;
    [SerializeField] Sprite m_layerExtinguisher;
    [SerializeField] Sprite m_layerFireExtinguisherGridPart;
    [SerializeField] Sprite m_layerRocketPartOnSafe;
    [SerializeField] Sprite m_layerRocketParts;
    [SerializeField] Sprite m_layerRoketComplete;
    [SerializeField] Sprite m_layerRoketTube;
    [SerializeField] Sprite m_layerSafeDoorOpened;

    [SerializeField] CompositionSequence m_animMouse;
    [SerializeField] CompositionSequence m_animRocket;
    
    public override void Awake()
    {
        base.Awake(); 
        CreateZoomLink(m_zoneZoomTrolley, LVL_Z_TROLLEY);
        CreateZoomLink(m_zoneZoomExtinguisher, LVL_Z_EXTINGUISHER);
        CreateZoomLink(m_zoneZoomSafe, LVL_Z_SAFE);
        CreateLevelLink(m_portalBack, LVL_103_CATACOMB, Cursor.Type.MoveDown, true);
        CreateLevelLink(m_portalMine, LVL_113_MINE, Cursor.Type.MoveUp);        
        CreateMGLink(m_zoneMgRocket, LVL_MG_ROCKET, Cursor.Type.Zoom);
        // The mine portal stays hidden until the rocket has been launched, so the mine can't be
        // entered early.
        m_zoneApplyRocket.Hide();
        m_portalMine.Hide();

        m_zoneApplyMatches.Hide();
        m_animMouse.StopAndHide();

        // The mouse animation starts after a random delay of 1 to 20 seconds instead of at load.
        m_animMouse.AddTimer(Randomizer.Float(1, 20), (Timer t) =>
        {
            m_animMouse.ShowAndPlay();
        });

        m_animRocket.Stop();

        foreach(var v in m_layersRocketOnTrolley)
        {
            v.Hide();
        }

        // Default look for a fresh visit; ValidateLayers in Start overrides most of these from
        // saved flags and inventory.
        m_layerDetailInSafe.Hide();
        m_layerExtinguisher.Show();
        m_layerFireExtinguisherGridPart.Show();
        m_layerRocketPartOnSafe.Show();
        m_layerRocketParts.Show();
        m_layerRoketComplete.Hide();
        m_layerRoketTube.Show();
        m_layerSafeDoorOpened.Hide();    
    }

    public override void Start()
    {
        base.Start();                
        AudioSystem.PlayInternoise(S_MAIN_IDLE);
        AudioSystem.StopMusic();
        ShowTipOnClick(m_zoneTipGate, TIP_GATE);
        ShowTipOnClick(m_zoneTipOnTrolley, TIP_ROCKET);

        // Applying the rocket mounts it on the trolley and reveals the matches zone, which makes
        // the matches task the next step. The sound plays only when task.complete is false; the
        // other branch restores the same layout silently.
        AddApplyToolTask(T_ROCKET, m_zoneApplyRocket,
            (Task task) => 
            {
                m_zoneTipOnTrolley.Hide();
                m_zoneApplyRocket.Hide();
                foreach(var v in m_layersRocketOnTrolley)
                {
                    v.Show();
                }                
                if (!task.complete)
                {
                    m_zoneApplyMatches.Show();
                    PlaySound("112/112_apply_rocket");
                }
                else
                {
                    m_zoneApplyMatches.Show();
                }
            }, TIP_ON_ROCKET_PLACE);

        // Lighting the rocket. On a fresh completion the portal opens only in the rocket
        // animation's onFinish handler, so the mine can't be entered mid-launch; otherwise the
        // sequence is rewound rather than played.
        AddApplyToolTask(T_MATCHES, m_zoneApplyMatches,
            (Task task) =>
            {
                GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
                m_zoneApplyMatches.Hide();
                if (!task.complete)
                {
                    m_animRocket.onFinish += (CompositionSequence anim) => { m_portalMine.Show(); m_zoneTipGate.Hide(); ShowTip(TIP_GATE_OPENED); };
                    m_animRocket.Play();
                    PlaySound(S_MAIN_TROLLEY_RUN);
                }
                else
                {
                    // Rewinding instead of playing means onFinish never fires here, so the portal
                    // and gate tip are set directly below.
                    m_animRocket.Rewind(false);
                    m_animRocket.Rewind(true);
                    m_portalMine.Show();
                    m_zoneTipGate.Hide();
                }
            }, TIP_MATCHES, true);            
        
        // Brings all layers in line with saved flags and inventory once the scene is set up.
        ValidateLayers();
    }

    /// <summary>
    /// Zooms can set flags or hand out tools, so visibility is recomputed each time one closes.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    /// <summary>
    /// Keeps no state of its own and only reads GameState and Tools, so it can be called any number
    /// of times. Example: once "112_zoom_trolley_disabled" is set and the rocket tool is still
    /// unused, the apply-rocket zone and trolley tip become visible and the tube layer is hidden.
    /// </summary>
    public void ValidateLayers()
    {
        m_zoneMgRocket.visible = !GameState.Has("112_mg_rocket_complete");        
        m_zoneApplyRocket.visible = !Tools.AlreadyBeenUsed(T_ROCKET) && GameState.Has("112_zoom_trolley_disabled");
        m_layerFireExtinguisherGridPart.visible = !GameState.Has(GS_NIPPERS_ALDEDY_BEAN_USED_ON_LOCATION_112);
        m_layerExtinguisher.visible = !Tools.Have(T_EXTINGUISHER);
        // The safe detail shows only after "112_code_complete" is set and until the TNT tool is in
        // inventory.
        m_layerDetailInSafe.visible = !Tools.Have(T_TNT) && GameState.Has(GS_ON_COMPLETE);
        m_layerRocketPartOnSafe.visible = !GameState.Has(GS_ROCKET_PART_2_ALREADY_HAVE);
        // The tube on the trolley appears only after the shovel has been used, and disappears once
        // the trolley zoom is disabled.
        m_layerRoketTube.visible = !GameState.Has("112_zoom_trolley_disabled") && Tools.AlreadyBeenUsed(T_SHOVEL);
        m_layerSafeDoorOpened.visible = GameState.Has(GS_ON_COMPLETE);
        m_zoneTipOnTrolley.visible = GameState.Has("112_zoom_trolley_disabled") && !Tools.AlreadyBeenUsed(T_ROCKET);
    }    
}
