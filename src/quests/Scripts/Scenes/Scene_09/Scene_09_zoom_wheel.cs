/*
 * Runs the wheel close-up scene. Awake wires the compass, back, labyrinth-minigame and coordinates
 * links and hides pieces not yet earned. Start adds the screen and compass triggers, and
 * ValidateLayers re-applies saved GameState flags at start and after every zoom closes. Tapping
 * the screen plays the commander movie once and exposes the compass lid, whose opening animation
 * reveals the compass zoom. Each frame DoUpdate lets the player drag the wheel sprite around its
 * center, sums its rotation into m_a and slides the panorama sideways by that amount.
 */
using System;
using UnityEngine;
using Actions;
using MG_Tools;

public class Scene_09_zoom_wheel : QuestScene
{
	float m_curentAngle;
	float m_oldAngle;
	float m_maxAngle = 600;
	/// <summary>
	/// Running sum of the wheel's per-frame rotation in degrees, kept within ±m_maxAngle and used
	/// directly as the panorama's x offset.
	/// </summary>
	float m_a;
	Vector2 dragPos;
	Vector2 axis;
	/// <summary>
	/// Offset captured on mouse down so the wheel's z rotation equals the signed mouse angle minus
	/// this value while dragging.
	/// </summary>
	float oldAngle;
	float ang;
	bool isDeadCenter;
	bool isDrag = false;

 	#region QUESTS
	const string GS_SCREEN_DONE = "09_screen_done";
	const string GS_DRUM_LABIRINT_DONE = "09_drum_labirint_done";
	const string GS_PERISCOPNE_DOWN = "09_periscope_on_wheel_down";
	const string GS_ARROW_PLACED = "09_arrow_placed";
	const string GS_COORDINATES_SET = "09_sky_take_center";
	#endregion

	#region ZOOMS
	const string LVL_Z_COMPASS = "09_zoom_compass";
	const string LVL_09_DECKHOUSE = "09_deckhouse";
	const string LVL_MG_SPIN_LABIRINT = "09_mg_spin_labirinth";
	const string LVL_Z_COORDINATES = "09_zoom_coordinates3";
	#endregion

	#region TIPS
	const string TIP_AFTER_MOVIE = "09_zoom_wheel_after_movie";
	#endregion

	#region MOVIES
	const string M_COMMANDOR = "09_comandor";

	const float MT_COMMANDOR = 14.0f;

	const string ST_COMMANDOR = "06_comandor.srt";
	#endregion

	#region VOICES
	const string MV_COMMANDOR = "09/09_comandor_voice";
	#endregion

	#region SOUNDS
	const string S_OPEN_COMPASS = "09/open_compas";
	const string S_COMMANDOR = "09/comandor_6";

	const float PERISCOPE_DOWN_Y_POS = 900;
	const float PERSCOPE_TIME_TO_DOWN = 1.5f;
	#endregion

	[SerializeField] ActiveZone m_zoneCompassOpen;
	[SerializeField] ActiveZone m_zoomCompass;
	[SerializeField] ActiveZone m_portalBack;
	[SerializeField] ActiveZone m_zoneScreen;
	[SerializeField] ActiveZone m_zoneCoordinates;

	[SerializeField] ActiveZone m_mgLabirint;

	[SerializeField] Sprite m_animCompasOpen;
	[SerializeField] Sprite m_layerScreen;
	[SerializeField] Sprite m_layerWheel;
	[SerializeField] Sprite m_layerPeriscope;

	[SerializeField] CompositionSequence m_animCompassArrow;
	[SerializeField] CompositionSequence m_animHideScreen;
	[SerializeField] CompositionSequence m_animShowScreen;
	[SerializeField] CompositionSequence m_animShip;
	[SerializeField] CompositionSequence m_animationPanorama;

	float m_defaultPanoramaX;

	public override void Awake()
	{
		base.Awake();
		m_returnLocationID = LVL_09_DECKHOUSE;

		CreateZoomLink(m_zoomCompass, LVL_Z_COMPASS);
		CreateLevelLink(m_portalBack, LVL_09_DECKHOUSE, Cursor.Type.MoveDown);
		CreateMGLink(m_mgLabirint, LVL_MG_SPIN_LABIRINT, Cursor.Type.Zoom);
		CreateZoomLink(m_zoneCoordinates, LVL_Z_COORDINATES);

		m_animCompassArrow.Hide();
		m_zoneCompassOpen.Hide();
		m_zoomCompass.Hide();

		// The lid starts on frame 0, closed and not auto-playing, until the compass-open trigger
		// fires.
		m_animCompasOpen.autoPlayType = ChangeType.None;
		m_animCompasOpen.frame = 0;

		m_animShowScreen.Hide();
		m_animHideScreen.Hide();

		m_animShip.ShowAndPlay();

		m_zoneCoordinates.Hide();
	}

	public override void Start()
	{
		base.Start();
		m_defaultPanoramaX = m_animationPanorama.x;

		AddTriggerTask(m_zoneScreen, (task) =>
		{
			m_layerScreen.Hide();
			m_zoneScreen.Hide();

			m_zoneCompassOpen.Show();

			// The journal page, voice and movie run only on the first trigger; the flag is set
			// afterwards either way.
			if (!GameState.Has(GS_SCREEN_DONE))
			{
				Profiles.current.journal.AddPage("Chapter_02/Story_02_16");

				PlayVoice(MV_COMMANDOR);
				PlaySound(S_COMMANDOR);

				PlayMovie(M_COMMANDOR, MT_COMMANDOR, ST_COMMANDOR).onFinish = () =>
				{
					StopVoice(MV_COMMANDOR);
					StopSound(S_COMMANDOR);

					ShowTip(TIP_AFTER_MOVIE);
					m_animShowScreen.Rewind(true);
					m_animHideScreen.Show();
					// The hide animation is shown once and hidden again when it first loops.
					m_animHideScreen.onRestart += (_) =>  m_animHideScreen.Hide();
				};
			}

			GameState.Set(GS_SCREEN_DONE, true);
		}, Cursor.Type.Zoom);

		AddTriggerTask(m_zoneCompassOpen, task =>
		{
			m_zoneCompassOpen.Hide();
			// When the opening animation finishes, the last frame is pinned so the lid stays open.
			m_animCompasOpen.PlayAnimation(ChangeType.StartToEnd).onFinish += () =>
			{
				m_animCompasOpen.autoPlayType = ChangeType.None;
				m_animCompasOpen.frame = m_animCompasOpen.framesCount - 1;
			};
			m_zoomCompass.Show();

			// The sound plays only while the task is not yet complete, so replays stay silent.
			if (!task.complete)
				PlaySound(S_OPEN_COMPASS);
		}, Cursor.Type.HandAnimated);

		ValidateLayers();
	}

	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	/// <summary>
	/// Runs on Start and after every zoom close, so state changed inside a zoom or minigame is
	/// reflected here.
	/// </summary>
	void ValidateLayers()
	{
		if (GameState.Has(GS_DRUM_LABIRINT_DONE))
		{
			if (!GameState.Has(GS_PERISCOPNE_DOWN))
			{
				// The flag is set before the move starts, so later calls take the else branch and
				// snap the periscope down at once.
				GameState.Set(GS_PERISCOPNE_DOWN, true);
				PlaySound("09/periscope_down");
				m_layerPeriscope.RunAction(
					Sequence.Create(
						LocalMoveTo.Create(PERSCOPE_TIME_TO_DOWN, new Vector3(m_layerPeriscope.x, PERISCOPE_DOWN_Y_POS, m_layerPeriscope.z)),
						CallFunc.Create(() =>
						{
							m_zoneCoordinates.Show();
						})
					)
				);
			}
			else
			{
				m_layerPeriscope.y = PERISCOPE_DOWN_Y_POS;
				m_zoneCoordinates.Show();
			}

			m_mgLabirint.Hide();
		}

		if (GameState.Has(GS_ARROW_PLACED))
			m_animCompassArrow.Show();

		if (GameState.Has(GS_SCREEN_DONE))
			m_layerScreen.Hide();

		// Checked last so a solved coordinates puzzle hides the zone shown in the labyrinth
		// branch.
		if (GameState.Has(GS_COORDINATES_SET))
			m_zoneCoordinates.Hide();
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);

		if (Input.GetMouseButtonDown(0) && !isDeadCenter && MG_Tool_Functions.MeshCast(m_layerWheel.gameObject, App.mousePosition))
		{
			dragPos = m_layerWheel.transform.position;
			axis = new Vector2(App.mousePosition.x, App.mousePosition.y) - dragPos;
			// Vector2.Angle is unsigned (0 to 180). Example: the mouse is straight left of center
			// (90) and the wheel is at z=30, giving oldAngle = 90 - 30 = 60. The drag step then
			// yields 90 - 60 = 30, so the wheel does not jump on press.
			oldAngle = Vector2.Angle(axis, new Vector2(0, 1));
			if(App.mousePosition.x > dragPos.x)
				oldAngle += m_layerWheel.transform.eulerAngles.z;
			else
				oldAngle += m_layerWheel.transform.eulerAngles.z*-1;
			if(App.mousePosition.x > dragPos.x)
				oldAngle *= -1;
			if (oldAngle > 360)
				oldAngle = oldAngle - 360;
			isDrag = true;
		}
		// The mouse must stay over the wheel mesh each frame; off the mesh, the wheel holds its
		// rotation.
		if (Input.GetMouseButton(0) && !isDeadCenter && isDrag && MG_Tool_Functions.MeshCast(m_layerWheel.gameObject, App.mousePosition))
		{
			dragPos = m_layerWheel.transform.position;
			axis = new Vector2(App.mousePosition.x, App.mousePosition.y) - dragPos;
			ang = Vector2.Angle(axis, new Vector2(0, 1));
			// Negating the angle when the mouse is right of center gives a signed angle. Moving
			// the mouse from left 90 to left 135 in the example above sets z to 75, a 45-degree
			// turn.
			if(App.mousePosition.x > dragPos.x)
				ang *= -1;
			ang -= oldAngle;
			m_layerWheel.transform.eulerAngles = new Vector3(0, 0, ang);
		}

		m_oldAngle = m_curentAngle;
		m_curentAngle = m_layerWheel.transform.eulerAngles.z;
		// eulerAngles.z wraps within 0 to 360, so a step such as 359 to 1 reads as 358. Any step
		// of 300 or more is treated as a wrap, and that frame's change is dropped.
		if(Mathf.Abs(m_oldAngle - m_curentAngle) < 300)
			m_a += m_oldAngle - m_curentAngle;
		if(m_a > m_maxAngle)
			m_a=m_maxAngle;
		else if(m_a < -m_maxAngle)
			m_a=-m_maxAngle;
		// With m_maxAngle at 600, the panorama moves at most 600 units either way from its Start
		// position, one unit per degree turned.
		m_animationPanorama.x = m_defaultPanoramaX + m_a;
	}
}
