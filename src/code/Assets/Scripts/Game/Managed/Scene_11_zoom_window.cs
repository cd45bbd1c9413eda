using UnityEngine;

//
// Script: Scene_11_zoom_window
// Description: Zoom window and broken glass
//

/// <summary>
/// Class represents zoom window with receiving of broken glass tool
/// </summary>
public class Scene_11_zoom_window : ZoomSceneTall {
	private const string GS_LOC_07_LAMP_FOUND = "07_uv_lamp_off"; // Game State - lamp on the wall found
	private const string GS_GLASS_FOUND = "11_glass_found";  // Game State - Glass was found

	private const string T_BROKEN_GLASS = "11_broken_glass"; // Tool Broken Glass
	private const string T_MITTEN = "07_mitten"; // Tool Mitten

	// Names
	
	private const string TIP_GLASS = "11_zoom_window_glass"; // Tip - look at broken window


	// Zones
	[SerializeField] private ActiveZone m_zonePickedGlass;

	// Sprites
	[SerializeField] private Sprite m_layerGlass;

	public override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();

		// The mitten is applied to the glass zone, and this grants the broken glass tool.
		AddApplyToolTask(T_MITTEN, m_zonePickedGlass, task => {
			m_zonePickedGlass.Hide();
			m_layerGlass.Hide();
			if (!task.complete) {
				GameState.Set(GS_GLASS_FOUND, true);
				// On first use the tool is added after a 0.01 s timer. The zoom closes once the
				// found screen is dismissed.
				AddTimer(0.01f, timer => {
					Tool glass = Tools.Add(T_BROKEN_GLASS);
					ToolFoundScreen.Show(glass, screen => {
						Disable();
					});
				});
				
			} else {
				// On a restored task the glass is granted only if it is not already held, so it is
				// never added twice.
				if (!Tools.Have(T_BROKEN_GLASS)) {
					Tool glass = Tools.Add(T_BROKEN_GLASS);
					ToolFoundScreen.Show(glass, screen => {
						Disable();
					});
				} else {
					Disable();
				}
			}
		},
		TIP_GLASS
		);

	}
}
