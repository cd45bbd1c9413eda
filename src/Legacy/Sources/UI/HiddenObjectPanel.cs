/*
 * A single panel, reached through s_instance set in Awake, that sits under the in-game panel and
 * lists hidden-object task names as text meshes in a grid inside m_bounds. The texts are kept by
 * task reference name, so GetTaskDestription and HighlightAZEnclosedItem can find them. Clear
 * destroys them together with the return portal. The static entry points do nothing when no
 * instance exists. A return portal, a clickable box centred horizontally on the screen, can be
 * created and later removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class HiddenObjectPanel : GenericPanel<HiddenObjectPanel>
{
	private Sprite m_background;
	private Font m_font;
	
	private Rect m_bounds;
	
	private Dictionary<string, TextMesh> m_taskDescriptions = new Dictionary<string, TextMesh>();
	
	private int m_collumns = 2;
	private int m_rows = 2;
	
	private Color m_ho_az_item_color = Color.black;
	private Color m_item_color = Color.black;
	
	[SerializeField]
	private Color m_completeTaskColor = Color.gray;
	
	[SerializeField]
	private bool m_needToAttachPortalBackToCurrentHOScene = false;
	
	[SerializeField]
	private Vector3 m_portalBackSize = new Vector3(725f, 100f, 0f);
	
	private ActiveZone m_returnPortal;
	
	private void OnAwake()
	{
		// IngamePanel.instance must exist when this panel wakes.
		transform.parent = IngamePanel.instance.transform;
		
		transform.localPosition =  new Vector3(0.0f, 0.0f, -500f);
		
		m_background = this.GetObject<Sprite>("ho_panel_background", true);
		
		// do not use collider on sprites
		Destroy(m_background.GetComponent<MeshCollider>());
		
		m_font = Resources.Load("gui/font/gabriola") as Font;
		
		m_item_color = new Color(0.050980392156862744f, 0.1843137254901961f, 0.19215686274509805f);
		// The font's material is shared by the task texts, so this sets their default color.
		// HighlightAZEnclosedItem also restores this color.
		m_font.material.color = m_item_color;
		
		// The layout area runs from x 165 to 880 and y 15 to 92. It is split below into 5 columns
		// of 143 and 3 rows of about 25.7.
		m_bounds = new Rect(165, 15, 715, 77);
		
		m_collumns = 5;
		m_rows = 3;
		
		m_ho_az_item_color = new Color(0.996078431372549f, 0.9490196078431372f, 0.7803921568627451f);
		m_ho_az_item_color = new Color(0.0156862745098039f, 0.1254901960784314f, 0.9490196078431372f);
		
		// hide at start
		Hide();
	}
	
	private void AdjustTaskDescription(TextMesh description)
	{
		description.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
		description.lineSpacing = 0.5f;
	}
	
	private void Awake()
	{
		s_instance = this;
		
		OnAwake();
	}

	public static void Clear()
	{
		if (s_instance != null)
		{
			s_instance.RemoveReturnPortal();
			var taskDescriptions = s_instance.m_taskDescriptions;
			
			foreach(var description in taskDescriptions)
			{
				var obj = description.Value;
				
				Destroy(obj.gameObject);		
			}
			
			s_instance.m_taskDescriptions.Clear();
		}
	}
	
	public static void AddTaskDescription(FindObjectTask task, string localizerName = "common")
	{
		if (s_instance != null)
			s_instance.DoAddTaskDescription(task, localizerName);
	}
	
	private void DoAddTaskDescription(FindObjectTask task, string localizerName = "common")
	{
		var index = m_taskDescriptions.Count;
		
		// Items fill a column from top to bottom before moving right. Example with 3 rows and 5
		// columns: index 4 gives column 1 and row 1, with offsets 214.5 and 38.5, so the text
		// centre lands at (379.5, 53.5).
		int x_pos = index / m_rows;
		int y_pos = index % m_rows;
		
		float width = (x_pos + 0.5f) * m_bounds.width / m_collumns;
		
		float height = (y_pos + 0.5f) * m_bounds.height / m_rows;
		
		TextMesh text = CreateTaskDescription(Localization.GetString(task.reference.name, localizerName));

		text.transform.localPosition = new Vector3(m_bounds.xMin + width, m_bounds.yMax - height, -200f);
		
		// On a repeated name the error is logged, and the first text stays the one that lookups
		// find.
		try { m_taskDescriptions.Add(task.reference.name, text); }
        catch (System.ArgumentException) {DebugUtils.Log("element \"" + task.reference.name +  "\" already exist."); }
        catch (System.Exception ex) {DebugUtils.Log(ex.ToString()); }
		
		if (task.complete)
		{
			// renderer.material gives this renderer its own material copy, so only this text takes
			// m_completeTaskColor.
			text.renderer.material.color = m_completeTaskColor;
		}
	}
	
	private TextMesh CreateTaskDescription(string text)
	{
		var index = m_taskDescriptions.Count;
		
		var go_title = new GameObject("title" + index);
		
		var title_mesh = go_title.AddComponent<TextMesh>();
	
		go_title.transform.parent = transform;
		// DoAddTaskDescription overwrites this position right after creation.
		go_title.transform.localPosition = new Vector3(0f, 35f, -30f);
		
		title_mesh.text = text;
	
		title_mesh.font = m_font;
		title_mesh.anchor = TextAnchor.MiddleCenter;
	
		go_title.layer = 9;
	
		title_mesh.characterSize = 12;
		
		AdjustTaskDescription(title_mesh);
		
		var renderer = go_title.AddComponent<MeshRenderer>();
		
		renderer.castShadows = false;
		renderer.receiveShadows = false;
		
		// sharedMaterial uses the font's own material, so color changes to it reach every text
		// that still shares it.
		renderer.sharedMaterial = title_mesh.font.material;
		
		return title_mesh;
	}
	
	public static TextMesh GetTaskDestription(string text)
	{
		if (s_instance != null)
		{
			if (s_instance.m_taskDescriptions.ContainsKey(text))
				return s_instance.m_taskDescriptions[text];
		}
		
		return null;
	}
	
	public static void HighlightAZEnclosedItem(string itemName, bool highlight)
	{
		var description = HiddenObjectPanel.GetTaskDestription(itemName);
		if (description != null)
		{
			// s_instance cannot be null here, since a description is only found through it.
			description.renderer.material.color = highlight ? s_instance.m_ho_az_item_color : s_instance.m_item_color;
		}
	}
	
	/// <summary>
	/// Creates returning portal to the current Hidden Object Scene
	/// </summary>
	/// <returns>
	/// The return portal.
	/// </returns>
	public ActiveZone CreateReturnPortal()
	{
		//create return portal
		var go_portal = new GameObject("portal_back");
		
		m_returnPortal = go_portal.AddComponent<ActiveZone>();
		
		// The world position is set before parenting, and assigning a parent keeps the world
		// position. The box therefore stays horizontally centred, with its centre at half its
		// height.
		m_returnPortal.transform.position = new Vector3(App.ScreenWidth / 2, m_portalBackSize.y / 2, -990f);
		m_returnPortal.cursor = Cursor.Type.MoveDown;
		
		var portalmesh = go_portal.AddComponent<BoxCollider>();
		portalmesh.size = m_portalBackSize;
		
		// When the flag is set, the portal belongs to the current hidden-object scene; otherwise
		// it belongs to this panel. If the current scene is not a hidden-object scene, the portal
		// is left without a parent.
		if (m_needToAttachPortalBackToCurrentHOScene)
		{
			if (Scene.CurrentScene != null && Scene.CurrentScene.GetComponent<HiddenObjectScene>() != null)
			{
				m_returnPortal.transform.parent = Scene.CurrentScene.transform;
			}
			else
				LOG.Log("Current Scene is not HO (HiddenObjectPanel.cs line 157)");
		}
		else
			m_returnPortal.transform.parent = transform;
		
		return m_returnPortal;
	}
	
	public void RemoveReturnPortal()
	{
		// Clear calls this before it destroys the texts.
		if (m_returnPortal != null)
			Destroy(m_returnPortal.gameObject);
	}
	
	private void OnDrawGizmos()
	{
	    Gizmos.color = Color.blue;
	    // Outlines m_bounds in the editor to show the layout area.
	    Gizmos.DrawLine(new Vector3(m_bounds.xMin, m_bounds.yMin), new Vector3(m_bounds.xMax, m_bounds.yMin));
	    Gizmos.DrawLine(new Vector3(m_bounds.xMax, m_bounds.yMin), new Vector3(m_bounds.xMax, m_bounds.yMax));
	    Gizmos.DrawLine(new Vector3(m_bounds.xMax, m_bounds.yMax), new Vector3(m_bounds.xMin, m_bounds.yMax));
	    Gizmos.DrawLine(new Vector3(m_bounds.xMin, m_bounds.yMin), new Vector3(m_bounds.xMin, m_bounds.yMax));
	} 
}
