/*
 * Round zoom where applying the lens reveals a planet zone. Clicking that zone sets
 * "18_zoom_telescope_opened" and disables the zoom. When the zoom closes, the observatory's
 * ValidateLayers sees the flag and opens the telescope view.
 */
using UnityEngine;

public class Scene_18_zoom_lens : ZoomSceneRound
{
	
	private const string GS_ZOOM_TELESCOPE_OPENED = "18_zoom_telescope_opened";
	private const string TIP_TELESCOPE = "18_telescope";
	private const string T_LENS = "18_lens";
	
	[SerializeField]
	private ActiveZone m_zoneApplyLens;
	
	[SerializeField]
	private ActiveZone m_zoneZoomPlanet;
	
	[SerializeField]
	private GameContainer m_layerLens;
	
	public override void Awake()
	{
		base.Awake();
		this.m_layerLens.Hide();
		this.m_zoneZoomPlanet.Hide();
	}
	
	public override void Start()
	{
		base.Start();
		base.AddApplyToolTask("18_lens", this.m_zoneApplyLens, delegate (Task task)
		{
			this.m_zoneApplyLens.Hide();
			this.m_layerLens.Show();
			this.m_zoneZoomPlanet.Show();
		}, "18_telescope", false);
		// Only the first click sets the flag and disables the zoom. If the task is already
		// complete, this does nothing.
		base.AddTriggerTask(this.m_zoneZoomPlanet, delegate (Task task)
		{
			if (!task.complete)
			{
				GameState.Set("18_zoom_telescope_opened", true);
				this.Disable();
			}
		}, new Cursor.Type?(Cursor.Type.Zoom));
	}
}
