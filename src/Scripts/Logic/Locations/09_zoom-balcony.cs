/*
 * Runs the balcony zoom where the spyglass is applied to the tripod zone. The first application
 * plays the placing animation and sets 09_spyglass_placed, which the deckhouse reads to show the
 * spyglass; when the animation ends, the telescope layer and the link to the coordinates zoom
 * appear. A task already complete shows them at once. Closing a child zoom after 09_sky_take_left
 * is set disables this zoom after 1.5 s.
 */
using UnityEngine;

public class Scene_09_zoom_balcony : ZoomSceneWide
{
	// Game state keys
    private const string	GS_SPYGLASS_PLACED = "09_spyglass_placed";

    // Level links
    private const string    LVL_Z_COORDINATES_2 = "09_zoom_coordinates2";

    // Tips
    private const string    TIP_TRIPOD = "09_zoom_balcony_tripod";

    // Tools
    private const string    T_SPYGLASS = "08_spyglass";

    // Sounds
    private const string	S_TELESCOPE 		= "09/apply_telescope";

    [SerializeField] ActiveZone m_zoneApplyTelescope;
    [SerializeField] ActiveZone m_zoneCoord;

    [SerializeField] Sprite m_layerTelescope;
    [SerializeField] CompositionElement m_layer_teleskop;
    [SerializeField] CompositionSequence m_animation_apply_spyglass;

	override public void Awake()
	{
        base.Awake();
        CreateZoomLink(m_zoneCoord, LVL_Z_COORDINATES_2);

        // These stay hidden until the spyglass task shows them.
        m_layerTelescope.Hide();
        m_zoneCoord.Hide();
        m_layer_teleskop.Hide();
        m_animation_apply_spyglass.StopAndHide();
	}
	
	override public void Start()
	{
        base.Start();

        // Clicking with no active tool shows the tripod tip instead.
        m_zoneApplyTelescope.onMouseClick += (a) =>
        {
            if (InventoryPanel.instance.activeTool == null)
            {
                ShowTip(TIP_TRIPOD);
            }
        };

        AddApplyToolTask(T_SPYGLASS, m_zoneApplyTelescope, (Task task) =>
		{
			m_zoneApplyTelescope.Hide();
			if(!task.complete)
			{
				// Passes the animation length minus 0.35 s, e.g. 1.65 for a 2 s animation.
				PlaySoundAt(S_TELESCOPE, m_animation_apply_spyglass.duration - 0.35f);

				GameState.Set(GS_SPYGLASS_PLACED, true);

				m_animation_apply_spyglass.ShowAndPlay();
				m_animation_apply_spyglass.onFinish = (CompositionSequence finish) => 
                {
					m_animation_apply_spyglass.Hide();
					m_layer_teleskop.Show();
                    m_zoneCoord.Show();
				};
			}
			else
			{
                m_zoneCoord.Show();
				m_layer_teleskop.Show();
			}
		}, false);
	}

	override public void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);

        if (GameState.Has("09_sky_take_left"))
        {
            DisableAt(1.5f);
        }
	}
}
