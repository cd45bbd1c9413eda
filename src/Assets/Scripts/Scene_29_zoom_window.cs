/*
 * Offers the window bellows as a findable tool and plays the lord-in-window scene once. On the
 * first visit an input blocker waits for a click; then a movie with voice and sound runs, followed
 * by the dialog movie and a tip. Later clicks on the window zone replay only the dialog.
 * CreateMasterDialog bundles sound, voice, movie and their cleanup for one dialog.
 */
using UnityEngine;

public class Scene_29_zoom_window : ZoomSceneWide
{
	const string GS_POMP_ON_WINDOW_FOUND         = "29_pomp_on_window_found";
	const string T_BELLOWS_1                     = "29_bellows#1";

	const string GS_LORD_IN_WINDOW_MOVIE_ALREADY_PLAYED = "29_lord_in_window_movie_already_played";
	const string M_LORD_IN_WINDOW                = "29_lord_in_window";
	const float MT_LORD_IN_WINDOW                = 42.0f;
	const string MV_LORD_IN_WINDOW               = "29/29_lord_in_window_voice";
	const string MS_LORD_IN_WINDOW               = "29/in_window_sfx";
	const string M_DLG_IN_WINDOW                 = "29_davinchino";
	const float MT_DLG_IN_WINDOW                 = 57.0f;
	const string MV_DLG_IN_WINDOW                = "29/29_davinchino_voice";
	const string MS_DLG_SFX                      = "29/idle";

	[SerializeField] ActiveZone m_zoneFindBellows1;
	[SerializeField] ActiveZone m_zoneMovieLordInWindow;

	[SerializeField] Sprite m_layerPompa;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		AddFindToolTask(T_BELLOWS_1, m_layerPompa.gameObject, m_zoneFindBellows1, delegate(Task task)
							{
								m_zoneFindBellows1.Hide();
								if (!task.complete)
								{
									GameState.Set(GS_POMP_ON_WINDOW_FOUND, true);
								}
							});

		// The flag is only set inside the click handler, so leaving before clicking shows the
		// blocker again on the next Start.
		if (!GameState.Has(GS_LORD_IN_WINDOW_MOVIE_ALREADY_PLAYED))
		{
			m_inputBlocker.Show();
			m_inputBlocker.onMouseClick += delegate(MouseResponder responder)
													{
														m_inputBlocker.Hide();

														// Set as soon as the click lands, before the movie
														// starts, so a later Start skips this whole branch.
														GameState.Set(GS_LORD_IN_WINDOW_MOVIE_ALREADY_PLAYED, true);
														Profiles.current.journal.AddPage("Chapter_04/Story_04_06");
														Profiles.current.journal.AddPage("Chapter_04/Story_04_07");

														PlaySound(MS_LORD_IN_WINDOW);
														PlayVoice(MV_LORD_IN_WINDOW);

														Movie movie = PlayMovie(M_LORD_IN_WINDOW, MT_LORD_IN_WINDOW, "29_lord_in_window.srt");
														movie.onFinish += delegate
																				{
																					StopSound(MS_LORD_IN_WINDOW);
																					StopVoice(MV_LORD_IN_WINDOW);
																					// Chained from the first movie's finish so the
																					// dialog follows it, and its callback adds the tip
																					// that the replay on the window zone leaves out.
																					CreateMasterDialog(M_DLG_IN_WINDOW,
																										M_DLG_IN_WINDOW,
																										MV_DLG_IN_WINDOW,
																										MT_DLG_IN_WINDOW,
																										delegate
																										{
																											ShowTip("29_after_dialog_with_uncle");
																										});
																				};
													};
		}

		m_zoneMovieLordInWindow.cursor = Cursor.Type.Zoom;
		m_zoneMovieLordInWindow.onMouseClick += delegate(MouseResponder a)
															{
																CreateMasterDialog(M_DLG_IN_WINDOW,
																					M_DLG_IN_WINDOW,
																					MV_DLG_IN_WINDOW,
																					MT_DLG_IN_WINDOW,
																					null);
															};
	}

	void CreateMasterDialog(string movieName, string dialogName, string voice, float duration, System.Action onFinish)
	{
		PlaySound(MS_DLG_SFX, true);
		PlayVoice(voice);

		// The subtitle file name comes from the dialog name, e.g. "29_davinchino" gives
		// "29_davinchino.srt".
		Movie movie = PlayMovie(movieName, duration, dialogName + ".srt");
		movie.onFinish += delegate
						{
							// The caller's callback runs before voice and sound are stopped; a
							// null callback just skips to the cleanup.
							if (onFinish != null)
							{
								onFinish();
							}
							StopVoice(voice);
							StopSound(MS_DLG_SFX);
						};
	}
}
