/*
 * Zoom scene of the lumberjack robot, with links back to the meadow and on to the cabin and
 * power-unit zooms. Clicking the door runs a one-time sequence: a movie, the freed-Tom layout, and
 * then a dialogue followed by a tip and an achievement part. ValidateLayers runs at Start and
 * after every zoom closes. It shows the first-visit tip through SetIfNot and sets the cabin, door
 * and battery layers from saved flags and tool state.
 */
using UnityEngine;
using System;

public class Scene_13_zoom_lumberjeck : QuestScene
{
    const string LVL_Z_POWER_UNIT = "13_zoom_power_unit";
    const string LVL_Z_CABIN = "13_zoom_cabin";
    const string LVL_13_MEADOW = "13_meadow";

    const string D_TOM = "13_nostramus_and_tom";
    const float DT_TOM = 45;
    const string DV_TOM = "13/13_nostramus_and_tom_voice";
    const string DS_SFX = "13/13_nostramus_and_tom_sfx";

    const string T_POWER_BOX = "13_power_box";
    const string T_EMPTY_POWER_BOX = "13_empty_power_box";
    const string GS_POWER_BOX_FULL = "13_zoom_power_unit_power_box_full";
    const string GS_TOM_FREE = "13_tom_free";

    const string M_TOM = "13_tom";
    const float MT_TOM = 9;

    [SerializeField]
    ActiveZone m_portalBack;
    [SerializeField]
    ActiveZone m_zoneDoor;
    [SerializeField]
    ActiveZone m_zoneZoomCabin;
    [SerializeField]
    ActiveZone m_zoneZoomPowerUnit;

    [SerializeField]
    Sprite m_layerBattery;
    [SerializeField]
    Sprite m_layerDoorDown;
    [SerializeField]
    Sprite m_layerLightOnBattery;

    [SerializeField]
    CompositionSequence m_animDoor;

    public override void Awake()
    {
        base.Awake();
        m_returnLocationID = LVL_13_MEADOW;

        CreateZoomLink(m_zoneZoomCabin, LVL_Z_CABIN);
        CreateZoomLink(m_zoneZoomPowerUnit, LVL_Z_POWER_UNIT);
        CreateLevelLink(m_portalBack, LVL_13_MEADOW, Cursor.Type.MoveDown);

        // Everything that depends on progress starts hidden. The door task and ValidateLayers
        // reveal it.
        m_zoneZoomCabin.Hide();
        m_animDoor.Stop();
        m_layerDoorDown.Hide();
        m_layerBattery.Hide();
        m_layerLightOnBattery.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddTriggerTask(m_zoneDoor, (task) =>
        {
            m_zoneDoor.Hide();
            // On the first completion the movie runs, and only when it ends is the door shown down
            // and the dialogue started.
            if (!task.complete)
            {
                GameState.Set("25_tom_ready_to_talk", true);
                Profiles.current.journal.AddPage("Chapter_03/Story_03_25");
                Profiles.current.journal.AddPage("Chapter_03/Story_03_26");
                PlaySound("13/tom_sfx", false);
                var m = PlayMovie(M_TOM, MT_TOM);
                m.onFinish += () =>
                {
                    ShowTip(GS_TOM_FREE);

                    StopSound("13/tom_sfx");
                    m_zoneZoomCabin.Show();
                    m_layerDoorDown.Show();
                    m_animDoor.Hide();
                    // GS_TOM_FREE is saved only after the movie finishes. The same string is also
                    // used as the tip key above.
                    GameState.Set(GS_TOM_FREE, true);



                    CreateDialogInScene(D_TOM, D_TOM, DV_TOM, DT_TOM, () =>
                    {
                        ShowTip("13_after_dialogue");
                        AchievementsScreen.FindNewAchievementPart(13, 3f);

                    });
                };
            }
            else
            {
                m_zoneZoomCabin.Show();
                m_layerDoorDown.Show();
                m_animDoor.Hide();
            }

        }, Cursor.Type.HandAnimated);


        ValidateLayers();
    }

    void ValidateLayers()
    {

        if (GameState.SetIfNot("13_lumberjack_first_visit", true))
        {
            ShowTip("13_lumberjack_first_visit");
        }

        // After the cabin has been visited, the door stays down. The cabin link is shown unless
        // 13_zoom_cabin_disabled is saved.
        if (GameState.Has("13_zoom_cabin_visited"))
        {
            if (!GameState.Has("13_zoom_cabin_disabled"))
                m_zoneZoomCabin.Show();

            m_layerDoorDown.Show();
            m_animDoor.Hide();
        }

        // While Tools.HaveAlive reports either power box, both battery layers stay hidden. Once
        // the empty box has been used, the battery shows, and it is lit only when
        // GS_POWER_BOX_FULL is saved.
        if (Tools.HaveAlive(T_POWER_BOX) || Tools.HaveAlive(T_EMPTY_POWER_BOX))
        {
            m_layerBattery.Hide();
            m_layerLightOnBattery.Hide();
        }
        else if (Tools.AlreadyBeenUsed(T_EMPTY_POWER_BOX))
        {
            m_layerBattery.Show();
            if (GameState.Has(GS_POWER_BOX_FULL))
            {
                m_layerLightOnBattery.Show();
            }
        }

    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    #region Dialogs
    /// <summary>
    /// Like the meadow's dialogue helper, but it also starts the dialogue sound effect and stops it
    /// after the movie.
    /// </summary>
    void CreateDialogInScene(string movieName, string dialogName, string voice, float duration, Action onFinish = null)
    {
        PlaySound(DS_SFX, false);
        PlayVoice(voice);
        var m = PlayMovie(movieName, duration, dialogName + ".srt");
        m.onFinish += () =>
        {
            if (onFinish != null)
            {
                onFinish();
            }
            StopVoice(voice);
            StopSound(DS_SFX);
        };
    }
    #endregion
}
