/*
 * Runs the armor close-up: the player takes the clock keys, then applies the activator, which
 * reveals a run zone, and clicking that zone sets GS_ARMOR_ACTIVATED and plays the guard movie.
 * The lord's chambers scene reads that flag to hide the master and play its after-off dialog. Each
 * task callback has a first-time branch with sound and animation, and a branch for an already
 * completed task that only restores the end state.
 */
using System;

using UnityEngine;

public class Scene_31_zoom_armor : ZoomSceneWide
{
    const string GS_ARMOR_ACTIVATED         = "31_armor_activated";

    const string T_KEYS         = "31_key_to_the_clock";
    const string T_ACTIVATOR    = "33_activator_armor";
    const string CT_NAME        = "31_armor_ct";
    const string TIP_ARMOR      = "31_zoom_armor_click_on_activator_place";

    const string M_GUARD        = "31_guard";
    const float  MT_GUARD       = 9f;

    // Sounds

    const string S_MOVIE_GUARD      = "31/movie_guard";
    const string S_APPLY_ACTIVATOR  = "31/apply_activator";

    [SerializeField]
    ActiveZone m_zoneTakeKeys;

    [SerializeField]
    ActiveZone m_zoneApplyActivator;

    [SerializeField]
    ActiveZone m_zoneRun;

    [SerializeField]
    Sprite m_layerKeys;

    [SerializeField]
    CompositionSequence m_animationInsertHeart;

    public override void Awake()
    {
        base.Awake();

        // The run zone stays hidden until the activator task shows it.
        m_zoneRun.Hide();
        m_animationInsertHeart.Stop();
    }

    public override void Start()
    {
        base.Start();

        AddFindToolTask(T_KEYS, m_layerKeys.gameObject, m_zoneTakeKeys, task => 
        {
            if (!task.complete)
            {
            }
        });

        AddApplyToolTask(T_ACTIVATOR, m_zoneApplyActivator, task =>
        {
            m_zoneApplyActivator.Hide();

            if (!task.complete) 
            {
                GameState.Set("33_gate_ready_to_hint", true);
                m_zoneRun.Show();
                // Input stays blocked until the heart insertion animation finishes.
                m_inputBlocker.Show();

                PlaySound(S_APPLY_ACTIVATOR, false);
                m_animationInsertHeart.Play();

                m_animationInsertHeart.onFinish += sequence =>
                {
                    m_inputBlocker.Hide();
                };
            } 
            else 
            {
                m_zoneRun.Show();
                // Restoring puts the insertion animation on its last frame without playing it.
                m_animationInsertHeart.Rewind(to_end: false);
                m_animationInsertHeart.Rewind(to_end: true);
            }

        }, TIP_ARMOR);

        AddTriggerTask(m_zoneRun, task =>
        {
            m_zoneRun.Hide();
            
            if (!task.complete)
            {
                Profiles.current.journal.AddPage("Chapter_04/Story_04_13");

                PlaySound(S_MOVIE_GUARD, false);
                // Set before the movie starts, so the flag is stored even before the movie's
                // finish handler runs.
                GameState.Set(GS_ARMOR_ACTIVATED, true);
                var movie = PlayMovie(M_GUARD, MT_GUARD);   
                movie.onFinish += () =>
                {
                    ShowTip("31_remove_guards");
                    StopSound(S_MOVIE_GUARD);
                    DisableAt(1.5f);
                };
            }
            else
            {
                DisableAt(1.5f);
            }
            
        }, Cursor.Type.HandAnimated);
    }
}
