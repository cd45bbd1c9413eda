/*
 * Door zoom: applying the punch card plays the card animation and then the door opening, and
 * disables the zoom once both have had time to finish. On a return visit with the task already
 * complete, the zoom disables itself immediately.
 */
using UnityEngine;

public class Scene_33_zoom_door : ZoomSceneTall
{
	private const string T_PUNCHCARD = "33_punch_card";

	private const string TIP_LOCK	 = "33_zoom_door_click_on_lock";

	private const string S_APPLY_HADLE	= "33/apply_handle";

	[SerializeField] private ActiveZone m_zoneApplyPunchCard;

	[SerializeField] private CompositionSequence m_animPunchcardApplying;
	[SerializeField] private CompositionSequence m_animDoorOpening;

	public override void Awake()
	{
		base.Awake();

		m_animDoorOpening.StopAndHide();
		m_animPunchcardApplying.Stop();
	}
	
	public override void Start()
	{
		base.Start();
		
		AddApplyToolTask(T_PUNCHCARD, m_zoneApplyPunchCard, (Task task) => {
			m_zoneApplyPunchCard.Hide();
			
			if(!task.complete) {
				PlaySound(S_APPLY_HADLE, false);

				// The delay covers both animations plus 0.5 s of slack; for example, durations of
				// 1.2 s and 2.0 s disable the zoom at 3.7 s.
				DisableAt(m_animPunchcardApplying.duration + m_animDoorOpening.duration + 0.5f);
				
				m_animPunchcardApplying.onFinish += (seq) => {
					seq.Hide();
					m_animDoorOpening.ShowAndPlay();
				};
				
				m_animPunchcardApplying.Play();
			}
			else {
				Disable();
			}
		}, TIP_LOCK, false);
	}
}
