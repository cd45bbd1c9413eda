/*
 * Runs the squirrel-hole close-up. The squirrel blocks the hole until the acorn is applied, then
 * leaves and reveals a bird part to take. Clicks with no tool selected play a push animation and a
 * tip chosen by 03_dream_showed, which this scene's dreamscope and the yard's both set. The acorn
 * task sets 03_zoom_hole_squirrel_left, which the yard reads to hide its own squirrel.
 */
using UnityEngine;

public class Scene_03_zoom_hole : ZoomSceneWide
{
	private const string GS_HOLE_SQUIRREL_LEFT = "03_zoom_hole_squirrel_left";
	private const string GS_DREAM_SHOWED = "03_dream_showed";
	
	private const string S_SQUIRREL_IDLE = "03/zoom_hole_squirrel_idle";
	private const string S_SQUIRREL_GO_AWAY = "03/zoom_hole_squirrel_go_away";
	private const string S_PUSH_SQUIRREL = "03/zoom_hole_push_squirrel";

	private const string T_ACORN = "03_acorn";
	private const string T_BIRD_PART_2 = "03_bird#2";
	private const string TIP_HOLE = "03_zoom_hole_squirrel";
	private const string TIP_HOLE2 = "03_zoom_hole_squirrel2";
	
	[SerializeField] ActiveZone m_zoneApplyAcorn;
	[SerializeField] ActiveZone m_zoneTakeBird;
	
	[SerializeField] DreamscopeRegion m_dreamscopeRegion;
	
	[SerializeField] Sprite m_layerBird;

	[SerializeField] CompositionSequence m_animationSquirrelClick;
	[SerializeField] CompositionSequence m_animationSquirrelIdle;
	[SerializeField] CompositionSequence m_animationSquirrelGo;

	public override void Awake()
	{
		base.Awake();
		
		m_layerBird.Hide();
		m_zoneTakeBird.Hide();
		m_animationSquirrelClick.StopAndHide();
		m_animationSquirrelGo.StopAndHide();
	}

	public override void Start()
	{
		base.Start();

		PlaySound(S_SQUIRREL_IDLE, true);

		m_dreamscopeRegion.onShowDream += () => 
			{
				GameState.SetIfNot(GS_DREAM_SHOWED, true);
			};

		m_zoneApplyAcorn.onMouseClick += (click) =>
			{
				// Only a click with no active tool pokes the squirrel. The zone stays hidden until
				// the click animation ends, so clicks can't restart it midway.
				if (InventoryPanel.instance.activeTool == null)
				{
					m_zoneApplyAcorn.Hide();
					StopSound(S_SQUIRREL_IDLE);
					
					PlaySound(S_PUSH_SQUIRREL).onFinish = (_) =>
						{
							PlaySound(S_SQUIRREL_IDLE, true);
						};
					
					m_animationSquirrelClick.ShowAndPlay();
					m_animationSquirrelIdle.StopAndHide();
					
					m_animationSquirrelClick.onFinish = (sequence) =>
						{
							m_animationSquirrelClick.StopAndHide();
							m_animationSquirrelIdle.ShowAndPlay();
							m_zoneApplyAcorn.Show();
							ShowTip(GameState.Has(GS_DREAM_SHOWED)?TIP_HOLE:TIP_HOLE2);
						};
				}
			};
		
		AddApplyToolTask(T_ACORN, m_zoneApplyAcorn, (task) =>
		{
			m_dreamscopeRegion.Hide();
			m_zoneApplyAcorn.Hide();
			m_animationSquirrelIdle.Hide();

			// The flag is set at the end of this callback, so on the first application it is still
			// unset. That run plays the exit behind the input blocker and counts achievement part
			// 7; later runs only reveal the bird zone.
			if (!(bool)GameState.Get(GS_HOLE_SQUIRREL_LEFT, false))
			{
				AchievementsScreen.FindNewAchievementPart(7);

				m_zoneTakeBird.Show();
				
				m_inputBlocker.Show();
				StopSound(S_SQUIRREL_IDLE);
				PlaySound(S_SQUIRREL_GO_AWAY);
				m_animationSquirrelGo.ShowAndPlay();
			}
			else
			{
				m_zoneTakeBird.Show();
			}
			
			ShowItemForTask(m_layerBird, task);

			GameState.Set(GS_HOLE_SQUIRREL_LEFT, true);
		}, false);
		
		AddFindToolTask(T_BIRD_PART_2, m_layerBird.gameObject, m_zoneTakeBird, (task) => 
		{
			if (task.complete)
			{
				DisableAt(1.5f);
			}
		});
		
		// Ends the exit animation and releases the input blocker that the acorn task raised.
		m_animationSquirrelGo.onFinish += (click) =>
			{
				m_animationSquirrelGo.StopAndHide();
				m_inputBlocker.Hide();
			};
	}
	
	/// <summary>
	/// Closes the zoom 1.5 after the tool named 03_bird finishes its found step.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if (tool.name == "03_bird")
		{
			DisableAt(1.5f);
		}
	}
	
}
