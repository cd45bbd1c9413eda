/*
 * Main room of location 101. Awake wires the portals and zoom links and hides layers that depend
 * on progress. Start plays ambience, shows the first-visit tip, starts random raven animations,
 * and loops a character call animation until 102_getway_visited is set. ValidateLayers reads
 * GameState flags and inventory that the door, drain and armor zooms change, and shows or hides
 * layers to match. It runs in Start and again after every zoom closes, so the room reflects
 * progress made inside zooms.
 */
using System;
using UnityEngine;

[Serializable]
public class Scene_101_armor : QuestScene
{
    const string GS_CEMENT_APPLAYED = "101_cement_applayed";
    const string GS_DOOR_OPEN = "101_door_open";
    const string GS_DOOR_OPENED = "101_door_opened";
    const string GS_GUTTER_DOWN = "101_gutter_down";
    const string GS_FIRST_VISIT_TIP_SHOWED = "101_first_visit_tip_showed";

    const string LVL_103_ = "103_catacomb";
    const string LVL_102_ = "102_getway";
    const string LVL_Z_DOOR = "101_zoom_door";
    const string LVL_Z_TROUGH = "101_zoom_trough";
    const string LVL_Z_DRAIN = "101_zoom_drain";
    const string LVL_Z_ARMOR = "101_zoom_armor";

    const string T_HAND = "101_hand";
    const string T_CHEST = "101_piece_of_chest";
    const string T_HEART = "101_heart";

    const string TIP_FIRST_VISIT_TIP = "101_on_movie_finished";
    const string TIP_UNCLE = "101_click_on_uncle";

    const string S_MAIN_IDLE = "101/101_main_idle";
    const string S_OPEN_DOORS = "101/101_open_doors";

    [SerializeField]
    ActiveZone m_portal102;
    [SerializeField]
    ActiveZone m_portal103;
    [SerializeField]
    ActiveZone m_zoneUncleTip;
    [SerializeField]
    ActiveZone m_zoneZoomArmor;
    [SerializeField]
    ActiveZone m_zoneZoomDoor;
    [SerializeField]
    ActiveZone m_zoneZoomDrain;
    [SerializeField]
    ActiveZone m_zoneZoomTrough;
    [SerializeField]
    Sprite m_layerGlove;
    [SerializeField]
    GameContainer m_layerGutter;
    [SerializeField]
    Sprite m_layerStone;
    [SerializeField]
    Sprite m_layerHeart;
    [SerializeField]
    CompositionSequence m_animationRaven2;
    [SerializeField]
    CompositionSequence m_animationRaven1;
    [SerializeField]
    CompositionSequence m_animationRaven3;
    [SerializeField]
    CompositionSequence m_openDoors;
    [SerializeField]
    CompositionSequence m_animationGutter;
    [SerializeField]
    CompositionSequence m_animDavinchino;
    [SerializeField]
    CompositionSequence m_animDavinchinoCall;

    public override void Awake()
    {
        base.Awake();
        CreateLevelLink(m_portal103, LVL_103_);
        CreateLevelLink(m_portal102, LVL_102_);
        CreateZoomLink(m_zoneZoomDoor, LVL_Z_DOOR);
        CreateZoomLink(m_zoneZoomTrough, LVL_Z_TROUGH);
        CreateZoomLink(m_zoneZoomDrain, LVL_Z_DRAIN);
        CreateZoomLink(m_zoneZoomArmor, LVL_Z_ARMOR);

        // The 103 portal and the gutter, glove and stone layers start hidden. ValidateLayers in
        // Start reveals them from the saved flags.
        m_portal103.Hide();
        m_layerGutter.Hide();
        m_layerGlove.Hide();
        m_layerStone.Hide();
        m_openDoors.Stop();
    }

    public override void Start()
    {
        base.Start();
        
        AudioSystem.PlayMusic("roboti_zamok_1");
        AudioSystem.PlayInternoise(S_MAIN_IDLE);

		Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_01");

        // The tip is shown only when SetIfNot returns true, and the same call marks
        // GS_FIRST_VISIT_TIP_SHOWED.
        if (GameState.SetIfNot(GS_FIRST_VISIT_TIP_SHOWED, true))
        {
            ShowTip(TIP_FIRST_VISIT_TIP);
        }
        ShowTipOnClick(m_zoneUncleTip, TIP_UNCLE);

        PlayRavenRandom();
        ValidateLayers();

        // Once the 102 location has been visited, both character animations are destroyed.
        // ValidateLayers hides the uncle tip zone on the same flag.
        if (GameState.Has("102_getway_visited"))
        {
            m_animDavinchino.Destroy();
            m_animDavinchinoCall.Destroy();
        }
        else
        {
            // Every 15 seconds the idle animation hands over to the call animation through
            // ChangeAnimation. The callback sets timeToFire back to 15 after the call ends, so the
            // next call is counted from the return to idle.
            AddTimer(15, delegate(Timer t)
            {
                ChangeAnimation(m_animDavinchino, m_animDavinchinoCall, delegate()
                {
                    t.timeToFire = 15;
                });
            }, true);
            // Idle starts visible and call hidden, so only one of the pair shows at a time.
            m_animDavinchino.ShowAndPlay();
            m_animDavinchinoCall.StopAndHide();
        }
    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        // Zooms change door, gutter, cement and heart progress, so the layers are re-checked
        // whenever one closes.
        ValidateLayers();
    }

    /// <summary>
    /// Derives every conditional layer from GameState flags and inventory. It is idempotent except
    /// for the one-time door opening.
    /// </summary>
    void ValidateLayers()
    {
        if (GameState.Has(GS_DOOR_OPEN))
        {
            // The first time the door flag is seen here, the sound and door animation play and the
            // portal appears when the animation finishes. On later calls it calls Rewind(true) and
            // shows the portal at once.
            if (GameState.SetIfNot(GS_DOOR_OPENED, true))
            {
				PlaySound(S_OPEN_DOORS, false);
                m_openDoors.Play();
                m_openDoors.onFinish += delegate(CompositionSequence sequence)
                {
                    m_portal103.Show();
                };
            }
            else
            {
                m_openDoors.Rewind(true);
                m_portal103.Show();
            }
        }
        if (GameState.Has(GS_GUTTER_DOWN))
        {
            m_animationGutter.StopAndHide();
            m_layerGutter.Show();
            // The glove on the fallen gutter stays visible until 101_hand is in inventory.
            if (!Tools.Have(T_HAND))
            {
                m_layerGlove.Show();
            }
            else
            {
                m_layerGlove.Hide();
            }
        }
        // The stone shows only between applying the cement and cracking it. For example, applied
        // but not cracked shows it, and cracked hides it whatever else is set.
        if (!GameState.Has("101_zoom_armor_cement_cracked") && GameState.Has(GS_CEMENT_APPLAYED))
        {
            m_layerStone.Show();
        }
        else
        {
            m_layerStone.Hide();
        }


        // The heart layer stays visible until 101_heart is collected in the armor zoom.
        m_layerHeart.visible = !Tools.Have(T_HEART);



        m_zoneUncleTip.visible = !GameState.Has("102_getway_visited");
    }

    /// <summary>
    /// Hides anim, waits a random time between min and max, plays it, and calls itself again from
    /// onFinish. The result is an endless cycle with random gaps. Because onFinish is assigned,
    /// each cycle replaces the previous handler.
    /// </summary>
    void PlayAnimationRandom(CompositionSequence anim, float min, float max)
    {
        anim.StopAndHide();

        AddTimer(Randomizer.Float(min, max), delegate(Timer timer)
        {
            anim.ShowAndPlay();
            anim.onFinish = delegate(CompositionSequence finish)
            {
                PlayAnimationRandom(anim, min, max);
            };
        });


    }

    /// <summary>
    /// Hides all three ravens, waits 10 to 15 seconds, and plays one picked by Randomizer.Int(0,
    /// 2). When that raven finishes, the method calls itself again, so ravens appear one at a time
    /// with pauses between them.
    /// </summary>
    void PlayRavenRandom()
    {
        m_animationRaven1.StopAndHide();
        m_animationRaven2.StopAndHide();
        m_animationRaven3.StopAndHide();
        CompositionSequence seq = null;
        AddTimer(Randomizer.Float(10, 15), delegate(Timer timer)
        {
            switch (Randomizer.Int(0, 2))
            {
                case 0:
                    seq = m_animationRaven1;
                    break;
                case 1:
                    seq = m_animationRaven2;
                    break;
                case 2:
                    seq = m_animationRaven3;
                    break;
            }
            seq.ShowAndPlay();
            seq.onFinish = delegate(CompositionSequence finish)
            {
                PlayRavenRandom();
            };
        });
    }

    /// <summary>
    /// Sets both animations to non-cyclic so the current loop stops at its end. The current
    /// animation then hides and the goal plays once. When the goal finishes, it hides, the current
    /// animation becomes cyclic again and resumes, and then onFinish runs.
    /// </summary>
    void ChangeAnimation(CompositionSequence currentAnim, CompositionSequence goalAnim, Action onFinish = null)
    {
        currentAnim.onFinish = delegate(CompositionSequence anim)
        {
            anim.Hide();
            goalAnim.onFinish += delegate(CompositionSequence gAnim)
            {
                gAnim.Hide();
                anim.cyclic = true;
                anim.ShowAndPlay();
                if (onFinish != null)
                {
                    onFinish();
                }
            };
            goalAnim.ShowAndPlay();
        };
        currentAnim.cyclic = false;
        goalAnim.cyclic = false;
    }
}
