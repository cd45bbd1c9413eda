/*
 * A quest scene that, in Awake, registers a link back to the entrance tree and four zoom links,
 * and hides layers that depend on progress. Start fades in the clouds, starts music, adds a
 * journal page and wires the character zone to a first and a repeat dialog. ValidateLayers runs at
 * the end of Start and after each zoom closes. It derives layer and zone visibility from GameState
 * flags and tool usage, shows one-time tips, and loads the next level once both completion flags
 * are present.
 */
using System;
using UnityEngine;

public class Scene_25_pond_in_the_roots : QuestScene
{
    private const string GS_TOM_FIRS_TALK               = "25_tom_first_talk"; 
    private const string GS_HOLE_COMPLETE               = "25_zoom_hole_complete";
    private const string GS_BOX_OPEN                    = "25_box_open";
    private const string GS_POWER_BOX_APPLAYED          = "25_powerbox_applayed";
    private const string GS_TOM_FREE                    = "13_tom_free";
    private const string GS_DOOR_OPENED                 = "25_door_to_cabin_opened";

    private const string LVL_22_ENTRACE_TREE            = "22_entrance_tree";
    private const string LVL_Z_HOLE                     = "25_zoom_hole";

    private const string T_MACHETE                      = "22_machete";
    private const string T_FUZZIES                      = "19_fuzzies";
    private const string T_FLOWER                       = "19_flower";
    private const string T_POWER_BOX                    = "13_power_box";
    private const string T_EMBLEM                       = "11_emblem";

    private const string LVL_Z_CABIN                    = "25_zoom_cabin";
    private const string LVL_Z_CONTAINER                = "25_zoom_container";
    private const string LVL_Z_DOOR                     = "25_zoom_door";

    private const string D_TOM_1                        = "25_tom_1";
    /// <summary>
    /// Passed to PlayMovie as the dialog movie's duration.
    /// </summary>
    private const float DT_TOM_1                        = 16f;
    private const string DV_TOM_1                       = "25/25_tom_1_voice";

    private const string D_TOM_2                        = "25_tom_2";
    private const float DT_TOM_2                        = 7f;
    private const string DV_TOM_2                       = "25/25_tom_2_voice";

    private const string TIP_LIANS                      = "25_lians";
    private const string TIP_FLOWERS                    = "25_fuzzies";
    private const string TIP_FUSSIES                    = "25_flowers";

    private const string S_REMOVE_LIANS                 = "25/remove_lians";
    
    #region clas fields
    [SerializeField] ActiveZone m_portalBack;           // for go back to 22
    [SerializeField] ActiveZone m_zoneZoomBaloon;
    [SerializeField] ActiveZone m_zoneZoomCabin;        // for open zoom cabin
    [SerializeField] ActiveZone m_zoneZoomDoor;
    [SerializeField] ActiveZone m_zoneApplyMachete;
    [SerializeField] ActiveZone m_zoneTom;
    [SerializeField] ActiveZone m_zoneZoomHole;

    [SerializeField] Sprite m_layerMachete;
    [SerializeField] Sprite m_layerBoxDoorOpen;
    [SerializeField] Sprite m_layerColb;
    [SerializeField] Sprite m_layerColbEmpty;
    [SerializeField] Sprite m_layerLights;
    [SerializeField] Sprite m_layerDoor;
    [SerializeField] Sprite m_layerGreenLight;
    [SerializeField] Sprite m_layerKey;
    [SerializeField] Sprite m_layerRedLight;

    [SerializeField] CompositionSequence m_animationMachte;
    [SerializeField] CompositionSequence m_animationTomIdle;
    [SerializeField] CompositionSequence m_animationDoorOpening;
    [SerializeField] CompositionSequence m_animOpenDoors;
    
    [SerializeField] CompositionSequence m_animationClouds;

    [SerializeField] DreamscopeRegion m_regionDreamscopeBattery;
    [SerializeField] DreamscopeRegion m_regionDreamscopeShip;

    #endregion


    public override void Awake()
    {
        base.Awake();

        // Same target as the back portal below.
        m_returnLocationID = LVL_22_ENTRACE_TREE;

        CreateLevelLink(m_portalBack, LVL_22_ENTRACE_TREE, Cursor.Type.MoveDown);
        
        CreateZoomLink(m_zoneZoomCabin  , LVL_Z_CABIN);
        CreateZoomLink(m_zoneZoomBaloon , LVL_Z_CONTAINER);
        CreateZoomLink(m_zoneZoomHole   , LVL_Z_HOLE);
        CreateZoomLink(m_zoneZoomDoor   , LVL_Z_DOOR);

        m_layerMachete.Hide();
        m_animationMachte.Stop();

        m_zoneZoomBaloon.Hide();

        m_layerBoxDoorOpen.Hide();
        m_layerColb.Hide();
        m_layerLights.Hide();

        m_animationDoorOpening.StopAndHide();

        m_animationClouds.Stop();

        // The character zone and idle animation stay hidden until GS_TOM_FREE has been set.
        if (!GameState.Has(GS_TOM_FREE))
        {
            m_zoneTom.Hide();
            m_animationTomIdle.StopAndHide();
        }

        // Shown later only by the door animation's finish handler or by the emblem branch of
        // ValidateLayers.
        m_zoneZoomCabin.Hide();
    }
    public override void Start()
    {
        base.Start();

        // The clouds start nearly transparent, then fade in and play after half a second.
        m_animationClouds.opacity = 0.1f;
        AddTimer(0.5f, (Timer timer) =>
        {
            m_animationClouds.FadeIn();
            m_animationClouds.Play();
        });

        AudioSystem.PlayMusic("episode_3");
        PlaySound("25/internoise", false);

        Profiles.current.journal.AddPage("Chapter_03/Story_03_21");

        // The hint is tied to the "25_tom_ready_to_talk" key, which the first-talk branch below
        // sets to false.
        GlobalHint.RegisterMiniQuestInfo(base.name, m_zoneTom.name, "25_tom_ready_to_talk", true);

        m_zoneApplyMachete.Hide();
        m_animationMachte.StopAndHide();

        // Clicks only play the second dialog once the first-talk flag exists; the trigger task
        // below handles the first conversation.
        m_zoneTom.onMouseClick += (MouseResponder responder) =>
        {
            if (GameState.Has(GS_TOM_FIRS_TALK))
            {
                CreateDialogInScene(D_TOM_2, D_TOM_2, DV_TOM_2, DT_TOM_2);
            }
        };


        // On the first trigger, the hint flag is cleared, a journal page is added, the first-talk
        // flag is set and the first dialog plays. When it ends, the door animation plays and its
        // finish reveals the open box, the empty flask and the balloon zoom. When the task is
        // already complete, those three are shown directly with no dialog or animation.
        AddTriggerTask(m_zoneTom, (Task task) =>
        {
            if (!task.complete)
            {
                GameState.Set("25_tom_ready_to_talk", false);
                Profiles.current.journal.AddPage("Chapter_03/Story_03_27");

                GameState.Set(GS_TOM_FIRS_TALK, true);

                CreateDialogInScene(D_TOM_1, D_TOM_1, DV_TOM_1, DT_TOM_1, () =>
                {
                    m_animationDoorOpening.ShowAndPlay();
                    m_animationDoorOpening.onFinish += (sequence) =>
                    {
                        m_animationDoorOpening.StopAndHide();
                        m_layerBoxDoorOpen.Show();
                        m_layerColbEmpty.Show();
                        m_zoneZoomBaloon.Show();
                    };
                });


            }
            else
            {
                m_layerBoxDoorOpen.Show();
                m_layerColbEmpty.Show();
                m_zoneZoomBaloon.Show();
            }

        }, Cursor.Type.Zoom);

        ValidateLayers();
    }

    /// <summary>
    /// A zoom can change GameState or tool usage, so the layers are re-derived each time one
    /// closes.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    private void ValidateLayers()
    {
        // The tip is shown only when SetIfNot reports that it set the flag.
        if (GameState.SetIfNot("25_first_visit", true))
        {
            ShowTip("25_first_visit");
        }
        // A second one-time tip, shown only after GS_TOM_FREE is set.
        if (!GameState.Has("25_first_visit_after_broken_lumberjack") && GameState.Has(GS_TOM_FREE))
        {
            GameState.Set("25_first_visit_after_broken_lumberjack", true);
            ShowTip("25_first_visit_after_broken_lumberjack");
        }

        // Until GS_TOM_FREE, both dreamscope regions are hidden. After it, the ship region shows
        // once the power box tool has been used, otherwise the battery region shows.
        if (!GameState.Has(GS_TOM_FREE))
        {
            m_regionDreamscopeBattery.Hide();
            m_regionDreamscopeShip.Hide();
        }
        else if(Tools.AlreadyBeenUsed(T_POWER_BOX))
        {
            m_regionDreamscopeShip.Show();
            m_regionDreamscopeBattery.Hide();
        }
        else
        {
            m_regionDreamscopeShip.Hide();
            m_regionDreamscopeBattery.Show();
        }

        // Reaching both flags loads "26_wreckage" immediately, either during Start or on any zoom
        // close.
        if (GameState.Has(GS_POWER_BOX_APPLAYED))
        {
            m_layerColb.Show();
            m_layerLights.Show();
            
            if (GameState.Has(GS_HOLE_COMPLETE))
            {
                App.LoadLevel("26_wreckage");
            }
        }

        // The empty flask shows only after the first talk and before the container zoom's
        // power-box-removed flag is set.
        m_layerColbEmpty.visible = !GameState.Has("25_zoom_container_power_box_removed") && GameState.Has(GS_TOM_FIRS_TALK);
        // Emblem use swaps the door and red light for the key and green light, so exactly one of
        // each pair is visible.
        m_layerDoor.visible = !Tools.AlreadyBeenUsed(T_EMBLEM);
        m_layerKey.visible = Tools.AlreadyBeenUsed(T_EMBLEM);
        m_layerGreenLight.visible = Tools.AlreadyBeenUsed(T_EMBLEM);
        m_layerRedLight.visible = !Tools.AlreadyBeenUsed(T_EMBLEM);
        if (Tools.AlreadyBeenUsed(T_EMBLEM))
        {
            // On the first run after the emblem is used, the door animation plays and the cabin
            // zoom appears when it finishes. On later runs the animation is shown and rewound
            // instead of played, and the cabin zone's visibility follows the emblem and the
            // "25_zoom_cabin_disabled" flag.
            if (GameState.SetIfNot(GS_DOOR_OPENED, true))
            {
                m_animOpenDoors.onFinish += (anim)=>
                {
                    m_zoneZoomCabin.Show();
                };
                m_animOpenDoors.ShowAndPlay();
            }
            else
            {
                m_animOpenDoors.Show();
                m_animOpenDoors.Rewind(false);
                m_animOpenDoors.Rewind(true);
                m_zoneZoomCabin.visible = Tools.AlreadyBeenUsed(T_EMBLEM) && !GameState.Has("25_zoom_cabin_disabled");
            }
        }
    }

    /// <summary>
    /// The voice starts before the movie, and the subtitles file name is dialogName plus ".srt",
    /// for example "25_tom_1.srt". When the movie finishes, the optional callback runs first and
    /// then the voice is stopped.
    /// </summary>
    private void CreateDialogInScene(string movieName, string dialogName, string voice, float duration, Action onFinish = null)
    {
        PlayVoice(voice);

        Movie movie = PlayMovie(movieName, duration, dialogName + ".srt");
        movie.onFinish += () =>
        {
            if (onFinish != null) onFinish();
            StopSound(voice);
        };
    }
}
