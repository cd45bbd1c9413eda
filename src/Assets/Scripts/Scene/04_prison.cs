/*
 * Runs the prison room. Awake wires the zoom and corridor links and hides every layer, zone and
 * robot animation that depends on progress. Start registers the chain, coin, lever-button and door
 * tasks, then calls AddTutorial and ValidateLayers. ValidateLayers rebuilds what is visible from
 * GameState flags, some of them written by the zoom scenes, and OnZoomClose runs it again each
 * time a zoom returns. The robot-task callbacks read step17 and step20, which AddTutorial fills,
 * and they null-check them because AddTutorial returns early when the tutorial is done or there is
 * no IngamePanel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scene_04_prison : QuestScene
{
	const string GS_VACUUM_CLEANER_PLACED = "05_vacuum_cleaner_placed";
	const string GS_GRID_OPEN = "04_grid_open";
	const string GS_ROBOT_IN_PANEL = "04_robot_in_panel";
	const string GS_ROBOT_IN_PANEL_GENERAL = "robot_in_panel";
	const string GS_GRID_BROKEN = "04_grid_broken";
	/// <summary>
	/// GS_BOX_OPEN and GS_PAPER_PICKED must stay equal to the keys Scene_04_zoom_box writes,
	/// because ValidateLayers reads them when that zoom closes.
	/// </summary>
	const string GS_BOX_OPEN = "04_box_open";
	const string GS_PAPER_PICKED = "04_stack_paper_picked";
	const string GS_SAW_PICKED = "04_circular_saw_picked";
	const string GS_TASER_PICKED = "04_taser_picked";
	const string GS_OPEN_DOOR = "04_open_door";
	const string GS_OPENING = "04_opening";
	const string GS_SPIKE_SHOWING = "04_spike_showing";
	const string GS_TIP_SHOWED = "04_tip_showed";
	const string GS_ROBOT_ALREDY_BEEN_APPLYED = "04_robot+already_been_applyed";
	const string LVL_Z_GRID = "04_zoom_grid";
	const string LVL_Z_BOX = "04_zoom_box";
	const string LVL_Z_CONTROLLERS = "04_zoom_controllers";
	const string LVL_Z_MANHOLE = "04_zoom_manhole";
	const string LVL_05_CORRIDOR = "05_corridor";
	const string T_COIN = "04_coin";
	const string S_IDLE = "music/04_idle";
	const string S_SREAM = "04/steam";
	const string S_ATHMOSPHERE = "04/athmosphere";
	const string S_LEFT_STERAM = "04/left_steam";
	const string S_CHAIN = "04/chain";
	const string S_VOLTAGE = "04/voltage";
	const string S_SPIKE_DOWN = "04/spike_down";
	/// <summary>
	/// Despite the prefix, this is used only as a GameState key; it is set the first time the robot
	/// task on m_zoneButton completes.
	/// </summary>
	const string S_SPIKE_HIDEN = "04_spike_hiden";
	const string S_OPEN_DOOR = "04/open_door";
	const string S_WAKE_UP = "04/wake_up";
	const string TIP_WAKE_UP = "04_wake_up";
	const string TIP_WITCHER = "04_prison_switcher";
	const string TIP_AFTER_ROBOT_OPEN_GRID = "04_prison_after_robot_open_grid";
	const string TIP_SWITHER = "04_prison_switcher_when_robot_taken";
	const string TIP_SWICHER_2 = "04_prison_switcher_when_robot_taken1";
	const string TIP_ON_CONTROLLERS_CLICK_IF_PRISON_LOCKED = "04_on_controllers_click_if_prison_locked";
	const string TIP_ON_CONTROLL_CLICK = "04_on_controll_click";
	const string M_WAKE_UP = "04_wake_up";
	const float MT_WAKE_UP = 9.0f;
	const string M_CUTSCENE = "01_catscene";
	const float MT_CUTSCENE = 52.0f;
	const string ST_CUTSCENE = "01_catscene.srt";
	const string S_CUTSCENE = "01/catscene";
	const string V_CUTSCENE = "01/cutscene_voice";

	[SerializeField] ActiveZone m_zoneZoomGrid;
	[SerializeField] ActiveZone m_zoneZoomBox;
	[SerializeField] ActiveZone m_zoneZoomControllers;
	[SerializeField] ActiveZone m_zoneZoomManhole;
	[SerializeField] ActiveZone m_zoneButton;
	[SerializeField] ActiveZone m_zoneCoin;
	[SerializeField] ActiveZone m_portalCorridor;
	[SerializeField] ActiveZone m_zoneTipSwitcher;
	[SerializeField] ActiveZone m_zoneChain;
	[SerializeField] ActiveZone m_zoneOpenDoor;
	[SerializeField] ActiveZone m_zoneTipControllers;
	[SerializeField] ActiveZone m_zoneBedTip;
	[SerializeField] Sprite m_layerBox;
	[SerializeField] Sprite m_layerManholeOpen;
	[SerializeField] Sprite m_layerManholeClose;
	[SerializeField] Sprite m_layerSaw;
	[SerializeField] Sprite m_layerShocker;
	[SerializeField] Sprite m_layerPaper;
	[SerializeField] Sprite m_layerCoin;
	[SerializeField] Sprite m_layerDoor;
	[SerializeField] Sprite m_animationAtmosphere1;
	[SerializeField] Sprite m_animationAtmosphere2;
	[SerializeField] Sprite m_animationStreamJet;
	[SerializeField] Sprite m_animationLevelOff;
	[SerializeField] Sprite m_animationLeverOn;
	[SerializeField] Sprite m_layerPath1;
	[SerializeField] Sprite m_layerPath2;
	[SerializeField] Sprite m_layerGear;
	[SerializeField] Sprite m_layerCleaner;
	[SerializeField] CompositionSequence m_animationDoorOpen;
	[SerializeField] CompositionSequence m_animationBug;
	[SerializeField] CompositionSequence m_animationSpikeHided;
	[SerializeField] CompositionSequence m_animationSpikeShow;
	[SerializeField] CompositionSequence m_animationChain;
	[SerializeField] CompositionSequence m_animationLighting;
	[SerializeField] CompositionSequence m_animationRobotFromManhole;
	[SerializeField] CompositionSequence m_animationRobotToHandle;
	[SerializeField] CompositionSequence m_animationRobotFromHandle;
	[SerializeField] CompositionSequence m_animationRobotToDoor;
	[SerializeField] CompositionSequence m_animationRobotFromDoor;

	/// <summary>
	/// These are kept as fields because the robot-task callbacks and ValidateLayers call
	/// OnElementAction on them after AddTutorial has run; they stay null when AddTutorial returns
	/// early.
	/// </summary>
	Tutorial2Step step17, step20;
	Tutorial2 tutorial2;

	/// <summary>
	/// Hides everything whose visibility depends on progress, so ValidateLayers only has to show
	/// what the saved state has unlocked.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		ShowTipOnClick(m_zoneTipControllers, TIP_ON_CONTROLLERS_CLICK_IF_PRISON_LOCKED);
		ShowTipOnClick(m_zoneTipSwitcher, TIP_WITCHER);

		CreateZoomLink(m_zoneZoomGrid, LVL_Z_GRID);
		CreateZoomLink(m_zoneZoomBox, LVL_Z_BOX);
		CreateZoomLink(m_zoneZoomControllers, LVL_Z_CONTROLLERS);
		CreateZoomLink(m_zoneZoomManhole, LVL_Z_MANHOLE);

		CreateLevelLink(m_portalCorridor, LVL_05_CORRIDOR, Cursor.Type.MoveUp);

		m_layerBox.Hide();
		m_layerManholeOpen.Hide();
		m_layerPaper.Hide();
		m_zoneZoomBox.Hide();
		m_zoneZoomGrid.Hide();
		m_zoneZoomControllers.Hide();
		m_zoneBedTip.Hide();
		m_zoneButton.Hide();
		m_layerCleaner.Hide();
		m_portalCorridor.Hide();

		m_animationAtmosphere1.Hide();
		m_animationAtmosphere2.Hide();
		m_animationDoorOpen.Stop();
		m_animationSpikeShow.Stop();
		m_animationSpikeShow.Hide();
		m_animationBug.Stop();
		m_animationSpikeHided.Stop();
		m_animationSpikeHided.Hide();
		m_animationLeverOn.Hide();
		// ValidateLayers switches this cursor to PunishIn once GS_ROBOT_IN_PANEL_GENERAL is set.
		m_zoneButton.cursor = Cursor.Type.HandAnimated;
		m_animationChain.Stop();

		m_layerCoin.Hide();
		m_zoneCoin.Hide();

		// Each robot flight stays hidden until its own task or ValidateLayers plays it.
		m_animationRobotFromManhole.StopAndHide();
		m_animationRobotToHandle.StopAndHide();
		m_animationRobotFromHandle.StopAndHide();
		m_animationRobotToDoor.StopAndHide();
		m_animationRobotFromDoor.StopAndHide();


		// The door zone ignores the mouse until GS_OPEN_DOOR is set; ValidateLayers turns the
		// mouse back on and may click the zone itself.
		m_zoneOpenDoor.ignoreMouse = true;
	}

	public override void Start()
	{
		base.Start();

		ShowTipOnClick(m_zoneBedTip, "04_bed_tip", "04_bed_tip_2");

		// Журнал
		Profiles.current.journal.AddPage ("Chapter_02/Story_02_01");
		Profiles.current.journal.AddPage ("Chapter_02/Story_02_02");
		
		// Музыка
		AudioSystem.PlayMusic("turma");

		// These are ambient effects; each PlayRandomAnimation call waits a random 4–8 or 10–20
		// units before it plays.
		AudioSystem.PlayInternoise(S_SREAM);
		PlayRandomAnimation (m_animationAtmosphere1, 4, 8, S_ATHMOSPHERE);
		PlayRandomAnimation (m_animationAtmosphere2, 4, 8);
		PlayRandomAnimation (m_animationStreamJet, 4, 8, S_LEFT_STERAM);
		PlayRandomAnimation (m_animationBug, 10, 20);

		// When task.complete is true, the room is rebuilt from a saved state: the chain is put
		// straight into place and the coin is shown. On the first pull, the sound and animation
		// play instead, and the coin appears 1.3 s later.
		AddTriggerTask (m_zoneChain, (task) => {
			
			m_zoneChain.Hide ();
			if(!task.complete) {
				PlaySound(S_CHAIN, false);
				
				m_animationChain.Play ();
				
				AddTimer (1.3f, (timer) => {
					m_layerCoin.Show ();
					m_zoneCoin.Show ();
				});

				m_animationChain.onFinish = (CompositionSequence finish) => {
					m_animationChain.Stop();
					// Both branches end with the chain at depth -300, so the layer order is the
					// same whether the chain was played or restored.
					m_animationChain.z = -300f;
				};
			} else {
				m_animationChain.Rewind(true);
				
				m_layerCoin.Show ();
				m_zoneCoin.Show ();
				m_animationChain.z = -300f;
			}
		}, Cursor.Type.HandAnimated);

		// The coin can only be picked up once the chain task has shown m_layerCoin and m_zoneCoin.
		AddFindToolTask(T_COIN, m_layerCoin.gameObject, m_zoneCoin);

		// The first callback runs on every load as well as on the first use. It marks the robot as
		// applied, swaps the switcher tip, reveals the zoom zones and the bed tip, and sets the
		// lever to its on pose.
		AddRobotTriggerTask(m_zoneButton, (task) => {
			GameState.Set(GS_ROBOT_ALREDY_BEEN_APPLYED, true);
			m_zoneTipControllers.Hide();
			m_zoneTipSwitcher.Show();
			ShowTipOnClick(m_zoneTipSwitcher, TIP_ON_CONTROLL_CLICK);

			m_zoneButton.Hide();
				
			m_zoneZoomBox.Show();
			m_zoneZoomGrid.Show();
			m_zoneZoomControllers.Show();
			m_zoneBedTip.Show();
			m_animationLighting.Hide();
			m_animationLevelOff.Hide();
			m_animationLeverOn.Show();
				
			// Only a first application stops the voltage loop, drops the spike and records
			// S_SPIKE_HIDEN.
			if(!task.complete) {
				StopSound(S_VOLTAGE);
				PlaySound(S_SPIKE_DOWN, false);
				// Once this flag is set, ValidateLayers no longer shows m_zoneButton or restarts
				// the voltage and spike, and GlobalHintCandidate stops pointing at the button.
				GameState.Set(S_SPIKE_HIDEN, true);
				m_animationSpikeHided.Play();
			}
				
			m_layerPath1.z = -201f;
			m_layerPath2.z = -200f;
		}, m_animationRobotToHandle, m_animationRobotFromHandle, 
		() => {
			PlaySound("04/fly_to_handle", false);
			m_inputBlocker.Show();
			if(!Tutorial2.isComplete) {
				Tutorial2.instance.HideTutorial();
			}
		},
		() => {
			// Passing m_animationSpikeHided matches the third object step20 lists. If the scene is
			// frozen, the step is deferred to onBecameTop so the tutorial resumes only once this
			// scene is on top again.
			m_inputBlocker.Hide();
            if (!Tutorial2.isComplete && step20 != null)
            {
				if(!frozen) {
					Tutorial2.instance.ShowTutorial();
					step20.OnElementAction(m_animationSpikeHided);
				} else onBecameTop += () => {
					Tutorial2.instance.ShowTutorial();
					step20.OnElementAction(m_animationSpikeHided);
				};
				
			}
		});

		// Once the robot has reached the door, the corridor portal is shown.
		AddRobotTriggerTask(m_zoneOpenDoor, (task) => {
			m_portalCorridor.Show();
		}, m_animationRobotToDoor, m_animationRobotFromDoor, 
		() => {
			Debug.Log("Clicked To zone");
			
			PlaySound("04/fly_to window", false);
			m_inputBlocker.Show();

			// Both delays are counted from the end of the scroll. For example, with TimeToScroll()
			// = 0.5, the robot's depth changes at 2.15 s and the door opens at 2.35 s.
			AddTimer(1.85f + TimeToScroll(), (timer) =>
			{
				PlaySound(S_OPEN_DOOR, false);
				m_animationDoorOpen.Play();
			});

			AddTimer(1.65f + TimeToScroll(), (timer) => {
				m_animationRobotToDoor.z = -100f;
			});
		},
		() => {

			Debug.Log("Hide");
			
			m_inputBlocker.Hide();
		});

		// AddTutorial has to come first, because ValidateLayers can finish the manhole flight and
		// advance step17.
		AddTutorial();
		ValidateLayers();
	}

	/// <summary>
	/// Waits Randomizer.Int(min, max) units and plays the sprite once with its optional sound. When
	/// it finishes, it hides the sprite and schedules itself again with the same arguments, so the
	/// loop lasts as long as the scene.
	/// </summary>
	void PlayRandomAnimation(Sprite anim, int min, int max, string sound = null) {
		AddTimer(Randomizer.Int(min, max), (timer) => {
			if(sound != null) PlaySound(sound, false);
			anim.Show();
			anim.PlayAnimation(ChangeType.StartToEnd).onFinish = () => {
				anim.Hide(); PlayRandomAnimation(anim, min, max, sound);
			};
		});
	}

	/// <summary>
	/// Does the same for a CompositionSequence: it waits a random delay, shows and plays the
	/// sequence with its optional sound, and hides it in onFinish.
	/// </summary>
	void PlayRandomAnimation(CompositionSequence anim, int min, int max, string sound = null) {
		AddTimer(Randomizer.Int(min, max), (timer) => {
			if(sound != null) PlaySound(sound, false);
			anim.Show();
			anim.Play();
			anim.onFinish = (CompositionSequence finish) => {
				anim.Hide();
				PlayRandomAnimation(m_animationBug, 5, 10, sound);
			};
		});
	}

	/// <summary>
	/// Zoom scenes change GameState flags, so the tutorial steps and the layer state are rebuilt
	/// when a zoom closes.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);

		AddTutorial ();
		ValidateLayers();
	}

	public override void OnBecameTop()
	{
		base.OnBecameTop();

		// The tutorial stays hidden until the robot has been sent into the panel, because its
		// steps start at 17 with that flight.
		if(!GameState.Has(GS_ROBOT_IN_PANEL) && !Tutorial2.isComplete) Tutorial2.instance.HideTutorial();
	}

	/// <summary>
	/// Check layers state. Enable or disable layer by current IG state.
	/// </summary>
	void ValidateLayers()
	{
		// When the grid is open and the robot is not yet in the panel, this is the first time: it
		// sets the panel flags, updates the journal, scrolls the view and plays the robot's flight
		// out of the manhole.
		if (GameState.Get (GS_GRID_OPEN, false))
		{

			if(!GameState.Has(GS_ROBOT_IN_PANEL)) {
				Profiles.current.journal.GoalsAdd("wiki/viki_03");
				Profiles.current.journal.AddPage ("Chapter_02/Story_02_03");
				GameState.Set(GS_ROBOT_IN_PANEL_GENERAL, true);
				GameState.Set(GS_ROBOT_IN_PANEL, true);
				RobotAssistant.SetState(RobotAssistant.State.Deactivation);
				

				PlaySound("04/robot_fly_to_panel", false);
				x = scrollLeftDistance;
				m_animationRobotFromManhole.ShowAndPlay();
				// When the flight ends, the robot becomes Deactive, the panel shows it, and step17
				// is completed through m_inputBlocker, the only object that step lists.
				m_animationRobotFromManhole.onFinish = (CompositionSequence finish) => {
					RobotAssistant.SetState(RobotAssistant.State.Deactive);
					if(IngamePanel.instance != null) IngamePanel.instance.ShowRobotAssistant();
					if(!Tutorial2.isComplete && step17 != null) {
						step17.OnElementAction(m_inputBlocker);
					}

					m_animationRobotFromManhole.Hide();
					RobotAssistant.ShowBackLightIfNeeded(this);
				};

			}
			
			m_layerManholeClose.Hide();
			m_zoneZoomManhole.Hide();
			m_layerManholeOpen.Show();
			// The button is clickable only while the spike is still up.
			if(!GameState.Get(S_SPIKE_HIDEN, false)) m_zoneButton.Show();
		}

		if(!GameState.Has(GS_ROBOT_IN_PANEL) && !Tutorial2.isComplete) Tutorial2.instance.HideTutorial();

		if (GameState.Has (GS_GRID_BROKEN)) 
		{
			m_layerDoor.Hide();
			m_layerGear.Hide();
		}

		if (GameState.Get (GS_BOX_OPEN, false))
		{
			m_layerBox.Show();
			
			if (GameState.Get (GS_PAPER_PICKED, false))
			{
				m_layerPaper.Hide();
				m_zoneZoomBox.Hide();
			}
			else
			{
				m_layerPaper.Show();
			}
		}
		
		if (GameState.Get (GS_SAW_PICKED, false)) 
		{
			m_layerSaw.Hide();
		}
		
		if (GameState.Get (GS_TASER_PICKED, false)) 
		{
			m_layerShocker.Hide();
		}
		
		// When SetIfNot returns true, a synthetic click on the door zone runs the robot door task.
		// Otherwise the door animation is rewound both ways to its end pose and the portal is
		// shown without playing anything.
		if (GameState.Has (GS_OPEN_DOOR)) 
		{
			m_layerDoor.Hide();
			m_zoneZoomGrid.Hide();
			m_zoneOpenDoor.ignoreMouse = false;
			Debug.Log("In game state");

			if(GameState.SetIfNot(GS_OPENING, true)) {
				Debug.Log("Left mouse click");
				m_zoneOpenDoor.LeftMouseClick(Vector2.zero);
			} else {
				m_animationDoorOpen.Rewind(false);
				m_animationDoorOpen.Rewind(true);
				m_portalCorridor.Show();
			}
		}

		// While the spike is up: on the first visit, the voltage loop starts and the opening
		// cutscene plays, followed by the wake-up movie and its tip. On later visits, only the
		// voltage loop and the spike are restored.
		if(!GameState.Has(S_SPIKE_HIDEN)) {
			if (!GameState.Has(GS_SPIKE_SHOWING)) {
				GameState.Set(GS_SPIKE_SHOWING, true);
				PlaySound(S_VOLTAGE, true);
				m_animationSpikeShow.Hide ();
				m_animationSpikeHided.Show();
				// This sets the key "movie_unlock_2", so the cutscene is unlocked when it first
				// plays.
				GameState.Set("movie_unlock_"+2, true);
				PlayMovie (M_CUTSCENE, MT_CUTSCENE, ST_CUTSCENE).onFinish = () => {
					// The inventory is hidden during the wake-up movie and shown again with the
					// tip once that movie finishes.
					GenericPanel<InventoryPanel>.Hide ();
					StopVoice (V_CUTSCENE);
					StopSound (S_CUTSCENE);
					PlaySound (S_WAKE_UP, false);
					PlayMovie (M_WAKE_UP, MT_WAKE_UP).onFinish = () => {
						ShowTip (TIP_WAKE_UP);
						GenericPanel<InventoryPanel>.Show ();
					};
				};
				// The cutscene's voice and sound start after PlayMovie has been called; the
				// onFinish above stops both.
				PlayVoice (V_CUTSCENE);
				PlaySound (S_CUTSCENE, false);
			} else {
				PlaySound(S_VOLTAGE, true);
				m_animationSpikeHided.Show ();
			}
		}

		if (GameState.Has (GS_VACUUM_CLEANER_PLACED)) 
		{
			m_layerCleaner.Show();
		}
		
		// Once the robot is in the panel, the button gets the PunishIn cursor and the follow-up
		// tip is shown once. The switcher tip appears only after the robot has been applied to the
		// button.
		if (GameState.Has (GS_ROBOT_IN_PANEL_GENERAL)) 
		{
			RobotAssistant.ShowBackLightIfNeeded(this);
			m_zoneButton.cursor = Cursor.Type.PunishIn;

			if(!GameState.Has(GS_TIP_SHOWED)) {
				GameState.Set(GS_TIP_SHOWED, true);
				ShowTip(TIP_AFTER_ROBOT_OPEN_GRID);
			}

			if(!GameState.Has(GS_ROBOT_ALREDY_BEEN_APPLYED)) m_zoneTipSwitcher.Hide();
			else m_zoneTipSwitcher.Show();

			// Clicking the button while the robot is Active shows one of the two switcher tips at
			// random.
			m_zoneButton.onMouseClick += (MouseResponder click) => {
				if(RobotAssistant.state == RobotAssistant.State.Active) {
					ShowTip(Randomizer.Bool() ? TIP_SWITHER : TIP_SWICHER_2);
				}
			};
		}

		// On narrow screens during tutorial steps 17–21, the view is scrolled left so the step
		// arrows and targets are in view.
		if(!App.widescreen && Tutorial2.currentStep > 16 && Tutorial2.currentStep < 22 && GameState.Has(GS_ROBOT_IN_PANEL_GENERAL)) {
			x = scrollLeftDistance;
		}
	}

	/// <summary>
	/// While the robot sits in the panel and the spike is still up, the global hint points at the
	/// lever button; otherwise the base choice is used.
	/// </summary>
	public override Vector2? GlobalHintCandidate()
	{
		if(GameState.Has(GS_ROBOT_IN_PANEL_GENERAL) && !GameState.Has(S_SPIKE_HIDEN)) {
			return m_zoneButton.globalPos;
		}

		return base.GlobalHintCandidate();
	}

	/// <summary>
	/// Builds tutorial steps 17–21, registers them with Tutorial2 and starts it. It then fixes up
	/// progress resumed from a save so that a step is not left half done.
	/// </summary>
	void AddTutorial()
	{
		if(Tutorial2.isComplete || IngamePanel.instance == null) return;
		if(!App.widescreen && Tutorial2.currentStep > 16 && Tutorial2.currentStep < 22 && GameState.Has(GS_ROBOT_IN_PANEL_GENERAL)) {
			x = scrollLeftDistance;
		}

		tutorial2 = Tutorial2.instance;
		// These panel and inventory buttons stay usable while the tutorial is running.
		tutorial2.availablesResponders.Add (IngamePanel.instance.menuButton);
		tutorial2.availablesResponders.Add (GenericPanel<InventoryPanel>.instance.btnInventoryLocked);
		tutorial2.availablesResponders.Add (GenericPanel<InventoryPanel>.instance.btnInventoryUnlocked);

		{
			step17 = new Tutorial2Step() {
				text = "15_robot",
				actionText = "15_robot_action",
				position = new Vector2(App.widescreen ? 879 : 1079, 310),
				scene = this,
				availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>() {
					new Tutorial2Step.TutorialActionObject() {alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None, element = m_inputBlocker},
				}
			};
		}

		// Steps 18 and 20 are both advanced by clicking the "jimmy" child of the panel's
		// robot-enable animation.
		GameElement activator = IngamePanel.instance.m_animationRobotEnable.GetChild("jimmy", false).GetComponent<GameElement>();
		Tutorial2Step step18 = new Tutorial2Step() {
			text = "15_robot",
			actionText = "15_robot_action",
			position = new Vector2(App.widescreen ? 879 : 1079, 310),
			scene = this,
			arrows = new System.Collections.Generic.List<Vector2>() {
				App.widescreen ? new Vector2(192, 212) : new Vector2(350, 130)
			},
			availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>() {
				new Tutorial2Step.TutorialActionObject() {alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None, element = activator},
			}
		};
		activator.onMouseClick += step18.OnElementAction;


		Tutorial2Step step19 = new Tutorial2Step() {
			text = "16_robot_hide",
			actionText = "16_robot_hide_action",
			position = new Vector2(App.widescreen ? 879 : 1079, 310),
			scene = this,
			arrows = new System.Collections.Generic.List<Vector2>() {
				App.widescreen ? new Vector2(192, 212) : new Vector2(350, 130)
			},
			availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>() {
				new Tutorial2Step.TutorialActionObject() {alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None, element = IngamePanel.instance.m_animationRobotActive.GetChild("jimmy", false).GetComponent<GameElement>()},
			}
		};
		// Step 19 listens to the "jimmy" child of the active-robot animation instead.
		IngamePanel.instance.m_animationRobotActive.GetChild("jimmy", false).GetComponent<GameElement>().onMouseClick += step19.OnElementAction;

		// Step 20 tracks three objects. The activator and the button report through their click
		// handlers, and the spike animation reports from the robot's end-of-flight callback.
		step20 = new Tutorial2Step() {
			text = "17_robot_fly",
			actionText = "17_robot_fly_action",
			position = new Vector2(App.widescreen ? 879 : 1079, 310),
			scene = this,
			arrows = new System.Collections.Generic.List<Vector2>() {
				App.widescreen ? new Vector2(192, 212) : new Vector2(350, 130),
				App.widescreen ? new Vector2(636, 728) : new Vector2(940, 600)
			},
			availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>() {
				new Tutorial2Step.TutorialActionObject() {alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None, element = activator},
                new Tutorial2Step.TutorialActionObject() {alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None, element = m_zoneButton},
                new Tutorial2Step.TutorialActionObject() {alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None, element = m_animationSpikeHided},
            }
		};
		activator.onMouseClick += step20.OnElementAction;
		m_zoneButton.onMouseClick += step20.OnElementAction;

		Tutorial2Step step21 = new Tutorial2Step() {
			text = "18_robot_about",
			actionText = "18_robot_about_action",
			position = new Vector2(App.widescreen ? 879 : 1079, 310),
			scene = this,
			availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>() {
				new Tutorial2Step.TutorialActionObject() {alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None, element = m_inputBlocker},
			}
		};
		// During step 21, m_inputBlocker is shown, so any click on it ends the step, and it is
		// hidden again when the step finishes.
		m_inputBlocker.onMouseClick += step21.OnElementAction;
		step21.onStart += (step) => {
			m_inputBlocker.Show(); 
		};
		step21.onFinish += (step) => {
			m_inputBlocker.Hide();
		};

		tutorial2.RegisterTutorialStep(17, step17);
		tutorial2.RegisterTutorialStep(18, step18);
		tutorial2.RegisterTutorialStep(19, step19);
		tutorial2.RegisterTutorialStep(20, step20);
		tutorial2.RegisterTutorialStep(21, step21);
		tutorial2.Start(this, false);
		// A save stopped at step 19 is sent back to 18.
		if(Tutorial2.currentStep == 19) Tutorial2.instance.RevertStep(18);
		// At step 20 with the activator used: if the button was also used and the spike is down,
		// the step is completed through the spike object; otherwise the step is reverted to start
		// over.
		if(Tutorial2.currentStep == 20 && step20.GetTutorialObject(activator).alredyUsed) {
			if(step20.GetTutorialObject(m_zoneButton).alredyUsed && GameState.Has(S_SPIKE_HIDEN)) 
				step20.OnElementAction(m_animationSpikeHided);
			else Tutorial2.instance.RevertStep(20);
		}
	}
}
