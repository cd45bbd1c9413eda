/*
 * Sets up the tower zoom on each start. It plays the background sounds, clears the tower hint
 * flag, adds two journal pages, and lets the uncle zone play a voiced dialog movie.
 */
using UnityEngine;

public class Scene_102_zoom_tower : ZoomSceneWide
{
	private const string M_DLG_IN_TOWER = "102_davinchino_dialog";
	private const float MT_DLG_IN_TOWER = 5.5f;
	private const string S_DLG_IN_TOWER = "102/102_davinchino_in_zoom_voice";
	private const string SUBTITLE_SUFFIX = "_zoom_tower.srt";
	private const string TIP_NUMBER = "102_zoom_tower_click_on_number";
	private const string S_IDLE = "102/102_zoom_tower_idle";
	private const string S_INTERNOISE = "102/102_zoom_tower_internoise";

	[SerializeField]
	private ActiveZone m_zoneJournalNote;

	[SerializeField]
	private ActiveZone m_zoneUncleDialog;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		PlayInternoise(S_INTERNOISE);
		PlaySound(S_IDLE, true);
		GameState.Set("102_tower_ready_to_hint", false);
		Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_03");
		Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_04");
		ShowTipOnClick(m_zoneJournalNote, new string[1] { TIP_NUMBER });
		m_zoneUncleDialog.cursor = Cursor.Type.Zoom;
		m_zoneUncleDialog.onMouseClick += delegate
		{
			PlayVoice(S_DLG_IN_TOWER);
			// The subtitle name is the movie name plus the suffix, giving
			// 102_davinchino_dialog_zoom_tower.srt.
			Movie movie = PlayMovie(M_DLG_IN_TOWER, MT_DLG_IN_TOWER, M_DLG_IN_TOWER + SUBTITLE_SUFFIX);
			// Delegate.Combine appends to any existing onFinish handler instead of replacing it.
			// The zone is never hidden, so each click plays the dialog again.
			movie.onFinish = (System.Action)System.Delegate.Combine(movie.onFinish, (System.Action)delegate
			{
				StopVoice(S_DLG_IN_TOWER);
			});
		};
	}
}
