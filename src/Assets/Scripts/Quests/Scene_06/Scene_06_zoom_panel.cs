/*
 * Runs a three-digit combination lock on the pump panel. Each pair of up and down buttons changes
 * one decimal digit of currentCode, with wraparound. DoUpdate turns the digits into sprite frames
 * and calls Unlock every frame. When the code equals PASS, the lock opens, the buttons are
 * unhooked and the propeller switch appears. Clicking that switch stops the propeller, updates
 * GameState and closes the zoom after one second.
 */
using UnityEngine;

// панель с насосной
public class Scene_06_zoom_panel : ZoomSceneTall
{
	const string GS_CODE_SHOWS = "06_code_shows";
	const string GS_PANEL_CODE = "06_panel_password";
	const string GS_PROPELLER_STOPED = "06_propeller_stopped";

	const string TIP_CLICK_ON_CODE = "06_click_on_code";
	const int PASS = 803;

	[SerializeField] ActiveZone m_zoneStopPropeller;
	[SerializeField] ActiveZone m_blocker;

	[SerializeField] Button m_buttonUp1;
	[SerializeField] Button m_buttonDown1;
	[SerializeField] Sprite m_layerNumber1;
	[SerializeField] Button m_buttonUp2;
	[SerializeField] Button m_buttonDown2;
	[SerializeField] Sprite m_layerNumber2;
	[SerializeField] Button m_buttonUp3;
	[SerializeField] Button m_buttonDown3;
	[SerializeField] Sprite m_layerNumber3;

	[SerializeField] Sprite m_layerLocked;
	[SerializeField] Sprite m_layerUnlocked;

	[SerializeField] Sprite m_handleOn;
	[SerializeField] Sprite m_handleOff;

	int currentCode;

	public override void Awake()
	{
		base.Awake();

		m_handleOff.Hide();
		m_zoneStopPropeller.Hide();
		m_layerUnlocked.Hide();

		m_buttonDown1.onMouseClick += ButtonDownMouseClick1;
		m_buttonUp1.onMouseClick += ButtonUpMouseClick1;
		m_buttonDown2.onMouseClick += ButtonDownMouseClick2;
		m_buttonUp2.onMouseClick += ButtonUpMouseClick2;
		m_buttonDown3.onMouseClick += ButtonDownMouseClick3;
		m_buttonUp3.onMouseClick += ButtonUpMouseClick3;

		// This branches on GameState.Has for the key, not on its value. Unlock is the only method
		// here that writes this key.
		if (!GameState.Has(GS_CODE_SHOWS))
		{
			// (если код ещё не был показан,) 
			m_blocker.Show();
			ShowTipOnClick(m_blocker, TIP_CLICK_ON_CODE, "06_zoom_control_panel_1", "06_zoom_control_panel_2");
		}
		else
		{
			m_blocker.Hide();
		}
	}

	public override void Start()
	{
		GlobalHint.RegisterMiniQuestInfo(name, m_buttonDown1.name, "06_code_ready_to_enter");
		
		AddTriggerTask(m_zoneStopPropeller, delegate(Task task) {

			m_handleOff.Show();
			m_handleOn.Hide();

			CloseAt(1f);
			GameState.Set(GS_PROPELLER_STOPED, true);
			GameState.Set("06_code_ready_to_enter", false);

			if (!task.complete)
			{
				PlaySound("06/tumbler");
			}

		}, Cursor.Type.HandAnimated);

		// base.Start runs after the propeller task is registered, while the other zooms here call
		// it first.
		base.Start();
	}
	
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		
		// Each sprite frame is its digit minus one. For 803, the hundreds give (803 - 3) / 100 - 1
		// = 7, the tens give (3 - 3) / 10 - 1 = -1 and the units give 3 - 1 = 2, so a zero digit
		// maps to frame -1.
		m_layerNumber1.frame = (currentCode - currentCode % 100) / 100 - 1;
		m_layerNumber2.frame = (currentCode % 100 - currentCode % 10) / 10 - 1;
		m_layerNumber3.frame = currentCode % 10 - 1;
		Unlock();
	}

	void ButtonDownMouseClick1(MouseResponder responder)
	{
		// Wraps the hundreds digit: from 42, which is below 100, Down gives 942, and otherwise it
		// subtracts 100. The tens and units handlers below wrap their own digit the same way and
		// leave the other digits unchanged.
		if (currentCode < 100)
		{
			currentCode += 900;
		}
		else
		{
			currentCode -= 100;
		}
	}

	void ButtonUpMouseClick1(MouseResponder responder)
	{
		if (currentCode >= 900)
		{
			currentCode -= 900;
		}
		else
		{
			currentCode += 100;
		}
	}

	void ButtonDownMouseClick2(MouseResponder responder)
	{
		if (currentCode % 100 < 10)
		{
			currentCode += 90;
		}
		else
		{
			currentCode -= 10;
		}
	}

	void ButtonUpMouseClick2(MouseResponder responder)
	{
		if (currentCode % 100 >= 90)
		{
			currentCode -= 90;
		}
		else
		{
			currentCode += 10;
		}
	}

	void ButtonDownMouseClick3(MouseResponder responder)
	{
		if (currentCode % 10 == 0)
		{
			currentCode += 9;
		}
		else
		{
			currentCode -= 1;
		}
	}

	void ButtonUpMouseClick3(MouseResponder responder)
	{
		if (currentCode % 10 == 9)
		{
			currentCode -= 9;
		}
		else
		{
			currentCode += 1;
		}
	}

	void Unlock()
	{
		// DoUpdate calls this every frame, so after the code matches these steps repeat each
		// frame. In C#, removing a handler that was already removed has no effect.
		if (currentCode == PASS)
		{
			m_layerLocked.Hide();
			m_layerUnlocked.Show();
			m_zoneStopPropeller.Show();
			GameState.Set(GS_CODE_SHOWS, false);
			
			m_buttonDown1.onMouseClick -= ButtonDownMouseClick1;
			m_buttonUp1.onMouseClick -= ButtonUpMouseClick1;
			m_buttonDown2.onMouseClick -= ButtonDownMouseClick2;
			m_buttonUp2.onMouseClick -= ButtonUpMouseClick2;
			m_buttonDown3.onMouseClick -= ButtonDownMouseClick3;
			m_buttonUp3.onMouseClick -= ButtonUpMouseClick3;
		}
	}
}
