/*
 * Shovel pickup zoom. Taking the shovel sets the flag the observatory checks to hide its shovel
 * layer. DisableAt(1.5f) is called after the pickup finishes, and also on reopening once the task
 * is already done.
 */
using UnityEngine;

public class Scene_18_zoom_pot : ZoomSceneRound
{
	
	private const string GS_SHOVEL_TAKED = "18_showvel_taked";
	private const string T_SHOVEL = "18_shovel";
	
	[SerializeField]
	private ActiveZone m_zoneTakeSpade;
	
	[SerializeField]
	private Sprite m_layerPade;
	
	public override void Start()
	{
		base.Start();
		base.AddFindToolTask("18_shovel", this.m_layerPade.gameObject, this.m_zoneTakeSpade, delegate (Task task)
		{
			if (!task.complete)
			{
				GameState.Set("18_showvel_taked", true);
			}
			else
			{
				this.DisableAt(1.5f);
			}
		});
	}
	
	/// <summary>
	/// The tool name check keeps other found tools from disabling this zoom.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if (tool.name == "18_shovel")
		{
			this.DisableAt(1.5f);
		}
	}
}
