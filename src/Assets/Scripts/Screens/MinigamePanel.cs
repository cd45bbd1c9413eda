/*
 * Runs the minigame HUD panel: a skip button unlocked by a countdown, a help button, and a hint
 * button that it hides while it is shown. While the panel is visible, DoUpdate runs the countdown
 * and passes its progress to IngamePanel. Clicking skip asks for confirmation, then skips the
 * current Scene and calls onSkip half a second later. The countdown lives on the single instance
 * set in Awake and can be read or set through the static skipCooldown.
 */
using System;
using UnityEngine;

public class MinigamePanel : GenericPanel<MinigamePanel>
{
	public const float s_skipCooldownTime = 60f;

	[SerializeField]
	private Button m_hintButton;

	/// <summary>
	/// Seconds left before skip unlocks. ShowThis does not reset it, so it carries over between
	/// shows unless it is set through skipCooldown.
	/// </summary>
	private float m_skipCooldown = 60f;

	private Action m_onSkip;

	public Button m_skipButton;

	public Button m_helpButton;

	public Action onSkip
	{
		get
		{
			return m_onSkip;
		}
		set
		{
			m_onSkip = value;
		}
	}

	private void OnAwake()
	{
		m_helpButton.onMouseClick += OnHelpButton;
		Hide();
		// Hardcore mode hides skip here, and ShowThis keeps it hidden.
		if (App.HARDCORE)
		{
			m_skipButton.Hide();
		}
	}

	public override void DoUpdate(float timeDelta)
	{
		if (visible)
		{
			UpdateSkipFill(timeDelta);
		}
	}

	private void UpdateSkipFill(float timeDelta)
	{
		bool flag = false;
		// EASY counts real time; other game types count at half speed, so the 60 s cooldown takes
		// 120 s.
		if (m_skipCooldown > 0f)
		{
			if (Profiles.current.options.gameType == GameType.EASY)
			{
				m_skipCooldown -= timeDelta;
			}
			else
			{
				m_skipCooldown -= timeDelta * 0.5f;
			}
			// The flag marks a frame that started with time left, so BlinkHintReady fires once, on
			// the frame the count reaches zero.
			flag = true;
		}
		if (m_skipCooldown <= 0f)
		{
			m_skipCooldown = 0f;
			m_skipButton.Enable();
			IngamePanel.UpdateHintFillIdx(1f);
			if (flag)
			{
				IngamePanel.BlinkHintReady();
			}
		}
		else
		{
			m_skipButton.Disable();
			// Gives the fraction of the cooldown that has elapsed; for example, 45 s left gives
			// (60 - 45) / 60 = 0.25.
			IngamePanel.UpdateHintFillIdx((60f - m_skipCooldown) / 60f);
		}
	}

	private void OnHelpButton(MouseResponder button)
	{
		Screen screen = App.screenStack.Top();
		if (screen != null)
		{
			InfoWindowScreen.Show(Localization.GetString(screen.name, "help"), OnHelpClose);
			m_helpButton.Disable();
		}
	}

	private void OnHelpClose(InfoWindowScreen scr)
	{
		m_helpButton.Enable();
	}

	private void OnSkipButton(MouseResponder btn)
	{
		// Help stays disabled while the confirmation dialog is open and is re-enabled after either
		// answer.
		m_helpButton.Disable();
		Screen screen = App.screenStack.Top();
		if (screen == null)
		{
			return;
		}
		Scene mg = screen as Scene;
		if (!(mg == null) && !mg.complete)
		{
			RequestDialog<bool>.DoShow("yesno_dialog", delegate(RequestDialog<bool> dialog)
			{
				if (dialog.result)
				{
					mg.OnSkip();
					m_skipButton.Disable();
					if (m_onSkip != null)
					{
						// onSkip runs 0.5 s after the skip, not immediately.
						AddTimer(0.5f, delegate
						{
							m_onSkip();
						});
					}
				}
				m_helpButton.Enable();
			}, Localization.GetString("want_skip_mg", "common"));
		}
	}

	private void OnShowThis()
	{
		m_hintButton.Hide();
	}

	private void OnHideThis()
	{
		m_hintButton.Show();
	}

	public void Awake()
	{
		s_instance = this;
		OnAwake();
	}

	private void Start()
	{
		m_skipButton.onMouseClick += delegate(MouseResponder mr)
		{
			OnSkipButton(mr);
		};
	}

	public override void HideThis()
	{
		base.HideThis();
		m_skipButton.enabled = false;
		m_skipButton.Hide();
		OnHideThis();
	}

	public override void ShowThis()
	{
		base.ShowThis();
		if (!App.HARDCORE)
		{
			m_skipButton.enabled = true;
			m_skipButton.Show();
		}
		m_helpButton.Enable();
		OnShowThis();
	}

	public static float skipCooldown
	{
		get
		{
			// Without an instance, reads report the full 60 s and writes are dropped.
			return (!(s_instance != null)) ? 60f : s_instance.m_skipCooldown;
		}
		set
		{
			if ((bool)s_instance)
			{
				s_instance.m_skipCooldown = value;
			}
		}
	}
}
