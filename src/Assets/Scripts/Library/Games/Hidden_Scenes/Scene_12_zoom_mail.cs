/*
 * Runs a zoomed hidden-object scene as a chain of tap-and-tool steps. Opening a cover reveals a
 * clock, applying sand lets the player turn it, turning it delivers mail and a capsule, and
 * opening capsules leads into further zooms and a minigame. Start registers each step as a task
 * whose callback either plays animations with input blocked or, when the task is already complete,
 * sets the same end state directly. Progress lives in GameState flags, which ValidateLayers
 * reapplies at the end of Start and after each child zoom closes. Awake only puts layers,
 * animations and zones into their starting hidden or stopped state.
 */
using UnityEngine;

public class Scene_12_zoom_mail : ZoomSceneWide
{
	#region Constants

	/// <summary>
	/// GameState keys that carry progress across visits and child zooms.
	/// </summary>
	private const string GS_ZOOM_TETRIS_COMPLETE = "12_zoom_tetris_complete";
	private const string GS_ZOOM_RING_COMPLETE = "12_zoom_ring_complete";
	private const string GS_PENTAMINO_COMPLETED = "12_mg_pentamino_complete";
	private const string GS_VIDEO_SQUIRLE_ALREADY_PLAYED = "12_video_squirle_already_played";
	private const string GS_LAMP_TAKED = "12_lamp_taked";
	private const string GS_MG_TETRIS_WIN = "12_mg_pentamino_complete";

	#endregion

	#region Constants

	private const string T_LAMP = "11_lamp#2";
	private const string T_SAND = "12_sand";
	private const string T_RING = "12_ring";

	#endregion

	#region Constants

	private const string S_OPEN_CLOCK = "12/open_clock";
	private const string S_APPLAY_SAND = "12/apply_sand";

	#endregion

	#region Constants

	/// <summary>
	/// Level names passed to the zoom links created in Awake.
	/// </summary>
	private const string LVL_MG_TETRIS = "12_mg_pentamino";
	private const string LVL_Z_COLB_WITH_TETRIS = "12_zoom_colb_with_teris";
	private const string LVL_Z_COLB_WITH_RING = "12_zoom_colb_with_ring";

	#endregion

	#region Constants

	private const string TIP_CLOCK = "12_zoom_mail_clock";
	private const string TIP_CAPSUL = "12_zoom_mail_second_capsul";
	private const string TIP_FIRST_CAPSUL = "12_zoom_mail_capsul";

	#endregion

	#region Constants
	/// <summary>
	/// Movie name, and the duration passed with it to PlayMovie in ValidateLayers.
	/// </summary>
	private const string M_SQUIRLE_MOVIE = "12_squirle_in_mail_system";
	private const float MT_SQUIRLE_MOVIE = 7.0f;

	#endregion

	#region Variables

	[SerializeField]
	private ActiveZone m_zoneTurnClock;
	[SerializeField]
	private ActiveZone m_zoneOpenCover;
	[SerializeField]
	private ActiveZone m_zoneApplySand;
	[SerializeField]
	private ActiveZone m_zoneMgTetris;
	[SerializeField]
	private ActiveZone m_zoneOpenColbWithTetris;
	[SerializeField]
	private ActiveZone m_zoneOpenColbWithRing;
	[SerializeField]
	private ActiveZone m_zoneTakeLamp;
	[SerializeField]
	private ActiveZone m_zoneZoomRing;
	[SerializeField]
	private ActiveZone m_zoneZoomTetris;
	[SerializeField]
	private ActiveZone m_zoneCapsulTip;
	[SerializeField]
	private ActiveZone m_zoneFirstCapsulTip;

	[SerializeField]
	private Sprite m_layerClockCoverOpen;
	[SerializeField]
	private Sprite m_layerClockCoverClose;
	[SerializeField]
	private Sprite m_layerClockOpen;

	[SerializeField]
	private Sprite m_layerLamp;

	[SerializeField]
	private Sprite m_layerMGComplete;

	[SerializeField]
	private Sprite m_layerMGNotComplete;

	[SerializeField]
	private Sprite m_layerMGPart;

	[SerializeField]
	private Sprite m_layerRing;

	[SerializeField]
	private Sprite m_layerTetris;


	[SerializeField]
	private CompositionSequence m_animationOpenColb;

	[SerializeField]
	private CompositionSequence m_animationMail;


	[SerializeField]
	private CompositionSequence m_animationOpenClock;
	[SerializeField]
	private CompositionSequence m_animationTurnClock;
	[SerializeField]
	private CompositionSequence m_animationSand;


	[SerializeField]
	private CompositionSequence m_animationSquriel;

	[SerializeField]
	private DreamscopeRegion m_regiotDreamscope;

	#endregion

	#region ZoomScene methods

	/// <summary>
	/// Builds the links into the minigame and the two capsule zooms, then resets visuals, so that
	/// Start's tasks and ValidateLayers begin from hidden states and reveal only what progress
	/// allows.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		CreateFSZoomLink(m_zoneMgTetris, LVL_MG_TETRIS, Cursor.Type.Zoom);
		CreateZoomLink(m_zoneZoomTetris, LVL_Z_COLB_WITH_TETRIS);
		CreateZoomLink(m_zoneZoomRing, LVL_Z_COLB_WITH_RING);

		// Скрываем зоны
		m_layerClockCoverOpen.Hide();
		m_layerClockCoverClose.Show();
		m_layerClockOpen.Hide();
		m_layerRing.Hide();
		m_layerTetris.Hide();

		// Анимации
		m_animationOpenClock.Stop();
		m_animationTurnClock.StopAndHide();
		m_animationSand.StopAndHide();
		m_animationMail.Stop();
		m_animationOpenColb.StopAndHide();


		// Скрываем все триггерные зоны
		m_zoneOpenColbWithTetris.Hide();
		m_zoneZoomRing.Hide();
		m_zoneZoomTetris.Hide();

		m_zoneOpenColbWithTetris.Hide();
		m_zoneOpenColbWithRing.Hide();

		// Скрываем кнопки завершения МГ
		m_layerMGComplete.Hide();
		m_layerMGPart.Hide();

		// Прячем зону применения песка
		m_zoneApplySand.Hide();

		// Скрываем тапы
		m_zoneCapsulTip.Hide();
		m_zoneTurnClock.Hide();
	}

	public override void Start()
	{
		base.Start();

		//
		// Тапы
		//

		// Тач на капсулу с часами - показывает подсказку
		ShowTipOnClick(m_zoneCapsulTip, TIP_CAPSUL);
		ShowTipOnClick(m_zoneFirstCapsulTip, TIP_FIRST_CAPSUL);


		// Тап по лампе - забираем лампу
		AddFindToolTask(T_LAMP, m_layerLamp.gameObject, m_zoneTakeLamp, task => {
			// Sets the flag only on the first pickup. It is one of the two conditions for
			// disabling this zoom, checked in ValidateLayers and OnToolFoundFinish.
			if(!task.complete)
			{
				GameState.Set(GS_LAMP_TAKED, true);
			}
		});

		// Капсула отрывается/зацикливается.
		AddTriggerTask(m_zoneOpenCover, task =>
		{
			// Скрываем зону
			m_zoneOpenCover.Hide();

			// Если задача не выполнена
			if (!task.complete)
			{
				// Анимация появления часов
				PlaySound("12/opev_cover", false);
				m_animationOpenClock.Play();

				// Часы открываются - убираем анимацию, показываем песок и зону для его применения.
				m_animationOpenClock.onFinish = sequence =>
				{
					m_animationOpenClock.StopAndHide();

					// Sand is rewound to its start and shown, so the apply-sand step can later
					// play it from the beginning.
					m_animationSand.Rewind(false);
					m_animationSand.Show();

					m_zoneApplySand.Show();
				};
			}
			else
			{
				// Already-complete path: reaches the same state as the animated onFinish above,
				// with no sound or animation.
				m_animationOpenClock.StopAndHide();

				m_animationSand.Show();
				m_animationSand.Rewind(false);

				m_zoneApplySand.Show();
			}
		}, Cursor.Type.HandAnimated);

		// Подносим песок к часам
		AddApplyToolTask(T_SAND, m_zoneApplySand, task => {
			// Скрываем зону
			m_zoneApplySand.Hide();

			// Если задача не выполнена
			if(!task.complete)
			{
				// При этом запускаем анимацию таймера. Колба переворачивается и открывается.
				m_animationSand.Play();

				// The turn-clock zone appears at once, while m_inputBlocker stays shown until the
				// sand animation ends.
				m_zoneTurnClock.Show();

				// Блокируем ввод до завершения анимации
				m_inputBlocker.Show();

				m_animationSand.onFinish = sequence =>
				{
					m_animationSand.StopAndHide();

					m_animationTurnClock.Show();
					m_animationTurnClock.Rewind(false);

					m_inputBlocker.Hide();
				};

				PlaySound(S_APPLAY_SAND, false);
			}
			else
			{
				// Просериализуемых часов, песок в верхней части
				m_animationSand.StopAndHide();

				m_animationTurnClock.Show();
				m_animationTurnClock.Rewind(false);

				m_zoneTurnClock.Show();
			}
		}, TIP_CLOCK);

		// Переворачиваем колбу - открывается панель
		AddTriggerTask(m_zoneTurnClock, task =>
		{
			// Скрываем зону
			m_zoneTurnClock.Hide();

			// Скрываем зоны
			m_zoneFirstCapsulTip.Hide();

			// Если задача не выполнена
			if (!task.complete)
			{
				PlaySound("12/close_and_rotate", false);
				// Скрываем кольцо
				m_layerRing.Hide();

				// Переворачиваем часы и запускаем перемещение колбы
				m_animationTurnClock.Play();

				// Открываем зону открытия колбы
				m_zoneOpenColbWithTetris.Show();

				// Блокируем ввод на старте анимации
				m_inputBlocker.Show();

				// Two chained callbacks: the clock turn ends, then the mail animation plays. Only
				// when the mail ends is the blocker hidden and the tetris piece and capsule shown,
				// so the blocker stays up across both animations.
				m_animationTurnClock.onFinish = sequence => {
					// Появление журнала
					PlaySound("12/get_mail", false);
					m_animationMail.ShowAndPlay();

					m_animationMail.onFinish = compositionSequence =>
					{
						// Показываем в окошке тетрис-деталь
						m_layerTetris.Show();
						m_layerRing.Hide();

						// Разблокируем ввод
						m_inputBlocker.Hide();

						// Показываем капсулу
						m_animationOpenColb.Rewind(false);
						m_animationOpenColb.Show();

						m_zoneCapsulTip.Show();
					};
				};
			}
			else
			{
				m_layerTetris.Show();
				m_layerRing.Hide();

				// Mail and clock sequences are rewound instead of played; the rest matches the end
				// of the animated branch.
				m_animationMail.Rewind(false);
				m_animationMail.Rewind(true);

				m_animationTurnClock.Rewind(true);

				m_zoneOpenColbWithTetris.Show();

				m_animationOpenColb.Rewind(false);
				m_animationOpenColb.Show();

				m_zoneCapsulTip.Show();
			}
		}, Cursor.Type.HandAnimated);

		// Открытие капсулы с тетрисом
		AddTriggerTask(m_zoneOpenColbWithTetris, task =>
		{
			m_zoneOpenColbWithTetris.Hide();

			if (!task.complete)
			{
				// Анимация и звук открытия колбы
				PlaySound("12/open_bank", false);

				m_layerRing.Hide();

				m_animationOpenColb.Rewind(false);
				m_animationOpenColb.Play();

				// Блокируем ввод
				m_zoneZoomTetris.Show();
				// The tetris zoom zone shows immediately; the blocker shown next is hidden only
				// when the capsule animation finishes.
				m_inputBlocker.Show();

				m_animationOpenColb.onFinish = sequence => {
					// Разблокируем ввод
					m_inputBlocker.Hide();
				};
			}
			else
			{
				m_layerRing.Hide();

				// Показываем зону зума тетриса
				m_zoneZoomTetris.Show();

				m_animationOpenColb.Rewind(true);
			}
		}, Cursor.Type.HandAnimated);


		// Открытие капсулы с кольцом
		AddTriggerTask(m_zoneOpenColbWithRing, task =>
		{
			m_zoneOpenColbWithRing.Hide();

			if (!task.complete)
			{
				// This literal key is also read in ValidateLayers, and both spellings must stay
				// identical for the ring capsule's state to be restored.
				GameState.Set("12_colb_with_ring_open", true);

				// Звук открытия колбы
				PlaySound("12/open_bank", false);

				// Показываем зону зума кольца
				m_zoneZoomRing.Show();

				// Блокируем ввод
				m_inputBlocker.Show();

				m_animationOpenColb.Play();
				m_animationOpenColb.onFinish = sequence => {
					// Разблокируем ввод
					m_inputBlocker.Hide();
				};
			}
			else
			{
				// Показываем зону зума кольца
				m_zoneZoomRing.Show();
			}
		}, Cursor.Type.HandAnimated);

		// Applies saved flags after every task has restored its own state, so the flag-driven
		// changes below take precedence.
		ValidateLayers();
	}

	/// <summary>
	/// Re-derives the layers whenever a zoom opened from here closes, since completion flags may
	/// have changed meanwhile.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);

		ValidateLayers();
	}
	/// <summary>
	/// The blocks run in a fixed order, and later ones override earlier ones. Each reads only
	/// GameState, so repeat calls give the same visuals, except the movie, which plays once.
	/// </summary>
	private void ValidateLayers()
	{
		// Тетрис собран - проигрываем видео один раз

		if (GameState.Has(GS_PENTAMINO_COMPLETED) && !GameState.Has(GS_VIDEO_SQUIRLE_ALREADY_PLAYED))
		{
			// The played flag is set before the movie starts, so a second call while it is playing
			// does not start it again.
			GameState.Set(GS_VIDEO_SQUIRLE_ALREADY_PLAYED, true);

			// Звук при запуске видео
			PlaySound("12/squrriel_sfx", false);

			// Проигрывание видео
			var movie = PlayMovie(M_SQUIRLE_MOVIE, MT_SQUIRLE_MOVIE);

			movie.onFinish += () => {
				StopSound("12/squrriel_sfx");
				ShowTip("12_aira_free");
			};
		}

		// Обработка "завершили"/"закрыли не завершив"
		if (GameState.Has(GS_ZOOM_TETRIS_COMPLETE))
		{
			// Прячем колбу
			m_animationOpenColb.Hide();

			// Блокируем все зоны
			m_zoneZoomTetris.Hide();

			// Прячем отображения элементов
			m_layerRing.Hide();
			m_layerTetris.Hide();
		}

		// With both the tetris zoom and the pentamino done, the capsule hidden by the block above
		// is shown again here, now offering the ring capsule zone.
		if (GameState.Has(GS_PENTAMINO_COMPLETED))
		{
			m_animationOpenColb.Rewind(false);
			m_animationOpenColb.Show();

			m_zoneOpenColbWithRing.Show();

			m_layerMGComplete.Show();
			m_layerMGNotComplete.Hide();
			m_layerMGPart.Hide();

			m_zoneMgTetris.Hide();

			m_animationMail.StopAndHide();
			m_animationSquriel.StopAndHide();

			m_zoneCapsulTip.Hide();

			m_layerRing.Show();


			m_regiotDreamscope.Hide();
		}

		// Example: pentamino done and the ring capsule opened, but its zoom not finished. The
		// block above showed the open-ring zone, and this block hides it again, leaving the ring
		// zoom zone from the task's restore path as the way on.
		if (GameState.Has("12_colb_with_ring_open") && !GameState.Has(GS_ZOOM_RING_COMPLETE))
		{
			m_zoneOpenColbWithRing.Hide();
			m_animationOpenColb.Rewind(true);
		}

		if (GameState.Has(GS_ZOOM_RING_COMPLETE) )
		{
			m_animationOpenColb.Hide();

			m_zoneOpenColbWithRing.Hide();

			m_layerRing.Hide();
			m_layerTetris.Hide();

			// The zoom is disabled only once both the ring zoom and the lamp are done. If the lamp
			// comes later, OnToolFoundFinish covers that order.
			if (GameState.Has(GS_LAMP_TAKED))
			{
				Disable();
			}
		}
	}

	/// <summary>
	/// Handles the lamp being found after the ring zoom is already complete, calling DisableAt with
	/// a 1.5 delay once the base found-tool handling has run.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		if(GameState.Has(GS_ZOOM_RING_COMPLETE) && GameState.Has(GS_LAMP_TAKED))
		{
			DisableAt(1.5f);
		}
	}
	#endregion
}
