/*
 * Applying the hot kettle plays an animation, then shows a tip and fades in symbols; from then on,
 * clicking the background shows a follow-up tip. Both branches add the same journal page. Only the
 * first-time branch sets the flag that lets the hint system point at the code puzzle in the hole
 * zoom.
 */
using UnityEngine;

public class Scene_107_zoom_mirror : ZoomSceneWide
{
    const string T_HOT_KETTLE = "107_hot_kettle";

    const string TIP_HOT_KETTLE = "107_zoom_04_click_on_cup";
    const string TIP_ON_KETTLE_APPLYED = "107_zoom_mirror_on_kettle_applyed";
    const string TIP_AFTER = "107_zoom_mirror_after_kettle_used_on_click";

    const string S_MIRROR_IDLE = "107/107_zoom_mirror_idle";
    const string S_MIRROR_TEAPOT = "107/107_zoom_mirror_teapot";


    [SerializeField]
    ActiveZone m_zoneApplyKettle;

    [SerializeField]
    Sprite m_background;

    [SerializeField]
    CompositionSequence m_animKettleApplying;
    [SerializeField]
    CompositionSequence m_animSymbolsFadein;

    public override void Awake()
    {
        base.Awake();
        m_animKettleApplying.Stop();
        m_animSymbolsFadein.StopAndHide();
    }


    public override void Start()
    {
        base.Start();

        PlayInternoise(S_MIRROR_IDLE);

        AddApplyToolTask(T_HOT_KETTLE, m_zoneApplyKettle, delegate (Task task)
        {
            m_zoneApplyKettle.Hide();
            if (!task.complete)
            {
                // The hole zoom clears this flag again on its first token swap.
                GameState.Set("106_code_ready_to_hint", true);

                Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_14");

                m_animKettleApplying.onFinish += delegate (CompositionSequence a)
                {
                    ShowTip(TIP_ON_KETTLE_APPLYED);
                    m_animSymbolsFadein.ShowAndPlay();
                    ShowTipOnClick(m_background, TIP_AFTER);
                };
                m_animKettleApplying.Play();

                PlaySound(S_MIRROR_TEAPOT);

            }else
            {
                // The already-complete branch skips the animation, the sound and the one-time tip,
                // and goes straight to the faded-in symbols.
                ShowTipOnClick(m_background, TIP_AFTER);

                Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_14");

                m_animKettleApplying.Rewind(true);
                m_animSymbolsFadein.ShowAndPlay();
            }
        }, TIP_HOT_KETTLE);
    } //Start
}
