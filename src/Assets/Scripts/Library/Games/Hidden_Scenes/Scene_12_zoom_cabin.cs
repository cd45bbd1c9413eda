/*
 * Wide zoom holding two short chains. Applying the lamps tool plays the start animation and
 * reveals a full-screen link to the helicopter minigame. Tapping the bag opens it and exposes the
 * tetris element, and picking that up in turn exposes the bag itself. Awake hides every reveal
 * target and registers the minigame link, and Start registers the tasks whose callbacks show them.
 * When task.complete is already true, the lamps callback rewinds the animation instead of playing
 * it and skips the sounds.
 */
using UnityEngine;

public class Scene_12_zoom_cabin : ZoomSceneWide
{
	/// <summary>
	/// Состояния используемые сценой.
	/// </summary>
	#region Constants

	private const string GS_LIGHTS_APPLAYED = "12_lights_applayed";
	private const string GS_HELICOPTER_COMPLETE = "12_mg_helicopter_complete";

	#endregion

	/// <summary>
	/// Инвентарь используемый сценой.
	/// </summary>
	#region Constants

	private const string T_LAMPS = "11_lamp";
	private const string T_BAG = "12_bag";
	private const string T_TETRIS_ELEMENT = "12_tetris_element#1";

	#endregion

	/// <summary>
	/// Уровни используемые на сцене.
	/// </summary>
	#region Constants

	private const string LVL_MG_CRANE = "12_mg_helicopter";

	#endregion

	/// <summary>
	/// Тапы доступные на сцене.
	/// </summary>
	#region Constants

	private const string TIP_LAMP = "12_zoom_cabin_lamp";

	#endregion

	#region Variables


	[SerializeField]
	private ActiveZone m_zoneApplyLamps;
	[SerializeField]
	private ActiveZone m_zoneTakeBag;
	[SerializeField]
	private ActiveZone m_zoneTakeFigure;

	[SerializeField]
	private ActiveZone m_mgCrane;

	[SerializeField]
	private ActiveZone m_zoneOpenBag;

	[SerializeField]
	private GameContainer m_layerOpenBag;
	[SerializeField]
	private GameContainer m_layerBag;
	[SerializeField]
	private GameContainer m_layerTetris;

	[SerializeField]
	private CompositionSequence m_animationStart;

	#endregion
	#region ZoomScene methods

	public override void Awake ()
	{
		base.Awake();

		// Удаление элементов
		m_zoneTakeBag.Hide();
		// Hidden here and shown only once the tetris element is found, so the bag is always picked
		// up after the figure.
		m_mgCrane.Hide();
		m_zoneTakeFigure.Hide();

		// Сборляры
		m_layerOpenBag.Hide();
		m_layerTetris.Hide();

		// Анимации
		m_animationStart.Stop();

		// Уровни
		CreateFSZoomLink(m_mgCrane, LVL_MG_CRANE, Cursor.Type.Zoom);
	}

	public override void Start()
	{
		base.Start();

		//
		// Тапы
		//

		// Тап на мешок - открываем его, запускаем поиск инструментов
		AddTriggerTask(m_zoneOpenBag, task =>
		{
			m_zoneOpenBag.Hide();
			m_zoneTakeFigure.Show();

			m_layerOpenBag.Hide();
			m_layerTetris.Show();
			m_layerOpenBag.Show();
			m_layerBag.Hide();
		}, Cursor.Type.HandAnimated);

		// Лампы
		AddApplyToolTask(T_LAMPS, m_zoneApplyLamps, task =>
		{
			m_zoneApplyLamps.Hide();

			if (!task.complete)
			{
				PlaySound("12/apply_lamps", false);

				// The sounds are staggered: the lamp sound plays now, the lights at 1 second, and
				// the minigame sound at 2 seconds.
				AddTimer(1.0f, timer => {
					PlaySound("12/lightings_on", false);
				});

				AddTimer(2.0f, timer => {
					PlaySound("12/mg_on", false);
				});

				GameState.Set(GS_LIGHTS_APPLAYED, true);
				m_animationStart.Play();

				// Input stays blocked until the start animation finishes, although the crane link
				// is shown right away beneath the blocker.
				m_inputBlocker.Show();
				m_mgCrane.Show();

				m_animationStart.onFinish = sequence => {
					m_inputBlocker.Hide();
				};
			}
			else
			{
				m_animationStart.Rewind(false);
				m_animationStart.Rewind(true);

				// The crane link comes back only while the helicopter minigame has no completion
				// flag.
				if(!GameState.Has(GS_HELICOPTER_COMPLETE))
				{
					m_mgCrane.Show();
				}
			}
		}, TIP_LAMP);


		// Поиск инструментов

		AddFindToolTask(T_TETRIS_ELEMENT, m_layerTetris.gameObject, m_zoneTakeFigure, task => {
			m_zoneTakeBag.Show();
		});

		AddFindToolTask(T_BAG, m_layerOpenBag.gameObject, m_zoneTakeBag, task => {
		});
	}

	#endregion
}
