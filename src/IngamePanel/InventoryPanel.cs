/*
 * An in-game inventory strip shows a fixed row of slots as a window onto the longer list of alive
 * tools. It opens and closes as the mouse nears the bottom centre of the screen, and a persisted
 * lock keeps it open. Awake builds the slot list and wires clicks, and Start fills the slots
 * through Reload (Clear then Load). Each scroll shifts the window by one tool: the spare
 * m_extraSlot enters on one side, the slot leaving the other side becomes the new spare, and
 * m_slots and m_slotParents are rebuilt in the new order. Clicking a slot picks up its tool, and
 * its icon follows the mouse until DropActiveTool returns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Actions;
using Action = System.Action;

public class InventoryPanel : GenericPanel<InventoryPanel> {
	/// <summary>
	/// Seconds per animated scroll step; StopScrolling is invoked after the same delay, so the
	/// buttons re-enable when the tweens end.
	/// </summary>
	private const float c_scrollTime = 0.5f;
	/// <summary>
	/// Half-width of the hover zone before the UI margin is taken off in OnUpdate. Example: screen
	/// 1920, view 1536 gives a margin of 192 and a half-width of 548, so x must lie between 412 and
	/// 1508.
	/// </summary>
	private const int OFFSET_TO_OPEN = 740;
	
	public delegate void DropTool(bool goBack);
	/// <summary>
	/// Raised by DropActiveTool with its goBack flag, after the held-tool state has been reset.
	/// </summary>
	public event DropTool onDropTool;
	private Action m_onTakedTool;
	private bool m_ignoreMouse;
	/// <summary>
	/// Spare slot outside the row. After every scroll it refers to the slot that just left the row,
	/// not to the object found by name in OnAwake.
	/// </summary>
	public InventorySlot m_extraSlot;
	[SerializeField]
	private Button m_buttonScrollLeft;
	[SerializeField]
	private Button m_buttonScrollRight;
	[SerializeField]
	private Sprite m_btnInventoryLocked;
	[SerializeField]
	private Sprite m_btnInventoryUnlocked;
	[SerializeField]
	private CompositionSequence m_anim_inv_open;
	[SerializeField]
	private InventorySlot[] m_slotsEx;
	/// <summary>
	/// Blocks ScrollLeft and ScrollRight until StopScrolling runs. The Fast variants and
	/// PlayScrollingAnimation do not check it.
	/// </summary>
	private bool m_scrollingInProgress;
	private int c_capacity;
	/// <summary>
	/// Index in m_currentTools of the tool shown in slot 0. The scroll guards keep it between 0 and
	/// m_toolsCount minus c_capacity.
	/// </summary>
	private int m_scrollOffset = 0;
	private bool m_mouseInsideInventory;
	/// <summary>
	/// Previous-frame hover state, so DoClose is called only on the frame the mouse leaves.
	/// </summary>
	private bool m_mouseWasInsideInventory;
	private bool m_invLocked;
	/// <summary>
	/// Copied from m_currentTools.Count in OnLoad; both scroll guards and ValidateScrollButtons
	/// depend on it.
	/// </summary>
	private int m_toolsCount = 0;
	private List<InventorySlot> m_slots;
	/// <summary>
	/// Static, so it is shared by every instance; while it is pending, a new PrepareSlotClick only
	/// restarts its countdown.
	/// </summary>
	private static Timer s_prepareDragTimer = null;

	public InventoryPanel() {
		ignoreMouse = false;
	}

	public bool ignoreMouse {
		get { return m_ignoreMouse; }
		set { m_ignoreMouse = value; }
	}

	private void OnAwake() {
		transform.parent = IngamePanel.instance.transform;
		transform.localPosition = new Vector3(0, 0, -500);

		c_capacity = m_slotsEx.Length;
		// m_slots must already exist; Awake allocates it before calling OnAwake.
		foreach (var item in m_slotsEx)
			m_slots.Add(item);

		foreach (var slot in m_slots)
			m_slotParents.Add(slot.transform.parent.gameObject);

		#region init inventory

		m_extraSlot = this.GetObject<InventorySlot>("item_slot_ex");
		m_extraSlot.onMouseClick += OnSlotClick;
		m_extraSlot.onRightMouseDown += OnSlotRightDown;
		// The left button shifts slots right (earlier tools) and the right button shifts them left
		// (later tools).
		m_buttonScrollLeft.onMouseClick += ScrollRight;
		m_buttonScrollRight.onMouseClick += ScrollLeft;

		m_invLocked = GameState.Has("inventory_locked");
		btnInventoryLocked.visible = m_invLocked;
		btnInventoryUnlocked.visible = !m_invLocked;

		// Assigned with =, so these replace any earlier handlers: clicking the locked sprite
		// unlocks, and clicking the unlocked sprite locks.
		btnInventoryLocked.onMouseClick = UnlockInventory;
		btnInventoryUnlocked.onMouseClick = LockInventory;

		m_anim_inv_open.Stop();

		GenericPanel<RobotInventoryPanel>.Hide();

		#endregion
	}

	private void OnStart() {
		ValidateStartLayers();
	}

	/// <summary>
	/// Re-reads the lock flag and snaps the open animation to an end without playing it. A locked
	/// inventory starts with m_open true, an unlocked one with m_open false.
	/// </summary>
	public void ValidateStartLayers() {
		m_invLocked = GameState.Has("inventory_locked");
		btnInventoryLocked.visible = m_invLocked;
		btnInventoryUnlocked.visible = !m_invLocked;
		if (m_invLocked) {
			m_anim_inv_open.Rewind(true);
			m_open = true;
		} else {
			m_anim_inv_open.Rewind(false);
			m_open = false;
		}
	}

	private void OnUpdate(float timeDelta) {
		if (!visible)
			return;

		var mousePos = App.mousePosition;

		// While ignoreMouse is set, hovering neither opens nor closes, and DoOpen and DoClose
		// refuse too.
		if (!ignoreMouse) {
			var center = App.ScreenWidth / 2f;
			bool xBounds = mousePos.x > center - (OFFSET_TO_OPEN - (App.ScreenWidth - UI.viewSize.x) / 2) && mousePos.x < center + (OFFSET_TO_OPEN - (App.ScreenWidth - UI.viewSize.x) / 2);
			// Below y 75 the closed panel opens; once it is open the zone extends to y 200, so the
			// mouse can move onto the raised panel. Example: y 150 counts as inside only while
			// m_open is true.
			bool yOkPartlyOpened = mousePos.y < 75;
			bool yOkFullyOpened = mousePos.y < 200;

			m_mouseInsideInventory = xBounds && (yOkPartlyOpened || (yOkFullyOpened && m_open));
			if (m_mouseInsideInventory) {
				DoOpen();
			} else if (m_mouseWasInsideInventory) {
				DoClose();
			}
			m_mouseWasInsideInventory = m_mouseInsideInventory;
		}

		if (m_activeToolIcon != null) {
			// A held icon follows the mouse at z -9990, in front of the scene.
			m_activeToolIcon.transform.position = new Vector3(mousePos.x, mousePos.y, -9990);
		}
	}
	#region ACTIVE TOOL
	public void SetActiveSlot(InventorySlot slot) {
		m_activeTool = slot.tool;
		m_activeToolIcon = slot.toolIcon;
		m_activeToolSlot = slot;
	}

	private Tool m_activeTool;
	private Sprite m_activeToolIcon;
	private GameObject m_activeToolIconContainer;
	private InventorySlot m_activeToolSlot;
	#endregion
	private List<Tool> m_currentTools;

	#region THE STUFF
	private bool m_open;

    public bool opened {
		get { return m_open; }
	}

	public Action onTakedTool {
		get { return m_onTakedTool; }
		set { m_onTakedTool = value; }
	}

	/// <summary>
	/// Static and acting on s_instance. It does nothing when the panel is already open, so calling
	/// it every hovered frame plays the sound once.
	/// </summary>
	public static void DoOpen() {
		if (s_instance != null && !s_instance.m_open && !s_instance.ignoreMouse) {
			s_instance.m_open = true;
			s_instance.m_anim_inv_open.Play();
	        AudioSystem.PlaySound("common/show_inventory_panel");
		}
	}

	public static void DoClose() {
		// A locked panel never closes through this method.
		if (s_instance != null && s_instance.m_open && !s_instance.m_invLocked && !s_instance.ignoreMouse) {
			s_instance.m_open = false;
			s_instance.m_anim_inv_open.PlayBackwards();
	        AudioSystem.PlaySound("common/hide_inventory_panel");
		}
	}

	/// <summary>
	/// The flag persists in GameState, so OnAwake and ValidateStartLayers restore it; m_open is
	/// left unchanged.
	/// </summary>
	public void LockInventory(MouseResponder responder) {
		AudioSystem.PlaySound("common/inventory_lock");
		GameState.Set("inventory_locked", true);
		m_invLocked = true;
		btnInventoryUnlocked.Hide();
		btnInventoryLocked.Show();
	}

	public void UnlockInventory(MouseResponder responder) {
		AudioSystem.PlaySound("common/inventory_unlock");
		GameState.Remove("inventory_locked");
		m_invLocked = false;
		btnInventoryUnlocked.Show();
		btnInventoryLocked.Hide();
	}

	#endregion

	#region SCROLL
	/// <summary>
	/// Used after a left shift. Example with capacity 4: row [A,B,C,D] with spare E becomes
	/// [B,C,D,E] with spare A. Parents are read from the slots' new parents, so callers reattach
	/// the slots first.
	/// </summary>
	private void ReenumerateSlotsLeft() {
		var savedSlot = m_slots[0];
		m_slots = new List<InventorySlot>(m_slots.GetRange(1, c_capacity - 1));
		m_slots.Add(m_extraSlot);
		m_slotParents.Clear();
		foreach (var slot in m_slots)
			m_slotParents.Add(slot.transform.parent.gameObject);
		m_extraSlot = savedSlot;
	}

	/// <summary>
	/// Used after a right shift: row [A,B,C,D] with spare E becomes [E,A,B,C] with spare D.
	/// </summary>
	private void ReenumerateSlotsRight() {
		var savedSlot = m_slots[c_capacity - 1];
		m_slots = new List<InventorySlot>(m_slots.GetRange(0, c_capacity - 1));
		m_slots.Insert(0, m_extraSlot);
		m_slotParents.Clear();
		foreach (var slot in m_slots)
			m_slotParents.Add(slot.transform.parent.gameObject);
		m_extraSlot = savedSlot;
	}
	
	private void ScrollLeft(MouseResponder button = null) {
		// Returns when no tools lie past the window. Example: 6 tools, capacity 4, offset 2 gives
		// 6-2=4, so nothing happens.
		if (m_scrollingInProgress || m_toolsCount - m_scrollOffset <= c_capacity)
			return;
		m_buttonScrollLeft.Disable();
		m_buttonScrollRight.Disable();
		m_scrollingInProgress = true;
		m_scrollOffset++;

		// Positions are captured before any slot moves, because slot i takes the position slot i-1
		// had.
		var slotPositions = new List<Vector2>();
		for (int i = 1; i < c_capacity; i++)
			slotPositions.Add(m_slots[i - 1].pos);

		for (int i = 1; i < c_capacity; i++) {
			var slot = m_slots[i];
			var parent = m_slotParents[i - 1];
			var pos = (Vector3)slotPositions[i - 1];

			slot.AttachTo(parent);
			slot.angle = 0;
			slot.MoveTo(pos, 0, c_scrollTime);
			// Spin direction alternates between neighbouring slots.
			slot.Rotate((i % 2 == 0) ? (int)360 : -360, c_scrollTime);
		}

		var firstSlot = m_slots[0];
		// The leaving slot is reparented under the open animation and tweened off down-left.
		firstSlot.transform.parent = m_anim_inv_open.transform;
		firstSlot.MoveTo(firstSlot.pos - new Vector2(133.5f, 186), c_scrollTime);
		firstSlot.Rotate(360, c_scrollTime);
		
		m_extraSlot.AttachTo(m_slotParents[c_capacity - 1]);
		m_extraSlot.pos = new Vector2(133.5f, -186);
		m_extraSlot.angle = 0;
		m_extraSlot.MoveTo(slotPositions[c_capacity - 2], 0, c_scrollTime);
		// Index c_capacity + m_scrollOffset - 1 is the last tool of the new window. Example:
		// capacity 4 and new offset 1 give index 4, so the window shows tools 1 to 4.
		m_extraSlot.tool = m_currentTools[c_capacity + m_scrollOffset - 1];
		m_extraSlot.Rotate(-360, c_scrollTime);

		// This must run after the reattachments above, because it reads each slot's current
		// parent.
		ReenumerateSlotsLeft();
		Invoke("StopScrolling", c_scrollTime);
	}

	/// <summary>
	/// Performs the ScrollRight shift with no tweens: positions are set directly and the buttons
	/// are revalidated at once. Returns false when already at offset 0.
	/// </summary>
	public bool FastScrollRight() {
		if (m_scrollOffset < 1)
			return false;
		m_buttonScrollLeft.Disable();
		m_buttonScrollRight.Disable();
		m_scrollOffset--;

		var slotPositions = new List<Vector2>();
		for (int i = 0; i < c_capacity; i++)
			slotPositions.Add(m_slots[i].pos);

		// extra slot
		m_extraSlot.AttachTo(m_slotParents[0]);
		m_extraSlot.pos = new Vector2(-50, -150);
		m_extraSlot.angle = 0;
		m_extraSlot.transform.localPosition = new Vector3(slotPositions[0].x, slotPositions[0].y, 0);
		// After the decrement, m_scrollOffset indexes the tool that now heads the window.
		m_extraSlot.tool = m_currentTools[m_scrollOffset];

		for (int i = 0; i < c_capacity - 1; i++) {
			var slot = m_slots[i];
			var parent = m_slotParents[i + 1];
			var pos = (Vector3)slotPositions[i + 1];

			slot.AttachTo(parent);
			slot.angle = 0;
			slot.transform.localPosition = new Vector3(pos.x, pos.y, 0);
		}

		var lastSlot = m_slots[c_capacity - 1];
		lastSlot.Detach();
		lastSlot.transform.parent = m_anim_inv_open.transform;
		lastSlot.pos = lastSlot.pos + new Vector2(133.5f, -186);

		ReenumerateSlotsRight();
		ValidateScrollButtons();
		return true;
	}

	/// <summary>
	/// Instant counterpart of ScrollLeft, with the same guard. Returns false when no tools lie past
	/// the window.
	/// </summary>
	public bool FastScrollLeft() {
		if (m_toolsCount - m_scrollOffset <= c_capacity) {
			return false;
		}
		m_buttonScrollLeft.Disable();
		m_buttonScrollRight.Disable();
		m_scrollOffset++;

		var slotPositions = new List<Vector2>();
		for (int i = 1; i < c_capacity; i++)
			slotPositions.Add(m_slots[i - 1].pos);

		for (int i = 1; i < c_capacity; i++) {
			var slot = m_slots[i];
			var parent = m_slotParents[i - 1];
			var pos = (Vector3)slotPositions[i - 1];

			slot.AttachTo(parent);
			slot.angle = 0;
			slot.transform.localPosition = new Vector3(pos.x, pos.y, 0);
		}

		var firstSlot = m_slots[0];
		firstSlot.Detach();
		firstSlot.transform.parent = m_anim_inv_open.transform;
		firstSlot.pos = firstSlot.pos - new Vector2(133.5f, 186);

		m_extraSlot.AttachTo(m_slotParents[c_capacity - 1]);
		m_extraSlot.pos = new Vector2(133.5f, -186);
		m_extraSlot.angle = 0;
		m_extraSlot.transform.localPosition = new Vector3(slotPositions[c_capacity - 2].x, slotPositions[c_capacity - 2].y, 0);
		m_extraSlot.tool = m_currentTools[c_capacity + m_scrollOffset - 1];

		ReenumerateSlotsLeft();
		ValidateScrollButtons();
		return true;
	}

	private void ScrollRight(MouseResponder button = null) {
		if (m_scrollingInProgress || m_scrollOffset < 1)
			return;
		m_buttonScrollLeft.Disable();
		m_buttonScrollRight.Disable();
		m_scrollingInProgress = true;
		m_scrollOffset--;

		var slotPositions = new List<Vector2>();
		for (int i = 0; i < c_capacity; i++)
			slotPositions.Add(m_slots[i].pos);

		m_extraSlot.AttachTo(m_slotParents[0]);
		m_extraSlot.pos = new Vector2(-133.5f, -186);
		m_extraSlot.angle = 0;
		m_extraSlot.MoveTo(slotPositions[0], 0, c_scrollTime);
		m_extraSlot.tool = m_currentTools[m_scrollOffset];
		m_extraSlot.Rotate(-360, c_scrollTime);

		for (int i = 0; i < c_capacity - 1; i++) {
			var slot = m_slots[i];
			var parent = m_slotParents[i + 1];
			var pos = (Vector3)slotPositions[i + 1];

			slot.AttachTo(parent);
			slot.angle = 0;
			slot.MoveTo(pos, 0, c_scrollTime);
			slot.Rotate((i % 2 == 0) ? (int)360 : -360, c_scrollTime);
		}

		var lastSlot = m_slots[c_capacity - 1];
		lastSlot.transform.parent = m_anim_inv_open.transform;
		lastSlot.MoveTo(lastSlot.pos + new Vector2(133.5f, -186), c_scrollTime);
		lastSlot.Rotate(360, c_scrollTime);

		ReenumerateSlotsRight();
		Invoke("StopScrolling", c_scrollTime);
	}

	/// <summary>
	/// Plays a right-shift animation that brings in an empty spare, without changing m_scrollOffset
	/// or any tool. A slot still mid-tween contributes its destination rather than its current
	/// position.
	/// </summary>
	public void PlayScrollingAnimation() {
		m_scrollingInProgress = true;
		var slotPositions = new List<Vector2>();
		for (int i = 0; i < c_capacity; i++) {
			var slot = m_slots[i];
			slotPositions.Add(slot.destination ?? slot.pos);
		}

		m_extraSlot.AttachTo(m_slotParents[0]);
		m_extraSlot.pos = new Vector2(-133.5f, -186);
		m_extraSlot.angle = 0;
		m_extraSlot.MoveTo(slotPositions[0], 0, c_scrollTime);
		m_extraSlot.tool = null;
		m_extraSlot.Rotate(-360, c_scrollTime);

		for (int i = 0; i < c_capacity - 1; i++) {
			var slot = m_slots[i];
			var parent = m_slotParents[i + 1];
			var pos = (Vector3)slotPositions[i + 1];

			slot.AttachTo(parent);
			slot.angle = 0;
			slot.MoveTo(pos, 0, c_scrollTime);
			slot.Rotate((i % 2 == 0) ? (int)360 : -360, c_scrollTime);
		}

		var lastSlot = m_slots[c_capacity - 1];
		lastSlot.transform.parent = m_anim_inv_open.transform;
		lastSlot.MoveTo(lastSlot.pos + new Vector2(133.5f, -186), c_scrollTime);

		ReenumerateSlotsRight();
		Invoke("StopScrolling", c_scrollTime);
	}

	/// <summary>
	/// Example: 7 tools, capacity 4, offset 3 turns the left button on and the right button off
	/// (7-3=4 is not above 4).
	/// </summary>
	private void ValidateScrollButtons() {
		m_buttonScrollLeft.enabled = m_scrollOffset > 0;
		m_buttonScrollRight.enabled = m_toolsCount - m_scrollOffset > c_capacity;
	}

	private void StopScrolling() {
		ValidateScrollButtons();
		m_scrollingInProgress = false;
	}

	#endregion

	#region SLOTS
	/// <summary>
	/// Resets the window to the first tool. Clear has already emptied the row slots.
	/// </summary>
	private void OnClear() {
		m_scrollOffset = 0;
		m_extraSlot.tool = null;
	}
	private void OnLoad() {
		// Load always fills from index 0, which matches the offset of 0 that Clear set.
		m_toolsCount = m_currentTools.Count;
		ValidateScrollButtons();
	}

	private void OnDropTool(bool goBack = true) {
		if (onDropTool != null) {
			onDropTool(goBack);
		}
	}

	private void OnActiveToolClick() {
		AudioSystem.PlaySound("common/take_item_from_inv");
		// Callers subscribe through onTakedTool to hear when a tool is picked up.
		if (m_onTakedTool != null)
			m_onTakedTool();
	}

	private void OnIncompleteToolClick() {
		IngamePanel.ShowTip(Localization.GetString("incomplete_tool", "tips"));
	}
	#endregion

	#region FIELDS
	public bool Locked {
		get { return m_invLocked; }
	}

	public Sprite btnInventoryLocked {
		get { return m_btnInventoryLocked; }
	}

	public Sprite btnInventoryUnlocked {
		get { return m_btnInventoryUnlocked; }
	}

	List<GameObject> m_slotParents = new List<GameObject>();

	public InventorySlot activeToolSlot {
		get { return m_activeToolSlot; }
	}
	#endregion

	float m_dropToolFlyTime = 0.4f;


	#region REARRANGE INVENTORY
	public static Vector2 iconSeek {
		get {
			Vector2 seek = Vector2.zero;
			return seek;
		}
	}

	public static Vector3 titleSeek {
		get {
			Vector3 seek = Vector3.zero;
			return seek;
		}
	}
	#endregion

	public Tool activeTool {
		get { return m_activeTool; }
	}

	public Sprite activeToolIcon {
		get { return m_activeToolIcon; }
	}

	public List<InventorySlot> slots {
		get { return m_slots; }
	}

	public bool open {
		get { return m_open; }
	}

	override public void DoUpdate(float timeDelta) {
		// A container left behind after a drop is destroyed here once the icon reference is
		// cleared.
		if (m_activeToolIconContainer != null && m_activeToolIcon == null) {
			DestroyObject(m_activeToolIconContainer);
			m_activeToolIconContainer = null;
		}

		OnUpdate(timeDelta);
	}

	TextMesh m_title;
	/// <summary>
	/// Builds a standalone TextMesh copying the slot title's text, font, anchor, size and scale. It
	/// is placed at the icon plus the title's offset from the slot plus titleSeek, which the shown
	/// getter returns as zero. The material comes from the font, with texture and shader taken from
	/// the slot title. Each call replaces m_title.
	/// </summary>
	private void CreateToolTitle(InventorySlot slot, Transform parent, Vector3 titleSeek) {
		var mesh = slot.title;

		m_title = new GameObject("toolTitle").AddComponent<TextMesh>();
		m_title.gameObject.AddComponent<MonoBehaviourEx>();
		
		m_title.transform.parent = parent;
		Vector2 seek = (Vector2)(slot.title.transform.position - slot.transform.position);
		m_title.transform.position = slot.toolIcon.transform.position + new Vector3(seek.x + titleSeek.x, seek.y + titleSeek.y, titleSeek.z);

		m_title.text = mesh.text;
		m_title.font = mesh.font;
		m_title.anchor = mesh.anchor;
		m_title.characterSize = mesh.characterSize;
		m_title.transform.localScale = mesh.transform.localScale;
		
		MeshRenderer mr = m_title.gameObject.GetComponent<MeshRenderer>();
		mr.castShadows = false;
		mr.receiveShadows = false;
		mr.material = m_title.font.material;
		mr.material.mainTexture = mesh.renderer.material.mainTexture;
		mr.material.shader = mesh.renderer.material.shader;
	}

	private void OnSlotRightDown(MouseResponder slot) {
		DropActiveTool(true, true);
	}

	private bool m_toolTakedByClick;

	public bool toolTakedByClick { get { return m_toolTakedByClick; } }

	public void OnSlotSingleClick(MouseResponder slotObject) {
		// A click while a tool is held only drops that tool.
		if (DropActiveTool() || (m_activeTool != null && m_activeTool == ((InventorySlot)slotObject).tool)) {
			return;
		}
		var slot = (InventorySlot)slotObject;

		m_activeTool = slot.tool;
		
		if (m_activeTool != null) {
			// A multi-piece tool is taken only when complete. Example: pieces 3 and piecesFound 2
			// shows the tip; pieces 1 is always taken.
			if (m_activeTool.pieces > 1 && m_activeTool.piecesFound < m_activeTool.pieces) {
				OnIncompleteToolClick();
				m_activeTool = null;
				return;
			}
			OnActiveToolClick();
			m_toolTakedByClick = true;
			m_activeToolSlot = slot;
			
			m_activeToolIcon = slot.toolIcon;

			Scene.m_dontDropTool = true;


			// Unlike OnSlotClick, the icon is not moved into a follow container here.
			CreateToolTitle(slot, slot.transform.parent, titleSeek);
		} else {
			m_toolTakedByClick = false;
		}
	}

	/// <summary>
	/// Delays the click by 0.2 s. If the left button is still held when the timer fires, it counts
	/// as a drag: any click-taken tool is dropped, then OnSlotClick picks up. A second call while
	/// the timer is pending only restarts it, so the first slot is kept.
	/// </summary>
	private void PrepareSlotClick(MouseResponder slotObject) {
		if (s_prepareDragTimer != null) {
			s_prepareDragTimer.timeToFire = 0.2f;
			return;
		}
		s_prepareDragTimer = AddTimer(0.2f, new System.Action<Timer>(
			t => {
		s_prepareDragTimer = null;
			if (slotObject != null && Input.GetMouseButton(0)) {
				if (this.toolTakedByClick) {
					DropActiveTool();
				}
				OnSlotClick(slotObject);
			}
			}
		));
	}

	/// <summary>
	/// Drag-style pickup. The icon moves into a new container at its current world position,
	/// follows the mouse, and the cursor becomes a hand.
	/// </summary>
	void OnSlotClick(MouseResponder slotObject) {
		if (DropActiveTool())
			return;
		var slot = (InventorySlot)slotObject;

		m_activeTool = slot.tool;
		
		if (m_activeTool != null) {
			if (m_activeTool.pieces > 1 && m_activeTool.piecesFound < m_activeTool.pieces) {
				OnIncompleteToolClick();
				m_activeTool = null;
			} else {
				OnActiveToolClick();
				m_activeToolSlot = slot;
				
				m_activeToolIcon = slot.toolIcon;
				m_activeToolIconContainer = new GameObject("activeToolIconContainer");
				m_activeToolIconContainer.transform.position = m_activeToolIcon.transform.position;
				m_activeToolIcon.transform.parent = m_activeToolIconContainer.transform;
				m_activeToolIcon.transform.localPosition = Vector3.zero;

				App.OverrideCursor(Cursor.Type.Hand);

				Scene.m_dontDropTool = true;
			}
			if (m_activeToolIcon != null) {
				// Removes any LocalPositionChanger on the icon, including the one DropActiveTool
				// adds for the return flight.
				LocalPositionChanger[] changer = m_activeToolIcon.GetComponents<LocalPositionChanger>();
				foreach (LocalPositionChanger item in changer) {
					Destroy(item);
				}
			}
		}
	}

	/// <summary>
	/// Returns false when nothing is held. With goBack the icon returns under its slot, either
	/// flying to local (0,0,-25) over m_dropToolFlyTime with tool.flying set until it lands, or
	/// snapping there. Otherwise a complete tool triggers a full Reload. Finally it resets all held
	/// state, raises onDropTool and restores the cursor.
	/// </summary>
	public bool DropActiveTool(bool goBack = true, bool dynamically = true) {
		if (m_activeTool != null) {
			if (goBack && m_activeToolIcon != null) {
				m_activeToolIcon.transform.parent = m_activeToolSlot.transform;
				m_activeToolIcon.transform.localRotation = Quaternion.identity;

				if (dynamically) {
					Tool tool = m_activeTool;
					tool.flying = true;
					LocalPositionChanger changer = m_activeToolIcon.gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(0, 0, -25), 0, m_dropToolFlyTime, ChangeType.StartToEnd);
					changer.onFinish += () => {
						tool.flying = false;
					};
				} else {
					m_activeToolIcon.transform.localPosition = new Vector3(0, 0, -25);
				}
				ActionManager manager = m_activeToolIcon.GetComponent<ActionManager>();
				if (manager != null) {
					Destroy(manager);
				}
			} else if (m_activeTool.pieces <= 1 || m_activeTool.piecesFound >= m_activeTool.pieces) {
				// The tool is cleared before Reload, so the DropActiveTool call nested in Clear
				// finds nothing held and returns false.
				m_activeTool = null;
				Reload();
			}
			// In the goBack path the icon has already left its container, which is destroyed later
			// by DoUpdate once the icon is cleared below.
			if (m_activeToolIconContainer != null && m_activeToolIcon == null) {
				DestroyObject(m_activeToolIconContainer);
				m_activeToolIconContainer = null;
			}
			m_activeTool = null;
			m_activeToolIcon = null;
			m_activeToolSlot = null;
			m_toolTakedByClick = false;

			OnDropTool(goBack);

			App.OverrideCursor();

			return true;
		}
		return false;
	}

	public void Clear() {
        // Returns any held icon immediately, without the flight.
        DropActiveTool(true, false);

		foreach (InventorySlot item in m_slots) {
			item.tool = null;
		}

		OnClear();
	}

	/// <summary>
	/// Returns early if Awake has not built the slots. Without flying tools it keeps a tool that is
	/// not flying, or a multi-piece tool with more than one piece found. That path clears and
	/// refills the existing list, so an earlier Load must have assigned m_currentTools.
	/// </summary>
	public void Load(bool withFlyingTools = true) {
		if (m_slots.Count == 0) {
			Debug.Log("slots not ready");
			return;
		}
        if (withFlyingTools) {
		    m_currentTools = Tools.GetAllAlive();
        } else {
            m_currentTools.Clear();
            foreach (var item in Tools.GetAllAlive()) {
                if (!item.flying || (item.pieces > 1 && item.piecesFound > 1)) {
                    m_currentTools.Add(item);
                }
            }

        }
        // After the reversal, the last tool returned by Tools.GetAllAlive fills slot 0. Only the
        // first m_slots.Count tools are placed; the rest are reached by scrolling.
        m_currentTools.Reverse();
		int j = 0;
		foreach (var tool in m_currentTools) {
			if (j == m_slots.Count)
				break;
			m_slots[j].tool = tool;
			j++;
		}

		OnLoad();
	}

    public void ResetToolsFlyingState() {
        // This local shadows the field, so m_currentTools is left unchanged.
        List<Tool> m_currentTools = Tools.GetAllAlive();
        foreach (var item in m_currentTools) {
            item.flying = false;
        }
    }

	/// <summary>
	/// Does nothing before s_instance is set in Awake.
	/// </summary>
	public static void Reload(bool withFlyingTools = true) {
		if (s_instance != null) {
			s_instance.Clear();
			s_instance.Load(withFlyingTools);
		}
	}

	public Vector3 getFirstSlot() {
		return getPosForSlot(m_slots[0]);
	}

	/// <summary>
	/// World position of the first empty row slot; a fixed point is returned when every slot is
	/// full.
	/// </summary>
	public Vector3 getFreeSlot() {
		foreach (var slot in m_slots)
			if (slot.tool == null)
				return getPosForSlot(slot);

		return new Vector3(512, 25, -5750);
	}

	/// <summary>
	/// Matches by name among the row slots only, so tools scrolled out of view are not found.
	/// </summary>
	public bool getSlotForTool(string toolName, out Vector3 pos) {// dirty, because empty slots might already have a tool in scroll animation to them
		pos = Vector3.zero;
		foreach (var slot in m_slots) {
			if (slot.tool != null && slot.tool.name == toolName) {
				pos = getPosForSlot(slot);
				return true;
			}
		}

		return false;
	}

	Vector3 getPosForSlot(InventorySlot slot) {
		// Moved 25 units toward lower z.
		Vector3 pos = slot.transform.position;
		pos.z -= 25;
		return pos;
	}

	#region GIZMOS
	public float DropFlyTime { get { return m_dropToolFlyTime; } }

	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(Vector2.zero, new Vector3(App.ScreenWidth, 0));
		Gizmos.DrawLine(new Vector3(App.ScreenWidth, 0), new Vector3(App.ScreenWidth, App.ScreenHeight));
		Gizmos.DrawLine(new Vector3(App.ScreenWidth, App.ScreenHeight), new Vector3(0, App.ScreenHeight));
		Gizmos.DrawLine(new Vector3(0, App.ScreenHeight), Vector2.zero);
	}
	#endregion

	/// <summary>
	/// s_instance must be set first, because DoOpen, DoClose and Reload all use it. Slot handlers
	/// are wired after OnAwake so they cover the slots it added; the spare slot is wired inside
	/// OnAwake.
	/// </summary>
	void Awake() {
		s_instance = this;

		m_slots = new List<InventorySlot>();

		OnAwake();

		foreach (InventorySlot item in m_slots) {
			item.onMouseClick += OnSlotClick;
			item.onRightMouseDown += OnSlotRightDown;
		}
	}

	void Start() {
		// Reload runs before ValidateStartLayers, so the slots are filled before the lock state
		// snaps the panel open or closed.
		Reload();
		OnStart();
		SubstituteHDTextures.SubstituteIfHDDevice(this);
	}
}
