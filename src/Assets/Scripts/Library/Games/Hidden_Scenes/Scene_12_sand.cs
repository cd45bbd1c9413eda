/*
 * Round zoom where the player applies the bag tool to one zone. The first time, it records a
 * completion flag, grants the sand tool, and closes itself 1.5 seconds after the found screen
 * returns.
 */
using UnityEngine;

public class Scene_12_sand : ZoomSceneRound
{
	#region Constants

	private const string GS_SAND_COMPLETE = "12_sand_complete";
	private const string T_SAND = "12_sand";
	private const string T_BAG = "12_bag";
	private const string TIP_SAND = "12_zoom_sand";

	#endregion

	#region Variables

	[SerializeField]
	private ActiveZone m_zoneApplyBag;

	#endregion
	#region ZoomScene methods

	public override void Start()
	{
		base.Start();

		AddApplyToolTask(T_BAG, m_zoneApplyBag, task =>
		{
			m_zoneApplyBag.Hide();

			// When the task was already complete, no sand tool is granted again and the zoom just
			// closes on the same delay.
			if (!task.complete)
			{
				GameState.Set(GS_SAND_COMPLETE, true);

				var tool = Tools.Add(T_SAND);

				ToolFoundScreen.Show(tool, fs => {
					DisableAt(1.5f);
				});
			}
			else
			{
				DisableAt(1.5f);
			}
		}, TIP_SAND);
	}

	#endregion
}
