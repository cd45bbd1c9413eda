/*
 * Offers the scissors as a find-tool task. The first find sets 03_scissors_picked. The zoom
 * disables itself when the task is already complete, or when OnToolFoundFinish runs for the
 * scissors.
 */
using UnityEngine;

public class Scene_03_zoom_bucket : ZoomSceneRound 
{
	private const string GS_SCISSORS = "03_scissors_picked";
	private const string T_SCISSORS = "03_scissors";

	[SerializeField] ActiveZone m_zoneTakeScissors;
	[SerializeField] Sprite m_layerScissors;
	
	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_SCISSORS, m_layerScissors.gameObject, m_zoneTakeScissors, (task) =>
		{
			if (!task.complete)
			{
				GameState.Set(GS_SCISSORS, true);
			}
			else
			{
				Disable();
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		
		if (tool.name == T_SCISSORS)
		{
			Disable();
		}
	}
}
