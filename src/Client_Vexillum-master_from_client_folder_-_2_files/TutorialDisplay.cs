/*
 * Builds and runs the on-screen tutorial UI for one scene: a window with body and action text, a
 * skip button, and animated arrows that point at world targets. The constructor creates all of it
 * under one root object placed far back at z -8000, transparent or hidden. ShowStep stores the
 * step, shows the skip button, fades the window in with localized text and then spawns arrows.
 * ShowArrows reads the stored step's position, so it needs ShowStep (or an earlier call) to have
 * set it. HideStep destroys the arrows, HideArrows and HideAll only hide them, and Destroy removes
 * the root with its children.
 */
using UnityEngine;
using System.Collections.Generic;
using Actions;

public class TutorialDisplay
{
	public TutorialDisplay(Scene scene)
	{
	    m_currentScene = scene;
		m_tutorialObject = new GameObject("tutorial");
        m_tutorialObject.transform.parent = m_currentScene.transform;
		m_tutorialObject.transform.position = new Vector3(0, 0, -8000);
		
		m_window = Sprite.Create("window", Shader.Find("vexillum/Sprites/Normal"), 
			WebPTexturesCache.GetTextureEx("tutorial/texture/tutorial_window"),
			new Vector2(WINDOW_WIGHT, WINDOW_HEIGHT));
		// Opacity starts at zero so that FadeIn in ShowWindow fades up from fully transparent.
		m_window.opacity = 0;
		m_window.transform.parent = m_tutorialObject.transform;
		m_window.HotSpotToCenter();
		m_window.ignoreMouse = true;
		
		GameObject textObj = new GameObject("text_area");
		textObj.transform.parent = m_window.transform;
		textObj.transform.localPosition = new Vector3(0, 0, -2);
		m_text = textObj.AddComponent<TextMesh>();
		m_text.font = Resources.Load<Font>("gui/font/mvboli_40");
		m_text.anchor = TextAnchor.MiddleCenter;
	    m_text.alignment = TextAlignment.Center;
        m_text.characterSize = 8;
		MeshRenderer m_textRenderer = textObj.AddComponent<MeshRenderer>();
		m_textRenderer.castShadows = true;
	    m_textRenderer.receiveShadows = true;
	    m_textRenderer.material = m_text.font.material;
	    m_textRenderer.material.color = new Color32(241, 238, 195, 255);
		// Text stays invisible until ShowWindow sets its content and turns the renderer on.
		m_textRenderer.enabled = false;
		
        TextMeshExtensions.AlignWords(m_text, TEXT_ALIGMENT);
		
		GameObject actionTextObj = new GameObject("click_text_area");
		actionTextObj.transform.parent = m_window.transform;
		actionTextObj.transform.localPosition = new Vector3(260f, -130, -2);
		m_actionText = actionTextObj.AddComponent<TextMesh>();
		m_actionText.font = Resources.Load<Font>("gui/font/nrkis");
		m_actionText.anchor = TextAnchor.LowerRight;
		m_actionText.characterSize = 8;
	    m_actionText.alignment = TextAlignment.Right;
		MeshRenderer m_actionTextRenderer = actionTextObj.AddComponent<MeshRenderer>();
		m_actionTextRenderer.castShadows = true;
	    m_actionTextRenderer.receiveShadows = true;
	    m_actionTextRenderer.material = m_actionText.font.material;
	    m_actionTextRenderer.material.shader = Shader.Find("vexillum/FontNormal");
	    m_actionTextRenderer.enabled = false;
		
		TextMeshExtensions.AlignWords(m_actionText, TEXT_ALIGMENT);

        m_skipButton = TextButton.Create("skip_button", Shader.Find("vexillum/Sprites/Normal"),
			WebPTexturesCache.GetTextureEx("tutorial/texture/tutorial_btn_skip"),
			new Vector2(208, 52.5f));
        m_skipButton.transform.parent = m_tutorialObject.transform;
	    // The skip button sits half the screen size plus half the UI view size away from the
	    // root's origin, pulled back by m_offset (140, 30).
	    Point skipBackalPos = App.screenSize / 2 + UI.viewSize / 2 - m_offset;
        m_skipButton.transform.localPosition = new Vector3(skipBackalPos.x, skipBackalPos.y, -50);
		m_skipButton.MouseEnterSound = "common/button_enter";
		m_skipButton.MouseClickSound = "common/button_click";
        m_skipButton.m_text.font = Resources.Load<Font>("gui/font/mvboli_40");
        m_skipButton.m_text.renderer.material = m_skipButton.m_text.font.material;
        m_skipButton.m_text.text = Localization.GetString("tutorial_skip_button");
        m_skipButton.m_text.characterSize = 14;
        m_skipButton.m_defaultColor = new Color(190 / 255.0f, 194 / 255.0f, 156 / 255.0f);
        m_skipButton.m_overColor = new Color(226 / 255.0f, 228 / 255.0f, 201 / 255.0f);
        m_skipButton.m_pressedColor = new Color(115 / 255.0f, 117 / 255.0f, 95 / 255.0f);
        m_skipButton.m_disableColor = new Color(115 / 255.0f, 117 / 255.0f, 95 / 255.0f);
        m_skipButton.m_text.renderer.sharedMaterial.color = m_skipButton.m_defaultColor;
		m_skipButton.Hide();
    }
	
	private static Point m_offset = new Point(140, 30);
    public TextButton skipButton { get { return m_skipButton; } }

    /// <summary>
    /// Each call adds new sprites to m_arrows, so calling it twice without HideStep leaves both
    /// sets on screen. Each arrow moves back and forth 20 units along the line from the step
    /// position to its target, taking 0.5 s for each leg, in a Sequence repeated with a count of
    /// -1.
    /// </summary>
    public void ShowArrows(IEnumerable<Vector2> arrowTargets)
	{
		foreach(Vector2 arrowTarget in arrowTargets)
		{
			float degree;
			Vector2 arrowPosition;
			CalculateArrowDirectionAndPosition(out degree, out arrowPosition, arrowTarget);
			
			Sprite m_arrow = Sprite.Create("tutorial_arrow", Shader.Find("vexillum/Sprites/Normal"),
				WebPTexturesCache.GetTextureEx("tutorial/texture/tutorial_arrow"),
				new Vector2(154, 110));
			m_arrow.transform.parent = m_tutorialObject.transform;
			m_arrow.opacity = 0;
			m_arrow.HotSpotToCenter();
			m_arrow.transform.localPosition = arrowPosition;
			m_arrow.transform.eulerAngles = new Vector3(0, 0, degree);
			m_arrow.ignoreMouse = true;
			m_arrow.collider.enabled = false;
			m_arrow.collider.enabled = true;
			
			m_arrow.FadeIn();
			m_arrow.z = -360;
			
			// Throws a NullReferenceException if no step has been stored yet.
			Vector2 point2Move = arrowTarget - new Vector2(m_currentStep.position.x, m_currentStep.position.y);
			point2Move.Normalize();
			
			Vector2 tempMoving = arrowPosition + point2Move * 20;
			
			LocalMoveTo move2 = LocalMoveTo.Create(0.5f, new Vector3(tempMoving.x, tempMoving.y, -360));
			LocalMoveTo move1 = LocalMoveTo.Create(0.5f, new Vector3(arrowPosition.x, arrowPosition.y, -360));
			Repeat arrowRepeatAction = Repeat.Create(Sequence.Create(move2, move1), -1);
			m_arrow.RunAction(arrowRepeatAction);
			
			m_arrows.Add(m_arrow);
		}
	}

	private void ShowWindow(Vector3 position, string text, string actionText)
	{
		m_window.transform.localPosition = position;
		m_actionText.text = Localization.GetString(actionText, "tutorial");
		m_text.text = Localization.GetString(text, "tutorial");

		m_window.opacity = 0;
		m_window.Show();
		m_window.FadeIn();

        TextMeshExtensions.AlignWords(m_text, TEXT_ALIGMENT);
        TextMeshExtensions.AlignWords(m_actionText, TEXT_ALIGMENT);

        // Moves the action text's world y to a row of 1.5 units, after AlignWords has reflowed it.
        const float stepBtw2Rows = 1.5f;
        Align(m_actionText.transform, stepBtw2Rows);

		m_text.renderer.enabled = true;
		m_actionText.renderer.enabled = true;
	}

    /// <summary>
    /// Subtracts the remainder of y in truncated tenths. For example, y = 4.37 and step = 1.5 give
    /// (int)43.7 = 43 and 43 % 15 = 13, so y becomes (43.7 − 13) / 10 = 3.07. For negative y the C#
    /// remainder is negative, so y moves toward zero instead.
    /// </summary>
    private static void Align(Transform transform, float step)
    {
        var position = transform.position.y;
        var toAlign = (int) (position*10)%(int) (step*10);
        position = (position*10 - toAlign)/10;

        transform.position = new Vector3(transform.position.x, position, transform.position.z);
    }
	
	/// <summary>
	/// Order matters: m_currentStep has to be set before ShowArrows uses its position.
	/// </summary>
	public void ShowStep(Tutorial2Step step)
	{
		m_currentStep = step;
	    m_skipButton.Show();
		ShowWindow(m_currentStep.position, m_currentStep.text, m_currentStep.actionText);
		ShowArrows(m_currentStep.arrows);
	}

    public void Destroy()
    {
        if (m_tutorialObject)
            GameObject.Destroy(m_tutorialObject);
    }

    public void HideArrows()
	{
		foreach(Sprite arrow in m_arrows)
			arrow.Hide();
	}
	
	/// <summary>
	/// Calls GameObject.Destroy on each arrow and clears the list, so the next ShowArrows starts
	/// from an empty set.
	/// </summary>
	public void HideStep(Tutorial2Step step)
	{
		foreach(Sprite arrow in m_arrows)
        {
		    arrow.Hide();
            GameObject.Destroy(arrow);
        }

        m_skipButton.Hide();
		m_window.Hide();
		
		m_text.renderer.enabled = false;
		m_actionText.renderer.enabled = false;
		
		m_arrows.Clear();
	}
	
	/// <summary>
	/// Only hides and never destroys. The Unity bool checks let it run after the objects were
	/// destroyed.
	/// </summary>
	public void HideAll()
	{
		foreach(Sprite arrow in m_arrows)
			arrow.Hide();
		
		if(m_window)
			m_window.Hide();
		
		if(m_skipButton)
            m_skipButton.Hide();
		
		if(m_text)
			m_text.renderer.enabled = false;
		
		if(m_actionText)
			m_actionText.renderer.enabled = false;
	}
	
	/// <summary>
	/// The angle from the camera to the target is measured on the ground plane, with the target's y
	/// used as world z, and snapped to a multiple of 45°. For example, 100° has remainder 10° and
	/// becomes 90°, giving degree −90 and then 270. Negative angles keep their sign under %, so
	/// −100° snaps to −90° and gives degree 90.
	/// </summary>
	private static void CalculateArrowDirectionAndPosition(out float degree, out Vector2 arrowScreenPosition, Vector2 arrowTarget)
	{
		Vector3 dir = new Vector3(arrowTarget.x, 0, arrowTarget.y) - UI.current.camera.transform.position;
		float radAng = Mathf.Atan2(dir.z, dir.x);
		float shiftErrorAngle = radAng % (Mathf.PI / 4.0f);
		radAng -= shiftErrorAngle;
		degree = -Mathf.Rad2Deg * radAng;
		
		if(degree < 0)
			degree = 360 + degree;
		
		degree %= 360;
		
		Vector3 screenCastedPosition = UI.current.camera.WorldToScreenPoint(new Vector3(arrowTarget.x, 0, arrowTarget.y));
		dir = screenCastedPosition - UI.current.camera.WorldToScreenPoint(UI.current.camera.transform.position);
		float panPhi = 90 - Mathf.Rad2Deg * Mathf.Atan(UI.current.camera.pixelHeight / UI.current.camera.pixelWidth);
		float coef = Mathf.Rad2Deg * Mathf.Atan(dir.y / dir.x);
		
		if(dir.x > 0)
			coef += 180;
		
		panPhi -= coef;
		
		float pan = Mathf.Tan(Mathf.Deg2Rad * panPhi) * (UI.current.camera.pixelWidth / 2.0f);
		// val sets how far the arrow sits from its target. It is negated when the pan clamp below
		// triggers, which flips the arrow to the other side.
		float val = Mathf.Abs(92.0f / (180.0f * Mathf.Tan(Mathf.Deg2Rad * panPhi)));
		
		if(pan > UI.current.camera.pixelHeight - screenCastedPosition.y)
			pan = screenCastedPosition.y + UI.current.camera.pixelHeight;
		
		if(pan < -screenCastedPosition.y)
		{
			pan = -screenCastedPosition.y;
			val = -val;
		}
		
		arrowScreenPosition = new Vector2(UI.current.camera.pixelWidth / 2.0f, -pan);
		// The target is moved along (1, 0, 1) by val / pixelPerUnit, rotated by degree around the
		// up axis, then projected to the screen.
		Vector3 up = new Vector3(1, 0, 1).normalized * val / UI.pixelPerUnit;
		
        up = Quaternion.AngleAxis(360 + degree, Vector3.up) * up;
		
		Vector3 newPos = new Vector3(arrowTarget.x, 0, arrowTarget.y) + up;
		Vector3 secondScreenPosition = UI.current.camera.WorldToScreenPoint(newPos);
		
		arrowScreenPosition = new Vector2(secondScreenPosition.x, secondScreenPosition.y);
		
		// The point is converted from screen pixels to UI units and shifted so that the screen
		// centre becomes the origin, to match the root's local space.
		arrowScreenPosition *= UI.screenToUI;
		
		arrowScreenPosition -= new Vector2(App.screenSize.x / 2, App.screenSize.y / 2);
	}
	#region Private members
	
    private GameObject m_tutorialObject;
    private Sprite m_window;
    private TextMesh m_text;
    private TextMesh m_actionText;
    private TextButton m_skipButton;

    /// <summary>
    /// Window size in pixels, passed to Sprite.Create. TEXT_ALIGMENT is the width passed to
    /// AlignWords.
    /// </summary>
    private const float WINDOW_WIGHT = 626;
	private const float WINDOW_HEIGHT = 330;

    private const float TEXT_ALIGMENT = 550;
	
	private Tutorial2Step m_currentStep;
    private Scene m_currentScene;

	/// <summary>
	/// Arrows created by ShowArrows stay here until HideStep destroys them.
	/// </summary>
	private List<Sprite> m_arrows = new List<Sprite>();
	#endregion
}
