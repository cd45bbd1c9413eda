/*
 * Shows the chamber zoom, which links to the aerostat and plank-bed zooms. Its layers are synced
 * to GameState on Start and after each inner zoom closes. The rag layer switches to open when
 * GS_RAG_OPEN is set, and both light layers hide once the lights flag is set. The zoom closes
 * itself once the lights flag is set and the hose is held, the same pair the corridor uses to hide
 * its link here.
 */
using UnityEngine;

public class Scene_05_zoom_chamber : ZoomSceneWide
{
	/// <summary>
	/// Read live from GameState, so the value reflects changes made in inner zooms before
	/// ValidateLayers runs.
	/// </summary>
	private bool ligtsPicked
	{
		get 
		{
			return GameState.Has(GS_LIGHTS_PICKED);
		}
	}
	private bool burnerPicked
	{
		get
		{
			return Tools.Have(T_HOSE);
		}
	}

    public override void Awake()
	{
		base.Awake();
		CreateZoomLink( m_zoneZoomAerostat, LVL_Z_AEROSTAT);
		CreateZoomLink( m_zoneZoomBed, LVL_Z_BED); 
		m_layerRagOpen.Hide();
	}
    const string GS_RAG_OPEN = "05_rag_open";
			const string GS_LIGHTS_PICKED = "05_lights_picked";
			const string GS_AEROSTAT_PICKED = "05_aerostat_picked";
	const string LVL_Z_AEROSTAT = "05_zoom_aerostat";	
	const string LVL_Z_BED = "05_zoom_plank_bed";

	const string TIP_CHAMBER = "05_zoom_chamber";
	const string T_HOSE = "05_hose";
	const string S_BALLOON_UP = "05/baloon_up";

	[SerializeField] ActiveZone m_zoneZoomAerostat;
	[SerializeField] ActiveZone m_zoneZoomBed;

	[SerializeField] Sprite m_layerRagOpen;
	[SerializeField] Sprite m_layerRagClose; 
	[SerializeField] Sprite m_layerLights1;
	[SerializeField] Sprite m_layerLights2;

	public override void Start()
	{
		base.Start();
		ValidateLayers();
	}
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose( zoom );
		ValidateLayers();
	}
	void ValidateLayers()
	{
		// Only the open direction is handled. Without the flag, the Awake-hidden open layer and
		// the closed layer stay as they are.
		if( GameState.Has( GS_RAG_OPEN ) )
		{
			m_layerRagClose.Hide();
			m_layerRagOpen.Show();
		}
		if( GameState.Has( GS_LIGHTS_PICKED ) )
		{
			m_layerLights1.Hide();
			m_layerLights2.Hide();
		}
		// Checked last, so the layers are updated before the zoom closes.
		if(ligtsPicked && burnerPicked)
			Disable();
	}

}
