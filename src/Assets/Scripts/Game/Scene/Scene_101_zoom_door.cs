/*
 * Zoom on the door lock. Applying 101_hand sets 101_door_open, plays the lock sound and animation,
 * and closes the zoom half a second after the animation's duration. The main room reads that flag
 * to open the door. If the task is already complete, the zoom closes after 1.5 s.
 */
using System;
using UnityEngine;

[Serializable]
public class Scene_101_zoom_door : ZoomSceneTall
{
    const string GS_DOOR_OPEN = "101_door_open";

    const string T_HAND = "101_hand";

    const string TIP_HAND = "101_zoom_04_click_on_hand_place";
	
	const string S_OPEN_LOCK = "101/101_zoom_door_open_lock";

    [SerializeField]
    ActiveZone m_zoneApplyHand;
    [SerializeField]
    CompositionSequence m_animationOpenLock;

    public override void Awake()
    {
        base.Awake();
        m_animationOpenLock.StopAndHide();
    }

    public override void Start()
    {
        base.Start();
        AddApplyToolTask(T_HAND, m_zoneApplyHand, delegate(Task task)
        {
            m_zoneApplyHand.Hide();
            if (!task.complete)
            {
                DisableAt(m_animationOpenLock.duration + 0.5f);
                GameState.Set(GS_DOOR_OPEN, true);
				PlaySound(S_OPEN_LOCK, false);
                m_animationOpenLock.ShowAndPlay();
            }
            else
            {
                DisableAt(1.5f);
            }
        }, TIP_HAND, false);
    }
}
