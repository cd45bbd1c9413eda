/*
 * Round zoom with one find task for the ring. Finding it sets the ring completion flag that the
 * mail zoom reads, and the zoom closes 1.5 seconds after the ring's found screen finishes.
 */
using UnityEngine;

public class Scene_12_zoom_colb_with_ring : ZoomSceneRound
{
	#region Constants

	private const string GS_ZOOM_RING_COMPLETE = "12_zoom_ring_complete";
	private const string T_RING = "12_ring";

	#endregion

	#region Variables

	[SerializeField]
	private ActiveZone m_zoneTakeRing;
	[SerializeField]
	private Sprite m_layerRing;

	#endregion
	#region ZoomScene methods

	public override void Awake ()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_RING, m_layerRing.gameObject, m_zoneTakeRing, task => {
			if (!task.complete)
			{
				GameState.Set(GS_ZOOM_RING_COMPLETE, true);
			}
			else
			{
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// The name check keeps the found screens of other tools from closing the zoom.
		if(tool.name == T_RING)
		{
			DisableAt(1.5f);
		}
	}

	#endregion
}
