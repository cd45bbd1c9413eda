/*
 * The main room scene wires four zoom links and a back portal, starts ambient audio, and loops six
 * decorative animations on random delays. Clicking the king plays a monolog and adds journal
 * pages. Visibility of the kettle, lamp, saw, blade, steam and rope layers is derived from tool
 * and game-state flags. It is recomputed in Start and whenever a zoom closes, so changes made
 * inside zooms show on return.
 */
using System;
using UnityEngine;
public class Scene_107_dungeon : QuestScene
{
    const string T_KETTLE       = "107_kettle";
    const string T_MATCHES      = "102_matches";
    const string T_HOT_KETTLE   = "107_hot_kettle";
    const string T_SAW_BLADE    = "106_saw_blade";
    const string T_SAW          = "107_saw";
    const string T_LADDER       = "107_ladder";
    const string T_BEDSHEETS    = "104_bedsheets";
    
    const string LVL_106_TOWER_INSIDE = "106_tower_inside";

    const string LVL_Z_SAW = "107_zoom_saw";
    const string LVL_Z_SPIRITLAMP = "107_zoom_spiritlamp";
    const string LVL_Z_WINDOW = "107_zoom_window";
    const string LVL_Z_MIRROR = "107_zoom_mirror";

    const string D_107_KING_MONOLOG = "107_king_monolog";
    const float DT_107_KING_MONOLOG = 6f;
    const string S_107_KING_MONOLOG = "107/107_king_monolog";

    const string GS_DIALOG_VISITED = "107_dialog_visited";

    const string S_MAIN_IDLE = "107/107_main_idle";


    [SerializeField]
    ActiveZone m_portalBack;
    [SerializeField]
    ActiveZone m_zoneDialogKing;

    [SerializeField]
    ActiveZone m_zoneZoomMirror;
    [SerializeField]
    ActiveZone m_zoneZoomSaw;
    [SerializeField]
    ActiveZone m_zoneZoomSpiritlamp;
    [SerializeField]
    ActiveZone m_zoneZoomWindow;

    [SerializeField]
    Sprite m_layerKettleCold;
    [SerializeField]
    Sprite m_layerKettleFire;
    [SerializeField]
    Sprite m_layerKettleHot;
    [SerializeField]
    Sprite m_layerKettleShadow;
    [SerializeField]
    Sprite m_layerKettleSpiritlampOff;
    [SerializeField]
    Sprite m_layerKettleSpiritlampOn;
    [SerializeField]
    Sprite m_layerKettleSpiritlampSwitcher;

    [SerializeField]
    Sprite m_layerBlade;
    [SerializeField]
    Sprite m_layerSaw;
    [SerializeField]
    Sprite m_layerSawShadow;

    [SerializeField]
    Sprite m_layerRope;

    [SerializeField]
    CompositionSequence m_animDebris13;
    [SerializeField]
    CompositionSequence m_animDebris22;
    [SerializeField]
    CompositionSequence m_animDebris31;
    [SerializeField]
    CompositionSequence m_animSmoke112;
    [SerializeField]
    CompositionSequence m_animSmoke211;
    [SerializeField]
    CompositionSequence m_animSmoke310;
    [SerializeField]
    CompositionSequence m_animKettleWork;
    [SerializeField]
    CompositionSequence m_animSteamCup;

    public override void Awake()
    {
        base.Awake();

        // The kettle work animation is started while hidden.
        m_animKettleWork.Hide();
        m_animKettleWork.Play();
        m_animSteamCup.Play();

        m_returnLocationID = LVL_106_TOWER_INSIDE;

        CreateZoomLink(m_zoneZoomSaw, LVL_Z_SAW);
        CreateZoomLink(m_zoneZoomSpiritlamp, LVL_Z_SPIRITLAMP);
        CreateZoomLink(m_zoneZoomWindow, LVL_Z_WINDOW);
        CreateZoomLink(m_zoneZoomMirror, LVL_Z_MIRROR);
        CreateLevelLink(m_portalBack, LVL_106_TOWER_INSIDE, Cursor.Type.MoveDown);
    }

    public override void Start()
    {
        base.Start();
        AudioSystem.PlayInternoise(S_MAIN_IDLE);

        AudioSystem.PlayMusic("turma");

        PlayRandomAnimation(m_animDebris13);
        PlayRandomAnimation(m_animDebris22);
        PlayRandomAnimation(m_animDebris31);
        PlayRandomAnimation(m_animSmoke112);
        PlayRandomAnimation(m_animSmoke211);
        PlayRandomAnimation(m_animSmoke310);

        m_zoneDialogKing.cursor = Cursor.Type.Zoom;
        m_zoneDialogKing.onMouseClick += delegate (MouseResponder a)
        {
            CreateKingMonolog(D_107_KING_MONOLOG, D_107_KING_MONOLOG, DT_107_KING_MONOLOG, S_107_KING_MONOLOG);
            Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_12");
            Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_13");
        };

        // Must run after base.Start so the layers reflect the current flags from the first frame.
        ValidateLayers();
    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    void ValidateLayers()
    {
        // The lamp key matches Scene_107_zoom_spiritlamp.GS_107_ZOOM_SPIRITLAMP_LAMP_ENABLED.
        // Example: with the kettle used, the lamp enabled and no hot kettle held, the cold layer
        // hides while the fire, hot, lamp-on and switcher layers show. Once the hot kettle is
        // held, every kettle layer except the shadow hides and lamp-off shows.
        m_layerKettleCold.visible = Tools.AlreadyBeenUsed(T_KETTLE) && !GameState.Has("107_zoom_spiritlamp_lamp_enabled") && !Tools.Have(T_HOT_KETTLE);
        m_layerKettleFire.visible = GameState.Has("107_zoom_spiritlamp_lamp_enabled") && !Tools.Have(T_HOT_KETTLE);
        m_layerKettleHot.visible = Tools.AlreadyBeenUsed(T_KETTLE) && GameState.Has("107_zoom_spiritlamp_lamp_enabled") && !Tools.Have(T_HOT_KETTLE);
        m_layerKettleShadow.visible = true;
        m_layerKettleSpiritlampOff.visible = !GameState.Has("107_zoom_spiritlamp_lamp_enabled") || Tools.Have(T_HOT_KETTLE);
        m_layerKettleSpiritlampOn.visible = GameState.Has("107_zoom_spiritlamp_lamp_enabled") && !Tools.Have(T_HOT_KETTLE);
        m_layerKettleSpiritlampSwitcher.visible = GameState.Has("107_zoom_spiritlamp_lamp_enabled") && !Tools.Have(T_HOT_KETTLE);

        // The blade shows only between applying the blade and taking the saw; the saw and its
        // shadow disappear once the saw is held.
        m_layerBlade.visible = Tools.AlreadyBeenUsed(T_SAW_BLADE) && !Tools.Have(T_SAW);
        m_layerSaw.visible = !Tools.Have(T_SAW);
        m_layerSawShadow.visible = !Tools.Have(T_SAW);
        // The steam cup appears once the hot kettle has been used.
        m_animSteamCup.visible = Tools.AlreadyBeenUsed(T_HOT_KETTLE);

        m_layerRope.visible = !Tools.Have(T_LADDER);
    }

    void CreateKingMonolog(string movieName, string dialogName, float duration, string voice, Action onFinish = null)
    {
        // Each GameState.Has call here runs before SetIfNot in the subtitle argument, so the
        // voice, the start time and the movie name all see the flag as it was before this click.
        PlayVoice(voice + (GameState.Has(GS_DIALOG_VISITED) ? "_short" : "_long"));

        // Example with D_107_KING_MONOLOG on the first click: voice "107/107_king_monolog_long",
        // movie "107_king_monolog_long" from 16.5 s, subtitles "107_king_monolog.srt". Later
        // clicks use "_short" from 3 s and "107_king_monolog_2.srt".
        float startTime = GameState.Has(GS_DIALOG_VISITED) ? 3f : 16.5f;
        Movie movie = PlayMovie(movieName + (GameState.Has(GS_DIALOG_VISITED) ? "_short" : "_long"),
                                startTime,
                                dialogName + (GameState.SetIfNot(GS_DIALOG_VISITED) ? string.Empty : "_2") + ".srt"
                               );

        movie.onFinish += onFinish;
        // Both voice variants are stopped when the movie ends.
        movie.onFinish += () => StopVoice(voice + "_short");
        movie.onFinish += () => StopVoice(voice + "_long");
    }

    void PlayRandomAnimation(CompositionSequence anim)
    {
        // Waits a delay from Randomizer.Int(5, 10), then shows and plays the animation.
        AddTimer(Randomizer.Int(5, 10), delegate (Timer t)
        {
            anim.Show();
            anim.Play();
            // onFinish is assigned rather than added, so each cycle replaces the handler instead
            // of stacking them. The handler hides the animation and re-arms a new timer, looping
            // for the scene's lifetime.
            anim.onFinish = delegate (CompositionSequence a)
            {
                anim.Hide();
                PlayRandomAnimation(anim);
            };
        });
    } //PlayRandomAnimation

} //Scene
