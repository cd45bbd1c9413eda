/*
 * Runs the door zoom that holds the machine switch. Applying the arrow opens the door and reveals
 * both the acid pickup and the switch zone. The switch state is a GameState flag exposed through
 * the static IsEnabled, which the main tower scene reads when this zoom closes. Enable sets the
 * flag and closes the zoom after the lever animation, so the main scene then runs its machine
 * check. Awake always calls Disable, so every time the zoom wakes the switch is turned off; if it
 * was on, a gear-fail tip follows.
 */
using System;
using UnityEngine;

public class Scene_106_zoom_door : ZoomSceneWide
{
    private const string T_ACID = "106_acid";
    private const string T_ARROW = "105_arrow";
    private const string T_BALL = "106_ball";
    private const string T_SPRING = "106_spring";

    private const string TIP_ARROW = "106_zoom_03_click_on_the_door";
    private const string TIP_ON_LEAVER = "none";
    private const string TIP_GEAR = "106_on_gear_fail_trying";

    private const string GS_106_SWITCHER_ON = "106_zoom_door_switch_on";
    private const string GS_106_SWITCHER_OFF = "106_zoom_door_switch_off";

    private const float TIME_TO_CLOSE = 0.5f;

    private const string S_DOOR_HANDLE = "106/106_zoom_door_handle";
    private const string S_DOOR_OPEN_DOORS = "106/106_zoom_door_open_doors";

    [SerializeField]
    private ActiveZone m_zoneApplyArrow;
    [SerializeField]
    private ActiveZone m_zoneFindAcid;
    [SerializeField]
    private Sprite m_layerAcid;
    [SerializeField]
    private Sprite m_layerActivLampLeft;
    [SerializeField]
    private Sprite m_layerActivLampRight;
    [SerializeField]
    private Sprite m_layerDarkLampLeft;
    [SerializeField]
    private Sprite m_layerDarkLampRight;
    [SerializeField]
    private ActiveZone m_zoneTriggerSwitcher;
    [SerializeField]
    private ActiveZone m_zoneTipOnLeaver;
    [SerializeField]
    private CompositionSequence m_animOpenDoor;
    [SerializeField]
    private CompositionSequence m_animSwitcherOn;

    public override void Awake()
    {
        base.Awake();
        m_zoneFindAcid.Hide();
        m_zoneTriggerSwitcher.Hide();
        m_zoneTipOnLeaver.Hide();
        m_animOpenDoor.Stop();
        m_animSwitcherOn.Stop();
        m_animSwitcherOn.Rewind(true);
        m_animSwitcherOn.Rewind(false);
        // The left lamp is lit only when both spring and ball have been used. The other three lamp
        // layers are always shown.
        m_layerActivLampLeft.visible = Tools.AlreadyBeenUsed(T_SPRING) && Tools.AlreadyBeenUsed(T_BALL);
        m_layerActivLampRight.Show();
        m_layerDarkLampLeft.Show();
        m_layerDarkLampRight.Show();
        // Forces the switch flag off each time this zoom wakes. When it was on, for example after
        // a failed machine run, the gear tip appears 0.5 seconds later.
        Disable();
    }

    public override void Start()
    {
        base.Start();
        // Ties the switch zone's hint to "106_lever_ready_to_hint". The main room sets that flag
        // when the second of spring and ball is applied.
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneTriggerSwitcher.name, "106_lever_ready_to_hint", true);
        ShowTipOnClick(m_zoneTipOnLeaver, TIP_ON_LEAVER);
        AddApplyToolTask(T_ARROW, m_zoneApplyArrow, delegate(Task task)
        {
            m_zoneApplyArrow.Hide();
            if (!task.complete)
            {
                m_zoneFindAcid.Show();
                m_zoneTriggerSwitcher.Show();
                // Blocks input until the door-opening animation finishes.
                m_inputBlocker.Show();
                m_animOpenDoor.onFinish += delegate(CompositionSequence anim)
                {
                    m_inputBlocker.Hide();
                };
                m_animOpenDoor.Play();
                PlaySound(S_DOOR_OPEN_DOORS);
                PlaySound("106/106_zoom_door_apply_arrow");
            }
            else
            {
                // Restore path: rewinds the door animation without playing it and shows the same
                // two zones.
                m_animOpenDoor.Rewind(false);
                m_animOpenDoor.Rewind(true);
                m_zoneFindAcid.Show();
                m_zoneTriggerSwitcher.Show();
            }
            
        },TIP_ARROW);

        AddFindToolTask(T_ACID, m_layerAcid.gameObject, m_zoneFindAcid);

        // Enable
        m_zoneTriggerSwitcher.cursor = Cursor.Type.HandAnimated;
        // Toggles the switch. Enable and Disable both hide this zone afterwards.
        m_zoneTriggerSwitcher.onMouseClick += delegate(MouseResponder a)
        {
            if (IsEnabled)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        };

        // Awake's Disable has already set the flag false, so the last call here is Rewind(false).
        m_animSwitcherOn.Rewind(!IsEnabled);
        m_animSwitcherOn.Rewind(IsEnabled);
    }

    /// <summary>
    /// Defaults to false when the flag was never set. The main room reads it in OnZoomClose and
    /// ValidateLayers.
    /// </summary>
    public static bool IsEnabled
    {
        get
        {
            return (bool)GameState.Get(GS_106_SWITCHER_ON, false);
        }
    }

    /// <summary>
    /// The flag is set before the zoom closes, so the main room's OnZoomClose sees the switch on.
    /// The zoom closes 0.5 seconds after the lever animation ends.
    /// </summary>
    private void Enable()
    {
        m_zoneTriggerSwitcher.Hide();
        // Read by the main scene after this zoom closes.
        GameState.Set(GS_106_SWITCHER_ON, true);
        m_animSwitcherOn.onFinish += delegate(CompositionSequence anim)
        {
            CloseAt(TIME_TO_CLOSE);
        };
        m_animSwitcherOn.Play();
        PlaySound(S_DOOR_HANDLE);
    }

    /// <summary>
    /// The tip is scheduled only when the switch was on before this call. The flag is then cleared
    /// and the lever animation plays backwards.
    /// </summary>
    private void Disable()
    {
        if (IsEnabled)
        {
            AddTimer(TIME_TO_CLOSE, delegate(Timer t)
            {
                ShowTip(TIP_GEAR);
            });
        }
        m_zoneTriggerSwitcher.Hide();
        GameState.Set(GS_106_SWITCHER_ON, false);
        m_animSwitcherOn.PlayBackwards();
    }
}
