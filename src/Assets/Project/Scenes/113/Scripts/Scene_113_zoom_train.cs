/*
 * Zoom scene driven by a two-step tool chain: TNT first, then matches. Awake hides the matches
 * zone and the explosion and stops the insertion animation. Start sets the safe hint flag, adds a
 * journal page and hooks a tip to the number zone. Applying TNT reveals the matches zone, and a
 * fresh application blocks input until the insertion animation ends. Applying matches swaps the
 * TNT animation for the explosion and schedules DisableAt.
 */
using UnityEngine;
using System;

public class Scene_113_zoom_train : ZoomSceneTall
{
    private const string T_MATCHES = "102_matches";

    private const string T_TNT = "112_tnt";

    private const string TIP_MATCHES = "113_matches";

    private const string TIP_TNT = "113_zoom_04_click_on_stone";

    private const string TIP_NUMBER = "113_zoom_04_click_on_number";

    private const string S_TRAIN_DYNAMITE_INSERTING = "113/113_zoom_train_dynamite_inserting";

    private const string S_TRAIN_EXPLOSION = "113/113_zoom_train_explosion";

    [SerializeField]
    private ActiveZone m_zoneApplyMatches;

    [SerializeField]
    private ActiveZone m_zoneApplyTnt;

    [SerializeField]
    private ActiveZone m_zoneTipNumber;

    [SerializeField]
    private CompositionSequence m_animBom;

    [SerializeField]
    private CompositionSequence m_animTntApplying;

    public override void Awake()
    {
        base.Awake();
        m_zoneApplyMatches.Hide();
        m_animBom.StopAndHide();
        m_animTntApplying.Stop();
    }

    public override void Start()
    {
        base.Start();

        // The key is written only when it is absent, so an existing value, even false, is kept.
        if (!GameState.Has("112_safe_ready_to_hint"))
            GameState.Set("112_safe_ready_to_hint", true);

        Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_17");

        ShowTipOnClick(m_zoneTipNumber, TIP_NUMBER);

        AddApplyToolTask(T_TNT, m_zoneApplyTnt, task =>
        {
            m_zoneApplyTnt.Hide();

            if (!task.complete)
            {
                m_zoneApplyMatches.Show();
                m_inputBlocker.Show();
                // The input blocker is hidden only by this handler, so clicks stay blocked until
                // the insertion animation finishes.
                m_animTntApplying.onFinish += anim =>
                {
                    m_inputBlocker.Hide();
                };
                m_animTntApplying.Play();
                PlaySound(S_TRAIN_DYNAMITE_INSERTING);
            }
            else
            {
                // When the task already reports complete, the final state is restored without the
                // blocker or the sound.
                m_animTntApplying.Rewind(loop: true);
                m_zoneApplyMatches.Show();
            }
        }
        , TIP_TNT
        );

        AddApplyToolTask(T_MATCHES, m_zoneApplyMatches, task =>
        {
            m_zoneApplyMatches.Hide();
            m_animTntApplying.Hide();
            m_animBom.Show();

            if (!task.complete)
            {
                // The delay is the explosion length plus 1.5 s; for example, a 2 s explosion
                // disables the zoom at 3.5 s.
                DisableAt(m_animBom.duration + 1.5f);

                m_animBom.Play();
                PlaySound(S_TRAIN_EXPLOSION);
            }
            else
            {
                m_animBom.Rewind(loop: true);

                DisableAt(1.5f);
            }
        }
        , TIP_MATCHES
        );

        // The number zone is also registered as a trigger task and shows the zoom cursor.
        AddTriggerTask(m_zoneTipNumber, cursor: Cursor.Type.Zoom);
    }
}
