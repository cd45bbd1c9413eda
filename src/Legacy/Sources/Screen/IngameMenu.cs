/*
 * Pause menu opened through DoShow. Start freezes the in-game panel and clears any cursor override
 * after saving it. Close pops the menu and restores that cursor, and OnLeave unfreezes the panel.
 * Options and help load their own screens, while the main menu button first asks a yes/no
 * question.
 */
using System;
using UnityEngine;

/// <summary>
/// Ingame pause menu
/// </summary>
public class IngameMenuScreen : Screen
{
	public ColorPlane m_fade;
	
	public TextButton m_btnContinue;
	
	public TextButton m_btnOptions;
	
	public TextButton m_btnHelp;
	
	public TextButton m_btnMainMenu;
	
	/// <summary>
	/// Nullable so that the absence of an override can be saved and restored as it was.
	/// </summary>
	Cursor.Type? m_prevCursorOverride = null;

    public override void Awake()
	{
		base.Awake();
		m_btnContinue.onMouseClick += Close;
		m_btnMainMenu.onMouseClick += OnExitToMainMenu;
		m_btnOptions.onMouseClick += OnOptionsButton;
		m_btnHelp.onMouseClick += OnHelpButton;
	}
	
	public override void Start ()
	{
		base.Start ();
		
		z = -7000.0f;

		m_prevCursorOverride = App.overridenCursor;
		App.OverrideCursor(null);
		
		if (IngamePanel.instance != null)
		{
			IngamePanel.instance.Freeze();
		}
	}

	public void Close(MouseResponder closeZone)
	{
		if (m_screenStack != null)
		{
			// The buttons and fade are disabled before the pop, so no click reaches the menu while
			// it leaves.
			DisableAll ();
			m_screenStack.Pop (this);
			App.OverrideCursor(m_prevCursorOverride);
		}
	}
	
	public override void OnLeave ()
	{
		if (IngamePanel.instance != null)
		{
			IngamePanel.instance.UnFreeze();
		}
		
		base.OnLeave ();
	}
	
	public override void OnResignTop ()
	{
		FadeOut();
		
		base.OnResignTop ();
	}
	
	public override void OnBecameTop ()
	{
		FadeIn();
		
		base.OnBecameTop ();
	}

	void DisableAll ()
	{
		m_btnContinue.Disable ();

        
		m_btnOptions.Disable ();
		m_btnHelp.Disable ();
		m_btnMainMenu.Disable ();
		m_fade.ignoreMouse = true;
	}
	
	// main_menu button handler
	void OnExitToMainMenu (MouseResponder button)
	{
        RequestDialog<bool>.DoShow("yesno_dialog",
            (RequestDialog<bool> dialog) =>
            {
                // The level is left only on a yes; on a no, the menu stays open.
                if (dialog.result)
                {
                    App.LoadLevel("main_menu");
                }
            },
        Localization.GetString("want_to_exit_to_mainmenu"));
    }
	
	// options button handler
	void OnOptionsButton (MouseResponder button)
	{
		App.LoadScreen("options");
	}
	
	// help button handler
	void OnHelpButton (MouseResponder button)
	{
		GlobalHelpScreen.Load();
	}	
	
	public override void DoUpdate (float timeDelta)
	{
        base.DoUpdate(timeDelta);
        
		if (Input.GetKeyDown (KeyCode.Escape))
        {
            var stack = m_screenStack;
            // Escape closes the menu only while it is on top, so nothing happens while another
            // screen is above it.
            if (stack != null && stack.Top() == this)
                Close(null);
        }
	}

    public static void DoShow()
    {
        App.LoadScreen("ingame_menu");
    }
}
