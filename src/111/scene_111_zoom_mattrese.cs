using System;
using UnityEngine;

/// <summary>
/// Сцена "111 Зум на загадочный матрас".
/// Получение отвертки. 
/// </summary>
public class Scene_111_zoom_mattrese : ZoomSceneRound
{
	#region Const

	/// <summary>
	/// Отвертка.
	/// </summary>
	private const string T_SCREWDRIVE = "111_screwdrive";

	/// <summary>
	/// Глобальное состояние: "111_zoom_mattrese_cloth_moved".
	/// </summary>
	public const string GS_111_ZOOM_MATTRESE_CLOTH_MOVED = "111_zoom_mattrese_cloth_moved";
	
	/// <summary>
	/// Звук: "111/111_zoom_mattrese_move_cloth".
	/// </summary>
	private const string S_CLOTH = "111/111_zoom_mattrese_move_cloth";
	
	#endregion
	
	#region Fields

	/// <summary>
	/// Найти отвертку.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneFindScrewdriver;
	/// <summary>
	/// Убрать верхнюю часть простыни.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneTriggerMoveCloth;
	/// <summary>
	/// Слой с матрасом.
	/// </summary>
	[SerializeField]
	private Sprite m_layerMattrese;
	/// <summary>
	/// Слой с отверткой.
	/// </summary>
	[SerializeField]
	private Sprite m_layerScrewdriver;
	
	#endregion
	
	#region Methods
	
	#region Base
	
	public override void Awake()
	{
		base.Awake();
		
		// The screwdriver stays out of reach until the cloth trigger fires.
		m_zoneFindScrewdriver.Hide();
	}
	
	public override void Start()
	{
		base.Start();
		
		AddTriggerTask(m_zoneTriggerMoveCloth, delegate(Task task)
			{
				m_zoneTriggerMoveCloth.Hide();
				
				// Set before the branch, so it is set in both cases. The room then shows the
				// uncovered mattress and the screwdriver even when the task was already complete.
				GameState.Set(GS_111_ZOOM_MATTRESE_CLOTH_MOVED, true);
				
				if (task.complete == false)
				{				
					// Only the sound differs between the first run and a replay. The layer and
					// zone changes are the same.
					PlaySound(S_CLOTH);
					
					m_layerMattrese.Hide();

					m_zoneFindScrewdriver.Show();
				}
				else
				{
					m_layerMattrese.Hide();
					
					m_zoneFindScrewdriver.Show();
				}
			}, Cursor.Type.HandAnimated);
		
		AddFindToolTask(T_SCREWDRIVE, m_layerScrewdriver.gameObject, m_zoneFindScrewdriver);
	}
	
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		
		switch (tool.name)
		{
			// Only the screwdriver closes this zoom.
			case T_SCREWDRIVE:
				DisableAt(1.5f);
				break;
		}
	}
	
	#endregion
	
	#endregion
}
