using UnityEngine;

/// <summary>
/// Сцена "110 Зум на глаза крысы". 
/// Повтор последовательности открытия комнаты дяди - про вставку ключа.
/// </summary>
public class Scene_110_zoom_rat : ZoomSceneRound
{
	#region Const

	/// <summary>
	/// Ключ из "111 Комната дяди".
	/// </summary>
	private const string T_KEY = "111_key";
	/// <summary>
	/// Тултип: "110_zoom_05_click_on_key_hole".
	/// </summary>
	private const string TIP_KEY = "110_zoom_05_click_on_key_hole";

	/// <summary>
	/// Звук: "110/110_zoom_rat_apply_key".
	/// </summary>
	private const string S_RAT_APPLY_KEY = "110/110_zoom_rat_apply_key";

	#endregion
	#region Fields

	/// <summary>
	/// Зум на замке ключа.
	/// </summary>
	[SerializeField]
	private ActiveZone m_zoneApplyKey;
	/// <summary>
	/// Анимация открывания замка ключом.
	/// </summary>
	[SerializeField]
	private CompositionSequence m_animKeyApplying;

	#endregion
	
	#region Methods

	#region Base

	public override void Awake()
	{
		base.Awake();

		m_animKeyApplying.Stop();
	}

	public override void Start()
	{
		base.Start();
		
		AddApplyToolTask(T_KEY, m_zoneApplyKey, delegate(Task task)
			{
				m_zoneApplyKey.Hide();
				
				if (task.complete == false)
				{
					// Closing is scheduled before playback starts, so the delay must cover the
					// whole animation. With a duration of 2, the zoom closes at 3.5.
					DisableAt(m_animKeyApplying.duration + 1.5f);
					
					m_animKeyApplying.Play();
					
					PlaySound(S_RAT_APPLY_KEY);
				}
				else
				{
					m_animKeyApplying.Rewind(false);
					// For a completed task, the animation is set to its end state and the zoom
					// closes after the usual 1.5.
					m_animKeyApplying.Rewind(true);
					
					DisableAt(1.5f);
				}
			}, TIP_KEY, false);
	}

	#endregion

	#endregion
}
