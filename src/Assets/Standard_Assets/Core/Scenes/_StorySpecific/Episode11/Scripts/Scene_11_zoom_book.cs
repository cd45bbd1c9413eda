/*
 * Opens a book zoom: clicking the closed book reveals a journal zone, and every click on that zone
 * shows a tip while the journal page is added only once, guarded by GS_SCHEME_WRITE.
 */
using UnityEngine;

public class Scene_11_zoom_book : ZoomSceneWide {

	const string GS_SCHEME_WRITE = "11_scheme_add_to_journal";
	public const string GS_BOOK_OPENED = "11_zoom_book_book_opened";
	const string TIP_BOOK = "11_zoom_book";

	[SerializeField] ActiveZone m_zoneOpenBook, m_zoneWriteJournal;
	[SerializeField] Sprite m_layerClose;

	public override void Awake() {
		base.Awake();
		m_zoneWriteJournal.Hide();
	}

	public override void Start() {
		base.Start();
		AddTriggerTask(m_zoneOpenBook,
			(task) => {
				m_zoneOpenBook.Hide();
				m_layerClose.Hide();
				m_zoneWriteJournal.Show();

				// The sound and the opened flag happen only on a fresh open; an already complete
				// task just restores the open layout.
				if (!task.complete) {
					PlaySound("11/open_book");
					GameState.Set(GS_BOOK_OPENED, true);
				}
			},
		Cursor.Type.HandAnimated);

		m_zoneWriteJournal.cursor = Cursor.Type.Zoom;
		m_zoneWriteJournal.onMouseClick += (responder) => {
			ShowTip(TIP_BOOK);
			if (!GameState.Has(GS_SCHEME_WRITE)) {
				GameState.Set(GS_SCHEME_WRITE, true);
				Profiles.current.journal.AddPage("Chapter_02/Story_02_21");
			}
		};
	}
}
