/*
 * Runs the pipe scene: chisel off the rivets, take the iron sheet as a tool, then use the crowbar
 * on the lever to open the shutter. The pump flag from the pump zoom view must already be set when
 * the scrap animation ends for the smoke to clear. Only then is the pipe marked clear and the
 * portal onward shown. The crowbar can be taken back, which resets the apply flag so the lever
 * works again. Progress lives in GameState flags that ValidateLayers turns back into visibility at
 * the end of Start.
 */
using UnityEngine;

public class Scene_30_pipe : QuestScene
{
	const string GS_IRON_PICKED                   = "30_iron_picked";
	/// <summary>
	/// Same key the pump zoom view sets when the pump starts.
	/// </summary>
	const string GS_PUMP_ON                       = "29_pump_in_work";
	const string GS_PIPE_CLEAR                    = "30_pipe_clear";
	const string GS_BOX_OPEN                      = "29_box_open";

	const string T_CHISEL                         = "29_chisel";
	const string T_SHEET_METAL                    = "30_sheet_metal";
	const string T_CROWBAR                        = "29_crowbar";

	const string LVL_29_PARAPET                   = "29_parapet";
	const string LVL_31_LORD_CHAMBER              = "31_lord_chambers";

	const string TIP_SHIELD_OF_METAL              = "30_click_on_metal_shield";

	const string S_INTERNOISE                     = "30/idle";
	const string S_PLATE_OUT                      = "30/plate_out";
	const string S_RIVETS_OUT                     = "30/rivets_out";
	const string S_SCRAP_ACTION                   = "30/scrap_action";
	const string S_SHUTTER_FAIL                   = "30/shutter_fail_opening";
	const string S_SHUTTER                        = "30/shutter_opening";
	const string S_SMOKE_IDLE                     = "30/smoke_idle";
	const string S_SMOKE_OUT                      = "30/smoke_out";

	[SerializeField] ActiveZone m_portal31;
	[SerializeField] ActiveZone m_PortalBack;
	[SerializeField] ActiveZone m_zoneApplyChisel;
	[SerializeField] ActiveZone m_zoneLever;
	[SerializeField] ActiveZone m_zoneTakeIron;
	[SerializeField] ActiveZone m_zoneTipGas;
	[SerializeField] ActiveZone m_zoneTakeCrowbar;

	[SerializeField] CompositionSequence m_animationSmoke;
	[SerializeField] CompositionSequence m_animationSmokeOut;
	[SerializeField] CompositionSequence m_animationTakeIron;
	[SerializeField] CompositionSequence m_animationRivetsOut;
	[SerializeField] CompositionSequence m_animationScrapAction;
	[SerializeField] CompositionSequence m_animationShutterFail;
	[SerializeField] CompositionSequence m_animationShutterOppening;
	[SerializeField] CompositionSequence m_animationShutterOpeningFail;

	public override void Awake()
	{
		base.Awake();

		//create levels
		CreateLevelLink(m_PortalBack, LVL_29_PARAPET, Cursor.Type.MoveDown, true);
		CreateLevelLink(m_portal31, LVL_31_LORD_CHAMBER, Cursor.Type.MoveUp);

		//hide
		m_animationRivetsOut.Stop();
		m_animationTakeIron.Stop();

		// Everything that depends on progress starts hidden here, and ValidateLayers reshows it
		// from GameState after Start has wired the handlers.
		m_animationSmokeOut.StopAndHide();
		m_portal31.Hide();
		m_zoneTakeIron.Hide();
		m_zoneLever.Hide();
		m_zoneTakeCrowbar.Hide();

		m_animationScrapAction.StopAndHide();
		m_animationShutterFail.StopAndHide();
		m_animationShutterOppening.StopAndHide();
		m_animationShutterOpeningFail.Stop();
	}

	public override void Start()
	{
		base.Start();

		AudioSystem.PlayInternoise(S_INTERNOISE);
		AudioSystem.StopMusic();

		PlaySound(S_SMOKE_IDLE, true);

		// Ties the lever and take-crowbar zones to the hint flags that are set and cleared below
		// and in the ladder zoom view.
		GlobalHint.RegisterMiniQuestInfo(this.name, m_zoneLever.name, "30_apply_crowbar_ready_to_hint", true);
		GlobalHint.RegisterMiniQuestInfo(this.name, m_zoneTakeCrowbar.name, "30_take_crowbar_ready_to_hint", true);

		ShowTipOnClick(m_zoneTipGas, "30_click_on_gas");

		AddApplyToolTask(T_CHISEL, m_zoneApplyChisel, delegate(Task task)
							{
								m_zoneApplyChisel.Hide();
								// On a fresh completion the rivets animate out before the iron
								// zone opens. If task.complete is already true, the else branch
								// reaches the same end state at once.
								if (!task.complete)
								{
									PlaySound(S_RIVETS_OUT);
									m_animationRivetsOut.Play();
									m_animationRivetsOut.onFinish += delegate(CompositionSequence sequence)
																	{
																		m_animationRivetsOut.StopAndHide();
																		m_zoneTakeIron.Show();
																	};
								}
								else
								{
									m_animationRivetsOut.StopAndHide();
									m_zoneTakeIron.Show();
								}
							}, TIP_SHIELD_OF_METAL, false);

		AddTriggerTask(m_zoneTakeIron, delegate(Task task)
						{
							m_zoneTakeIron.Hide();
							if (!task.complete)
							{
								PlaySound(S_PLATE_OUT);
								m_animationTakeIron.Play();
								m_animationTakeIron.onFinish += delegate
																{
																	m_zoneLever.Show();
																	GameState.Set(GS_IRON_PICKED, true);
																	m_animationTakeIron.StopAndHide();
																	ToolFoundScreen.Show(Tools.Add(T_SHEET_METAL), null);
																};
							}
							else
							{
								m_zoneLever.Show();
								m_animationTakeIron.StopAndHide();
								// This guard keeps the sheet metal from being added twice when the
								// task was already complete and the flag was set on an earlier
								// run.
								if (!GameState.Has(GS_IRON_PICKED))
								{
									GameState.Set(GS_IRON_PICKED, true);
									ToolFoundScreen.Show(Tools.Add(T_SHEET_METAL), null);
								}
							}
						}, Cursor.Type.HandAnimated);

		//apply crowbar
		m_zoneLever.onMouseClick += delegate
									{
										// First of two lever handlers. With no tool in hand, the
										// shutter tries and fails to open, and the input blocker
										// holds clicks until it settles back. Assigning onFinish
										// with = replaces the earlier handler, so repeated clicks
										// don't stack callbacks.
										if (GenericPanel<InventoryPanel>.instance.activeTool == null)
										{
											m_inputBlocker.Show();
											m_animationShutterOpeningFail.Play();
											m_animationShutterOpeningFail.onFinish = delegate(CompositionSequence sequence)
											{
												m_animationShutterOpeningFail.StopAndHide();
												m_animationShutterFail.ShowAndPlay();
											};
											m_animationShutterFail.onFinish = delegate(CompositionSequence sequence)
											{
												m_animationShutterFail.StopAndHide();
												m_animationShutterOpeningFail.Rewind(false);
												m_animationShutterOpeningFail.Show();
												m_inputBlocker.Hide();
											};
										}
									};

		m_zoneLever.cursor = Cursor.Type.Zoom;
		m_zoneLever.onMouseClick += delegate
									{
										// Second lever handler, which acts only while the apply
										// flag is unset and the crowbar is the active tool. With
										// any other tool, neither handler does anything.
										if (!GameState.Has("30_apply_crowbar") && GenericPanel<InventoryPanel>.instance.activeTool != null && GenericPanel<InventoryPanel>.instance.activeTool.name == T_CROWBAR)
										{
											GameState.Set("30_apply_crowbar_ready_to_hint", false);
											GameState.Set("30_apply_crowbar", true);
											// Removing the take flag lets the take-crowbar trigger
											// run its body again later.
											GameState.Remove("30_triger_task_crowbar");

											m_zoneLever.Hide();
											// The crowbar's state is 0 here and 1 once taken back.
											// The inventory is reloaded and the held tool dropped
											// so the crowbar is not left in hand.
											Tools.Get(T_CROWBAR).state = 0;
											InventoryPanel.Reload(true);
											GenericPanel<InventoryPanel>.instance.DropActiveTool(false, true);

											PlaySound(S_SHUTTER);
											m_animationShutterOpeningFail.StopAndHide();
											m_animationShutterOppening.ShowAndPlay();
											m_animationShutterOppening.onFinish = delegate(CompositionSequence sequence)
											{
												m_animationShutterOppening.StopAndHide();
												m_animationScrapAction.ShowAndPlay();
												PlaySound(S_SCRAP_ACTION);
											};

											if (!GameState.Has(GS_BOX_OPEN))
											{
												GameState.Set("30_take_crowbar_ready_to_hint", true);
											}

											// The pipe clears only if the pump was already running
											// when this ends. Otherwise nothing happens until a
											// later entry, where ValidateLayers runs the same
											// clearing.
											m_animationScrapAction.onFinish = delegate
																				{
																					if (!GameState.Has(GS_BOX_OPEN))
																					{
																						m_zoneTakeCrowbar.Show();
																					}

																					if (GameState.Has(GS_PUMP_ON))
																					{
																						StopSound(S_SMOKE_IDLE);
																						PlaySound(S_SMOKE_OUT);
																						GameState.Set(GS_PIPE_CLEAR, true);
																						m_animationSmoke.StopAndHide();
																						m_animationSmokeOut.ShowAndPlay();
																					}
																				};

											// Ends the clearing sequence: the gas tip zone goes
											// away and the portal onward opens.
											m_animationSmokeOut.onFinish = delegate
											{
												ShowTip("30_gas_hiden");
												m_animationSmokeOut.StopAndHide();
												m_zoneTipGas.Hide();
												m_portal31.Show();
											};
										}
									};

		m_zoneTakeCrowbar.cursor = Cursor.Type.HandAnimated;
		AddTrigger(m_zoneTakeCrowbar, delegate
										{
											// The body runs only when SetIfNot reports it set the
											// flag, so the crowbar is handed back once per
											// application. Hiding this zone and showing the lever
											// happen either way.
											if (GameState.SetIfNot("30_triger_task_crowbar", true))
											{
												Debug.Log("Trigger task run !task.complete");
												GameState.Set("30_take_crowbar_ready_to_hint", false);
												GameState.Set("30_apply_crowbar_ready_to_hint", true);
												// Removing the apply flag re-arms the second lever
												// handler, and the shutter-fail animation leaves the
												// shutter shown closed again.
												GameState.Remove("30_apply_crowbar");

												m_animationScrapAction.StopAndHide();
												m_animationShutterFail.ShowAndPlay();

												m_animationShutterFail.onFinish = delegate
												{
													m_animationShutterFail.StopAndHide();
													m_animationShutterOpeningFail.Rewind(false);
													m_animationShutterOpeningFail.Show();
												};

												ToolFoundScreen.Show(Tools.Get(T_CROWBAR), null);
												Tools.Get(T_CROWBAR).state = 1;
											}
											m_zoneTakeCrowbar.Hide();
											m_zoneLever.Show();
										});

		// Must come after the handler setup, since it can start the smoke-out sequence and reshows
		// what Awake hid.
		ValidateLayers();
	}

	/// <summary>
	/// Rebuilds the scene from GameState on entry with three checks in order: crowbar applied,
	/// crowbar taken back, and pipe clear without the crowbar applied. The last check covers a
	/// crowbar taken back after the pipe had already cleared.
	/// </summary>
	void ValidateLayers()
	{
		if (GameState.Has("30_apply_crowbar"))
		{
			m_zoneLever.Hide();
			m_animationShutterOpeningFail.StopAndHide();
			m_animationScrapAction.Show();
			m_animationScrapAction.Rewind(true);

			if (!GameState.Has(GS_BOX_OPEN))
			{
				m_zoneTakeCrowbar.Show();
			}

			// Covers a pump started after the crowbar was applied on an earlier visit. The
			// clearing plays now, just as it does in the scrap-action callback.
			if (!GameState.Has(GS_PIPE_CLEAR) && GameState.Has(GS_PUMP_ON))
			{
				StopSound(S_SMOKE_IDLE);
				PlaySound(S_SMOKE_OUT);
				GameState.Set(GS_PIPE_CLEAR, true);
				m_animationSmoke.StopAndHide();
				m_animationSmokeOut.ShowAndPlay();
				m_animationSmokeOut.onFinish = delegate(CompositionSequence sequence)
									{
										ShowTip("30_gas_hiden");
										m_animationSmokeOut.StopAndHide();
										m_zoneTipGas.Hide();
										m_portal31.Show();
									};
			}
			else if (GameState.Has(GS_PIPE_CLEAR))
			{
				// Already clear, so the end state is set without animation.
				StopSound(S_SMOKE_IDLE);
				m_animationShutterOpeningFail.StopAndHide();
				m_animationScrapAction.Show();
				m_animationScrapAction.Rewind(true);
				m_animationSmoke.StopAndHide();
				m_zoneTipGas.Hide();
				m_portal31.Show();
			}
		}
		// Crowbar taken back: the lever is usable again and the take zone stays hidden.
		if (GameState.Has("30_triger_task_crowbar"))
		{
			m_zoneTakeCrowbar.Hide();
			m_zoneLever.Show();
		}
		if (GameState.Has(GS_PIPE_CLEAR) && !GameState.Has("30_apply_crowbar"))
		{
			StopSound(S_SMOKE_IDLE);
			m_animationSmoke.StopAndHide();
			m_zoneTipGas.Hide();
			m_portal31.Show();
		}
	}
}
