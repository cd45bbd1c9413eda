/*
 * Runs the bookcase close-up as a chain: five book triggers, then the hammer on the board, then
 * picking up the book of constellations. The five triggers form one composite task, and its
 * completion handler shows the nails zone. The hammer task shows the book zone once the nails are
 * given. The find task ends the scene through DisableAt. Each handler has a branch for
 * task.complete true that sets the end visuals without the sounds or game-state writes.
 */
using System;
using UnityEngine;

public class Scene_15_zoom_bookcase : ZoomSceneWide  {

	const string GS_BOOKS_REMOVED = "15_books_removed";
	const string GS_BOARD_REMOVED = "15_board_removed";
	const string GS_BOOK_PICKED = "15_book_picked";
	const string T_HAMMER = "14_hammer";
	const string T_NAILS = "15_nails";
	const string T_BOOK_OF_CONSTELLATIONS = "15_book_of_constellations";
	const string CT_GET_NAILS = "15_ct_get_nails";
	const string CT_MOVE_BOOKS = "15_ct_move_books";
	const float TIME_TO_CHANGE_POSITION = 1.5f;

	const string TIP_NAILS = "15_zoom_bookcase_nails";

	const string S_NAILS = "15/nails";

	#region Variables

	[SerializeField]
	ActiveZone m_zoneGetNails;

	[SerializeField]
	ActiveZone m_zoneTriggerMoveBook1,	
			   m_zoneTriggerMoveBook2,
			   m_zoneTriggerMoveBook3,
			   m_zoneTriggerMoveBook4,
			   m_zoneTriggerMoveBook5,
			   m_zoneFindBookOfConstellations;
	
	[SerializeField]
	Sprite m_layerBook1,
	       m_layerBook2,
	       m_layerBook3,
	       m_layerBook4,
	       m_layerBook5,
	       m_layerBookTool;
		   
	 [SerializeField]
	 CompositionSequence m_animationOpen,
		m_animGetNails;

	#endregion

	#region Overrides

	public override void Awake()  {		
		base.Awake();

		m_animGetNails.Stop();
		m_zoneGetNails.Hide();
		m_zoneFindBookOfConstellations.Hide();	
		m_animationOpen.Stop();

	}

	public override void Start() {
		base.Start();
		
		// Each of the five triggers hides its own zone and fades out its own book layer. The
		// handler attached below runs when CT_MOVE_BOOKS as a whole completes.
		MakeCompositeTask(CT_MOVE_BOOKS, new Task[] {       
			
			AddTriggerTask(m_zoneTriggerMoveBook1, delegate(Task task) {
				PlaySound("15/book_inserting");
				m_zoneTriggerMoveBook1.Hide();
				m_layerBook1.FadeOutAndHide();
			}, Cursor.Type.HandAnimated),

			AddTriggerTask(m_zoneTriggerMoveBook2, delegate(Task task) {
				PlaySound("15/book_inserting");
				m_zoneTriggerMoveBook2.Hide();
				m_layerBook2.FadeOutAndHide();
			}, Cursor.Type.HandAnimated),
			
			AddTriggerTask(m_zoneTriggerMoveBook3, delegate(Task task) {
				PlaySound("15/book_inserting");
				m_zoneTriggerMoveBook3.Hide();
				m_layerBook3.FadeOutAndHide();
			}, Cursor.Type.HandAnimated),
			
			AddTriggerTask(m_zoneTriggerMoveBook4, delegate(Task task) {
				PlaySound("15/book_inserting");
				m_zoneTriggerMoveBook4.Hide();
				m_layerBook4.FadeOutAndHide();
			}, Cursor.Type.HandAnimated),
			
			AddTriggerTask(m_zoneTriggerMoveBook5, delegate(Task task) {
				PlaySound("15/book_inserting");
				m_zoneTriggerMoveBook5.Hide();
				m_layerBook5.FadeOutAndHide();
			}, Cursor.Type.HandAnimated),

	
		}).onComplete += delegate(Task task) {
			m_zoneGetNails.Show();
			// Only while the composite is not marked complete does it show the tip, play the
			// sound, set GS_BOOKS_REMOVED and play the opening; otherwise the opening is rewound
			// with Rewind(true) instead of played.
			if(!task.complete) {
				ShowTip("15_hide_books");
				PlaySound("15/magik_books");
				GameState.Set(GS_BOOKS_REMOVED);
				m_animationOpen.Play();
			}
			else {
				m_animationOpen.Rewind(true);
			}
		};
		

		AddApplyToolTask(T_HAMMER, m_zoneGetNails, delegate(Task task) {
			m_zoneGetNails.Hide();

			// Releases whatever tool is held; the check is needed because there may be none.
			if (GenericPanel<InventoryPanel>.instance.activeTool != null) {
				GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
			}			

			if(!task.complete) {

				PlaySound(S_NAILS);
				GameState.Set(GS_BOARD_REMOVED);
				// The handler is attached before Play, so the nails are granted and the book zone
				// shown only after the animation ends.
				m_animGetNails.onFinish += delegate{

					// Tools.Have keeps the nails from being added again if they are already held;
					// the other branch uses the same guard.
					if(!Tools.Have(T_NAILS)) {
						ToolFoundScreen.Show(Tools.Add(T_NAILS), null);						
					}
					m_zoneFindBookOfConstellations.Show();
				};
				m_animGetNails.Play();
			}

			else {

				if(!Tools.Have(T_NAILS)) {
					ToolFoundScreen.Show(Tools.Add(T_NAILS), null);
				}
				m_zoneFindBookOfConstellations.Show();
				m_animGetNails.Rewind(true);
			}
		}, TIP_NAILS, true);

		// On a first pick only GS_BOOK_PICKED is set, and OnToolFoundFinish disables the scene
		// later. In the complete branch DisableAt is called here directly.
		AddFindToolTask(T_BOOK_OF_CONSTELLATIONS, m_layerBookTool.gameObject, m_zoneFindBookOfConstellations, delegate(Task task) {
			m_zoneFindBookOfConstellations.Hide();
			if(!task.complete) {
				GameState.Set(GS_BOOK_PICKED);
			}
			else {
				DisableAt(TIME_TO_CHANGE_POSITION);
			}
		});
	}


	/// <summary>
	/// Matches the finished tool by name, so only the book of constellations schedules DisableAt
	/// after TIME_TO_CHANGE_POSITION (1.5 s).
	/// </summary>
	protected override void OnToolFoundFinish( Tool tool ) {
		base.OnToolFoundFinish( tool );
		if (tool.name == T_BOOK_OF_CONSTELLATIONS) {
			DisableAt(TIME_TO_CHANGE_POSITION);
		}
	}

	#endregion

}
