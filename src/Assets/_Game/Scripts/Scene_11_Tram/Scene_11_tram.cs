/*
 * The tram location, linked back to the station and forward to the hangar, with eight zoom links.
 * Awake hides most layers and starts three smoke loops. ValidateLayers rebuilds the visible state
 * from GameState and Tools on Start and after every zoom closes. Once GS_BIG_HANDLE_TURN is set,
 * the end movie plays once. After it, the ladder and door sequence runs once, revealing the hangar
 * portal and the balloon zoom. On later calls the already-open path just shows the final frames.
 */
using System;
using UnityEngine;

public class Scene_11_tram : QuestScene {

    private const string GS_GLASS_FOUND             = "11_glass_found";
    private const string GS_BALLOON_DONE            = "11_balloon_done";
    private const string GS_MOVIE_SHOWED            = "11_movie_showed";
    private const string GS_TICKET_PICKED           = "11_ticked_picked";
    private const string GS_BONE_APPLYED            = "11_zoom_dogs_bone_applyed";
    private const string GS_BOX_OPEN                = "11_zoom_dogs_box_open";
    private const string GS_LADDER_FOUND            = "11_zoom_dogs_ladder_found";
    private const string GS_HATCH_OPEN              = "11_hatch_open";
    private const string GS_GUN_PICKED              = "11_gun_picked";
    private const string GS_BIG_HANDLE_TURN         = "11_big_handle_turn";
    private const string GS_DOOR_OPEN               = "11_door_open";
    private const string GS_STEM_HIDDED             = "11_zoom_minipanel_hidded";

    private const string LVL_10_STATION             = "10_station";
    private const string LVL_12_HANGAR              = "12_hangar";

    private const string LVL_Z_DOGS                 = "11_zoom_dogs";
    private const string LVL_Z_MAGNET               = "11_zoom_magnet";
    private const string LVL_Z_WINDOW               = "11_zoom_window";
    private const string LVL_Z_CONTROL_PANEL        = "11_zoom_control_panel";
    private const string LVL_Z_SCHEME               = "11_zoom_scheme";
    private const string LVL_Z_BOOK                 = "11_zoom_book";
    private const string LVL_Z_HATCH                = "11_zoom_hatch";
    private const string LVL_Z_BALLOON              = "11_zoom_balloon";

    private const string T_MAGNET                   = "10_magnet";
    private const string T_CARANE                   = "10_crane";
    private const string T_PUNCH                    = "11_punch";

    /// <summary>
    /// Range, in seconds, of the random pause between two plays of each smoke sprite.
    /// </summary>
    private const float MIN_ANIM_INTERVAL           = 4f;
    private const float MAX_ANIM_INTERVAL           = 7f;
 
    private const string M_END_MOVIE                = "11_cutscene";
    private const float MT_END_MOVIE                = 14f;

    private const string S_LADDER_DOWN              = "11/ladder_down";
    private const string S_OPEN_DOOR                = "11/open_door";
    private const string S_CUTSCENE                 = "10/cutscene_11";

    [SerializeField]
    private ActiveZone      m_portalBack;
    [SerializeField]
    private ActiveZone      m_zoneZoomDogs;
    [SerializeField]
    private ActiveZone      m_zoneZoomScheme;
    [SerializeField]
    private ActiveZone      m_zoneZoomMagnet;
    [SerializeField]
    private ActiveZone      m_zoneZoomWindow;
    [SerializeField]
    private ActiveZone      m_zoneZoomControlPanel;
    [SerializeField]
    private ActiveZone      m_zoneZoomBook;
    [SerializeField]
    private ActiveZone      m_zoneZoomHatch;
    [SerializeField]
    private ActiveZone      m_zonePortal12;
    [SerializeField]
    private ActiveZone      m_zoneZoomBalloon;

    [SerializeField]
    private Sprite          m_layerDrawerOpened;
    [SerializeField]
    private Sprite          m_layerBone;
    [SerializeField]
    private Sprite          m_animationSmoke1;
    [SerializeField]
    private Sprite          m_animationSmoke2;
    [SerializeField]
    private Sprite          m_animationSmoke3;
    [SerializeField]
    private Sprite          m_layerLadder;
    [SerializeField]
    private Sprite          m_layerPunchedcard;
    [SerializeField]
    private Sprite          m_layerHatchOpen;
    [SerializeField]
    private Sprite          m_layerHatchClose;
    [SerializeField]
    private Sprite          m_layerGun;
    [SerializeField]
    private Sprite          m_layerGlass;
    [SerializeField]
    private Sprite          m_layerMagnet;  
    [SerializeField]
    private Sprite          m_layerBookClosed;
    [SerializeField]
    private Sprite          m_layerBookOpened;
 
    [SerializeField]
    private CompositionSequence m_animationLight;
    [SerializeField]
    private CompositionSequence m_animationLaddreDown;
    [SerializeField]
    private CompositionSequence m_animationDoorOpening;   
    
    [SerializeField]
    private Sprite      m_layerAtmosphere1;
    [SerializeField]
    private Sprite      m_layerAtmosphere2;
    [SerializeField]
    private Sprite      m_layerAtmosphere3;
    [SerializeField]
    private Sprite      m_layerAtmosphere4;
    [SerializeField]
    private Sprite      m_layerAtmosphere5;
    [SerializeField]
    private Sprite      m_layerAtmosphere6;

    [SerializeField]
    private CompositionSequence         m_mapLampLight1;
    [SerializeField]
    private CompositionSequence         m_mapLampLight2;




    /// <summary>
    /// The hangar portal and balloon zone start hidden, and only the door sequence in
    /// ValidateLayers reveals them.
    /// </summary>
    override public void Awake() {
        base.Awake();

        m_returnLocationID = LVL_10_STATION;

        CreateLevelLink(m_portalBack, LVL_10_STATION, Cursor.Type.MoveDown);
        CreateLevelLink(m_zonePortal12, LVL_12_HANGAR, Cursor.Type.MoveLeft);

        CreateZoomLink(m_zoneZoomDogs, LVL_Z_DOGS);
        CreateZoomLink(m_zoneZoomMagnet, LVL_Z_MAGNET);
        CreateZoomLink(m_zoneZoomWindow, LVL_Z_WINDOW);
        CreateZoomLink(m_zoneZoomControlPanel, LVL_Z_CONTROL_PANEL);
        CreateZoomLink(m_zoneZoomScheme, LVL_Z_SCHEME);
        CreateZoomLink(m_zoneZoomBook, LVL_Z_BOOK);
        CreateZoomLink(m_zoneZoomHatch, LVL_Z_HATCH);
        CreateZoomLink(m_zoneZoomBalloon, LVL_Z_BALLOON);

        m_layerDrawerOpened.Hide();
        m_layerBone.Hide();
        m_layerLadder.Hide();
        m_zoneZoomBalloon.Hide();
        m_zonePortal12.Hide();
        m_layerMagnet.Hide();

        m_animationSmoke1.Hide();
        m_animationSmoke2.Hide();
        m_animationSmoke3.Hide();
        m_animationLight.StopAndHide();
        m_animationLaddreDown.StopAndHide();
        // The door animation is stopped but left visible, unlike the ladder and light, which are
        // also hidden.
        m_animationDoorOpening.Stop();

        // Three loops scheduled independently, so the smoke puffs drift out of step.
        PlayAnimationRandom(m_animationSmoke1, MIN_ANIM_INTERVAL, MAX_ANIM_INTERVAL);
        PlayAnimationRandom(m_animationSmoke2, MIN_ANIM_INTERVAL, MAX_ANIM_INTERVAL);
        PlayAnimationRandom(m_animationSmoke3, MIN_ANIM_INTERVAL, MAX_ANIM_INTERVAL);
    }

    override public void Start() {
        base.Start();

        m_zoneZoomBalloon.cursor = Cursor.Type.MoveUp;

        AudioSystem.PlayInternoise("11/internoise");
        AudioSystem.PlayMusic("roboti_zamok_1");        
        // The layers are validated after base.Start, so state restored there is reflected.
        ValidateLayers();
    }

    /// <summary>
    /// Changes made inside a zoom, such as flags or tools, become visible in the main scene when
    /// the zoom closes.
    /// </summary>
    override public void OnZoomClose(ZoomScene zoom) {
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    /// <summary>
    /// An endless loop. A timer waits a random min..max delay, for example 5.3 s within 4–7 s. The
    /// sprite is then shown and played once from start to end, and its onFinish hides it and
    /// schedules the next round by calling this method again.
    /// </summary>
    private void PlayAnimationRandom(Sprite anim, float min, float max) {
        AddTimer(Randomizer.Float(min, max), timer => {
            anim.Show();
            anim.PlayAnimation(ChangeType.StartToEnd).onFinish = () => {
                anim.Hide();
                PlayAnimationRandom(anim, min, max);
            };
        });
    }

    /// <summary>
    /// The atmosphere layers are only ever hidden here, never shown again. GS_STEM_HIDDED is read
    /// as a float with default 0. For example, a value of 4.5 passes the &gt;2, &gt;3 and &gt;4
    /// checks, so layers 1–3 hide and 4–5 stay.
    /// </summary>
    private void ValidateLayers() {
        if ((float)GameState.Get(GS_STEM_HIDDED, 0f) > 2f)
            m_layerAtmosphere1.Hide();

        if ((float)GameState.Get(GS_STEM_HIDDED, 0f) > 3f)
            m_layerAtmosphere2.Hide();

        if ((float)GameState.Get(GS_STEM_HIDDED, 0f) > 4f)
            m_layerAtmosphere3.Hide();

        if ((float)GameState.Get(GS_STEM_HIDDED, 0f) > 5f)
            m_layerAtmosphere4.Hide();

        if ((float)GameState.Get(GS_STEM_HIDDED, 0f) > 6f)
            m_layerAtmosphere5.Hide();

        // The sixth atmosphere layer is tied to the crane's use rather than to the counter.
        if (Tools.AlreadyBeenUsed(T_CARANE))
            m_layerAtmosphere6.Hide();

        if (GameState.Has(GS_BONE_APPLYED))
            m_layerBone.Show();

        // An open box overrides the bone check above it: the drawer shows, the bone hides, and the
        // ladder shows only while GS_LADDER_FOUND is unset.
        if (GameState.Has(GS_BOX_OPEN)) {
            m_layerDrawerOpened.Show();
            m_layerBone.Hide();
            if (!GameState.Has(GS_LADDER_FOUND)) 
                m_layerLadder.Show();
            else
                m_layerLadder.Hide();
        }
            
        if (GameState.Has(GS_TICKET_PICKED))
            m_layerPunchedcard.Hide();

        // The two hatch sprites are always set opposite each other from the one flag.
        if (GameState.Has(GS_HATCH_OPEN)) {
            m_layerHatchOpen.Hide();
            m_layerHatchClose.Show();
        } else {
            m_layerHatchOpen.Show();
            m_layerHatchClose.Hide();
        }              

        if (GameState.Has(GS_GUN_PICKED))
            m_layerGun.Hide();
        else
            m_layerGun.Show(); 

        // After the big handle turns, the back portal and book zoom are removed for good.
        // GS_MOVIE_SHOWED is set before the movie starts, so a zoom closing meanwhile cannot
        // replay it.
        if (GameState.Has(GS_BIG_HANDLE_TURN)) {
            m_portalBack.Hide();
            m_zoneZoomBook.Hide();
            if (!GameState.Has(GS_MOVIE_SHOWED)) {                
                GameState.Set(GS_MOVIE_SHOWED, true);
                PlaySound(S_CUTSCENE);
                Movie anim = PlayMovie(M_END_MOVIE, MT_END_MOVIE);
                // The handler is combined with any existing onFinish rather than replacing it.
                anim.onFinish = (System.Action)anim.onFinish + delegate {
                    ShowTip("11_after_movie");
                    StopSound(S_CUTSCENE);
                    
                    // GS_DOOR_OPEN is set before the animations start, so a later ValidateLayers
                    // takes the already-open path. The ladder's end reveals the balloon zone and
                    // starts the door and light. The door's end reveals the hangar portal.
                    if (!GameState.Has(GS_DOOR_OPEN)) {
                    GameState.Set(GS_DOOR_OPEN, true);
                        PlaySound(S_LADDER_DOWN);
                        m_animationLaddreDown.ShowAndPlay();
                        m_animationLaddreDown.onFinish = delegate(CompositionSequence finish) {
                            PlaySound(S_OPEN_DOOR);
                            m_zoneZoomBalloon.Show();
                            m_animationDoorOpening.Play();
                            m_animationLight.Play();
                        };
                        m_animationDoorOpening.onFinish = delegate(CompositionSequence finish) {
                            m_zonePortal12.Show();
                        };
                    } else {
                        // The already-open path jumps the door and ladder to their rewound end
                        // frames and shows the portal directly.
                        m_zonePortal12.Show();
                        m_animationDoorOpening.Rewind(true);
                        m_animationLaddreDown.Rewind(true);
                        m_animationLaddreDown.Show();
                        m_animationLight.Play();
                    }
                };
            } else {
                // The same ladder and door sequence, used when the movie was shown on an earlier
                // call.
                if (!GameState.Has(GS_DOOR_OPEN)) {
                GameState.Set(GS_DOOR_OPEN, true);
                    PlaySound(S_LADDER_DOWN);
                    m_animationLaddreDown.ShowAndPlay();
                    m_animationLaddreDown.onFinish = delegate(CompositionSequence finish) {
                        PlaySound(S_OPEN_DOOR);
                        m_zoneZoomBalloon.Show();
                        m_animationDoorOpening.Play();
                        m_animationLight.Play();
                    };
                    m_animationDoorOpening.onFinish = delegate(CompositionSequence finish) {
                        m_zonePortal12.Show();
                    };
                } else {
                    // The balloon zone returns on each validation until GS_BALLOON_DONE is set.
                    if (!GameState.Has(GS_BALLOON_DONE))
                        m_zoneZoomBalloon.Show();
                    m_zonePortal12.Show();
                    m_animationDoorOpening.Rewind(true);
                    m_animationLaddreDown.Rewind(true);
                    m_animationLaddreDown.Show();
                    m_animationLight.Play();
                }
            }
        }

        if (GameState.Has(GS_GLASS_FOUND))
            m_layerGlass.Hide(); 

        // Before the magnet is used this leaves the layer as Awake hid it. Afterwards the layer
        // shows until the punch is in the tools.
        if (Tools.AlreadyBeenUsed(T_MAGNET)) {
            if (Tools.Have(T_PUNCH))
                m_layerMagnet.Hide();
            else
                m_layerMagnet.Show();
        }

        // Exactly one of the two map lamps plays, chosen by whether the big handle has turned.
        if (GameState.Has(GS_BIG_HANDLE_TURN)) {
            m_mapLampLight1.ShowAndPlay();
            m_mapLampLight2.StopAndHide();
        } else {
            m_mapLampLight1.StopAndHide();
            m_mapLampLight2.ShowAndPlay(); 
        }
        
        // The two book sprites are kept mutually exclusive from one flag.
        m_layerBookClosed.visible = !GameState.Has("11_zoom_book_book_opened");
        m_layerBookOpened.visible = !m_layerBookClosed.visible;
    }
}
