using UnityEngine;

/// <summary>
/// Сцена "111 Зум на собачку".
/// Добавление глаз, достаётся фрагмент кристалла(в правый глаз). 
/// </summary>
public class Scene_111_zoom_head : ZoomSceneWide
{
	#region Const

	/// <summary>
	/// Глаза собачки.
	/// </summary>
	private const string T_EYES = "110_eyes";

	/// <summary>
	/// Фрагмент кристалла защиты.
	/// </summary>
	private const string T_SPLINTER = "110_splinter";
	/// <summary>
	/// Суфикс имени инструмента, фрагмента кристалла защиты.
	/// </summary>
	private const string T_SPLINTER_SUFIX = "#3";

	/// <summary>
	/// Тултип: "111_zoom_head_eye_zone".
	/// </summary>
	private const string TIP_EYES = "111_zoom_head_eye_zone";
	/// <summary>
	/// Тултип: "110_on_crystals_finished".
	/// </summary>
	private const string TIP_CRYSTALS_FINISHED = "110_on_crystals_finished";

	/// <summary>
	/// Глобальное состояние: "110_zoom_head_plinter_part_3_already_found".
	/// </summary>
	public const string GS_SPLINTER_3_ALREADY_FOUND = "110_zoom_head_plinter_part_3_already_found";

	/// <summary>
	/// Звук: "111/111_zoom_head_cristal_extraction".
	/// </summary>
	private const string S_HEAD_CRISTAL_EXTRACTION = "111/111_zoom_head_cristal_extraction";
	/// <summary>
	/// Звук: "111/111_zoom_head_eye_insertion".
	/// </summary>
	private const string S_HEAD_EYE_INSERTION = "111/111_zoom_head_eye_insertion";

	#endregion
	
	#region Fields

	/// <summary>
	/// ActiveZone: Применить глаза.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneApplyEyes;
	/// <summary>
	/// ActiveZone: Найти фрагмент.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneFindSplinter;

	/// <summary>
	/// CompositionSequence: Открывание глаз собачки.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_animOpenCover;
	/// <summary>
	/// Слой с фрагментом кристалла.
	/// </summary>
	[SerializeField]
	private Sprite m_layerSplinter;
	
	#endregion
	
	#region Methods
	
	#region Base
	
	public override void Awake()
	{
		base.Awake();
		
		m_animOpenCover.Stop();
		
		// Hidden until the eyes are applied, so the fragment cannot be taken first.
		m_zoneFindSplinter.Hide();
	}
	
	public override void Start()
	{
		base.Start();

		AddApplyToolTask(T_EYES, m_zoneApplyEyes, delegate(Task task)
			{
				m_zoneApplyEyes.Hide();
				
				if (task.complete == false)
				{
					// On first use, the fragment zone opens only after the cover animation ends.
					// The completed-task branch shows it at once.
					m_animOpenCover.onFinish += delegate(CompositionSequence anim)
					{		
						m_zoneFindSplinter.Show();
					};

					m_animOpenCover.Play();
					
					PlaySound(S_HEAD_EYE_INSERTION);
				}
				else
				{
					m_animOpenCover.Rewind(false);
					m_animOpenCover.Rewind(true);
					
					m_zoneFindSplinter.Show();
				}
			}, TIP_EYES, false);

		// Registered as "110_splinter#3", while OnToolFoundFinish matches the bare "110_splinter".
		// That case runs only when tool.name equals the bare name.
		AddFindToolTask(T_SPLINTER + T_SPLINTER_SUFIX, m_layerSplinter.gameObject, m_zoneFindSplinter, delegate(Task task)
			{
				PlaySound(S_HEAD_CRISTAL_EXTRACTION);
			});
	}
	
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		
		switch (tool.name)
		{
			case T_SPLINTER:
				// The tip shows only when ReadyToUse returns true. The flag below is set either
				// way.
				if (Tools.ReadyToUse(T_SPLINTER))
				{
					ShowTip(TIP_CRYSTALS_FINISHED);
				}

				// The room reads this flag to hide its crystal layer.
				GameState.Set(GS_SPLINTER_3_ALREADY_FOUND, true);
				
				DisableAt(1.5f);
				break;
		}
	}
	
	#endregion
	
	#endregion
}
