using UnityEngine;

/// <summary>
/// Сцена "110 Зум на электрощиток(видановский)".
/// Изменение состава жидкости в шприце. 
/// </summary>
public class Scene_110_zoom_powerbox : ZoomSceneTall
{
	#region Const

	/// <summary>
	/// Шприц.
	/// </summary>
	private const string T_SYRINGE = "111_syringe";
	/// <summary>
	/// Шприц с жидкостью.
	/// </summary>
	private const string T_SYRINGE_WITH = "110_syringe_with_liquid";
	/// <summary>
	/// Тултип: "110_zoom_03_click_on_liquid".
	/// </summary>
	private const string TIP_SYRINGE = "110_zoom_03_click_on_liquid";

	/// <summary>
	/// Звук: "110/110_zoom_powerbox_idle".
	/// </summary>
	private const string S_POWERBOX_IDLE = "110/110_zoom_powerbox_idle";
	/// <summary>
	/// Звук: "110/110_zoom_powerbox_syringe".
	/// </summary>
	private const string S_POWERBOX_SYRINGE = "110/110_zoom_powerbox_syringe";

	#endregion
	#region Fields

	/// <summary>
	/// Шприц.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneApplySyringe;
	/// <summary>
	/// Анимированный шприц.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_animSyringe;

	#endregion

	#region Methods

	#region Base

	public override void Awake()
	{
		base.Awake();
		
		m_animSyringe.Stop();
	}
	
	public override void Start()
	{
		base.Start();
		
		PlaySound(S_POWERBOX_IDLE, true);
		
		// Both branches end in GetSyringeTool. The first run waits for the syringe animation to
		// finish, while a completed task goes straight to it.
		AddApplyToolTask(T_SYRINGE, m_zoneApplySyringe, delegate(Task task)
			{
				m_zoneApplySyringe.Hide();
				
				if (task.complete == false)
				{
					m_animSyringe.onFinish += delegate(CompositionSequence anim)
					{
						GetSyringeTool();
					};
					
					m_animSyringe.Play();
					
					PlaySound(S_POWERBOX_SYRINGE);
				}
				else
				{
					// Shows the finished state without playing it. The rat and head zooms use the
					// same Rewind(false) then Rewind(true) pair.
					m_animSyringe.Rewind(false);
					m_animSyringe.Rewind(true);
					
					GetSyringeTool();
				}
			}, TIP_SYRINGE, false);
	}
	
	#endregion
	
	/// <summary>
	/// Получение инструмента "шприц с жидкостью".
	/// </summary>
	private void GetSyringeTool()
	{
		// Adds the filled syringe only if it is not already held, so revisiting never grants it
		// twice. The zoom closes either way.
		if (Tools.Have(T_SYRINGE_WITH) == false)
		{
			ToolFoundScreen.Show(Tools.Add(T_SYRINGE_WITH), delegate(ToolFoundScreen tool)
				{
					DisableAt(1.5f);
				});
		}
		else
		{
			DisableAt(1.5f);
		}
	}

	#endregion
}
