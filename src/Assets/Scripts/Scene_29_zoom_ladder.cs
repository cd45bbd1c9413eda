/*
 * Groups the balloon and crowbar find-tool tasks under one composite task. Each callback hides its
 * own zone, and a first-time crowbar find raises the hint flag that the pipe scene registers for
 * its lever. Once both tools are held, the view disables itself.
 */
using UnityEngine;

public class Scene_29_zoom_ladder : ZoomSceneTall
{
	const string T_BALLOON   = "29_balloon";
	const string T_CROWBAR    = "29_crowbar";
	const string CT_NAME      = "29_ladder_ct";
	
	[SerializeField] ActiveZone m_zoneFindBalloon;
	[SerializeField] ActiveZone m_zoneFindCrowBar;
	
	[SerializeField] Sprite m_layerBaloon;
	[SerializeField] Sprite m_layerCrowbar;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		MakeCompositeTask(CT_NAME,
								AddFindToolTask(T_BALLOON, m_layerBaloon.gameObject, m_zoneFindBalloon, delegate(Task task)
												{
													m_zoneFindBalloon.Hide();
												}),
								AddFindToolTask(T_CROWBAR, m_layerCrowbar.gameObject, m_zoneFindCrowBar, delegate(Task task)
												{
													m_zoneFindCrowBar.Hide();
													if (!task.complete)
													{
														GameState.Set("30_apply_crowbar_ready_to_hint", true);
													}
												}));
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		// && binds tighter than ||, so this reads as two pairs: balloon held and crowbar just
		// found, or the reverse. Finding the first tool alone leaves the view open.
		if (Tools.Have(T_BALLOON) && tool.name == T_CROWBAR || Tools.Have(T_CROWBAR) && tool.name == T_BALLOON)
		{
			DisableAt(1.5f);
		}
	}
}
