using UnityEngine;

//
// Script: Scene_12_bomb
// Description: Zoom bomb scene
//

/// <summary>
/// Class represents zoom bomb scene
/// </summary>
public class Scene_12_bomb : ZoomSceneWide {
	
	// Names
	private const string TIP_BOMB = "12_zoom_bomb"; // Tip - description of the bomb
	
	// Zones
	[SerializeField] private ActiveZone m_zoneTip;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start() {
		base.Start();

		// Runs on every Start, so the journal page is added each time this zoom opens.
		Profiles.current.journal.AddPage("Chapter_02/Story_02_24");

		ShowTipOnClick(m_zoneTip, TIP_BOMB);

		
	}

} // class
