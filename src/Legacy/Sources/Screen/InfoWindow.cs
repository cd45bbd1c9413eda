/*
 * A modal text window. The static Show stores the text and an optional callback, then loads the
 * "info_window" screen; the new instance's Start applies both and clears them. A click on the fade
 * or the close button, or Escape while the window is on top, pops the screen and then calls the
 * callback.
 */
using System;
using UnityEngine;

public class InfoWindowScreen : Screen
{
	public ColorPlane m_fade;
	public Button m_closeButton;
	public TextMesh m_content;

	private Action<InfoWindowScreen> onFinish;
	
	public override void Start()
	{
		PlaySound("common/show_window", false);
		base.Start();
		m_fade.onMouseClick += Close;
        m_closeButton.onMouseClick += Close;
		
		// The pending values are static because Show runs before the instance exists. Clearing
		// them stops a later window from reusing them.
		if (m_pendingText != null)
		{
			m_content.text = m_pendingText;
			m_content.AlignWords(1350.0f);
			m_pendingText = null;
		}
        
        if (m_pendingCallback != null)
        {
            onFinish += m_pendingCallback;
            m_pendingCallback = null;
        }
        
	}
	
	public void Close(MouseResponder closeZone)
	{
		// Both are turned off before the pop so further clicks on the fade or the button no longer
		// reach Close.
		m_fade.ignoreMouse = true;

		m_closeButton.Disable();
		
		if (m_screenStack != null)
			m_screenStack.Pop(this);
		
        if (onFinish != null)
            onFinish(this);
	}
	 
	public override void FadeIn(float val)
	{
		base.FadeIn(val);
		
		m_content.FadeInOldWay(val, 0.25f);
	}
	
	public override void FadeOut()
	{
		base.FadeOut();
		
		m_content.FadeOutOldWay(0.25f);
	}
	
	public override void OnResignTop ()
	{
		FadeOut();
		base.OnResignTop ();
	}
	
	public override void OnBecameTop()
	{
		FadeIn();
		base.OnBecameTop ();
	}
	
	public override void DoUpdate (float timeDelta)
	{
        base.DoUpdate(timeDelta);
        
		if (Input.GetKeyDown (KeyCode.Escape))
        {
            var stack = m_screenStack;
            if (stack != null && stack.Top() == this)
                Close(null);
        }
	}
	
	private static string m_pendingText;
    private static Action<InfoWindowScreen> m_pendingCallback;
    
	public static void Show(string text, Action<InfoWindowScreen> onFinishCallback = null)
	{
		m_pendingText = text;
        m_pendingCallback = onFinishCallback;
        
		App.LoadScreen("info_window");
	}
}
