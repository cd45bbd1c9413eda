/*
 * Runs the elevator close-up, where inserting the heart raises a panel and reveals a go-up button,
 * and pressing the button loads the upper hall. Each task callback either plays its animations
 * (task.complete false) or, on a later visit, puts the result in place at once. The heart flag set
 * here is read by Scene_108_elevator to show its heart layer.
 */
using UnityEngine;

public class Scene_108_zoom_elevator : ZoomSceneTall {
    const string T_HEART = "101_heart";
    const string TIP_HEART = "108_zoom_02_click_on_tubes";

    const string GS_BUTTON_GO_UP_ALREADY_PRESSED = "108_zoom_elevator_button_go_up_already_pressed";
    public const string GS_HEART_ALREADY_USED = "108_heart_already_used";

    const string LVL_109_HALL = "109_hall";
    const string LVL_108_HALL = "108_elevator";

    const string S_ELEVATOR_HEART_INSERT = "108/108_zoom_elevator_heart_inserting";
    const string S_ELEVATOR_PANEL_UP = "108/108_zoom_elevator_panel_up";
    const string S_ELEVATOR_IDLE = "109/109_zoom_elevator_idle";

    [SerializeField]
    ActiveZone m_portalHall;

    [SerializeField]
    ActiveZone m_zoneApplyHeart;
    [SerializeField]
    ActiveZone m_zoneTriggerGoUp;
    [SerializeField]
    Sprite m_background108;
    [SerializeField]
    Sprite m_background109;

    [SerializeField]
    CompositionSequence m_animHeartIdle;
    [SerializeField]
    CompositionSequence m_animHeartInserting;
    [SerializeField]
    CompositionSequence m_animPanelUp;

    public override void Awake() {
        base.Awake();
        CreateLevelLink(m_portalHall, LVL_109_HALL, Cursor.Type.MoveUp);

        // The 109 background shows when the last level was 109_hall, otherwise the 108 one, so
        // exactly one of the two is visible.
        m_background109.visible = LVL_109_HALL == Profiles.current.lastLevel;
        m_background108.visible = !m_background109.visible;

        m_zoneTriggerGoUp.Hide();
        m_portalHall.Hide();
        m_animHeartIdle.StopAndHide();
        m_animHeartInserting.Stop();
        m_animPanelUp.Stop();
    }

    public override void Start() {
        base.Start();
        PlaySound(S_ELEVATOR_IDLE, true);

        #region applying heart anim   
        AddApplyToolTask(T_HEART, m_zoneApplyHeart, task => {
            m_zoneApplyHeart.Hide();
            if (!task.complete)
            {
                GameState.Set(GS_HEART_ALREADY_USED, true);
                m_zoneTriggerGoUp.Show();
                // Input stays blocked from the start of the heart insertion until the panel
                // animation ends; onFinish chains insertion, heart idle and panel up in that
                // order.
                m_inputBlocker.Show();
                m_animHeartInserting.onFinish += animInsert => {
                    m_animHeartIdle.ShowAndPlay();
                    m_animPanelUp.onFinish += panimPanel => {
                        m_inputBlocker.Hide();
                    };
					PlaySound(S_ELEVATOR_PANEL_UP, false);
                    m_animPanelUp.Play();
				};
				PlaySound(S_ELEVATOR_HEART_INSERT, false);
                m_animHeartInserting.Play();
            }
            else
            {
                // Replay: insertion and panel are shown in their rewound state with the heart
                // idling, and the button is made available again.
                m_animHeartInserting.Rewind(false);
                m_animHeartInserting.Rewind(true);
                m_animHeartIdle.ShowAndPlay();
                m_animPanelUp.Rewind(false);
                m_animPanelUp.Rewind(true);
                m_zoneTriggerGoUp.Show();
            }
        }, TIP_HEART);
        #endregion

        AddTriggerTask (m_zoneTriggerGoUp, task => {
			// The button flag is set in both modes. A fresh press loads 109_hall directly; on a
			// later visit the hall portal is shown instead.
			m_zoneTriggerGoUp.Hide();
			GameState.Set (GS_BUTTON_GO_UP_ALREADY_PRESSED, true);
			if (!task.complete)
            { 
				PlaySound("108/108_zoom_elevator_button_click", false);
                App.LoadLevel(LVL_109_HALL);
			}
			else
			{
                m_portalHall.Show();
			}
		}, Cursor.Type.HandAnimated);
    }
}
