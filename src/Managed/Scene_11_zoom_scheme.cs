using UnityEngine;

//
// Script: Scene_11_zoom_scheme
// Description: Scheme scene of minipanel scene with hint and punched card action
//

/// <summary>
/// Class represents the scheme scene with hint and punched card action
/// </summary>
public class Scene_11_zoom_scheme : ZoomSceneWide {

	private const string GS_BIG_HANDLE_TURN = "11_big_handle_turn"; // Game State - big handle has been turned
	private const string GS_TICKET_PICKED = "11_ticked_picked"; // Game State - ticket has been picked

	private const string T_TICKET = "11_ticket"; // Tool - Punchedd ticket
	
	// Names

	private const string TIP_SCHEME = "11_zoom_scheme_click"; // Tip - description of the scheme

	private const string S_LIGHTS = "11/lights"; // Lights sound

	[SerializeField] private ActiveZone m_zonePickedPunchedCard;
	[SerializeField] private ActiveZone m_zoneTip;

	[SerializeField] private Sprite m_layerPunchedCard; // Punched ticket to pick up

	[SerializeField] private CompositionSequence m_lampLight1;
	[SerializeField] private CompositionSequence m_lampLight2;

	/// <summary>
	///  Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();
		
		ShowTipOnClick(m_zoneTip, TIP_SCHEME);

		// The picked flag is set only on the first pick, not when the task is replayed as already
		// complete.
		AddFindToolTask(T_TICKET, m_layerPunchedCard.gameObject, m_zonePickedPunchedCard, task => {
			m_zonePickedPunchedCard.Hide();
			if (!task.complete) {
				GameState.Set(GS_TICKET_PICKED, true);
			}
		});


		// Exactly one lamp animation runs: the first once the big handle has been turned,
		// otherwise the second.
		if (GameState.Has(GS_BIG_HANDLE_TURN)) {
			m_lampLight1.ShowAndPlay();
			m_lampLight2.StopAndHide();
		} else {
			m_lampLight1.StopAndHide();
			m_lampLight2.ShowAndPlay();
		}


	}
}
