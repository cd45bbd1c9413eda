/*
 * Sets up the scene by the tree house. Awake links zones to zoom views and neighbouring levels,
 * and Start loops two worm animations at random intervals and adds the magician trigger.
 * ValidateLayers shows or hides props according to game state and the tool inventory. It runs at
 * the end of Start and again whenever a zoom closes, so a tool taken or a board found inside a
 * zoom appears as soon as the zoom is shut. The portal to the prophet's room stays hidden until
 * the magician trigger fires.
 */
using UnityEngine;

public class Scene_14_house_tree : QuestScene 
{
    // Gamestates
    private const string GS_LOCK_PLACED = "14_lock_placed";
    private const string GS_BOARDS_FOUND = "14_board_found";

    // Levels
    private const string LVL_Z_ANTHILL = "14_zoom_anthill";
    private const string LVL_Z_DUMMY = "14_zoom_dummy";
    private const string LVL_Z_ALTAR = "14_zoom_altar";
    private const string LVL_Z_BERTH = "14_zoom_berth";

    private const string LVL_13_MEADOW = "13_meadow";
    private const string LVL_15_ROOM_PROPHET = "15_room_prophet";
    private const string LVL_17_BARN = "17_barn";

    // Tools
    private const string T_CASTLE_IN_HONEY = "17_castle_in_honey";
    private const string T_CASTLE = "14_castle";
    private const string T_NET = "14_net";
    private const string T_PROPELLER = "18_propeller";
    private const string T_SHOVEL = "18_shovel";
    private const string T_FISH = "14_fish";
    private const string T_HAMMER = "14_hammer";
    private const string T_BOBBER = "14_bobber";
    private const string T_CRYSTAL_BOLL = "15_crystal_boll";
    private const string T_GLASS_SUN = "14_glass_sun";
    private const string T_JAR = "14_jar";

    // Movies
    private const string M_MAG = "14_nostramus_leaving";
    private const float MT_MAG = 7;

    // Blinking Zones
    [SerializeField]
    ActiveZone m_portalBack, m_portalBarn, m_portalRoomProphet, m_zoneMagican, m_zoneZoomAltar, m_zoneZoomAnthill, m_zoneZoomBerth, m_zoneZoomDummy;

    // Layers
    [SerializeField]
    Sprite m_layerDoor, m_layerDummyNet, m_layerPropeller, m_layerDummyCloseMouth, m_layerDummyFloat, m_layerDummyOpenMouth, m_layerBarrelPart, m_layerCastle, m_layerJar, m_layerCrystal, m_layerAltarHole;

    // Blinking Sequences
    [SerializeField]
    CompositionSequence m_animationDoor, m_animationWorm, m_animationWorm2, m_animationNostramusIdle;

    public override void Awake()
    {
        base.Awake();

        // Kept hidden until the magician trigger callback shows it.
        m_portalRoomProphet.Hide();

        CreateZoomLink(m_zoneZoomAnthill, LVL_Z_ANTHILL);
        CreateZoomLink(m_zoneZoomDummy, LVL_Z_DUMMY);
        CreateZoomLink(m_zoneZoomAltar, LVL_Z_ALTAR);
        CreateFSZoomLink(m_zoneZoomBerth, LVL_Z_BERTH, Cursor.Type.MoveUp);
        
        CreateLevelLink(m_portalBack, LVL_13_MEADOW, Cursor.Type.MoveDown, true);
        CreateLevelLink(m_portalRoomProphet, LVL_15_ROOM_PROPHET, Cursor.Type.MoveRightUp);
        CreateLevelLink(m_portalBarn, LVL_17_BARN, Cursor.Type.MoveRightUp);

        m_animationDoor.Stop();

        m_layerDummyCloseMouth.Show();
        m_layerDummyOpenMouth.Hide();
        m_layerDummyFloat.Hide();
    }


    public override void Start()
    {
        base.Start();

        AudioSystem.PlayMusic("Les");

        PlayAnimationRandom(m_animationWorm, 5, 8);
        PlayAnimationRandom(m_animationWorm2, 5, 8);

        // On the first trigger, the movie plays with its sound; when the movie ends, the sound is
        // stopped, the idle animation is hidden and a tip is shown. For an already complete task,
        // the idle is hidden at once. Both paths then swap the door animation for the static door
        // layer and reveal the prophet portal.
        AddTriggerTask(m_zoneMagican, (Task task) =>
        {
            if (!task.complete)
            {
                PlaySound("14/nostramus_leaving_sfx");

                var movie = PlayMovie(M_MAG, MT_MAG);
                movie.onFinish += () =>
                {
                    StopSound("14/nostramus_leaving_sfx");
                    m_animationNostramusIdle.StopAndHide();

                    ShowTip("14_after_movie_with_mage");
                };
            }
            else
                m_animationNostramusIdle.StopAndHide();

            m_zoneMagican.Hide();
            m_portalRoomProphet.Show();

            m_animationDoor.Hide();
            m_animationDoor.Rewind();

            m_layerDoor.Show();
        }, Cursor.Type.Zoom);

        ValidateLayers();
    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    void ValidateLayers()
    {
        // The first-visit tip is shown only when SetIfNot returns true for this flag.
        if (GameState.SetIfNot("14_first_visit", true))
        {
            ShowTip("14_first_visit");
        }

        if (GameState.Has(GS_BOARDS_FOUND))
            m_layerBarrelPart.Hide();

        // The castle layer shows only between using the castle-in-honey tool and holding the
        // castle tool.
        if (Tools.AlreadyBeenUsed(T_CASTLE_IN_HONEY) && !Tools.Have(T_CASTLE))
            m_layerCastle.Show();
        else
            m_layerCastle.Hide();

        if (Tools.Have(T_NET))
            m_layerDummyNet.Hide();

        if (Tools.AlreadyBeenUsed(T_CRYSTAL_BOLL))
        {
            m_layerCrystal.Show();
            // Each changer is added only if it is missing, because ValidateLayers runs on every
            // zoom close and a second AddComponent would stack another changer.
            if (m_layerCrystal.gameObject.GetComponent<OpacityChanger>() == null)
                m_layerCrystal.gameObject.AddComponent<OpacityChanger>().Change(0.9f, 1.0f, 0, 1, ChangeType.PingPongCycled);
            if (m_layerCrystal.gameObject.GetComponent<ShininessChanger>() == null)
                m_layerCrystal.gameObject.AddComponent<ShininessChanger>().Change(0.3f, 0, 1, ChangeType.PingPongCycled);
            m_layerAltarHole.Show();

        }
        else
        {
            m_layerCrystal.Hide();
            m_layerAltarHole.Hide();
        }

        if (Tools.AlreadyBeenUsed(T_PROPELLER))
            m_layerPropeller.Show();
        else
            m_layerPropeller.Hide();

        if (Tools.Have(T_JAR))
            m_layerJar.Hide();
        else
            m_layerJar.Show();

        // Once the propeller tool has been used, the dummy switches to its open-mouth layer, and
        // the float layer shows until the bobber tool is held.
        if (Tools.AlreadyBeenUsed(T_PROPELLER))
        {
            m_layerDummyCloseMouth.Hide();
            m_layerDummyOpenMouth.Show();

            if (!Tools.Have(T_BOBBER))
                m_layerDummyFloat.Show();
            else
                m_layerDummyFloat.Hide();
        }
        // The berth zoom stays clickable until both fish and hammer are held. For example, with
        // the fish but no hammer, !true || !false gives true, so the zone remains visible.
        m_zoneZoomBerth.visible = !Tools.Have(T_FISH) || !Tools.Have(T_HAMMER);
	}

    /// <summary>
    /// Hides the animation, waits a random time between min and max (5 to 8 seconds from Start),
    /// plays it once, then calls itself again from onFinish, so the cycle never stops.
    /// </summary>
    void PlayAnimationRandom(CompositionSequence anim, float min, float max)
    {
        anim.StopAndHide();
        AddTimer(Randomizer.Float(min, max), (Timer timer) =>
        {
            anim.ShowAndPlay();
            anim.onFinish = (sequence) =>
            {
                PlayAnimationRandom(anim, min, max);
            };
        });
    }
}
