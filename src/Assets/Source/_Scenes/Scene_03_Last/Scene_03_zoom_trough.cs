/*
 * Runs the zoom view of a trough with three tasks grouped in one composite: take the chain, fill
 * the kettle and take an acorn. At Start, GS_WATER_IN_TROUGH decides whether water flows and
 * whether the kettle and acorn zones are offered; each of those is skipped if its own flag is
 * already set. Filling the kettle adds the kettle-water tool. The view disables itself after 1.5
 * once the composite completes, or once both the acorn and the kettle water are held.
 */
using UnityEngine;

public class Scene_03_zoom_trough : ZoomSceneWide
{
	const string GS_WATER_IN_TROUGH		= "03_water_in_trough";
	const string GS_APPLY_KETTLER		= "03_apply_kettler";
	const string GS_TAKE_ACORN			= "03_take_acorn";

	const string TIP_TROUGH_ATER		= "03_zoom_trough_water";

	const string S_WATER				= "03/zoom_trough_water";

	const string CT_NAME				= "03_zoom_trough_unused";

	const string T_BICYCLE_CHAIN		= "03_bicycle_chain";
	const string T_KETTLE				= "01_kettle";
	const string T_KETTLE_WATER			= "03_kettle_water";
	const string T_ACORN				= "03_acorn";

	[SerializeField] ActiveZone m_zoneTakeChain		= null;
	[SerializeField] ActiveZone m_zoneTakeAcorn		= null;
	[SerializeField] ActiveZone m_zoneApplyKettle	= null;
	[SerializeField] ActiveZone m_tipWater			= null;
	[SerializeField] Sprite m_layerAcorn			= null;
	[SerializeField] Sprite m_layerKettleWithWater	= null;
	[SerializeField] Sprite m_layerChain			= null;
	[SerializeField] Sprite m_layerWet				= null;
	[SerializeField] CompositionSequence m_animationAcorn	= null;
	[SerializeField] CompositionSequence m_animationWater	= null;

    public override void Awake()
    {
		base.Awake();

		m_animationAcorn.StopAndHide();
		m_animationWater.StopAndHide();
		m_zoneTakeAcorn.Hide();
		m_zoneApplyKettle.Hide();
		m_layerKettleWithWater.Hide();
		m_layerAcorn.Hide();
		m_tipWater.Hide();
    }

	public override void Start()
	{
		base.Start();

		// This flag is reset to false every time the view starts.
		GameState.Set("03_zoom_thorght_open", false);
		ShowTipOnClick(m_tipWater, TIP_TROUGH_ATER);
		ShowTipOnClick(m_zoneApplyKettle, TIP_TROUGH_ATER);

		// Without water, the kettle and acorn zones stay hidden from Awake, so only the chain can
		// be taken.
		if (GameState.Has(GS_WATER_IN_TROUGH))
		{
			m_layerWet.Hide();
			m_animationWater.ShowAndPlay();
			PlaySound(S_WATER, true);
			if (!GameState.Has(GS_APPLY_KETTLER))
			{
				m_zoneApplyKettle.Show();
			}
			if (!GameState.Has(GS_TAKE_ACORN))
			{
				m_zoneTakeAcorn.Show();
				m_animationAcorn.ShowAndPlay();
			}
		}

		MakeCompositeTask(CT_NAME, new Task[]
		{
			AddFindToolTask(T_BICYCLE_CHAIN, m_layerChain.gameObject, m_zoneTakeChain, (task) =>
			{
				// The water tip zone becomes clickable only after the chain is taken.
				m_tipWater.Show();
			}),
			AddApplyToolTask(T_KETTLE, m_zoneApplyKettle, (task) =>
			{
				m_zoneApplyKettle.Hide();
				m_tipWater.Hide();

				if (!task.complete)
				{
					GameState.Set(GS_APPLY_KETTLER, true);
					m_layerKettleWithWater.Show();
					// If the acorn is already held, the view closes after this screen. If the
					// kettle is filled first, the closing check runs instead in OnToolFoundFinish
					// when the acorn is found.
					ToolFoundScreen.Show(Tools.Add(T_KETTLE_WATER), (tool) =>
					{
						if (Tools.Have(T_ACORN))
						{
							DisableAt(1.5f);
						}
					});
				}

				// The filled-kettle layer is hidden in both branches, right after any fresh show.
				m_layerKettleWithWater.Hide();
			}),
			AddFindToolTask(T_ACORN, m_layerAcorn.gameObject, m_zoneTakeAcorn, (task) =>
			{
				m_animationAcorn.StopAndHide();
				m_tipWater.Hide();

				if (!task.complete)
				{
					m_layerAcorn.Show();
					GameState.Set(GS_TAKE_ACORN, true);
				}
			}),
		}).onComplete += (task) =>
		{
			// The view closes only when all three tasks report complete.
			if (task.complete)
			{
				DisableAt(1.5f);
			}
		}; ;
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// Both conditions are needed: the acorn alone does not close the view while the kettle
		// water is still to be collected.
		if (tool.name == T_ACORN && Tools.Have(T_KETTLE_WATER))
		{
			DisableAt(1.5f);
		}
	}
}
