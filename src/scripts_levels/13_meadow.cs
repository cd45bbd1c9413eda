/*
 * Sets up the meadow location and keeps its visuals in line with saved GameState flags. Awake
 * wires the zoom and level links, hides everything that appears later, and arms the squirrel click
 * chain. Start plays the arrival movie on the first visit, binds the scene click that starts the
 * robot movie, and restores the talk zone. ValidateLayers runs at Start and whenever a zoom
 * closes, so using the branch in the leg zoom turns into the robot-falling movie on return, and
 * SetIfNot guards that movie.
 */
using UnityEngine;
using System;

public class Scene_13_meadow : QuestScene
{
    /// <summary>
    /// Keys read and written through GameState. The 13_ keys guard the one-time events of this
    /// scene.
    /// </summary>
    const string GS_FROM_12_LOC = "13_from_12_loc";
    const string GS_MAG_TALK = "15_mag_talk_done";
    const string GS_CLICK_ON_SCENE = "13_click_on_scene";
    const string GS_SQUIRREL_GET_OUT = "13_squirrel_get_out";
    const string GS_LUMBERJACK_DESTROYED = "13_lumberjack_destroyed";
    const string GS_BRANCH_USED = "13_branch_used";

    const string T_SPROUT_TREE = "24_sprout_tree";
    const string S_IDLE = "13/idle";


    const string LVL_14_HOUSE_TREE = "14_house_tree";
    const string LVL_Z_LUMBERJECK = "13_zoom_lumberjeck";
    const string LVL_Z_LEG = "13_zoom_leg";

    /// <summary>
    /// Movie names, each paired with the float passed to PlayMovie alongside it.
    /// </summary>
    const string M_FIRST = "13_robot_saw";
    const float MT_FIRST = 33;

    const string TIP_LUMBERJACK = "13_lumberjack";

    const string M_FLY = "12_falling";
    const string MS_FLY = "12/12_falling";
    const float MT_FLY = 37;
    const string M_ROBOT_FALLING = "13_robot_fall";
    const float MT_ROBOT_FALLING = 10;

    /// <summary>
    /// Dialogue movies with their voices. The _2 set plays when the sprout tree tool is held.
    /// </summary>
    const string D_MOSTRAMUS = "13_nostramus";
    const float MT_NOSTRAMUS = 12;
    const string MV_NOSTRAMUS = "13/13_nostramus_voice";

    const string D_MOSTRAMUS_2 = "13_nostramus_2";
    const float MT_NOSTRAMUS_2 = 9;
    const string MV_NOSTRAMUS_2 = "13/13_nostramus_2_voice";

    [SerializeField]
    ActiveZone m_portalHouseTree;
    [SerializeField]
    ActiveZone m_zoneMag;
    [SerializeField]
    ActiveZone m_zoomLumberjeck;
    [SerializeField]
    ActiveZone m_zoneMagSecondTalk;
    [SerializeField]
    ActiveZone m_zoneSquirrelBlocker;
    [SerializeField]
    ActiveZone m_zonePushSquirrel;
    [SerializeField]
    ActiveZone m_zoneZoomLeg;


    [SerializeField]
    Sprite[] m_layersTrees;
    [SerializeField]
    Sprite[] m_layerBrokenTrees;
    [SerializeField]
    CompositionSequence m_animationCrashRobot;
    [SerializeField]
    CompositionSequence m_animationIdleNostramus;
    [SerializeField]
    CompositionSequence m_animationRobot;
    [SerializeField]
    CompositionSequence m_animGrassIdle;
    [SerializeField]
    CompositionSequence m_animGrassMove;
    [SerializeField]
    CompositionSequence m_animSquirrelJump;
    [SerializeField]
    CompositionSequence m_animSquirrleIdle;


    public override void Awake()
    {
        base.Awake();

        CreateFSZoomLink(m_zoomLumberjeck, LVL_Z_LUMBERJECK);
        CreateLevelLink(m_portalHouseTree, LVL_14_HOUSE_TREE, Cursor.Type.MoveUp);
        CreateZoomLink(m_zoneZoomLeg, LVL_Z_LEG);

        // Once the squirrel has left, its click zone and idle animation stay hidden on later
        // loads.
        if (GameState.Has(GS_SQUIRREL_GET_OUT))
        {
            m_zonePushSquirrel.Hide();
            m_animSquirrleIdle.Hide();
        }
        else
        {
            // The first click starts a chain. The idle squirrel finishes its current loop, then
            // the jump plays, then the grass idle finishes once, plays its move animation and
            // returns to looping.
            m_zonePushSquirrel.onMouseClick += (MouseResponder a) =>
            {
                ShowTip("13_click_on_aira");
                // The flag is saved at click time, before any of the animations have run.
                GameState.Set(GS_SQUIRREL_GET_OUT, true);
                m_zonePushSquirrel.Hide();
                m_animSquirrleIdle.cyclic = false;
                m_animSquirrleIdle.onFinish += (CompositionSequence e) =>
                {
                    m_animSquirrleIdle.Hide();
                    m_animSquirrelJump.onFinish += (CompositionSequence d) =>
                    {
                        m_animGrassIdle.cyclic = false;
                        m_animGrassIdle.onFinish += (CompositionSequence c) =>
                        {
                            m_animGrassIdle.Hide();
                            m_animGrassMove.onFinish += (CompositionSequence b) =>
                            {
                                m_animGrassMove.Hide();
                                m_animGrassIdle.cyclic = true;
                                m_animGrassIdle.ShowAndPlay();
                            };
                            m_animGrassMove.ShowAndPlay();
                        };
                    };
                    m_animSquirrelJump.ShowAndPlay();
                };
            };
        }

        // Until the scene has been clicked once, the input blocker covers it. The trigger task
        // bound in Start removes it.
        if (!GameState.Has(GS_CLICK_ON_SCENE))
        {
            m_inputBlocker.Show();
        }

        // Hidden on every load. Start and ValidateLayers show the ones that match the saved state.
        m_portalHouseTree.Hide();
        m_zoomLumberjeck.Hide();
        m_zoneZoomLeg.Hide();

        foreach (var layersTree in m_layerBrokenTrees)
        {
            layersTree.Hide();
        }

        m_animationCrashRobot.StopAndHide();
        m_animationRobot.StopAndHide();
        m_animationIdleNostramus.StopAndHide();
        m_zoneMagSecondTalk.Hide();
        m_animGrassIdle.Play();
        m_animGrassMove.StopAndHide();
        m_animSquirrelJump.StopAndHide();
        m_animSquirrleIdle.Play();

    }

    public override void Start()
    {
        base.Start();
        AudioSystem.PlayInternoise(S_IDLE);
        AudioSystem.PlayMusic("Les");
        Profiles.current.journal.AddPage("Chapter_03/Story_03_01");
        Profiles.current.journal.AddPage("Chapter_03/Story_03_02");


        // SetIfNot guards the arrival movie, the achievement part and the first-visit tip behind
        // GS_FROM_12_LOC.
        if (GameState.SetIfNot(GS_FROM_12_LOC, true))
        {
            GameState.Set("movie_unlock_" + 3, true);
            PlaySound(MS_FLY, false);
            var m = PlayMovie(M_FLY, MT_FLY);
            m.onFinish += () =>
            {
                StopSound(MS_FLY);
                AchievementsScreen.FindNewAchievementPart(1);
                AddTimer(0.5f, timer =>
                {
                    ShowTip("13_first_visit");
                });
                // In the demo the session ends after this movie, and the trigger task below is not
                // bound.
                if (App.DEMO)
                {
                    ShowEndDemo();
                }
            };
        }

        if (!App.DEMO)
        {
            // Both branches show the leg zoom and the broken trees. The !task.complete branch also
            // plays the robot movie, saves GS_CLICK_ON_SCENE and removes the blocker. The other
            // branch only restores the layout that movie leaves behind.
            AddTriggerTask(m_inputBlocker, (task) =>
            {
                m_zoneZoomLeg.Show();
                m_zoneSquirrelBlocker.Hide();
                HideAndShowTrees();
                if (!task.complete)
                {
                    PlaySound("13/robot_saw_sfx", false);
                    GameState.Set("movie_unlock_" + 4, true);
                    Profiles.current.journal.AddPage("Chapter_03/Story_03_03");
                    Profiles.current.journal.AddPage("Chapter_03/Story_03_04");
                    Profiles.current.journal.GoalsAdd("wiki/viki_15");
                    var m = PlayMovie(M_FIRST, MT_FIRST);
                    m.onFinish += () =>
                    {
                        ShowTip("13_after_movei_with_robot");
                        StopSound("13/robot_saw_sfx");
                        m_zoneMag.Hide();
                        m_portalHouseTree.Show();
                        m_animationRobot.ShowAndPlay();
                    };
                    // Saved as soon as the movie starts, so Awake does not raise the blocker again
                    // on later loads.
                    GameState.Set(GS_CLICK_ON_SCENE, true);
                    m_inputBlocker.Hide();
                }
                else
                {
                    m_zoneMag.Hide();
                    m_portalHouseTree.Show();
                    m_animationRobot.ShowAndPlay();
                }
            });
        }

        // The second talk zone and the idle animation are shown only when GS_MAG_TALK is saved.
        if (GameState.Has(GS_MAG_TALK))
        {
            m_animationIdleNostramus.ShowAndPlay();
            m_zoneMagSecondTalk.Show();
        }

        // Which dialogue plays depends on whether the sprout tree tool is held at click time.
        m_zoneMagSecondTalk.onMouseClick += (responder) =>
        {
            if (Tools.Have(T_SPROUT_TREE))
            {
                CreateDialogInScene(D_MOSTRAMUS_2, D_MOSTRAMUS_2, MV_NOSTRAMUS_2, MT_NOSTRAMUS_2);
            }
            else
            {
                CreateDialogInScene(D_MOSTRAMUS, D_MOSTRAMUS, MV_NOSTRAMUS, MT_NOSTRAMUS);
            }

        };

        ValidateLayers();
    }

    /// <summary>
    /// Re-checks the layers when a zoom closes; this is how the branch applied in the leg zoom
    /// takes effect here.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    /// <summary>
    /// Shows the broken-robot layout once GS_BRANCH_USED is saved. The first time, SetIfNot on
    /// GS_LUMBERJACK_DESTROYED plays the fall movie and applies the layout when the movie ends.
    /// Later calls apply the layout at once.
    /// </summary>
    void ValidateLayers()
    {
        Debug.Log("Before Block");
        if (GameState.Has(GS_BRANCH_USED))
        {
            Debug.Log("In Block");
            if (GameState.SetIfNot(GS_LUMBERJACK_DESTROYED, true))
            {
                PlaySound("13/robot_fall_sfx", false);
                var m = PlayMovie(M_ROBOT_FALLING, MT_ROBOT_FALLING);
                m.onFinish += () =>
                {
                    ShowTip("13_after_movie_with_broken_lumberjack");
                    StopSound("13/robot_fall_sfx");

                    m_animationIdleNostramus.StopAndHide();
                    m_zoomLumberjeck.Show();
                    m_animationCrashRobot.ShowAndPlay();
                    m_animationRobot.StopAndHide();
                    m_zoneZoomLeg.Hide();
                };
                // The talk zone is hidden straight away rather than after the movie.
                m_zoneMagSecondTalk.Hide();
            }
            else
            {
                Debug.Log("In Block 2");
                m_zoneMagSecondTalk.Hide();
                m_animationIdleNostramus.StopAndHide();
                m_zoomLumberjeck.Show();
                m_animationCrashRobot.ShowAndPlay();
                m_animationRobot.StopAndHide();
                m_zoneZoomLeg.Hide();
            }
        }
    }

    /// <summary>
    /// Blocks input and, after a 3f timer, shows the end-of-demo message. It loads the main menu
    /// when the dialog returns.
    /// </summary>
    void ShowEndDemo()
    {
        m_inputBlocker.Show();

        AddTimer(3f, a =>
        {
            MessageDialog.DoShow("message_dialog", Localization.GetString("end_of_demo"),
                dialog =>
                {
                    App.LoadScreen("main_menu");
                });
        });

    }

    #region Dialogs
    /// <summary>
    /// Plays the voice together with a movie that is given dialogName + ".srt". When the movie ends
    /// it calls onFinish, if one was given, and then stops the voice.
    /// </summary>
    void CreateDialogInScene(string movieName, string dialogName, string voice, float duration, Action onFinish = null)
    {
        PlayVoice(voice);
        var m = PlayMovie(movieName, duration, dialogName + ".srt");
        m.onFinish += () =>
        {
            if (onFinish != null)
            {
                onFinish();
            }
            StopVoice(voice);
        };
    }
    #endregion

    #region Action
    /// <summary>
    /// Swaps the intact tree layers for the broken ones.
    /// </summary>
    void HideAndShowTrees()
    {
        foreach (var layersTree in m_layersTrees)
        {
            layersTree.Hide();
        }

        foreach (var layersTree in m_layerBrokenTrees)
        {
            layersTree.Show();
        }
    }
    #endregion
}
