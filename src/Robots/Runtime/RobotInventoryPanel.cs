/*
 * A one-slot tool panel. The held tool's name lives in GameState under "robot_inventory_tool", and
 * Reload clears the slot and refills it from that key. The panel opens when the mouse nears the
 * bottom centre of the screen and closes when it leaves, unless the player has locked it, a choice
 * also kept in GameState. Clicking the slot makes its tool the active tool, and while the panel is
 * visible the icon is moved to the mouse each update. DropActiveTool sends the icon back to the
 * slot. The tool is also dropped whenever the main InventoryPanel has no active tool.
 */
using UnityEngine;

public class RobotInventoryPanel : GenericPanel<RobotInventoryPanel>
{
	InventorySlot m_slot;

	/// <summary>
	/// Static, so one pending press timer is shared by PrepareSlotClick calls.
	/// </summary>
	static Timer s_prepareDragTimer = null;

	public bool toolTakedByClick { get { return m_toolTakedByClick; } }

	public static RobotInventoryPanel instance { get { return (RobotInventoryPanel) GenericPanel<RobotInventoryPanel>.s_instance; } }

	float m_dropToolFlyTime = 0.4f;

	Tool m_activeTool = null;
	Sprite m_activeToolIcon = null;
	GameObject m_activeToolIconContainer = null;
	InventorySlot m_activeToolSlot = null;

	bool m_open = false;

	/// <summary>
	/// Returns a new zero vector on every access.
	/// </summary>
	public static Vector2 iconSeek { get { Vector2 seek = new Vector2(); return seek; } }
	TextMesh m_title = null;

	public InventorySlot slot { get { return m_slot; } }

	/// <summary>
	/// Also always zero, so the offset passed to CreateToolTitle adds nothing.
	/// </summary>
	public static Vector3 titleSeek { get { Vector3 seek = new Vector3(); return seek; } }

	/// <summary>
	/// Takes the slot's tool and creates a floating title for it. A multi-piece tool with pieces
	/// missing shows a tip and is not taken (for example, 3 pieces with 2 found). This path records
	/// m_toolTakedByClick but, unlike OnSlotClick, builds no icon container and sets no cursor.
	/// </summary>
	public void OnSlotSingleClick(MouseResponder slotObject)
	{
		// DropActiveTool runs first and returns true only if it dropped a held tool, so a click
		// while holding a tool just drops it.
		if (DropActiveTool() == false &&
			(m_activeTool == null || m_activeTool != (slotObject as InventorySlot).tool))
		{
			// took tool
			InventorySlot slot = (InventorySlot) slotObject;
			m_activeTool = slot.tool;

			if (m_activeTool != null)
			{
				if (m_activeTool.pieces > 1 && m_activeTool.piecesFound < m_activeTool.pieces)
				{
					OnIncompleteToolClick();
					m_activeTool = null;
				}
				else
				{
					OnActiveToolClick();

					m_toolTakedByClick = true;
					
					m_activeToolSlot = slot;
					m_activeToolIcon = slot.toolIcon;
					
					Scene.m_dontDropTool = true;
					
					CreateToolTitle(slot, slot.transform.parent, titleSeek);
				}
			}
			else
			{
				m_toolTakedByClick = false;
			}
		}
	}

	bool m_mouseInsideInventory = false;
	bool m_mouseWasInsideInventory = false;
	bool m_toolTakedByClick = false;
	[SerializeField] Sprite m_btnInventoryLocked;
	[SerializeField] Sprite m_btnInventoryUnlocked;
	[SerializeField] CompositionSequence m_anim_inv_robot_open;
	bool m_invLocked = false;





	/// <summary>
	/// s_instance is set before OnAwake so the static helpers can reach this panel. The slot
	/// handlers are wired after OnAwake, because OnAwake is what looks up m_slot.
	/// </summary>
	void Awake()
	{
		s_instance = this;

		OnAwake();

		Hide();

		m_slot.onMouseClick += OnSlotClick;
		m_slot.onRightMouseDown += OnSlotRightDown;
	}

	/// <summary>
	/// On a press, the shared timer is restarted at 0.2 s and a new one replaces it. If the left
	/// button is still held when the new timer fires, a click-taken tool is dropped and the slot is
	/// picked up as by a normal click.
	/// </summary>
	void PrepareSlotClick(MouseResponder slotObject)
	{
		if (s_prepareDragTimer != null)
		{
			s_prepareDragTimer.timeToFire = 0.2f;
		}

		s_prepareDragTimer = AddTimer(0.2f, delegate(Timer t)
		{
			s_prepareDragTimer = null;

			if (slotObject != null)
			{
				if (Input.GetMouseButton(0))
				{
					if (toolTakedByClick)
					{
						DropActiveTool();
					}
					
					OnSlotClick(slotObject);
				}
			}
		});
	}

	/// <summary>
	/// Opens the panel, stores the tool name and reloads. Reload clears any active tool first.
	/// Unless the panel is locked, it closes again after 2.5 s.
	/// </summary>
	public void AddTool(string toolName)
	{
		DoOpen();
		GameState.Set("robot_inventory_tool", toolName);
		Reload();

		if (!m_invLocked)
		{
			// close robot inv after 2.5 sec
			AddTimer(2.5f, delegate(Timer timer)
			{
				DoClose();
			});
		}
	}

	/// <summary>
	/// The stored tool is set back to Shown before its key is removed. Reload then leaves the slot
	/// empty, because Clear nulls it and Load finds no key.
	/// </summary>
	public void RemoveTool()
	{
		if (GameState.Has("robot_inventory_tool"))
		{
			Tool tool = Tools.Get(GameState.Get("robot_inventory_tool") as string);
			
			if (tool != null)
			{
				tool.state = Tool.State.Shown;
			}
			
			GameState.Remove("robot_inventory_tool");
		}

		Reload ();
	}

	/// <summary>
	/// Builds a new TextMesh copied from the slot's title. It is placed at the tool icon plus the
	/// title's offset from the slot plus titleSeek. For example, a title at (100,50) with the slot
	/// at (100,80) gives an offset of (0,-30) from the icon.
	/// </summary>
	void CreateToolTitle(InventorySlot slot, Transform parent, Vector3 titleSeek)
	{
		TextMesh title = slot.title as TextMesh;

		m_title = new GameObject("toolTitle").AddComponent<TextMesh>();
		m_title.gameObject.AddComponent<MonoBehaviourEx>();
		m_title.transform.parent = parent;

		Vector2 vec = (Vector2) (slot.title.transform.position - slot.transform.position);
		m_title.transform.position = slot.toolIcon.transform.position + new Vector3(vec.x + titleSeek.x, vec.y + titleSeek.y, titleSeek.z);

		m_title.text = title.text;
		m_title.font = title.font;
		m_title.anchor = title.anchor;
		m_title.characterSize = title.characterSize;
		m_title.transform.localScale = title.transform.localScale;

		MeshRenderer rend = m_title.gameObject.AddComponent<MeshRenderer>();
		rend.castShadows = false;
		rend.receiveShadows = false;
		rend.material = m_title.font.material;
		rend.material.mainTexture = (title.renderer as MeshRenderer).material.mainTexture;
		rend.material.shader = (title.renderer as MeshRenderer).material.shader;
	}

	/// <summary>
	/// Attaches the panel under IngamePanel at z -500 and finds the slot. It then shows whichever
	/// lock button matches the saved lock flag.
	/// </summary>
	void OnAwake()
	{
		transform.parent = IngamePanel.instance.transform;
		transform.localPosition = new Vector3(0, 0, -500);

		m_slot = this.GetObject<InventorySlot>("robot_item_slot", true);

		m_invLocked = GameState.Has("robot_inventory_locked");
		m_btnInventoryLocked.visible = m_invLocked;
		m_btnInventoryUnlocked.visible = !m_invLocked;

		// The handlers are assigned rather than added, replacing any earlier ones. The locked
		// button unlocks and the unlocked button locks.
		m_btnInventoryLocked.onMouseClick = UnlockInventory;
		m_btnInventoryUnlocked.onMouseClick = LockInventory;

		m_anim_inv_robot_open.Stop();
	}

	void LockInventory(MouseResponder responder)
	{
		GameState.Set("robot_inventory_locked", true);
		m_invLocked = true;

		m_btnInventoryUnlocked.Hide();
		m_btnInventoryLocked.Show();
	}

	void UnlockInventory(MouseResponder responder)
	{
		GameState.Remove("robot_inventory_locked");
		m_invLocked = false;

		m_btnInventoryUnlocked.Show();
		m_btnInventoryLocked.Hide();
	}

	void Start()
	{
		Reload();
		OnStart();
	}

	/// <summary>
	/// A locked panel is marked open at start, so DoOpen won't replay the opening and DoClose,
	/// which refuses while locked, leaves it open.
	/// </summary>
	void OnStart()
	{
		if (m_invLocked)
		{
			m_anim_inv_robot_open.Rewind(true);
			m_anim_inv_robot_open.Rewind(true);
			m_open = true;
		}
	}

	/// <summary>
	/// Destroys an icon container that no longer holds a tracked icon. DropActiveTool relies on
	/// this cleanup, since it clears m_activeToolIcon only after its own check.
	/// </summary>
	public override void DoUpdate(float timeDelta)
	{
		if (m_activeToolIconContainer != null && m_activeToolIcon == null)
		{
			DestroyObject(m_activeToolIconContainer);
			m_activeToolIconContainer = null;
		}

		OnUpdate(timeDelta);
	}

	void OnUpdate(float timeDelta)
	{
		// Drops this panel's tool whenever the main inventory has nothing active. This runs even
		// while the panel is hidden.
		if (GenericPanel<InventoryPanel>.instance.activeTool == null && m_activeTool != null)
		{
			DropActiveTool();
		}

		if (!visible)
		{
			return;
		}

		Vector2 center = new Vector2(App.ScreenWidth / 2f, App.ScreenHeight / 2f);
		Vector3 mp = App.mousePosition;

		// The open zone is within 755 px of the horizontal centre and below y 75, rising to 245
		// while open. For example, a 2048-wide screen gives x between 269 and 1779.
		float margins = 755;
		bool mouseInHorizMargins = (
			mp.x > center.x - margins && 
			mp.x < center.x + margins);
		bool mouseInHeightMargins = (m_open ? mp.y < 75 + 170 : mp.y < 75);

		m_mouseInsideInventory = mouseInHorizMargins && mouseInHeightMargins;
		if (m_mouseInsideInventory)
		{
			DoOpen();
		}
		else if (m_mouseWasInsideInventory)
		{
			DoClose();
		}

		m_mouseWasInsideInventory = m_mouseInsideInventory;

		if (m_activeToolIcon != null)
		{
			m_activeToolIcon.transform.position = new Vector3(mp.x, mp.y, -9990);
		}
	}

	/// <summary>
	/// Acts only when an instance exists and is closed, so repeated calls don't replay the
	/// animation or the sound.
	/// </summary>
	public static void DoOpen()
	{
		if (instance != null && instance.m_open == false)
		{
			instance.m_open = true;

			instance.m_anim_inv_robot_open.Play();
			instance.m_anim_inv_robot_open.Play();

			AudioSystem.PlaySound("common/show_inventory_panel");
		}
	}

	/// <summary>
	/// Does nothing while locked, or if the panel is already closed.
	/// </summary>
	public static void DoClose()
	{
		if (instance != null && instance.m_open && !instance.m_invLocked)
		{
			instance.m_open = false;

			instance.m_anim_inv_robot_open.PlayBackwards();
			instance.m_anim_inv_robot_open.PlayBackwards();

			AudioSystem.PlaySound("common/hide_inventory_panel");
		}
	}

	
	/// <summary>
	/// Same as the three-argument overload with no extra offset.
	/// </summary>
	void CreateToolTitle(InventorySlot slot, Transform parent)
	{
		TextMesh title = slot.title as TextMesh;

		m_title = new GameObject("toolTitle").AddComponent<TextMesh>();
		m_title.gameObject.AddComponent<MonoBehaviourEx>();
		m_title.transform.parent = parent;

		Vector2 vec = (Vector2) (slot.title.transform.position - slot.transform.position);
		m_title.transform.position = slot.toolIcon.transform.position + new Vector3(vec.x, vec.y, 0);

		m_title.text = title.text;
		m_title.font = title.font;
		m_title.anchor = title.anchor;
		m_title.characterSize = title.characterSize;
		m_title.transform.localScale = title.transform.localScale;

		MeshRenderer rend = m_title.gameObject.AddComponent<MeshRenderer>();
		rend.castShadows = false;
		rend.receiveShadows = false;
		rend.material = m_title.font.material;
		rend.material.mainTexture = (title.renderer as MeshRenderer).material.mainTexture;
		rend.material.shader = (title.renderer as MeshRenderer).material.shader;
	}

	void OnSlotRightDown(MouseResponder slot)
	{
		DropActiveTool();
	}
	
	/// <summary>
	/// Besides taking the tool, this marks the slot active in the main InventoryPanel. The icon is
	/// moved into a new container placed at its current position, so it keeps its place in the
	/// world while following the mouse. The cursor is switched to a hand.
	/// </summary>
	void OnSlotClick(MouseResponder slotObject)
	{
		if (DropActiveTool() == false)
		{
			// took tool
			InventorySlot slot = (InventorySlot) slotObject;
			m_activeTool = slot.tool;

			// in inventory
			GenericPanel<InventoryPanel>.s_instance.SetActiveSlot(slot);

			if (m_activeTool != null)
			{
				if (m_activeTool.pieces > 1 && m_activeTool.piecesFound < m_activeTool.pieces)
				{
					OnIncompleteToolClick();
					m_activeTool = null;
				}
				else
				{
					OnActiveToolClick();

					m_activeToolSlot = slot;
					m_activeToolIcon = slot.toolIcon;

					m_activeToolIconContainer = new GameObject("activeToolIconContainer");
					m_activeToolIconContainer.transform.position = m_activeToolIcon.transform.position;

					m_activeToolIcon.transform.parent = m_activeToolIconContainer.transform;
					
					App.OverrideCursor(Cursor.Type.Hand);

					Scene.m_dontDropTool = true;
				}
			}
		}
	}

	void OnIncompleteToolClick()
	{
		IngamePanel.ShowTip(Localization.GetString("incomplete_tool", "tips"));
	}

	/// <summary>
	/// Does nothing when no instance exists.
	/// </summary>
	public static void Reload()
	{
		if (instance != null)
		{
			instance.Clear();
			instance.Load();
		}
	}

	/// <summary>
	/// Clear has already emptied the slot, so with no stored name the slot stays empty.
	/// </summary>
	public void Load()
	{
		if (m_slot == null)
		{
			Debug.Log("slots not ready");
			return;
		}

		if (GameState.Has("robot_inventory_tool"))
		{
			m_slot.tool = Tools.Get(GameState.Get("robot_inventory_tool") as string);
		}
	}

	public void Clear()
	{
		DropActiveTool();

		slot.tool = null;
	}

	void OnActiveToolClick()
	{
		AudioSystem.PlaySound("common/take_item_from_inv");
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(Vector2.zero, new Vector3(App.ScreenWidth, 0));
		Gizmos.DrawLine(new Vector3(App.ScreenWidth, 0), new Vector3(App.ScreenWidth, App.ScreenHeight));
		Gizmos.DrawLine(new Vector3(App.ScreenWidth, App.ScreenHeight), new Vector3(0, App.ScreenHeight));
		Gizmos.DrawLine(new Vector3(0, App.ScreenHeight), Vector2.zero);
	}

	/// <summary>
	/// Returns true only if a tool was held. With goBack and an icon, the icon is moved back under
	/// its slot, flown to local (0,0,-25) over m_dropToolFlyTime, and any ActionManager on it is
	/// removed. All active-tool state is cleared either way and the default cursor is restored.
	/// </summary>
	public bool DropActiveTool(bool goBack = true)
	{
		if (m_activeTool != null)
		{
			if (goBack && m_activeToolIcon != null)
			{
				m_activeToolIcon.transform.parent = m_activeToolSlot.transform;

				m_activeToolIcon.gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(0, 0, -25), 0.0f, m_dropToolFlyTime, ChangeType.StartToEnd);

				Actions.ActionManager am = m_activeToolIcon.GetComponent<Actions.ActionManager>();

				if (am != null)
				{
					Destroy(am);
				}
			}
			else
			{
				// Complete tools trigger Reload here, whose Clear calls DropActiveTool again.
				// m_activeTool is nulled first, so that inner call returns false instead of
				// recursing.
				if (m_activeTool.pieces <= 1 || m_activeTool.piecesFound >= m_activeTool.pieces)
				{
					m_activeTool = null;
					Reload();
				}
			}

			// When the icon was sent back it is still referenced here, so the container survives
			// this check. DoUpdate destroys it on the next frame, after m_activeToolIcon has been
			// nulled.
			if (m_activeToolIconContainer != null && m_activeToolIcon == null)
			{
				DestroyObject(m_activeToolIconContainer);
				m_activeToolIconContainer = null;
			}

			m_activeTool = null;
			m_activeToolIcon = null;
			m_activeToolSlot = null;

			App.OverrideCursor();
			return true;
		}

		return false;
	}
}
