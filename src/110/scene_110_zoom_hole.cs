using UnityEngine;

/// <summary>
/// Сцена "110 Зум на дырку".
/// Насечки на энергоблоке.
/// </summary>
public class Scene_110_zoom_hole : ZoomSceneRound
{
	#region Const

	/// <summary>
	/// Цепочка из "111 Комната дяди".
	/// </summary>
	private const string T_CHAIN = "111_chain";
	/// <summary>
	/// Предохранительный энергоблок.
	/// </summary>
	private const string T_ARRESTER_BLOCK = "110_arrester_block";
	/// <summary>
	/// Тултип: "110_zoom_06_click_on_energy_block".
	/// </summary>
	private const string TIP_CHAIN = "110_zoom_06_click_on_energy_block";

	/// <summary>
	/// Звук: "110/110_zoom_hole_apply_chain".
	/// </summary>
	private const string S_HOLE_APPLY_CHAIN = "110/110_zoom_hole_apply_chain";

	#endregion
	#region Fields

	/// <summary>
	/// Цепочка из "111 Комната дяди".
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneApplyChain;
	/// <summary>
	/// Анимация процесса сборки цепочки.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_animChainApplying;

	#endregion
	
	#region Methods

	#region Base

	public override void Awake()
	{
		base.Awake();
		
		m_animChainApplying.Stop();
	}

	public override void Start()
	{
		base.Start();
		
		// Applying the chain yields the arrester block. This callback also runs when the task is
		// already complete, so that branch adds the block only if it is not already held.
		AddApplyToolTask(T_CHAIN, m_zoneApplyChain, delegate(Task task)
			{
				m_zoneApplyChain.Hide();
				
				if (task.complete == false)
				{
					// On first use, the block is granted only after the assembly animation
					// finishes. The zoom closes 1.5 after the found screen is dismissed.
					m_animChainApplying.onFinish += delegate(CompositionSequence anim)
					{
						ToolFoundScreen.Show(Tools.Add(T_ARRESTER_BLOCK), delegate(ToolFoundScreen tool)
							{
								anim.Hide();
								DisableAt(1.5f);
							});
					};
					
					m_animChainApplying.Play();
					
					PlaySound(S_HOLE_APPLY_CHAIN);
				}
				else
				{
					m_animChainApplying.Hide();
					
					// Keeps the arrester block from being added a second time when the scene is
					// reopened.
					if (Tools.Have(T_ARRESTER_BLOCK) == false)
					{
						ToolFoundScreen.Show(Tools.Add(T_ARRESTER_BLOCK), delegate(ToolFoundScreen tool)
							{
								DisableAt(1.5f);
							});
					}
					else
					{
						DisableAt(1.5f);
					}
				}
			}, TIP_CHAIN, false);
	}
	
	#endregion

	#endregion
}
