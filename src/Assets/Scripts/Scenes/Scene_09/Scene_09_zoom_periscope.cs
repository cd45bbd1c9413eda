/*
 * Shows a zoomed periscope that must be hooked and then raised by dragging either handle. While
 * dragging, the periscope follows the pointer's y inside an open range. On release, if the hook is
 * applied and the periscope is above 830, it locks raised, sets GS_PERISCOPE_UP and reveals the
 * horn zone and the coordinates zoom link. Otherwise it drops back to 645 and shows a tip. The
 * horn zone is a find-tool task for the boar fang, and once the right sky flag exists, finding
 * tools or closing a child zoom leads to DisableAt(1.5f).
 */
using UnityEngine;
using System;

public class Scene_09_zoom_periscope : ZoomSceneTall
{
    private const string GS_HOOK_APPLAYED           = "09_hook_applayed";
    private const string GS_PERISCOPE_UP            = "09_periscope_up";

    private const string LVL_Z_COORDINATES          = "09_zoom_coordinates";

    private const string TIP_HOOK                   = "09_hook";
    private const string TIP_PERISCOPE              = "09_zoom_periscope";

    private const string T_HOOK                     = "08_hook";
    private const string T_FANG_BOAR                = "09_fang_boar";

    /// <summary>
    /// Open range the dragged periscope may move within, and outside it the last position is kept.
    /// </summary>
    private const float PERISCOPE_DOWN_MIN          = 645;
    private const float PERISCOPE_UP_MAX            = 950;

    private const float PERISCOPE_Z_POSITION        = -120;
    /// <summary>
    /// Release threshold and resting height of the raised periscope.
    /// </summary>
    private const float PERISCOPE_UP_Y_POSITION     = 830;
    private const float TIME_TO_RUN_DOWN            = 0.2f;

    private const float PERISOCPE_Z_POSITION_AFTER_DOWN = -1101;
    private const float PERISOCPE_Z_POSITION_ON_UP_START = -101;
    //-----------------------------
    [SerializeField] private ActiveZone             m_zoneHook;
    [SerializeField] private ActiveZone             m_zoneHorn;
    [SerializeField] private ActiveZone             m_zoomCoordinates;
    [SerializeField] private ActiveZone             m_zoneLeftHandle;
    [SerializeField] private ActiveZone             m_zoneRightHandle;

    [SerializeField] private Sprite                 m_layerPeriscopeDown;
    [SerializeField] private Sprite                 m_layerHook;
    [SerializeField] private Sprite                 m_layerHorn;
    //------------------------------
    public Scene_09_zoom_periscope():base()
    {
    }

    //  Awake is called when the script instance is being loaded.
    public override void Awake()
    {
        base.Awake();

        // The coordinates link stays hidden until the periscope is raised.
        CreateZoomLink(m_zoomCoordinates, LVL_Z_COORDINATES);
        m_layerHook.Hide();
        m_zoneHorn.Hide();
        m_zoomCoordinates.Hide();

        m_zoneLeftHandle.cursor = Cursor.Type.HandAnimated;
        m_zoneRightHandle.cursor = Cursor.Type.HandAnimated;
    }

    //  Use this for initialization
    override public void Start()
    {
        base.Start();

        GlobalHint.RegisterMiniQuestInfo(name, m_zoneLeftHandle.name, GS_PERISCOPE_UP);

        m_zoneHook.onMouseClick += (a) =>
        {
            if (GenericPanel<InventoryPanel>.instance.activeTool == null)
            {
                ShowTip(TIP_HOOK);
            }
        };
        // Applying the hook always shows it, but the sound and GS_HOOK_APPLAYED happen only when
        // the task is not yet complete.
        AddApplyToolTask(T_HOOK, m_zoneHook, (task) =>
        {
            m_layerHook.Show();
            m_zoneHook.Hide();
            if (!task.complete)
            {
                PlaySound("09/apply_hook");
                GameState.Set(GS_HOOK_APPLAYED, true);
            }
        }, false);

        // Restores the raised state: the handles are removed, the horn and coordinates link are
        // shown, and the periscope is placed at y = 830.
        if ( GameState.Has(GS_PERISCOPE_UP) )
        {
            m_zoneLeftHandle.Hide();
            m_zoneRightHandle.Hide();
            m_zoneHorn.Show();
            m_zoomCoordinates.Show();
            m_layerPeriscopeDown.globalPos = new Vector3(m_layerPeriscopeDown.transform.localPosition.x, PERISCOPE_UP_Y_POSITION, PERISOCPE_Z_POSITION_ON_UP_START);
        }

        // Finding the fang in the horn calls DisableAt(1.5f) only if the right coordinates sky has
        // also been taken.
        AddFindToolTask(T_FANG_BOAR, m_layerHorn.gameObject, m_zoneHorn, (task) =>
        {
            m_zoneHorn.Hide();
            if ( task.complete && GameState.Has("09_sky_take_right"))
            {
                DisableAt(1.5f);
            }
        });

        // Both handles start the same drag.
        m_zoneLeftHandle.onMouseDown = MovePeriscope;
        m_zoneRightHandle.onMouseDown = MovePeriscope;
        
        // Runs at start and again whenever a child zoom closes, so coming back from the
        // coordinates zoom can hide its link and, with the fang held, close this one.
        ValidateLayers();
    }

    override public void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    void ValidateLayers()
    {
        if(GameState.Has("09_sky_take_right"))
        {
            m_zoomCoordinates.Hide();
            if(Tools.Have(T_FANG_BOAR))
            {
                DisableAt(1.5f);
            }
        }
    }

    override protected void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        // After any tool is found, the zoom closes if the right sky has been taken.
        if ( GameState.Has("09_sky_take_right") )
        {
            DisableAt(1.5f);
        }
    }

    private void MovePeriscope(MouseResponder responder) 
    {
        AudioItem sound = null;
        // TrackMouse takes a move callback and a release callback, and the sound variable is
        // shared by both through the closure.
        App.TrackMouse((onTrack) =>
        {
            if (onTrack.y > PERISCOPE_DOWN_MIN && onTrack.y < PERISCOPE_UP_MAX)
            {
                // The raise sound starts only if none is playing and the pointer is more than 10
                // units from the periscope's y, and onFinish clears it so it can start again.
                if(sound == null)
                {
                    if(Mathf.Abs(m_layerPeriscopeDown.transform.localPosition.y - onTrack.y) > 10)
                    { 
                        sound = PlaySound("09/periscope_up");
                        sound.onFinish += (item) => { sound = null; };
                    }
                }
                // While dragging, the periscope follows the pointer's y at z = −120.
                m_layerPeriscopeDown.transform.localPosition = new Vector3(m_layerPeriscopeDown.transform.localPosition.x,
                    onTrack.y, PERISCOPE_Z_POSITION);
            }
        },
        (onFinish) =>
        {
            StopSound("09/periscope_up");
            PlaySound("09/perisocpe_down_2");
            // Without the hook the periscope always falls back. With it, a release above 830, such
            // as 900, glides to 830 in 0.2 s and sets GS_PERISCOPE_UP. A release at 800 drops to
            // 645 and shows the tip.
            if ( GameState.Has(GS_HOOK_APPLAYED))
            {
                if (m_layerPeriscopeDown.transform.localPosition.y > PERISCOPE_UP_Y_POSITION)
                {
                    m_layerPeriscopeDown.RunAction(Actions.MoveTo.Create(TIME_TO_RUN_DOWN, new Vector3(m_layerPeriscopeDown.transform.localPosition.x,
                        PERISCOPE_UP_Y_POSITION, PERISOCPE_Z_POSITION_AFTER_DOWN)));
                    GameState.Set(GS_PERISCOPE_UP, true);
                    m_zoneLeftHandle.Hide();
                    m_zoneRightHandle.Hide();
                    m_zoneHorn.Show();
                    m_zoomCoordinates.Show();
                }
                else
                {
                    m_layerPeriscopeDown.RunAction(Actions.MoveTo.Create(TIME_TO_RUN_DOWN, new Vector3(m_layerPeriscopeDown.transform.localPosition.x,
                        PERISCOPE_DOWN_MIN, PERISOCPE_Z_POSITION_AFTER_DOWN)));
                    ShowTip(TIP_PERISCOPE);
                }
            }
            else
            {
                m_layerPeriscopeDown.RunAction(Actions.MoveTo.Create(TIME_TO_RUN_DOWN, new Vector3(m_layerPeriscopeDown.transform.localPosition.x,
                        PERISCOPE_DOWN_MIN, PERISOCPE_Z_POSITION_AFTER_DOWN)));
                ShowTip(TIP_PERISCOPE);
            }


        });
    }
}
