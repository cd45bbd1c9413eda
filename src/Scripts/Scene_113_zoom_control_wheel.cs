/*
 * Offers the control wheel as a find-tool item; once the wheel's found sequence ends, the zoom is
 * disabled after 1.5 seconds.
 */
using UnityEngine;

public class Scene_113_zoom_control_wheel : ZoomSceneRound
{
	private const string T_CONTROL_WHEEL = "113_control_wheel";
	
	[SerializeField] private ActiveZone m_zoneFindControlWheel;
	[SerializeField] private Sprite m_layerControlWheel;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		AddFindToolTask(T_CONTROL_WHEEL, m_layerControlWheel.gameObject, m_zoneFindControlWheel, null);
	}
	
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if(tool.name == T_CONTROL_WHEEL) {
			DisableAt(1.5f);
		}
	}
}
