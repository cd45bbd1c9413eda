/*
 * Heads zoom with one find-tool task for 35_helmet; DisableAt(1.5f) is called from the task
 * callback when complete, or when that helmet's found screen finishes.
 */
using UnityEngine;

/// ЛАБОРАТОРИЯ - ВАРИАН ЛЕОНАРДО
public class Scene_35_zoom_heads: ZoomSceneTall
{
	const string T_HELMET = "35_helmet";
	
	[SerializeField] ActiveZone m_zoneTakeHelmet;
	[SerializeField] Sprite m_layerHelmet;
	
	public override void Start()
	{
		base.Start();
		
		AddFindToolTask(T_HELMET, m_layerHelmet.gameObject, m_zoneTakeHelmet, (Task task) => 
		{ 
			if (task.complete) 
			{
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish (Tool tool)
	{
		base.OnToolFoundFinish (tool);
		
		if (tool.name == T_HELMET)
		{
			DisableAt(1.5f);
		}
	}
}
