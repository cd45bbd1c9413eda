/*
 * Builds and runs one inventory slot that shows an assigned Tool as an icon sprite, a hover title
 * with a drop shadow and, for multi-piece tools, a "found/total" counter with its own shadow.
 * Awake creates a rotation stub and the hidden title; setting tool tears down the previous icon
 * and calls CreateToolRepresentation to build the new one under that stub. Mouse events show and
 * hide the title. Each DoUpdate frame, the slot reads the inventory panel's active tool to decide
 * whether the title is hidden and whether the counter's renderers are shown.
 */
using System;
using UnityEngine;

public class InventorySlot : Sprite
{
	private TextMesh m_titleShadow;

	private TextMesh m_piecesShadow;

	/// <summary>
	/// Parent of the title, the tool icon and the pieces counter, and it carries a StillRotation
	/// component, so all three sit under one transform.
	/// </summary>
	private GameObject m_rotationStub;

	private Tool m_tool;

	private Sprite m_toolIcon;

	private GameObject m_toolRep;

	private TextMesh m_title;

	private TextMesh m_piecesCountTitle;

	/// <summary>
	/// Shared by every slot and loaded lazily by dummyIcon, the first time a tool without an icon
	/// is shown.
	/// </summary>
	private static Texture s_toolDummyIcon = null;

	public TextMesh title => m_title;

	private void OnAwake()
	{
		// Built once in Awake; CreateToolRepresentation parents its objects to this stub, so the
		// stub must exist before tool is set.
		m_rotationStub = new GameObject("stub");
		m_rotationStub.transform.parent = base.transform;
		m_rotationStub.transform.localPosition = Vector3.zero;
		m_rotationStub.AddComponent<StillRotation>();
		GameObject gameObject = new GameObject("title");
		m_title = gameObject.AddComponent<TextMesh>();
		gameObject.transform.parent = m_rotationStub.transform;
		// A local z of -900 puts the title in front of the icon at -25 and the counter at -75.
		gameObject.transform.localPosition = new Vector3(0f, 100f, -900f);
		m_title.text = string.Empty;
		m_title.font = (Font)Resources.Load("gui/font/mvboli_40");
		m_title.anchor = TextAnchor.MiddleCenter;
		m_title.characterSize = 23f;
		m_title.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		m_title.transform.localRotation = Quaternion.identity;
		MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		// Copying the font material lets this title get its own color without changing the font's
		// shared material.
		meshRenderer.sharedMaterial = new Material(m_title.font.material);
		meshRenderer.sharedMaterial.shader = Shader.Find("GUI/Text Shader");
		meshRenderer.sharedMaterial.color = new Color(1f, 254f / 255f, 135f / 255f);
		// The title starts hidden; MouseEntered shows it only while a tool is assigned.
		m_title.gameObject.SetActive(value: false);
		GameObject gameObject2 = new GameObject("titleShadow");
		m_titleShadow = gameObject2.AddComponent<TextMesh>();
		gameObject2.transform.parent = m_title.transform;
		m_titleShadow.transform.localScale = Vector3.one;
		// Offset 3 right, 3 down and 1 back in the title's space, so the black copy sits behind it
		// as a drop shadow and, as a child, shows and hides with the title.
		gameObject2.transform.localPosition = new Vector3(3f, -3f, 1f);
		m_titleShadow.text = m_title.text;
		m_titleShadow.font = (Font)Resources.Load("gui/font/mvboli_40");
		m_titleShadow.anchor = TextAnchor.MiddleCenter;
		m_titleShadow.characterSize = 20f;
		m_titleShadow.transform.localRotation = Quaternion.identity;
		MeshRenderer meshRenderer2 = gameObject2.AddComponent<MeshRenderer>();
		meshRenderer2.castShadows = false;
		meshRenderer2.receiveShadows = false;
		meshRenderer2.sharedMaterial = new Material(m_titleShadow.font.material);
		meshRenderer2.sharedMaterial.shader = Shader.Find("GUI/Text Shader");
		meshRenderer2.sharedMaterial.color = new Color(0f, 0f, 0f);
	}

	private void CreateToolRepresentation(Tool tool)
	{
		string name = tool.name;
		m_toolRep = new GameObject("tool_" + name);
		m_toolIcon = m_toolRep.AddComponent<Sprite>();
		Shader shader = null;
		// A tool with no icon falls back to the shared placeholder texture.
		m_toolIcon.Init(shader, tool.icon ? ((Texture)tool.icon) : dummyIcon());
		m_toolIcon.size = Vector2.one * 108f;
		m_toolIcon.HotSpotToCenter();
		m_toolIcon.Resize();
		UnityEngine.Object.Destroy(m_toolRep.GetComponent<MeshCollider>());
		m_toolRep.transform.parent = m_rotationStub.transform;
		m_toolRep.transform.localPosition = new Vector3(0f, 0f, -25f);
		m_toolIcon.angle = 0f;
		m_title.text = tool.localizedName;
		m_titleShadow.text = tool.localizedName;
		// Only multi-piece tools get a counter; for example, pieces 3 with piecesFound 1 shows
		// "1/3". The counter objects are built once and reused while later tools also have several
		// pieces.
		if (tool.pieces > 1)
		{
			if (m_piecesCountTitle == null)
			{
				GameObject gameObject = new GameObject("pctitle");
				GameObject gameObject2 = new GameObject("pctitleShadow");
				m_piecesCountTitle = gameObject.AddComponent<TextMesh>();
				gameObject.transform.parent = m_rotationStub.transform;
				gameObject.transform.localPosition = new Vector3(32f, -50f, -75f);
				m_piecesCountTitle.text = string.Empty;
				m_piecesCountTitle.font = (Font)Resources.Load("gui/font/mvboli_40");
				m_piecesCountTitle.anchor = TextAnchor.UpperRight;
				m_piecesCountTitle.characterSize = 16f;
				m_piecesCountTitle.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				m_piecesCountTitle.transform.localRotation = Quaternion.identity;
				MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
				meshRenderer.castShadows = false;
				meshRenderer.receiveShadows = false;
				meshRenderer.material = m_piecesCountTitle.font.material;
				meshRenderer.material.shader = Shader.Find("GUI/Text Shader");
				meshRenderer.material.color = new Color(166f / 255f, 1f, 245f / 255f);
				// Both counter renderers start disabled, and DoUpdate turns them on.
				meshRenderer.enabled = false;
				m_piecesShadow = gameObject2.AddComponent<TextMesh>();
				m_piecesShadow.text = string.Empty;
				m_piecesShadow.font = (Font)Resources.Load("gui/font/mvboli_40");
				m_piecesShadow.anchor = TextAnchor.UpperRight;
				m_piecesShadow.characterSize = 16f;
				m_piecesShadow.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				m_piecesShadow.transform.localRotation = Quaternion.identity;
				m_piecesShadow.transform.parent = m_piecesCountTitle.transform;
				m_piecesShadow.transform.localPosition = new Vector3(5f, -5f, 1f);
				MeshRenderer meshRenderer2 = gameObject2.AddComponent<MeshRenderer>();
				meshRenderer2.castShadows = false;
				meshRenderer2.receiveShadows = false;
				meshRenderer2.material = m_piecesShadow.font.material;
				meshRenderer2.material.shader = Shader.Find("GUI/Text Shader");
				meshRenderer2.material.color = new Color(0f, 0f, 0f);
				meshRenderer2.enabled = false;
			}
			m_piecesCountTitle.text = tool.piecesFound + "/" + tool.pieces;
			m_piecesShadow.text = tool.piecesFound + "/" + tool.pieces;
		}
		else if (m_piecesCountTitle != null)
		{
			// Switching to a single-piece tool removes a counter built for an earlier tool.
			UnityEngine.Object.Destroy(m_piecesCountTitle.gameObject);
			m_piecesCountTitle = null;
			if ((bool)m_piecesShadow.gameObject)
			{
				UnityEngine.Object.Destroy(m_piecesShadow.gameObject);
				m_piecesShadow = null;
			}
		}
	}

	/// <summary>
	/// Loads the placeholder from WebPTexturesCache on the first call and returns the cached
	/// texture after that.
	/// </summary>
	private static Texture dummyIcon()
	{
		if (s_toolDummyIcon == null)
		{
			s_toolDummyIcon = WebPTexturesCache.GetTextureEx("tools/dummy_item_icon");
		}
		return s_toolDummyIcon;
	}

	public override void Awake()
	{
		OnAwake();
	}

	public Sprite toolIcon => m_toolIcon;

	public Tool tool
	{
		get
		{
			return m_tool;
		}
		set
		{
			// Assigning the same tool again does nothing, so the icon is not rebuilt.
			if (m_tool != value)
			{
				// The old icon object is destroyed first. When clearing to null, the title text
				// and the counter are removed here; for a new tool, CreateToolRepresentation
				// overwrites them instead.
				if (m_toolRep != null)
				{
					UnityEngine.Object.Destroy(m_toolRep);
					m_toolIcon = null;
					if (value == null)
					{
						if (m_title != null)
						{
							m_title.text = string.Empty;
						}
						if (m_piecesCountTitle != null)
						{
							UnityEngine.Object.Destroy(m_piecesCountTitle.gameObject);
							m_piecesCountTitle = null;
						}
					}
				}
				m_tool = value;
				if (m_tool != null)
				{
					CreateToolRepresentation(m_tool);
				}
			}
		}
	}

	public override void MouseEntered(Vector2 mp)
	{
		base.MouseEntered(mp);
		// Hovering shows the title only when a tool is assigned.
		if (m_title != null && tool != null)
		{
			m_title.gameObject.SetActive(value: true);
		}
	}

	public override void MouseLeft(Vector2 mp)
	{
		base.MouseLeft(mp);
		if (m_title != null)
		{
			m_title.gameObject.SetActive(value: false);
		}
	}

	public override void DoUpdate(float timeDelta)
	{
		// While the inventory panel holds an active tool, titles stay hidden. Each counter stays
		// visible unless its slot holds that same active tool, and in that case it shows only if
		// the tool was taken by click.
		if (GenericPanel<InventoryPanel>.instance != null && GenericPanel<InventoryPanel>.instance.activeTool != null)
		{
			if (m_title != null)
			{
				m_title.gameObject.SetActive(value: false);
			}
			if (m_piecesCountTitle != null)
			{
				bool flag = GenericPanel<InventoryPanel>.instance.activeTool != tool || GenericPanel<InventoryPanel>.instance.toolTakedByClick;
				// Sets the counter's own renderer, then every renderer returned by the deep
				// GetObjects lookup under it.
				m_piecesCountTitle.renderer.enabled = flag;
				Renderer[] objects = m_piecesCountTitle.GetObjects<Renderer>(deep: true);
				foreach (Renderer obj in objects)
				{
					obj.enabled = flag;
				}
			}
		}
		else if (m_piecesCountTitle != null && tool != null && !tool.flying)
		{
			// With no active tool, the counter comes back unless the slot's tool is flying.
			m_piecesCountTitle.renderer.enabled = true;
			Renderer[] objects2 = m_piecesCountTitle.GetObjects<Renderer>(deep: true);
			foreach (Renderer obj2 in objects2)
			{
				obj2.enabled = true;
			}
		}
		base.DoUpdate(timeDelta);
	}
}
