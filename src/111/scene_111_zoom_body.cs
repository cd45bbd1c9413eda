using UnityEngine;

/// <summary>
/// Сцена "111 Зум на туловище".
/// Открывание замка тела куклы плоскогубцами. 
/// </summary>
public class Scene_111_zoom_body : ZoomSceneRound
{
	#region Const

	/// <summary>
	/// Плоскогубцы.
	/// </summary>
	private const string T_PLIERS = "110_pliers";
	/// <summary>
	/// Ключ.
	/// </summary>
	private const string T_KEY = "111_key";
	/// <summary>
	/// Тултип: "111_zoom_05_click_on_key".
	/// </summary>
	private const string TIP_PLIERS = "111_zoom_05_click_on_key";

	/// <summary>
	/// Звук: "111/111_zoom_body_get_key".
	/// </summary>
	private const string S_BODY_GET_KEY = "111/111_zoom_body_get_key";

	#endregion
	#region Fields

	/// <summary>
	/// ActiveZone: Применить плоскогубцы.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneApplyPliers;
	/// <summary>
	/// Анимация получения ключа.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_animGetKey;

	#endregion

	#region Methods

	#region Base

	public override void Awake()
	{
		base.Awake();
		
		m_animGetKey.Stop();
	}
	
	public override void Start()
	{
		base.Start();
		
		// The pliers yield the key that the rat zoom later applies.
		AddApplyToolTask(T_PLIERS, m_zoneApplyPliers, delegate(Task task)
			{
				m_zoneApplyPliers.Hide();
				
				if (task.complete == false)
				{
					// On first use, the key is granted only after the animation finishes, then the
					// zoom closes 1.5 later.
					m_animGetKey.onFinish += delegate(CompositionSequence anim)
					{
						ToolFoundScreen.Show(Tools.Add(T_KEY), delegate(ToolFoundScreen callback)
							{
								DisableAt(1.5f);
							});
					};
					
					m_animGetKey.Play();
					
					PlaySound(S_BODY_GET_KEY);
				}
				else
				{
					// For a completed task, the animation is set to its end and the key is added
					// only if it is not already held.
					m_animGetKey.Rewind(true);

					if (Tools.Have(T_KEY) == false)
					{
						ToolFoundScreen.Show(Tools.Add(T_KEY), delegate(ToolFoundScreen callback)
							{
								DisableAt(1.5f);
							});
					}
					else
					{
						DisableAt(1.5f);
					}
				}
			}, TIP_PLIERS, false);
	}
	
	#endregion

	#endregion
}
