/*
 * Shows the game's help as numbered pages, each page a GlobalHelpFrame with four icons and four
 * text meshes, plus next, previous and close buttons. Start indexes the frames by their Number,
 * shows frame 1 and hides the others. The next and previous handlers move m_currentFrame by one,
 * hide the old frame and show the new one. Because each step looks up the neighbouring key, frame
 * numbers must run one after another from 1. Load records the level to return to before it
 * switches scenes, and OnClose loads that level again.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalHelpFrame : MonoBehaviour
{
	public const uint ELEMENTS_PER_FRAME = 4; 
	public int Number;
	
	[SerializeField]
	private Sprite m_layerIcon1;
	
	[SerializeField]
	private Sprite m_layerIcon2;
	
	[SerializeField]
	private Sprite m_layerIcon3;
	
	[SerializeField]
	private Sprite m_layerIcon4;
	
	/// <summary>
	/// Awake fills this array with one text mesh per element. The show and hide methods only switch
	/// the renderers of these meshes on or off.
	/// </summary>
	private TextMesh[] m_descriptions = new TextMesh[ELEMENTS_PER_FRAME];

	private Vector3 m_leftTopPositionAnchor = new Vector3(600f, 855f, -200f);
	private Vector3 m_shift = new Vector3(0f, -192f, 0f);
	
	public void Awake()
	{
		for (int i = 0; i < m_descriptions.Length; ++i)
		{
			var itemDescr = new GameObject();
			itemDescr.name = "description_" + i;
			
			m_descriptions[i] = itemDescr.AddComponent<TextMesh>();
			m_descriptions[i].anchor = TextAnchor.MiddleLeft;
			
			// Each description sits 192 units below the one before it. For example, i = 2 gives
			// (600, 471, -200). This is a world position, set before the object is parented.
			itemDescr.transform.position = m_leftTopPositionAnchor + m_shift * i;
			itemDescr.transform.parent = transform;
			
			var renderer = itemDescr.AddComponent<MeshRenderer>();
			renderer.castShadows = false;
			renderer.receiveShadows = false;
			
			m_descriptions[i].font = Resources.Load("gui/font/mvboli_40") as Font;
			renderer.material = m_descriptions[i].font.material;
			
			m_descriptions[i].characterSize = 10f;
			m_descriptions[i].lineSpacing = 0.8f;
			// The key is built from the frame number and the 1-based element. For example, Number
			// 3 and i = 0 give "frame_3_descr_1" in the "global_help" table, so Number must
			// already be set when Awake runs.
			m_descriptions[i].text = Localization.GetString("frame_" + Number.ToString() + "_descr_" + (i + 1).ToString(), "global_help");
			m_descriptions[i].AlignWords(900f, 130f);
			
		}
		
	}
	
	public void Start()
	{
		
	}
	
	public virtual void ShowAndFadeIn()
	{
		m_layerIcon1.ShowAndFadeIn();
		m_layerIcon2.ShowAndFadeIn();
		m_layerIcon3.ShowAndFadeIn();
		m_layerIcon4.ShowAndFadeIn();
		
		foreach (var description in m_descriptions)
		{
			description.gameObject.GetComponent<MeshRenderer>().enabled = true;
		}	
	}
	
	public virtual void FadeOutAndHide()
	{
		m_layerIcon1.FadeOutAndHide();
		m_layerIcon2.FadeOutAndHide();
		m_layerIcon3.FadeOutAndHide();
		m_layerIcon4.FadeOutAndHide();
		
		foreach (var description in m_descriptions)
		{
			description.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
	}
	
	public virtual void Hide()
	{
		m_layerIcon1.Hide();
		m_layerIcon2.Hide();
		m_layerIcon3.Hide();
		m_layerIcon4.Hide();
		
		foreach (var description in m_descriptions)
		{
			description.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}	
	}
	
	public virtual void Show()
	{
		m_layerIcon1.Show();
		m_layerIcon2.Show();
		m_layerIcon3.Show();
		m_layerIcon4.Show();
		
		foreach (var description in m_descriptions)
		{
			description.gameObject.GetComponent<MeshRenderer>().enabled = true;
		}
	}
	
	public bool SetText(string text, uint number)
	{
		// number is 1-based. The values 1 to 4 address a description; 0 or anything above
		// ELEMENTS_PER_FRAME returns false and changes nothing.
		if (number > ELEMENTS_PER_FRAME || number == 0)
		{
			return false;
		}
		
		m_descriptions[number - 1].text = text;
		return true;
	}
	
	public void SetTextColor(Color color)
	{
		// Writes the color into each description's font material rather than into the mesh, so
		// texts that share that font get the same color.
		foreach (var description in m_descriptions)
			description.font.material.color = color;
	}
}

/// <summary>
/// This is a global help strings screen to present 
/// help and rules for the game. The easiest way to 
/// load the scene is to call GlobalHelpScreen.Load();
/// </summary>
public class GlobalHelpScreen : Scene
{
	[SerializeField]
	private GlobalHelpFrame[] m_frames;
	
	[SerializeField]
	private Button m_btnNext;
	
	[SerializeField]
	private Button m_btnPrev;
	
	[SerializeField]
	private Button m_btnClose;
	
	[SerializeField]
	private TextMesh m_textNumber;
	
	[SerializeField]
	private Color m_descriptionColor = Color.white;
	
	private Dictionary<int, GlobalHelpFrame> m_framesDict = new Dictionary<int, GlobalHelpFrame>();
	
	private int m_currentFrame = 1;
	
	private static string s_returnLevelId = string.Empty;

	/// <summary>
	/// Call this method instead of loading scene directly
	/// </summary>
	public static void Load()
	{
		// This must run before the level changes, because the close handler of the new scene's
		// instance reads this static value.
		s_returnLevelId = FindMainSceneName();
		
		App.LoadLevel("global_help");
	}
	
	
	// name of the scene where to return after the scene is over
	// we need it because many scenes could call global help
	// so we need to know the origin and return back
	// by now it is a last loaded level
	private static string FindMainSceneName()
	{
		return Profiles.current.lastLevel;
	}
	
	public override void Awake()
	{
		base.Awake();
		
		m_btnNext.onMouseClick += OnNext;
		m_btnPrev.onMouseClick += OnPrev;
		m_btnClose.onMouseClick += OnClose;
		
		// The screen starts on frame 1, so there is nothing to go back to.
		m_btnPrev.Disable();
	}
	
	public override void Start()
	{
		base.Start();
		
		foreach(var frame in m_frames)
		{
			// Dictionary.Add throws on a repeated Number, so every frame needs its own.
			m_framesDict.Add(frame.Number, frame);
			if (frame.Number == 1)
				frame.Show();
			else
				frame.Hide();
			
			frame.SetTextColor(m_descriptionColor);
		}
		
		IngamePanel.Hide();
	}
	
	// next button handler
	private void OnNext(MouseResponder responder)
	{
		m_framesDict[m_currentFrame].Hide();
		
		++m_currentFrame;
		
		m_framesDict[m_currentFrame].Show();
		
		m_textNumber.text = m_currentFrame.ToString();
		
		// Example with frames 1 to 3: moving from 2 to 3 finds no key 4, so next is disabled.
		if (!m_framesDict.ContainsKey(m_currentFrame + 1))
		{
			m_btnNext.Disable();
		}
		
		m_btnPrev.Enable();
	}
	
	// prev button handler
	private void OnPrev(MouseResponder responder)
	{
		m_framesDict[m_currentFrame].Hide();
		
		--m_currentFrame;
		
		m_framesDict[m_currentFrame].Show();
		
		m_textNumber.text = m_currentFrame.ToString();
		
		// Reaching frame 1 finds no key 0, so previous is disabled.
		if (!m_framesDict.ContainsKey(m_currentFrame - 1))
		{
			m_btnPrev.Disable();
		}
		
		m_btnNext.Enable();
	}
	
	// close button handler
	private void OnClose(MouseResponder responder)
	{
		// With no recorded level, the screen stays open and only writes a log message.
		if (s_returnLevelId != string.Empty )
		{
			// The button is disabled first so a second click cannot start another load.
			m_btnClose.Disable();
			PlaySound("common/sg_close", false);
			App.LoadLevel(s_returnLevelId);
		}
		else
		{
			Debug.Log("no return location id");
		}
	}
}
