/*
 * Plays a character dialog as a sequence of frames, each pairing an optional background element
 * with a localized text tag. Create finds or builds a "dialogs" holder, Prepare finds or builds
 * the panel, texts and skip button, and Init loads the frames, in that order, before Play. A frame
 * advances on a click in the full-screen zone or when its display timer runs out, and the skip
 * button ends the dialog at once. Finish hides everything, restores the music and raises onFinish.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogFrame
{
	public GameElement background;
	public AudioItem voice;
	public string tag = string.Empty;
	/// <summary>
	/// Seconds before the frame advances by itself; -1, or any value not above 0, waits for a
	/// click.
	/// </summary>
	public float displayTime = -1;
	public DialogFrame(GameElement bg, string t)
	{
		background = bg;
		tag = t;
	}
}

public class CharacterDialog : MonoBehaviourEx
{
	protected List<DialogFrame> m_frames;

	private static Texture s_dialogFrameTexture = null;
	private static Texture s_skipButtonTexture;

	private Sprite m_frameSprite;
	private TextMesh m_dialogText;
	private TextMesh m_dialogClickText;
	private TextButton m_skipButton;
	/// <summary>
	/// Index of the frame on screen, -1 before the first one is shown.
	/// </summary>
	protected int m_currentFrame = -1;
	protected float m_skipFrameTime = -1;
	private string m_currentMusicName = string.Empty;
	/// <summary>
	/// Set only when OnDialogStart started the dialog internoise, so OnDialogFinish stops just that
	/// one.
	/// </summary>
	private bool m_playTempInternoise;

	public List<DialogFrame> frames
	{
		get
		{
			return m_frames;
		}
	}

	public virtual event System.Action onFinish;

	protected virtual void Init(params object[] dialogData)
	{
		// Clears handlers left from an earlier use, since Create reuses the same component.
		onFinish = null;
		m_frames = new List<DialogFrame>();
		// Data is read in (background, tag) pairs: (bgA, "t1", null, "t2") gives two frames, the
		// second with no background. The count must be even or dialogData[i+1] goes out of range.
		for(int i=0; i<dialogData.Length; i+=2)
		{
			var bg = dialogData[i] as GameElement;
			var tag = dialogData[i+1] as string;
			m_frames.Add(new DialogFrame(bg, tag));
		}
		m_currentFrame = -1;
	}

	protected bool ShowNextFrame()
	{
		// With 3 frames and m_currentFrame 1, frame 2 is shown. At 2 nothing is shown, and false
		// tells Continue to finish.
		if(m_currentFrame < m_frames.Count-1)
		{
			ShowFrame(m_currentFrame+1);
			return true;
		}
		return false;
	}

	public virtual void Play()
	{
		OnDialogStart();
		ShowNextFrame();
	}

	protected void OnDialogStart()
	{
		IngamePanel.HideDynamically();
		IngamePanel.HideTip();
		if(IngamePanel.instance != null)
		{
			IngamePanel.instance.HideHint();
		}

		// The music name is saved so OnDialogFinish can restart it.
		if(AudioSystem.Instance.currentMusic != null)
		{
			m_currentMusicName = AudioSystem.Instance.currentMusic.name;
			AudioSystem.StopMusic();
		}

		if(AudioSystem.Instance.currentInternoise == null)
		{
			m_playTempInternoise = true;
			AudioSystem.PlayInternoise("common/dialog_internoise");
		}
	}

	protected void OnDialogFinish()
	{
		IngamePanel.ShowDynamically();
		if(m_currentMusicName != string.Empty)
		{
			AudioSystem.PlayMusic(m_currentMusicName);
		}

		if(m_playTempInternoise)
		{
			m_playTempInternoise = false;
			AudioSystem.StopInternoise();
		}
	}

	protected virtual void ShowFrame(int frameNum)
	{
		DialogFrame frame = m_frames[frameNum];

		GameElement bg = frame.background;

		// The first frame also fades in the panel; later frames cross-fade only when their
		// background element differs from the previous frame's.
		if(frameNum == 0)
		{
			m_frameSprite.Show();
			m_frameSprite.FadeIn();

			if(bg != null)
			{
				var sprite = bg as Sprite;
				sprite.PlayVideo(false);

				bg.Show();

				bg.FadeIn();
				bg.ignoreMouse = true;
			}
		}
		else
		{
			// m_currentFrame still holds the previous index here, since it is updated only at the
			// end of this method.
			DialogFrame lastFrame = m_frames[m_currentFrame];
			GameElement lastBg = lastFrame.background;
			if(bg != lastBg)
			{
				if(bg != null)
				{
					var sprite = bg as Sprite;
					sprite.PlayVideo(false);

					bg.Show();
					bg.gameObject.AddComponent<OpacityChanger>().Change(0.25f, 1.0f, 0.0f, 0.15f, ChangeType.StartToEnd);
					bg.ignoreMouse = true;
				}
				if(lastBg != null)
				{
					lastBg.gameObject.AddComponent<OpacityChanger>().Change(1.0f, 0.0f, 0.1f, 0.15f, ChangeType.StartToEnd);
					var lastSprite = lastBg as Sprite;
					lastSprite.PlayVideo(false);
				}
			}

			// The previous frame's voice is stopped before this frame's voice starts.
			if(lastFrame.voice != null)
			{
				lastFrame.voice.Stop();
			}
		}

		if(frame.voice != null)
		{
			 frame.voice.Play();
		}

		// The text comes from the "dialogs" localization table by the frame's tag.
		m_dialogText.text = Localization.GetString(frame.tag, "dialogs");
		m_dialogText.renderer.enabled = true;

		m_dialogText.AlignWords(1400);

		m_dialogText.FadeInOldWay(1.0f, 0.25f);

		m_dialogClickText.renderer.enabled = true;

		// The click zone and its screen-sized collider are added once; later frames only turn
		// mouse input back on, which Continue turned off.
		var responder = gameObject.GetComponent<ActiveZone>();
		if(responder == null)
		{
			responder = gameObject.AddComponent<ActiveZone>();
			var collider = gameObject.AddComponent<BoxCollider>();
			collider.size = new Vector3(App.ScreenWidth, App.ScreenHeight, 0);
		}
		else
		{
			responder.ignoreMouse = false;
		}
		// This is assigned rather than added, so repeated frames never stack Continue handlers.
		responder.onMouseClick = Continue;
		m_currentFrame = frameNum;
		m_skipFrameTime = frame.displayTime;
	}

	protected virtual void UpdateFrameTime(float timeDelta)
	{
		if(m_skipFrameTime > 0)
		{
			// Example: displayTime 2 with 0.5-second updates reaches 0 on the fourth update and
			// advances once; Continue then resets the timer to -1.
			m_skipFrameTime -= timeDelta;
			if(m_skipFrameTime <= 0)
			{
				Continue();
			}
		}
	}

	public override void DoUpdate (float timeDelta)
	{
		base.DoUpdate (timeDelta);

		UpdateFrameTime(timeDelta);
	}

	protected virtual void Continue(MouseResponder mrsp = null)
	{
		// Mouse input stays off until ShowFrame turns it back on for the next frame.
		m_skipFrameTime = -1;
		if(mrsp != null)
		{
			mrsp.ignoreMouse = true;
		}
		else
		{
			var responder = gameObject.GetComponent<ActiveZone>();
			if(responder != null)
			{
				responder.ignoreMouse = true;
			}
		}

		if(!ShowNextFrame())
		{
			Finish();
		}
	}

	/// <summary>
	/// This is also the skip button's handler, so it may run at any frame. It needs a frame to have
	/// been shown, since it reads m_frames[m_currentFrame].
	/// </summary>
	protected virtual void Finish()
	{
		m_skipFrameTime = -1;
		m_frameSprite.Hide();

		m_skipButton.Hide();

		m_dialogText.renderer.enabled = false;
		m_dialogClickText.renderer.enabled = false;

		DialogFrame frame = m_frames[m_currentFrame];
		GameElement bg = frame.background;
		if(bg)
		{
			bg.Hide();
		}

		if(frame.voice != null)
		{
			frame.voice.Stop();
		}

		// Music and internoise are restored before onFinish runs.
		OnDialogFinish();

		var responder = gameObject.GetComponent<ActiveZone>();
		if(responder != null)
		{
			responder.ignoreMouse = true;
		}

		if(onFinish != null)
		{
			onFinish();
		}
	}

	/// <summary>
	/// Each child is looked up by name and reused if present, or else built with its font, layout
	/// and colours. The panel and skip textures are loaded once and cached statically for every
	/// dialog.
	/// </summary>
	private void Prepare()
	{
		var child = transform.FindChild("frame");
		m_frameSprite = null;
		if(child == null)
		{
			if(s_dialogFrameTexture == null)
			{
				s_dialogFrameTexture = WebPTexturesCache.GetTextureEx("gui/character_dialog/panel");
			}
			m_frameSprite = Sprite.Create("frame", Shader.Find("vexillum/Sprites/Normal"), s_dialogFrameTexture, new Vector2(1930, 240));
			m_frameSprite.transform.parent = transform;
			m_frameSprite.hotSpot = new Vector2(960, 108);
			m_frameSprite.omitColliderAutoCreation = true;
			m_frameSprite.transform.localPosition = new Vector3(-2, -425, -50);
		}
		else
		{
			m_frameSprite = child.gameObject.GetComponent<Sprite>();
		}

		GameObject childObject = null;
		child = transform.FindChild("click_text");
		if(child != null)
		{
			childObject = child.gameObject;
		}
		m_dialogClickText = null;
		if(childObject == null)
		{
			childObject = new GameObject("click_text");
			childObject.transform.parent = transform;
			childObject.transform.localPosition = new Vector3(920, -340, -51);
			m_dialogClickText = childObject.AddComponent<TextMesh>();
			m_dialogClickText.font = Resources.Load("gui/font/mvboli_40") as Font;
			m_dialogClickText.anchor = TextAnchor.LowerRight;
			m_dialogClickText.characterSize = 7f;
			m_dialogClickText.lineSpacing = 0.8f;
			m_dialogClickText.text = Localization.GetString("character_dialog_click_phrase");
			var renderer = childObject.AddComponent<MeshRenderer>();
			renderer.castShadows = false;
			renderer.receiveShadows = false;
			renderer.material = m_dialogClickText.font.material;
			renderer.material.color = new Color(241f/255f, 238f/255f, 195f/255f, 255f/255f);
		}
		else
		{
			m_dialogClickText = childObject.GetComponent<TextMesh>();
		}

		childObject = null;
		child = transform.FindChild("text");
		if(child != null)
		{
			childObject = child.gameObject;
		}
		m_dialogText = null;
		if(childObject == null)
		{
			childObject = new GameObject("text");
			childObject.transform.parent = transform;
			childObject.transform.localPosition = new Vector3(-655, -325, -55);
			m_dialogText = childObject.AddComponent<TextMesh>();
			m_dialogText.font = Resources.Load("gui/font/mvboli_40") as Font;
			m_dialogText.anchor = TextAnchor.UpperLeft;
			m_dialogText.characterSize = 8.5f;
			m_dialogText.lineSpacing = 1.2f;
			var renderer = childObject.AddComponent<MeshRenderer>();
			renderer.castShadows = false;
			renderer.receiveShadows = false;
			renderer.material = m_dialogText.font.material;
			renderer.material.color = new Color(241f/255f, 238f/255f, 195f/255f, 255f/255f);
		}
		else
		{
			m_dialogText = childObject.GetComponent<TextMesh>();
		}

		childObject = null;
		child = transform.FindChild("button_skip_dialog");
		if(child != null)
		{
			childObject = child.gameObject;
		}
		m_skipButton = null;
		if(childObject == null)
		{
			if(s_skipButtonTexture == null)
			{
				s_skipButtonTexture = WebPTexturesCache.GetTextureEx("gui/character_dialog/button_skip_dialog");
			}
			m_skipButton = TextButton.Create("button_skip_dialog", Shader.Find("vexillum/Sprites/Normal"), s_skipButtonTexture, new Vector2(212, 57.5f));
			m_skipButton.transform.parent = transform;
			m_skipButton.transform.localPosition = new Vector3(800, 500, -50);

			m_skipButton.MouseEnterSound = "common/button_enter";
			m_skipButton.MouseClickSound = "common/button_click";

			m_skipButton.m_text.characterSize = 10f;
			m_skipButton.m_text.font = Resources.Load("gui/font/mvboli_40") as Font;
			m_skipButton.m_text.renderer.material = m_skipButton.m_text.font.material;
			m_skipButton.m_text.text = Localization.GetString("character_dialog_skip_button");
			m_skipButton.m_defaultColor = new Color(192f/255f, 195f/255f, 157f/255f);
			m_skipButton.m_overColor = new Color(227f/255f, 229f/255f, 202f/255f);
			m_skipButton.m_pressedColor = new Color(115f/255f, 117f/255f, 95f/255f);
			m_skipButton.m_disableColor = new Color(115f/255f, 117f/255f, 95f/255f);
		}
		else
		{
			m_skipButton = childObject.GetComponent<TextButton>();
			// A reused button is shown again because Finish hides it.
			m_skipButton.Show();
		}
		// This is reassigned on every Prepare, so the skip button always ends this dialog.
		m_skipButton.onMouseClick = delegate(MouseResponder a)
		{
			Finish();
		};
	}

	public static CharacterDialog Create(Component parent, params object[] data)
	{
		// The holder sits at the screen centre, pushed to z -700, and is created only once per
		// parent.
		var child = parent.GetChild("dialogs", false);
		if(child == null)
		{
			child = new GameObject();
			child.name = "dialogs";
			child.transform.parent = parent.transform;
			child.transform.localPosition = new Vector3(App.ScreenWidth/2, App.ScreenHeight/2, -700);
		}

		var dialog = child.GetComponent<CharacterDialog>();
		if(dialog == null)
		{
			dialog = child.AddComponent<CharacterDialog>();
		}
		// Prepare must run before Init and Play, since ShowFrame and Finish use the parts it sets.
		dialog.Prepare();
		dialog.Init(data);
		return dialog;
	}
}
