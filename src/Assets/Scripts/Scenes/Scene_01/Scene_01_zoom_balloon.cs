/*
 * Applies scissors to the balloon zone, plays the departure sequence, grants the balloon tool and
 * then makes the valve collectible. Awake hides the valve zone, the departure sequence and the
 * balloon layer, so the Start callbacks decide what is visible. The scissors callback either plays
 * everything live, with input blocked until the sequence's onFinish runs, or jumps straight to the
 * end layout when task.complete is already true. The valve find task records its pick in
 * GameState. The scene disables itself 1.5 after the valve's tool-found screen finishes.
 */
using UnityEngine;

public class Scene_01_zoom_balloon : ZoomSceneTall
{
    private const string GS_AEROSTAT_PICKED = "01_aerostat_picked";
    private const string GS_VALVE_PICKED = "01_valve_picked";

    private const string S_BALOON_IDLE = "01/zoom_balloon_idle";
    private const string S_APPLY_SCISSORS = "01/zoom_balloon_apply_scissors";

    private const string TIP_BALOON = "01_zoom_balloon";

    private const string T_SCISSORS = "03_scissors";
    private const string T_BALOON = "01_balloon";
    private const string T_VALVE = "01_valve";

    [SerializeField]
    private ActiveZone m_zoneApplyScissors;
    [SerializeField]
    private ActiveZone m_zoneTakeValve;
    [SerializeField]
    private Sprite m_layerBaloon;
    [SerializeField]
    private Sprite m_layerValve;
    [SerializeField]
    private CompositionSequence m_animAerostatOut;
    [SerializeField]
    private CompositionSequence m_animAerostatIdle;

    public override void Awake()
    {
        base.Awake();
        m_zoneTakeValve.Hide();
        m_animAerostatOut.StopAndHide();
        m_layerBaloon.Hide();
    }

    public override void Start()
    {
        base.Start();
        // Loops the idle sound until the scissors callback stops it and plays the one-shot cutting
        // sound in its place.
        PlaySound(S_BALOON_IDLE, true);
        ShowTipOnClick(m_zoneApplyScissors, TIP_BALOON);
        AddApplyToolTask(T_SCISSORS, m_zoneApplyScissors, delegate (Task task)
        {
            m_zoneApplyScissors.Hide();
            m_animAerostatIdle.StopAndHide();
            
            // Animated path: the input blocker stays up until the departure sequence finishes, so
            // no other zone can be clicked mid-animation.
            if (!task.complete)
            {
                StopSound(S_BALOON_IDLE);
                PlaySound(S_APPLY_SCISSORS, false);
                m_zoneTakeValve.Show();
                m_inputBlocker.Show();
                GameState.Set(GS_AEROSTAT_PICKED, true);
                m_animAerostatOut.ShowAndPlay();
                m_animAerostatOut.onFinish = delegate (CompositionSequence finish)
                {
                    m_inputBlocker.Hide();
                    m_animAerostatOut.Hide();
                    m_layerBaloon.Show();
                    m_layerBaloon.Hide();
                    // The balloon's found screen also ends in OnToolFoundFinish, but only the
                    // valve's name schedules disabling there.
                    ToolFoundScreen.Show(Tools.Add(T_BALOON));
                };
            } else
            {
                // Already-complete path: the valve zone is shown without sound or animation, and
                // the departure sequence and balloon layer stay hidden.
                m_zoneTakeValve.Show();
                m_animAerostatOut.Hide();
                m_layerBaloon.Hide();
            }

            
        }, false);

        AddFindToolTask(T_VALVE, m_layerValve.gameObject, m_zoneTakeValve, delegate(Task task)
        {
            if (!task.complete)
            {
                GameState.Set(GS_VALVE_PICKED, true);
            } else
            {
                DisableAt(1.5f);
            }
        });
    }


    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (tool.name == T_VALVE)
        {
            DisableAt(1.5f);
        }
    }
}
