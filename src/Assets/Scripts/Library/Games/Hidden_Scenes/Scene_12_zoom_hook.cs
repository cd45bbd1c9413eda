/*
 * Round zoom where the hatch opener is picked up from one zone. The first find sets the key
 * completion flag, and the zoom closes 1.5 seconds after that tool's found screen ends.
 */
using UnityEngine;

public class Scene_12_zoom_hook : ZoomSceneRound
{
	#region Constants

	private const string GS_KEY_COMPLETE = "12_key_complete";
	private const string T_OPENER = "12_opener_for_hatch";

	#endregion

	#region Variables

	[SerializeField]
	private ActiveZone m_zoneTakeKey;

	[SerializeField]
	private Sprite m_layerOpener;

	#endregion
	#region ZoomScene methods

	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_OPENER, m_layerOpener.gameObject, m_zoneTakeKey, task => {
			if (!task.complete)
			{
				GameState.Set(GS_KEY_COMPLETE, true);
			}
			else
			{
				// A restored task closes the zoom on the same delay.
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		if(tool.name == T_OPENER)
		{
			DisableAt(1.5f);
		}
	}
	#endregion
}
