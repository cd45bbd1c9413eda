/*
 * Runs the attic close-up as a chain of tasks. Applying the ring plays an insert animation that
 * reveals a door trigger. Triggering it opens the door and reveals the bedsheet, gunpowder and
 * ball zones, and applying the string bag there turns it into the bag with balls. When a callback
 * gets a task already marked complete, it restores the end state without animation, so reopening
 * the zoom rebuilds progress. The zoom closes once all three final items are held.
 */
using UnityEngine;

public class Scene_104_zoom_attic : ZoomSceneTall {
	private const string T_STRING_BAG = "104_string_bag";
	private const string T_GUNPOWDER = "104_gunpowder";
	private const string T_BEDSHEETS = "104_bedsheets";
	private const string T_STRINGBAG_WITH_BALLS = "104_stringbag_with_balls";
	private const string T_RING = "105_ring";

	private const string TIP_APPLYING_RING = "104_zoom_04_click_on_ring_place";
	private const string TIP_APPLYING_STRING_BAG = "104_zoom_04_click_on_iron_balls";
	public const string GS_DOOR_OPENED 	= "104_zoom_attic_dor_opened";

	private const string S_ATTIC_IDLE 		= "104/104_zoom_attic_idle";
	private const string S_ATTIC_INSERT_RING 		= "104/104_zoom_attic_insert_ring";
	private const string S_ATTIC_OPEN_DOOR 		= "104/104_zoom_attic_open_door";

	[SerializeField] ActiveZone m_zoneApplyRing;
	[SerializeField] ActiveZone m_zoneApplyStringbag;
	[SerializeField] ActiveZone m_zoneFindBedsheet;
	[SerializeField] ActiveZone m_zoneFindGunpowder;
	[SerializeField] ActiveZone m_zoneTriggerOpenDoor;

	[SerializeField] Sprite m_layerBedsheet;
	[SerializeField] Sprite m_layerGunpowder;
	[SerializeField] Sprite m_layerBalls;

	[SerializeField] CompositionSequence m_animInsertRing;
	[SerializeField] CompositionSequence m_animOpenDoor;

	public override void Awake () {
		base.Awake ();

		m_zoneApplyStringbag.Hide ();
		m_zoneFindBedsheet.Hide ();
		m_zoneFindGunpowder.Hide ();
		m_zoneTriggerOpenDoor.Hide ();
		m_animOpenDoor.StopAndHide ();
		m_animInsertRing.Stop ();
	}

	public override void Start () {
		base.Start ();
		PlayInternoise (S_ATTIC_IDLE);

		AddApplyToolTask(T_RING, m_zoneApplyRing, (task) => {
			m_zoneApplyRing.Hide ();
			if ( ! task.complete) {
				// The handler is attached before Play, so the door trigger appears only after the
				// insert animation ends.
				m_animInsertRing.onFinish += (anim) => {
					m_zoneTriggerOpenDoor.Show ();
				};
				PlaySound(S_ATTIC_INSERT_RING);
				m_animInsertRing.Play ();
			}
			else {
				m_animInsertRing.Rewind (true);
				m_zoneTriggerOpenDoor.Show ();
			}

		}, TIP_APPLYING_RING);
		AddTriggerTask (m_zoneTriggerOpenDoor, (task) => {
			m_animInsertRing.Hide ();
			m_zoneTriggerOpenDoor.Hide ();
			if ( ! task.complete) {
				// This is stored as the door animation starts; the roof scene reads this flag to
				// swap its attic door layers.
				GameState.Set (GS_DOOR_OPENED, true);
				m_animOpenDoor.onFinish += (anim) => {
					m_zoneFindBedsheet.Show ();
					m_zoneFindGunpowder.Show ();
					m_zoneApplyStringbag.Show ();
				};
				PlaySound(S_ATTIC_OPEN_DOOR);
				m_animOpenDoor.ShowAndPlay ();
			}
			else {
				m_animOpenDoor.Show ();
				m_animOpenDoor.Rewind (true);
				m_zoneFindBedsheet.Show ();
				m_zoneFindGunpowder.Show ();
				m_zoneApplyStringbag.Show ();
			}
		}, Cursor.Type.HandAnimated);
		AddApplyToolTask (T_STRING_BAG, m_zoneApplyStringbag, (task) => {
			m_layerBalls.Hide ();
			m_zoneApplyStringbag.Hide ();
			if ( ! task.complete) {
				// The found screen for the new tool calls CheckComplete when it finishes, so
				// taking the balls last can also end the zoom.
				ToolFoundScreen.Show(Tools.Add(T_STRINGBAG_WITH_BALLS), CheckComplete);
			}
			else {
				// no foundScreen on BYE
			}
		}, TIP_APPLYING_STRING_BAG);

		AddFindToolTask (T_BEDSHEETS, m_layerBedsheet.gameObject, m_zoneFindBedsheet);
		AddFindToolTask (T_GUNPOWDER, m_layerGunpowder.gameObject, m_zoneFindGunpowder);
	}

	/// <summary>
	/// All three items are needed; with bedsheets and gunpowder but no balls, nothing happens. It
	/// takes a ToolFoundScreen so it can be passed as a found-screen callback, and it does not read
	/// that argument, which is why null is passed below.
	/// </summary>
	private void CheckComplete (ToolFoundScreen tfs) {
		if (Tools.Have (T_GUNPOWDER) && Tools.Have (T_BEDSHEETS) && Tools.Have (T_STRINGBAG_WITH_BALLS)) {
			DisableAt (1.5f);
		}
	}

	protected override void OnToolFoundFinish (Tool tool) {
		base.OnToolFoundFinish (tool);
		CheckComplete (null);
	}
}
