/*
 * Tetris close-up where applying the tetris element to its zone hides the zone. On the first
 * completion it also sets the win flag and returns to the hangar.
 */
using UnityEngine;

public class Scene_12_zoom_tetris : QuestScene {
	#region Constants

	private const string GS_MG_WIN = "12_mg_tetris_win";
	private const string GS_TETRIS_ELEMENT_PLACED = "12_tetris_element_placed";

	private const string T_TETRIS = "12_tetris_element";

	private const string LVL_12_HANGAR = "12_hangar";
	#endregion

	#region SerializeFields
	[SerializeField] ActiveZone m_zoneApplyTetris;
	[SerializeField] ActiveZone m_portalBack;
	#endregion

	public override void Awake() {
		base.Awake();
		CreateLevelLink(m_portalBack, LVL_12_HANGAR, Cursor.Type.MoveDown);
	}

	// Use this for initialization
	public override void Start () {
		base.Start();
		AddApplyToolTask(T_TETRIS, m_zoneApplyTetris, task => {
			m_zoneApplyTetris.Hide();
			// On a reload with the task already complete, only the zone is hidden; no flag is set
			// and no level loads.
			if(!task.complete) {
				GameState.Set(GS_MG_WIN, true);
				App.LoadLevel(LVL_12_HANGAR);
			}
		}, "none", false);
	}
}
