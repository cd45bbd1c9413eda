/*
 * Runs the chain close-up: applying the bulldog head sets GS_CHAIN_BROKEN, which the uncle room
 * reads when this zoom closes, and the zoom disables itself 1.5 seconds later.
 */
using UnityEngine;

public class Scene_34_zoom_chain : ZoomSceneRound
{
	private const string GS_CHAIN_BROKEN = "34_chain_broken";
	private const string GS_ACORN_BROKEN = "34_zoom_table_acorn_broken";

	private const string T_HEAD = "34_bulldog_head";
	private const string T_CRYSTAL = "34_crystal";
	
	private const string TIP_CHAIN = 	"34_zoom_chain_click_on_chain";
	private const string TIP_APPLY_HEAD = "34_apply_head";

	private const string S_APLLAY_HED = "34/applay_head";

	[SerializeField] private ActiveZone m_zoneApplyHead;

	[SerializeField] private CompositionSequence m_animApplyingHead;

	public override void Awake()
	{
		base.Awake();
		
		m_animApplyingHead.Stop();
	}

	public override void Start()
	{
		base.Start();
		
		// The head is also applied to the acorn in the table zoom. Both the trailing argument and
		// the DropActiveTool call therefore depend on whether GS_ACORN_BROKEN is already set.
		AddApplyToolTask(T_HEAD, m_zoneApplyHead, task =>
		{
			m_zoneApplyHead.Hide();
			
			if (!task.complete)
			{
				if (!GameState.Has(GS_ACORN_BROKEN))
				{
					GenericPanel<InventoryPanel>.instance.DropActiveTool();
				}

				PlaySound(S_APLLAY_HED);
				
				GameState.Set(GS_CHAIN_BROKEN, true);
				
                // On first use the second argument is the head animation's length plus 2.0
                // seconds; a restored task passes just 2.0.
                AchievementsScreen.FindNewAchievementPart(10, m_animApplyingHead.duration + 2.0f);

                m_animApplyingHead.onFinish += a =>
				{
					ShowTip(TIP_APPLY_HEAD);
					
					DisableAt(1.5f);
				};
				
				m_animApplyingHead.Play();
			}
			else
			{
                AchievementsScreen.FindNewAchievementPart(10, 2.0f);

                m_animApplyingHead.Rewind(true);
				
				DisableAt(1.5f);
			}
		}, TIP_CHAIN, !GameState.Has(GS_ACORN_BROKEN));
	}
}
