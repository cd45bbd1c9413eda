using System;
using UnityEngine;

/// <summary>
/// Сцена "111 Зум на раковину".
/// Замораживание жидкости в шаре в раковине(шаг квеста в скрипте квеста).
/// </summary>
public class Scene_111_zoom_washbasin : ZoomSceneTall
{
	#region Const
	
	/// <summary>
	/// Цепочка.
	/// </summary>
	private const string T_CHAIN = "111_chain";
	/// <summary>
	/// Шар с жидкостью.
	/// </summary>
	private const string T_FULL_BALLON = "110_full_balloon";
	/// <summary>
	/// Молоток.
	/// </summary>
	private const string T_HUMMER = "111_hummer";

	/// <summary>
	/// Тултип: "111_zoom_02_apply_hummer".
	/// </summary>
	private const string TIP_HUMMER = "111_zoom_02_apply_hummer";
	/// <summary>
	/// Тултип: "111_zoom_02_click_on_tube".
	/// </summary>
	private const string TIP_BALLON = "111_zoom_02_click_on_tube";

	/// <summary>
	/// Глобальное состояние: "111_zoom_washbasin_hummer_applyed".
	/// </summary>
	public const string GS_HUMMER_APPLYED = "111_zoom_washbasin_hummer_applyed";
	
	/// <summary>
	/// Звук: "111/111_zoom_washbasin_chains_taking".
	/// </summary>
	private const string S_WASHBASIN_CHAINS_TAKING = "111/111_zoom_washbasin_chains_taking";
	/// <summary>
	/// Звук: "111/111_zoom_washbasin_fire_extingusher".
	/// </summary>
	private const string S_WASHBASIN_FIRE_EXTINGUSHER = "111/111_zoom_washbasin_fire_extingusher";
	/// <summary>
	/// Звук: "111/111_zoom_washbasin_idle".
	/// </summary>
	private const string S_WASHBASIN_IDLE = "111/111_zoom_washbasin_idle";
	/// <summary>
	/// Звук: "111/111_zoom_washbasin_tube_damaged".
	/// </summary>
	private const string S_WASHBASIN_TUBE_DAMAGED = "111/111_zoom_washbasin_tube_damaged";
	
	#endregion
	#region Fields

	/// <summary>
	/// ActiveZone: Применить шар с жидкостью на место стрелки.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneApplyBallon;
	/// <summary>
	/// ActiveZone: Применить молоток.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneApplyHummer;
	/// <summary>
	/// ActiveZone: Взять цепочку.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneFindChain;

	/// <summary>
	/// Слой с цепочкой.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_layerChain;
	/// <summary>
	/// Анимация забирания цепочки.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_animChainsTaking;
	/// <summary>
	/// Анимация наполнения шара жидкостью.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_animFireExtingusher;
	/// <summary>
	/// Анимация шланга с первой стадией повреждения.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_animTubeDamaged;
	
	#endregion
	
	#region Methods
	
	#region Base
	
	public override void Awake()
	{
		base.Awake();
		
		// Zones unlock in order: balloon, then hammer, then chain. Both later zones start hidden.
		m_zoneApplyHummer.Hide();
		m_zoneFindChain.Hide();
		
		m_animChainsTaking.StopAndHide();
		
		m_animFireExtingusher.Stop();
		
		// The damaged-tube animation stays hidden until the hammer is applied.
		m_animTubeDamaged.StopAndHide();
	}
	
	public override void Start()
	{
		base.Start();
		
		PlaySound(S_WASHBASIN_IDLE, true);
		
		// Заполнение шара
		AddApplyToolTask(T_FULL_BALLON, m_zoneApplyBallon, delegate(Task task)
			{
				m_zoneApplyBallon.Hide();
				
				if (task.complete == false)
				{
					// On first use, the hammer zone opens only when the filling animation ends. A
					// completed task opens it at once.
					m_animFireExtingusher.onFinish += delegate(CompositionSequence anim)
					{
						m_zoneApplyHummer.Show();
					};
					
					m_animFireExtingusher.Play();
					
					PlaySound(S_WASHBASIN_FIRE_EXTINGUSHER);
				}
				else
				{
					m_animFireExtingusher.Rewind(true);
					
					m_zoneApplyHummer.Show();
				}
			}, TIP_BALLON, false);
		
		// Применение молотка
		AddApplyToolTask(T_HUMMER, m_zoneApplyHummer, delegate(Task task)
			{
				// While this flag is unset, the active tool is dropped and the final argument
				// below is true. The other zooms pass false there.
				if (GameState.Has("110_zoom_discharger_hammer_applyed") == false)
				{
					GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
				}

				m_zoneApplyHummer.Hide();
				// In both branches, the filled-balloon animation is replaced by the damaged-tube
				// one.
				m_animFireExtingusher.Hide();

				m_animTubeDamaged.Show();

				if (task.complete == false)
				{
					// Set only on first use. The room relies on this flag for its ice and
					// tube-fragment layers.
					GameState.Set(GS_HUMMER_APPLYED, true);

					m_animTubeDamaged.onFinish += delegate(CompositionSequence anim)
					{
						m_zoneFindChain.Show();
					};

					m_animTubeDamaged.Play();
					
					PlaySound(S_WASHBASIN_TUBE_DAMAGED);
				}
				else
				{
					m_animTubeDamaged.Rewind(true);

					m_zoneFindChain.Show();
				}
			}, TIP_HUMMER, GameState.Has("110_zoom_discharger_hammer_applyed") == false);
		
		// Добавление цепочки
		AddTriggerTask(m_zoneFindChain, delegate(Task task)
			{
				m_zoneFindChain.Hide();
							
				m_animTubeDamaged.Hide();
							
				// In both branches, the chain-taking animation replaces the damaged-tube view.
				m_animChainsTaking.Show();
				
				if (task.complete == false)
				{
					m_animChainsTaking.onFinish += delegate(CompositionSequence anim)
					{
						// The chain layer is hidden just before the chain is added.
						m_layerChain.Hide();
						
						ToolFoundScreen.Show(Tools.Add(T_CHAIN), delegate(ToolFoundScreen tfs)
							{
								DisableAt(1.5f);
							});
					};
					
					PlaySound(S_WASHBASIN_CHAINS_TAKING);

					m_animChainsTaking.Play();
				}
				else
				{
					m_animChainsTaking.Rewind(true);
					
					// For a completed task, the chain is added only if it is not already held.
					if (Tools.Have(T_CHAIN) == false)
					{
						m_layerChain.Hide();
						
						ToolFoundScreen.Show(Tools.Add(T_CHAIN), delegate(ToolFoundScreen tfs)
							{
								DisableAt(1.5f);
							});
					}
				}
			}, Cursor.Type.HandAnimated);
	}
	
	#endregion

	#endregion
}
