/*
 * Runs a three-digit combination panel. Six buttons step the hundreds, tens and units of
 * currentCode, wrapping around at each end. DoUpdate turns the value into three digit sprite
 * frames and compares it with m_password every frame. Until all three visited flags exist, a
 * blocker zone covers the panel and only answers clicks with a tip. Before the code matches, a
 * second handler zone flashes the lamps on and then off. After a match that zone is hidden and the
 * real handler appears; triggering it records completion and disables the zoom.
 */
using UnityEngine;

public class Scene_102_zoom_code : ZoomSceneWide
{
	private const string GS_CODE_SHOWS = "102_loader_in_work";
	private const string GS_ON_COMPLETE = "102_code_complete";
	private const string TIP_CLICK_ON_CODE = "102_zoom_02_click_on_control_panel";
	private const string TIP_ON_HANDLER = "102_zoom_code_click_on_handler_without_code";
	private const string LVL_Z_AEROSTAT = "102_zoom_aerostat";
	private const string LVL_Z_TOWER = "102_zoom_tower";
	private const string LVL_Z_BOAT = "102_zoom_boat";
	private const string S_CODE_BUTTON = "102/102_zoom_code_button";
	private const string S_CODE_IDLE = "102/102_code_idle";
	private const string S_CODE_LAMPS_IDLE = "102/102_zoom_code_lamps_idle";
	private const string S_CODE_LAMPS_OFF = "102/102_zoom_code_lamps_off";
	private const string S_CODE_LAMPS_ON = "102/102_zoom_code_lamps_on";

	[SerializeField]
	private ActiveZone m_zoneHandler;

	[SerializeField]
	private ActiveZone m_blocker;

	[SerializeField]
	private ActiveZone m_zonePanel;

	[SerializeField]
	private ActiveZone m_zoneDelegateHandler;

	[SerializeField]
	private Button m_buttonUp1;

	[SerializeField]
	private Button m_buttonDown1;

	[SerializeField]
	private Sprite m_layerNumber1;

	[SerializeField]
	private Button m_buttonUp2;

	[SerializeField]
	private Button m_buttonDown2;

	[SerializeField]
	private Sprite m_layerNumber2;

	[SerializeField]
	private Button m_buttonUp3;

	[SerializeField]
	private Button m_buttonDown3;

	[SerializeField]
	private Sprite m_layerNumber3;

	[SerializeField]
	private CompositionSequence m_animLampsCycle;

	[SerializeField]
	private CompositionSequence m_animLampsOn;

	/// <summary>
	/// Starts at 0 and is changed only by the six button handlers, each of which keeps it within 0
	/// to 999.
	/// </summary>
	private int currentCode;
	[SerializeField]
	private int m_password = 475;

	public override void Awake()
	{
		base.Awake();
		m_zoneHandler.Hide();
		m_animLampsCycle.StopAndHide();
		m_animLampsOn.Stop();
		// Each button gets its digit handler and a separate click sound. Unlock removes only the
		// digit handlers, so the buttons still click after the code is solved.
		m_buttonDown1.onMouseClick += new System.Action<MouseResponder>(ButtonDownMouseClick1);
		m_buttonDown1.onMouseClick += delegate
		{
			PlaySound(S_CODE_BUTTON);
		};
		m_buttonUp1.onMouseClick += new System.Action<MouseResponder>(ButtonUpMouseClick1);
		m_buttonUp1.onMouseClick += delegate
		{
			PlaySound(S_CODE_BUTTON);
		};
		m_buttonDown2.onMouseClick += new System.Action<MouseResponder>(ButtonDownMouseClick2);
		m_buttonDown2.onMouseClick += delegate
		{
			PlaySound(S_CODE_BUTTON);
		};
		m_buttonUp2.onMouseClick += new System.Action<MouseResponder>(ButtonUpMouseClick2);
		m_buttonUp2.onMouseClick += delegate
		{
			PlaySound(S_CODE_BUTTON);
		};
		m_buttonDown3.onMouseClick += new System.Action<MouseResponder>(ButtonDownMouseClick3);
		m_buttonDown3.onMouseClick += delegate
		{
			PlaySound(S_CODE_BUTTON);
		};
		m_buttonUp3.onMouseClick += new System.Action<MouseResponder>(ButtonUpMouseClick3);
		m_buttonUp3.onMouseClick += delegate
		{
			PlaySound(S_CODE_BUTTON);
		};
		if (!GameState.Has("102_zoom_aerostat_visited") || !GameState.Has("102_zoom_boat_visited") || !GameState.Has("102_zoom_tower_visited"))
		{
			m_blocker.Show();
			ShowTipOnClick(m_blocker, new string[] { TIP_CLICK_ON_CODE });
		}
		else
		{
			m_blocker.Hide();
		}
	}

	public override void Start()
	{
		PlaySound(S_CODE_IDLE, true);
		ShowTipOnClick(m_zonePanel, new string[] { TIP_CLICK_ON_CODE });
		m_zoneDelegateHandler.cursor = Cursor.Type.HandAnimated;
		// Before the code is solved, this zone plays the lamps on, then backwards off, then shows
		// itself again with a tip. Each onFinish handler clears itself first so that the next
		// stage can install its own.
		m_zoneDelegateHandler.onMouseClick = delegate
		{
			m_zoneDelegateHandler.Hide();
			m_animLampsOn.onFinish = delegate(CompositionSequence anim)
			{
				anim.onFinish = null;
				anim.onFinish = delegate(CompositionSequence backAnim)
				{
					backAnim.onFinish = null;
					m_zoneDelegateHandler.Show();
					ShowTip(TIP_ON_HANDLER);
				};
				PlaySound(S_CODE_LAMPS_OFF);
				anim.PlayBackwards();
			};
			PlaySound(S_CODE_LAMPS_ON);
			m_animLampsOn.Play();
		};
		// This handler is attached to the real handler zone, which is shown only once Unlock
		// matches. The completion flag is set on every run. The else branch handles a task that is
		// already complete and goes straight to the lit lamp cycle.
		AddTriggerTask(m_zoneHandler, delegate(Task task)
		{
			GameState.Set(GS_ON_COMPLETE, true);
			if (!task.complete)
			{
				GameState.Set("102_code_ready_to_hint", false);
				m_animLampsOn.onFinish += delegate
				{
					PlaySound(S_CODE_LAMPS_IDLE);
					m_animLampsCycle.ShowAndPlay();
					DisableAt(1.5f);
				};
				PlaySound(S_CODE_LAMPS_ON);
				m_animLampsOn.Play();
			}
			else
			{
				PlaySound(S_CODE_LAMPS_IDLE);
				m_animLampsCycle.ShowAndPlay();
				m_animLampsOn.Rewind(true);
				DisableAt(1.5f);
			}
		}, Cursor.Type.HandAnimated);
		base.Start();
		GlobalHint.RegisterMiniQuestInfo(base.name, m_zonePanel.name, "102_code_ready_to_hint");
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		// Each frame index is the digit minus one. For 475 the hundreds frame is (475 - 75) / 100
		// - 1 = 3, the tens frame is (75 - 5) / 10 - 1 = 6, and the units frame is 5 - 1 = 4.
		m_layerNumber1.frame = (currentCode - currentCode % 100) / 100 - 1;
		m_layerNumber2.frame = ((currentCode % 100 - currentCode % 10) / 10) - 1;
		m_layerNumber3.frame = (currentCode % 10) - 1;
		// The match is checked here each frame rather than inside the button handlers.
		Unlock();
	}

	private void ButtonDownMouseClick1(MouseResponder responder)
	{
		// Wraps the hundreds digit from 0 to 9, so 42 becomes 942.
		if (currentCode < 100)
		{
			currentCode += 900;
		}
		else
		{
			currentCode -= 100;
		}
	}

	private void ButtonUpMouseClick1(MouseResponder responder)
	{
		// From 9xx, going up wraps to 0xx, so 950 becomes 50.
		if (currentCode >= 900)
		{
			currentCode -= 900;
		}
		else
		{
			currentCode += 100;
		}
	}

	private void ButtonDownMouseClick2(MouseResponder responder)
	{
		// currentCode % 100 isolates the tens and units, so the hundreds digit is untouched: 403
		// goes down to 493.
		if (currentCode % 100 < 10)
		{
			currentCode += 90;
		}
		else
		{
			currentCode -= 10;
		}
	}

	private void ButtonUpMouseClick2(MouseResponder responder)
	{
		// A tens digit of 9 wraps to 0, so 495 becomes 405.
		if (currentCode % 100 >= 90)
		{
			currentCode -= 90;
		}
		else
		{
			currentCode += 10;
		}
	}

	private void ButtonDownMouseClick3(MouseResponder responder)
	{
		// A units digit of 0 wraps to 9, so 470 becomes 479.
		if (currentCode % 10 == 0)
		{
			currentCode += 9;
		}
		else
		{
			currentCode--;
		}
	}

	private void ButtonUpMouseClick3(MouseResponder responder)
	{
		// A units digit of 9 wraps to 0, so 479 becomes 470.
		if (currentCode % 10 == 9)
		{
			currentCode -= 9;
		}
		else
		{
			currentCode++;
		}
	}

	private void Unlock()
	{
		// After a match the digit handlers are gone, so currentCode stays equal to the password
		// and this branch runs again every frame. A new delegate over the same method and target
		// compares equal to the subscribed one, which is why these removals work. Removing an
		// absent delegate does nothing.
		if (currentCode == m_password)
		{
			m_zoneHandler.Show();
			m_zoneDelegateHandler.Hide();
			m_buttonDown1.onMouseClick -= new System.Action<MouseResponder>(ButtonDownMouseClick1);
			m_buttonUp1.onMouseClick -= new System.Action<MouseResponder>(ButtonUpMouseClick1);
			m_buttonDown2.onMouseClick -= new System.Action<MouseResponder>(ButtonDownMouseClick2);
			m_buttonUp2.onMouseClick -= new System.Action<MouseResponder>(ButtonUpMouseClick2);
			m_buttonDown3.onMouseClick -= new System.Action<MouseResponder>(ButtonDownMouseClick3);
			m_buttonUp3.onMouseClick -= new System.Action<MouseResponder>(ButtonUpMouseClick3);
		}
	}
}
