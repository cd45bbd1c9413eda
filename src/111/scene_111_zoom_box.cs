using UnityEngine;

/// <summary>
/// Сцена "111 Зум на ящик с краном".
/// Получение молотка.
/// </summary>
public class Scene_111_zoom_box : ZoomSceneRound
{
	#region Const

	/// <summary>
	/// Молоток.
	/// </summary>
	private const string T_HUMMER = "111_hummer";

	#endregion
	#region Fields

	/// <summary>
	/// ActiveZone: Найти молоток.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneFindHummer;

	/// <summary>
	/// Слой с молотком.
	/// </summary>
	[SerializeField]
	private Sprite m_layerHummer;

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
		
		// The hammer found here is the one the washbasin zoom applies.
		AddFindToolTask(T_HUMMER, m_layerHummer.gameObject, m_zoneFindHummer);
	}
	
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		
		// Only the hammer closes this zoom. Other tool names get just the base handling.
		switch (tool.name)
		{
			case T_HUMMER:
				DisableAt(1.5f);
				break;
		}
	}
	
	#endregion
	
	#endregion
}
