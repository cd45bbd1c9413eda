/*
 * Balcony zoom with one find-tool task for the palm leaves, using the lists layer and take zone;
 * after the found screen it calls DisableAt(1.5f).
 */
using UnityEngine;

/// ЛАБОРАТОРИЯ - БАЛКОН
public class Scene_35_zoom_balcony: ZoomSceneRound
{
	const string T_LEAVES = "35_palm_leaves";
	
	[SerializeField] ActiveZone m_zoneTakeLists;
	[SerializeField] Sprite m_layerLists;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		
		AddFindToolTask(T_LEAVES, m_layerLists.gameObject, m_zoneTakeLists);
	}

	protected override void OnToolFoundFinish (Tool tool)
	{
		base.OnToolFoundFinish (tool);
		
		DisableAt(1.5f);
	}
}
