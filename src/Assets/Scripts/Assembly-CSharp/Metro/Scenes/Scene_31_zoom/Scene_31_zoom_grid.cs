/*
 * Handles applying the champagne to the bottle zone. The first time, it plays the shot, sets
 * GS_SHOT_COMPLETE and plays the button animation, disabling the zoom after that animation's
 * duration. The completed path rewinds the animation and disables the zoom after 1.5 seconds.
 */
using UnityEngine;

public class Scene_31_zoom_grid : ZoomSceneTall
{
    const string T_CHAMAGNE = "31_champagne";
    const string GS_SHOT_COMPLETE = "31_shot_complate";
    const string TIP_BUTTON = "31_zoom_grid_click_on_button";
    const string S_SHOT = "31/shot";

    [SerializeField]
    ActiveZone m_zoneBotle;
    [SerializeField]
    CompositionSequence m_animButtonEnabling;

    public override void Awake()
    {
        base.Awake();
        m_animButtonEnabling.Stop();
    }
    
    public override void Start()
    {
        base.Start();
        AddApplyToolTask(T_CHAMAGNE, m_zoneBotle, task =>
            {
                m_zoneBotle.Hide();
                if(!task.complete)
                {
                    PlaySound(S_SHOT);
                    GameState.Set(GS_SHOT_COMPLETE, true);
                    DisableAt(m_animButtonEnabling.duration);
                    m_animButtonEnabling.Play();
                }
                else
                {
                    m_animButtonEnabling.Rewind();
                    DisableAt(1.5f);
                }
            }, TIP_BUTTON);
    }
}
