/*
 * Zoom on the drain. Applying 102_ball sets 101_gutter_down, which the main room reads, plays the
 * glove animation and reveals the take-hand zone. Taking 101_hand then closes the zoom after 1.5
 * s. A tip zone explains the hand until the ball is applied.
 */
using System;
using UnityEngine;

[Serializable]
public class Scene_101_zoom_drain : ZoomSceneTall
{
    const string GS_GUTTER_DOWN = "101_gutter_down";

    const string T_HAND = "101_hand";
    const string T_BALL = "102_ball";

    const string TIP_HAND = "101_zoom_03_click_on_hand";
    const string TIP_BALL = "101_zoom_03_click_on_iron_ball_place";

	const string S_GET_GLOVE = "101/101_zoom_drain_get_glove";
    const string S_IDLE = "101/101_zoom_drain_idle";

    [SerializeField]
    ActiveZone m_zoneApplyBall;
    [SerializeField]
    ActiveZone m_zoneTakeHand;
    [SerializeField]
    ActiveZone m_zoneTipHand;
    [SerializeField]
    Sprite m_layerHand;
    [SerializeField]
    CompositionSequence m_animationGetGlove;

    public override void Awake()
    {
        base.Awake();
        m_layerHand.Hide();
        m_zoneTakeHand.Hide();
        m_animationGetGlove.Stop();
    }

    public override void Start()
    {
        base.Start();
        PlaySound(S_IDLE, true);
        ShowTipOnClick(m_zoneTipHand, TIP_HAND);

        AddApplyToolTask(T_BALL, m_zoneApplyBall, delegate(Task task)
        {
            m_zoneApplyBall.Hide();
            m_zoneTipHand.Hide();
            if (!task.complete)
            {
                m_zoneTakeHand.Show();
                // Input is blocked while the glove animation plays and released in its finish
                // handler.
                m_inputBlocker.Show();
				PlaySound(S_GET_GLOVE, false);
                GameState.Set(GS_GUTTER_DOWN, true);
                m_animationGetGlove.Play();
                m_animationGetGlove.onFinish += delegate(CompositionSequence sequence)
                {
                    m_inputBlocker.Hide();
                };
            }
            else
            {
                // The complete branch shows the take-hand zone without playing the animation or
                // setting the flag again.
                m_animationGetGlove.Rewind();
                m_animationGetGlove.Rewind(true);
                m_zoneTakeHand.Show();
            }
        }, TIP_BALL, false);
            

        AddFindToolTask(T_HAND, m_layerHand.gameObject, m_zoneTakeHand, delegate(Task task)
        {
            // Covers a hand already found: once the task reports complete, the zoom closes.
            if (task.complete)
            {
                DisableAt(1.5f);
            }
        });
    }

    /// <summary>
    /// A newly found 101_hand closes the zoom once its found screen finishes.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (tool.name == T_HAND)
        {
            DisableAt(1.5f);
        }
    }
}
