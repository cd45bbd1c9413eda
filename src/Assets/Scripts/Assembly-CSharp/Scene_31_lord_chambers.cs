/*
 * Runs the lord's chambers quest scene. Awake wires the level and zoom links and puts most layers
 * and animations into a hidden or stopped start state. Start adds the looping shadow, the sponge
 * pickup and the master dialog, then calls ValidateLayers, which rebuilds what is visible from
 * GameState flags. ValidateLayers runs again from OnZoomClose, so flags set inside the books and
 * armor zooms show up here once the zoom closes. One-time effects such as the lift delivery, the
 * sponge movie and the after-activation dialog are gated by flags set through GameState.SetIfNot:
 * they play once per flag, and later calls only restore their end state.
 */
using System;

using UnityEngine;

public class Scene_31_lord_chambers : QuestScene
{
    // Indicates room is animated
    const string GS_SPOUNGE_ANIMATED                = "31_spounge_animated";

    // Indicates talking with uncle after animation
    const string GS_UNCLE_TALK_AFTER_ACTIVATION     = "31_master_after_activation_talk";

    // Indicates armor is activated
    const string GS_ARMOR_ACTIVATED                 = "31_armor_activated";

    // Indiacates shoting with telescope is complete
    const string GS_SHOT_COMPLETE                   = "31_shot_complate";

    // Indicates if sponge is picked
    const string GS_SPONGE_PICKED                   = "31_sponge_picked";

    // Indicates chain broken
    const string GS_CHAIN_BROKEN                    = "34_chain_broken";

    // Indicates if book is open
    const string GS_BOOK_OPEN                       = "31_book_open";
    /// <summary>
    /// Set by the books zoom when the pupil is taken; ValidateLayers checks it after GS_BOOK_OPEN
    /// so it can hide the eye that the book branch shows.
    /// </summary>
    const string GS_EYE_PICKED                      = "31_eye_picked";

    // Shows, that third zoom for armor
    const string GS_BIG_ARMOR_SHOWED                = "31_big_armor_showed";
    /// <summary>
    /// Set the first time the armor zoom opens by itself after the big armor view, so that
    /// automatic opening does not repeat.
    /// </summary>
    const string GS_ZOOM_ARMOR_LOADED               = "31_zoom_armor_loaded";

    // Shows what time to switch
    const string GS_CURRENT_TIME                    = "31_current_time";
    /// <summary>
    /// Each of these is set when the lift delivery for that meal time has played; ValidateLayers
    /// clears the other two so that switching back to a time replays its delivery.
    /// </summary>
    const string GS_SUPPER_DOWN                     = "31_supper_down";
    const string GS_BREKKER_DOWN                    = "31_brekker_down";
    const string GS_LUNCH_DOWN                      = "31_lunch_down";

    /// <summary>
    /// GS_CURRENT_TIME is compared against these values; any other value, including the empty
    /// default, matches no case and leaves the lift as Awake set it.
    /// </summary>
    const string GS_CLOCK_IN_SUPPER                 = "31_clock_in_supper";
    const string GS_CLOCK_IN_BREKKER                = "31_clock_in_brekker";
    const string GS_CLOCK_IN_LUNCH                  = "31_clock_in_lunch";

    // Coposition const
    const string LVL_Z_CLOCK                        = "31_zoom_clock";
    const string LVL_Z_LIFT                         = "31_zoom_lift";
    const string LVL_Z_GRID                         = "31_zoom_grid";
    const string LVL_Z_BOOKS                        = "31_zoom_books";
    const string LVL_Z_ARMOR                        = "31_zoom_armor";
    const string LVL_30_PIPE                        = "30_pipe";
    const string LVL_32_BEDROOM                     = "32_bedroom";
    const string LVL_Z_FIREPLACE                    = "31_zoom_fireplace";
    const string LVL_Z_LARGE_ARMOR                  = "31_zoom_large_armor";

    const string T_SPONG                            = "31_sponge";
    const string T_BANANA                           = "31_banana";
    const string T_PENNANT                          = "31_pennant";
    const string T_CHAMPAGNE                        = "31_champagne";

    const string D_MASTER_DIALOG                    = "31_about_armor";
    const float  DT_MASTER_DIALOG                   = 10f;
    const string DV_MASTER_DIALOG                   = "31/31_about_armor_voice";

    const string D_MASTER_AFTER_OFF                 = "31_after_off";
    const float  DT_MASTER_AFTER_OFF                = 5f;
    const string DV_MASTER_AFTER_OFF                = "31/31_after_off_voice";
    
    const string TIP_ON_HUMAN_SHADOW                = "31_click_on_human_shadow_in_wash";

    // Sounds

    const string S_INTERNOISE                       = "31/idle";
    const string S_DIALOG_SFX                       = "31/dialog_sfx";
    const string S_SPOUNGE                          = "31/spounge";
    const string S_OPEN_LIFT                        = "31/lift_open";

    // Movies

    const string M_THROW_SCOPE                      = "31_lord_throw_scope";
    const float  MT_THROW_SCOPE                     = 7f;

    // Layers

    [SerializeField]
    ActiveZone m_zoneZoomClock;

    [SerializeField]
    ActiveZone m_portalBack;

    [SerializeField]
    ActiveZone m_zoneZoomGrid;

    [SerializeField]
    ActiveZone m_zoneZoomLift;

    [SerializeField]
    ActiveZone m_zoneZoomBooks;

    [SerializeField]
    ActiveZone m_zoneZoomArmor;

    [SerializeField]
    ActiveZone m_portal31;

    [SerializeField]
    ActiveZone m_zoneTakeSponge;

    [SerializeField]
    ActiveZone m_zoneMasterDialog;

    [SerializeField]
    ActiveZone m_zoneZoomFireplace;

    [SerializeField]
    ActiveZone m_zoneTipOnHumanShadow;

    [SerializeField]
    ActiveZone m_zoneZoomBigArmor;

    [SerializeField]
    GameContainer m_layerSponge;

    [SerializeField]
    Sprite m_layerCloseBook;

    [SerializeField]
    Sprite m_layerEye;

    [SerializeField]
    Sprite m_layerOpenBook;

    [SerializeField]
    CompositionSequence m_animMasterIdle;

    [SerializeField]
    CompositionSequence m_animationChampagne;

    [SerializeField]
    CompositionSequence m_animationChiken;

    [SerializeField]
    CompositionSequence m_animationFruits;

    [SerializeField]
    CompositionSequence m_animationGreenLightIdle;

    [SerializeField]
    CompositionSequence m_animationGreenLightOff;

    [SerializeField]
    CompositionSequence m_animationGreenLightOn;

    [SerializeField]
    CompositionSequence m_animationLiftDoorClose;

    [SerializeField]
    CompositionSequence m_animationLiftDoorOpen;

    [SerializeField]
    CompositionSequence m_animationRedLampIdle;

    [SerializeField]
    CompositionSequence m_animationRedLampOff;

    [SerializeField]
    CompositionSequence m_animationRedLampOn;

    [SerializeField]
    Sprite m_animationHumanShadow1;

    [SerializeField]
    Sprite m_animationHumanShadow2;

    public override void Awake()
    {
        base.Awake();

        // The back portal uses a move-down cursor; the bedroom link keeps CreateLevelLink's
        // default cursor.
        CreateLevelLink(m_portalBack, LVL_30_PIPE, Cursor.Type.MoveDown);
        CreateLevelLink(m_portal31, LVL_32_BEDROOM);

        CreateZoomLink(m_zoneZoomArmor, LVL_Z_ARMOR);
        CreateZoomLink(m_zoneZoomBooks, LVL_Z_BOOKS);
        CreateZoomLink(m_zoneZoomClock, LVL_Z_CLOCK);
        CreateZoomLink(m_zoneZoomGrid, LVL_Z_GRID);
        CreateZoomLink(m_zoneZoomLift, LVL_Z_LIFT);
        CreateZoomLink(m_zoneZoomFireplace, LVL_Z_FIREPLACE);
        CreateZoomLink(m_zoneZoomBigArmor, LVL_Z_LARGE_ARMOR);

        // The found items stay hidden until ValidateLayers decides whether they belong in view.
        m_layerSponge.Hide();
        m_zoneTakeSponge.Hide();

        m_layerEye.Hide();
        m_layerOpenBook.Hide();

        m_animationChampagne.StopAndHide();
        m_animationChiken.StopAndHide();
        m_animationFruits.StopAndHide();

        m_animationLiftDoorClose.StopAndHide();
        // Only stopped, not hidden, so the door stays visible, as does m_animationRedLampIdle,
        // which is left untouched; the time branches in ValidateLayers hide both.
        m_animationLiftDoorOpen.Stop();

        m_animationGreenLightIdle.StopAndHide();
        m_animationGreenLightOff.StopAndHide();
        m_animationGreenLightOn.StopAndHide();
        m_animationRedLampOff.StopAndHide();
        m_animationRedLampOn.StopAndHide();
        m_animationHumanShadow2.Hide();
    }

    public override void Start()
    {
        base.Start();

        Profiles.current.journal.AddPage("Chapter_04/Story_04_08");

        AudioSystem.PlayInternoise(S_INTERNOISE);
        AudioSystem.PlayMusic("episode_4");

        // show tip on shadow click 
        ShowTipOnClick(m_zoneTipOnHumanShadow, TIP_ON_HUMAN_SHADOW);

        // The two shadow sprites hand off to each other endlessly: each finish handler hides its
        // own sprite, shows the other one and plays it. anim1OnFinish is declared as null first so
        // anim2OnFinish's closure can capture the variable before it is assigned; the lambda reads
        // the variable when it runs, and by then it holds the real handler.
        Action anim1OnFinish = null;
        Action anim2OnFinish = () => {
            m_animationHumanShadow1.Show();
            m_animationHumanShadow2.Hide();
            m_animationHumanShadow1.PlayAnimation(ChangeType.StartToEnd).onFinish = anim1OnFinish;
        };
        
        anim1OnFinish = () => {
            m_animationHumanShadow1.Hide();
            m_animationHumanShadow2.Show();
            m_animationHumanShadow2.PlayAnimation(ChangeType.StartToEnd).onFinish = anim2OnFinish;
        };

        m_animationHumanShadow1.PlayAnimation(ChangeType.StartToEnd).onFinish = anim1OnFinish;

        AddFindToolTask(T_SPONG, m_layerSponge.gameObject, m_zoneTakeSponge, task =>
        {
            // The branch for a task not yet complete records the pickup, and ValidateLayers then
            // stops showing the sponge.
            if (!task.complete)
                GameState.Set(GS_SPONGE_PICKED, true);
        });

        m_zoneMasterDialog.cursor = Cursor.Type.Zoom;
        m_zoneMasterDialog.onMouseClick += a =>
        {
            // The same constant is passed as the movie name and the subtitle name.
            CreateMasterDialog(D_MASTER_DIALOG, D_MASTER_DIALOG, DV_MASTER_DIALOG, DT_MASTER_DIALOG, null);
        };

        ValidateLayers();
    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    /// <summary>
    /// Sets the scene's look from GameState on every Start and zoom close. Each block either plays
    /// a one-time transition, guarded by SetIfNot, or goes straight to the finished look, so
    /// repeated calls do not replay animations.
    /// </summary>
    void ValidateLayers()
    {
        // SetIfNot is used as a once-only gate here and below: the block runs only on the call
        // that first sets the flag.
        if (GameState.SetIfNot("31_first_visit", true))
            ShowTip("31_first_visit");

        // The flag defaults to an empty string when absent, so the switch below simply matches
        // nothing.
        String time = (String) GameState.Get(GS_CURRENT_TIME, string.Empty);
        switch (time) {
            case GS_CLOCK_IN_LUNCH:
                // Example: the clock is set to lunch for the first time. GS_LUNCH_DOWN gets set,
                // the lights cycle, the door-close animation plays, then OpenLift plays the door
                // opening and finally the chicken. On the next call with the same time the flag is
                // already set, so the else branch shows the chicken rewound to its last frame next
                // to the green idle light.
                if (GameState.SetIfNot(GS_LUNCH_DOWN, true)) {
                    ValidateLights();

                    m_animationFruits.StopAndHide();
                    m_animationChampagne.StopAndHide();
                    m_animationLiftDoorClose.ShowAndPlay();
                    // Assigned with =, not +=, so each run replaces the handler instead of
                    // stacking a second OpenLift call.
                    m_animationLiftDoorClose.onFinish = sequence => {
                        m_animationLiftDoorClose.StopAndHide();
                        Debug.Log("LUNCH: CHICKEN: " + m_animationChiken);
                        OpenLift(m_animationChiken);
                    };
                } else {
                    // Finished look without animation: green idle on, red idle and the lift door
                    // hidden, and the meal shown at its last frame.
                    m_animationGreenLightIdle.ShowAndPlay();
                    m_animationRedLampIdle.StopAndHide();
                    m_animationLiftDoorOpen.StopAndHide();
                    m_animationChiken.Show();
                    m_animationChiken.Rewind(to_end: true);
                }

                // Clearing the other meal flags lets a later switch back to breakfast or supper
                // replay that delivery.
                GameState.Remove(GS_BREKKER_DOWN);
                GameState.Remove(GS_SUPPER_DOWN);
                break;

            case GS_CLOCK_IN_BREKKER:
                if (GameState.SetIfNot(GS_BREKKER_DOWN, true)) {
                    ValidateLights();

                    m_animationChiken.StopAndHide();
                    m_animationChampagne.StopAndHide();
                    m_animationLiftDoorClose.ShowAndPlay();
                    m_animationLiftDoorClose.onFinish = sequence =>
                    {
                        m_animationLiftDoorClose.StopAndHide();
                        Debug.Log("BREKKER: FRUITS: " + m_animationChampagne);
                        OpenLift(m_animationFruits);
                    };
                } else {
                    m_animationGreenLightIdle.ShowAndPlay();
                    m_animationRedLampIdle.StopAndHide();
                    m_animationLiftDoorOpen.StopAndHide();
                    m_animationFruits.Show();
                    m_animationFruits.Rewind(to_end: true);
                }

                GameState.Remove(GS_SUPPER_DOWN);
                GameState.Remove(GS_LUNCH_DOWN);
                break;

            case GS_CLOCK_IN_SUPPER:
                if (GameState.SetIfNot(GS_SUPPER_DOWN, true)) {
                    ValidateLights();

                    m_animationChiken.StopAndHide();
                    m_animationFruits.StopAndHide();
                    m_animationLiftDoorClose.ShowAndPlay();
                    m_animationLiftDoorClose.onFinish = sequence =>
                    {
                        m_animationLiftDoorClose.StopAndHide();
                        Debug.Log("SUPPER: CHAMPAGE: " + m_animationChampagne);
                        OpenLift(m_animationChampagne);
                    };
                } else {
                    m_animationGreenLightIdle.ShowAndPlay();
                    m_animationRedLampIdle.StopAndHide();
                    m_animationLiftDoorOpen.StopAndHide();
                    m_animationChampagne.Show();
                    m_animationChampagne.Rewind(to_end: true);
                }

                GameState.Remove(GS_BREKKER_DOWN);
                GameState.Remove(GS_LUNCH_DOWN);
                break;
        }

        // The sponge appears only after the shot and only until it is picked. On the first such
        // call the throw movie plays and the sponge and its zone are shown when it ends; on later
        // calls they are shown at once.
        if (GameState.Has(GS_SHOT_COMPLETE) && !GameState.Has(GS_SPONGE_PICKED))
        {
            if (GameState.SetIfNot(GS_SPOUNGE_ANIMATED, true))
            {
                PlaySound(S_SPOUNGE, false);
                var movie = PlayMovie(M_THROW_SCOPE, MT_THROW_SCOPE);
                movie.onFinish += () =>
                {
                    StopSound(S_SPOUNGE);

                    m_zoneTakeSponge.Show();
                    m_layerSponge.Show();
                };
            }
            else
            {
                m_layerSponge.Show();
                m_zoneTakeSponge.Show();
            }
        }

        // The master's presence follows the broken chain; the armor block below can still hide the
        // dialog zone, so it must stay after this block.
        if (GameState.Has(GS_CHAIN_BROKEN))
        {
            m_animMasterIdle.Show();
            m_zoneMasterDialog.Show();
        }
        else
        {
            m_animMasterIdle.Hide();
            m_zoneMasterDialog.Hide();
        }
        
        // Nothing here hides the eye or the open book when the flag is absent; the hidden state
        // from Awake covers that.
        if (GameState.Has(GS_BOOK_OPEN))
        {
            m_layerEye.Show();
            m_layerCloseBook.Hide();
            m_layerOpenBook.Show();
        }
        
        // Checked after the book block so a taken eye stays hidden even though that block shows
        // it.
        if (GameState.Has(GS_EYE_PICKED))
            m_layerEye.Hide();

        if (GameState.Has(GS_ARMOR_ACTIVATED))
        {
            m_zoneMasterDialog.Hide();

            // The after-off dialog plays once and hides the master idle when it ends; on later
            // visits the idle is hidden straight away.
            if (GameState.SetIfNot(GS_UNCLE_TALK_AFTER_ACTIVATION, true))
            {
                CreateMasterDialog(D_MASTER_AFTER_OFF, D_MASTER_AFTER_OFF, DV_MASTER_AFTER_OFF, DT_MASTER_AFTER_OFF, 
                                   () =>
                                   {
                                       m_animMasterIdle.StopAndHide();

                                       AchievementsScreen.FindNewAchievementPart(5, 1f);
                                   });
            }
            else
            {
                m_animMasterIdle.StopAndHide();
            }
        }

        // Until GS_BIG_ARMOR_SHOWED is set, only the large armor zoom is offered. On the first
        // call after it is set, the zones swap and the normal armor zoom opens by itself. Once
        // both flags are set, neither branch runs and the zones keep the visibility they already
        // have.
        if (!GameState.Has(GS_BIG_ARMOR_SHOWED))
        {
            m_zoneZoomArmor.Hide();
            m_zoneZoomBigArmor.Show();
        }
        else if (GameState.Has(GS_BIG_ARMOR_SHOWED) && GameState.SetIfNot(GS_ZOOM_ARMOR_LOADED, true))
        {
            m_zoneZoomBigArmor.Hide();
            m_zoneZoomArmor.Show();
            OpenZoom(LVL_Z_ARMOR);
        }

        // Holding all three tools takes the clock zoom away.
        if (Tools.Have(T_BANANA) && Tools.Have(T_CHAMPAGNE) && Tools.Have(T_PENNANT)) 
        {
            m_zoneZoomClock.Hide();
        }
    }

    /// <summary>
    /// Plays the lamp cycle as a chain: green off, red on, red off, green on, then green idle, each
    /// step started from the previous step's onFinish. Handlers are assigned with =, so a second
    /// call replaces the chain instead of adding another. In the time branches this chain runs
    /// alongside the door-close animation, not after it.
    /// </summary>
    void ValidateLights()
    {
        m_animationGreenLightIdle.StopAndHide();
        m_animationGreenLightOff.ShowAndPlay();
        m_animationGreenLightOff.onFinish = sequence =>
        {
            m_animationGreenLightOff.StopAndHide();
            m_animationRedLampOn.ShowAndPlay();

            m_animationRedLampOn.onFinish = compositionSequence =>
            {
                m_animationRedLampOn.StopAndHide();
                m_animationRedLampOff.ShowAndPlay();

                m_animationRedLampOff.onFinish = sequence1 =>
                {
                    m_animationRedLampOff.StopAndHide();
                    m_animationGreenLightOn.ShowAndPlay();

                    m_animationGreenLightOn.onFinish = compositionSequence1 =>
                    {
                        m_animationGreenLightOn.StopAndHide();
                        m_animationGreenLightIdle.ShowAndPlay();
                    };
                };
            };
        };
    }

    /// <summary>
    /// Plays the door opening with its sound, then hides the door and shows and plays the given
    /// meal sequence. The parameter is the sequence to start after the door opens, not a callback.
    /// </summary>
    void OpenLift(CompositionSequence animOnFinish)
    {
        PlaySound(S_OPEN_LIFT, false);

        m_animationLiftDoorOpen.ShowAndPlay();
        m_animationLiftDoorOpen.onFinish = sequence =>
        {
            m_animationLiftDoorOpen.StopAndHide();
            animOnFinish.ShowAndPlay();
        };
    }

    /// <summary>
    /// Plays a dialog movie together with the shared dialog sound and the voice clip, loading
    /// subtitles from dialogName plus ".srt" (for example 31_about_armor.srt). When the movie ends,
    /// the voice and the sound are stopped and then the optional onFinish runs; a null onFinish is
    /// skipped.
    /// </summary>
    void CreateMasterDialog(string movieName, string dialogName, string voice, float duration, 
                            Action onFinish)
    {
        // play sound
        PlaySound(S_DIALOG_SFX, false);
        // play voice
        PlayVoice(voice);

        var movie = PlayMovie(movieName, duration, dialogName + ".srt");
        movie.onFinish += () =>
        {
            StopVoice(voice);
            StopSound(S_DIALOG_SFX);
            
            if (onFinish != null)
                onFinish();
        };
    }
}
