/*
 * Runs the table close-up, holding a brush, a valve and an acorn that the bulldog head breaks to
 * reveal a crystal. After each find, CheckComplete sets GS_TABLE_COMPLETE and closes the zoom once
 * all three tools are in the inventory. The uncle room then stops offering this zoom.
 */
using UnityEngine;

public class Scene_34_zoom_table : ZoomSceneWide
{	
	private const string T_VALVE = "34_valve";
	private const string T_BRUSH = "34_brush_for_rust";
	private const string T_CRYSTAL 	= "34_crystal";
	private const string T_HEAD 	= "34_bulldog_head";
	
	private const string TIP_APPLY_HEAD = "35_acorn";

	private const string GS_TABLE_COMPLETE 			= "34_zoom_table_complate";
	private const string GS_CHAIN_BROKEN 			= "34_chain_broken";
	private const string GS_ACORN_BROKEN 			= "34_zoom_table_acorn_broken";

	[SerializeField] private ActiveZone m_zoneApplyHead;
	[SerializeField] private ActiveZone m_zoneFindCrystal;
	[SerializeField] private ActiveZone m_zoneTakeBrush;
	[SerializeField] private ActiveZone m_zoneTakeValve;
	[SerializeField] private Sprite m_layerBrush;
	[SerializeField] private Sprite m_layerValve;
    [SerializeField] private CompositionSequence m_layerCrystal;
    [SerializeField] private CompositionSequence m_animDogHeadAction;

	public override void Awake()
	{
		base.Awake();

		m_zoneFindCrystal.Hide();
		
		m_animDogHeadAction.Stop();
	}
	
	public override void Start()
	{
		base.Start();

		base.AddFindToolTask(T_BRUSH, m_layerBrush.gameObject, m_zoneTakeBrush);
		base.AddFindToolTask(T_VALVE, m_layerValve.gameObject, m_zoneTakeValve);

		// Mirrors the chain zoom: the head serves both, so the trailing argument and the
		// DropActiveTool call depend on GS_CHAIN_BROKEN. First use sets GS_ACORN_BROKEN, which
		// makes the uncle room show the open acorn and the crystal.
		AddApplyToolTask(T_HEAD, m_zoneApplyHead, task =>
		{
			m_zoneApplyHead.Hide();
			
			if (!task.complete)
			{
				PlaySoundAt("34/broken_acorn", 0.5f);
				
				if (!GameState.Has(GS_CHAIN_BROKEN))
				{
					GenericPanel<InventoryPanel>.instance.DropActiveTool();
				}
				
				GameState.Set(GS_ACORN_BROKEN, true);
				
				m_zoneFindCrystal.Show();
				
				// The crystal zone is already shown, but the blocker keeps input off until the
				// head animation finishes.
				m_inputBlocker.Show();
				
				m_animDogHeadAction.onFinish += anim => { m_inputBlocker.Hide(); };
				
				m_animDogHeadAction.Play();			
			}
			else
			{
				m_animDogHeadAction.Rewind();
				m_animDogHeadAction.Rewind(true);
				
				m_zoneFindCrystal.Show();
			}

		}, TIP_APPLY_HEAD, !GameState.Has(GS_CHAIN_BROKEN));

		base.AddFindToolTask(T_CRYSTAL, m_layerCrystal.gameObject, m_zoneFindCrystal);
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		CheckComplete();
	}

	private void CheckComplete()
	{
		// Checks the inventory rather than the tool just found, so the order of finds doesn't
		// matter. For example, after the brush and then the crystal, the zoom stays open until the
		// valve is found.
		if(Tools.Have(T_BRUSH) && Tools.Have(T_VALVE) && Tools.Have(T_CRYSTAL))
		{
			GameState.Set(GS_TABLE_COMPLETE, true);
			
			DisableAt(1.5f);
		}
	}
}
