using UnityEngine;

/// <summary>
/// Сцена "111 Зум на игрушечный стол".
/// Получение шприца. 
/// </summary>
public class Scene_111_zoom_table : ZoomSceneWide
{
	#region Const

	/// <summary>
	/// Шприц.
	/// </summary>
	private const string T_SYRINGE = "111_syringe";

	#endregion
	#region Fields

	/// <summary>
	/// Найти шприц.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneFindSyringe;
	/// <summary>
	/// Слой со шприцом.
	/// </summary>
	[SerializeField]
	private Sprite m_layerSyringe;

	#endregion
	
	#region Methods

	#region Base
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		
		// The syringe found here is the one the powerbox zoom turns into the filled syringe.
		AddFindToolTask(T_SYRINGE, m_layerSyringe.gameObject, m_zoneFindSyringe);
	}
	
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		
		switch (tool.name)
		{
			// Only the syringe closes this zoom. Other tools get only the base handling.
			case T_SYRINGE:
				DisableAt(1.5f);
				break;
		}
	}
	
	#endregion

	#endregion
}
