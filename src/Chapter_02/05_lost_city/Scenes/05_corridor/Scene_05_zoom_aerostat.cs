/*
 * Lets the player find the hose tool here; the callback calls Disable whatever task.complete is.
 */
using UnityEngine;

public class Scene_05_zoom_aerostat : ZoomSceneRound
{
    const string T_HOSE = "05_hose";
	
	[SerializeField] private ActiveZone m_zonePickedHose;

	[SerializeField] Sprite m_layerHose;


	public override void Start()
	{
		base.Start ();
			AddFindToolTask( T_HOSE, m_layerHose.gameObject, m_zonePickedHose, delegate(Task task)
			{
				Disable();
			});
	}
}
