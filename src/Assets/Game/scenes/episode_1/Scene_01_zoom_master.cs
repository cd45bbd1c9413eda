/*
 * Runs a close-up scene where three inventory tools are applied in turn to one character: the
 * oiler, then the robot, then the glasses. Each tool handler hides its own zone, moves the shown
 * dreamscope region on to the next step, and then plays a voiced dialog movie or loads another
 * level. Awake creates the zoom, back and minigame links and hides everything that later steps
 * reveal. Start wires the click handlers and tool tasks, then calls ValidateLayers, which rebuilds
 * layer and zone visibility from GameState flags and held tools and runs again whenever a zoom
 * closes. A two-step tutorial is registered only while the tutorial is incomplete.
 */
using System.Collections.Generic;

using UnityEngine;

public class Scene_01_zoom_master : QuestScene
{
	//  GAME STATES  -----------------------------------------------------------
	private const string GS_MG_BIRDS_COMPLETE       = "01_mg_birds_complete";
	private const string GS_MUSIC_BOX_FOUND         = "music_box_found";
	private const string GS_MASTER_DIALOG_IN_ROOM   = "01_master_dialog_in_room";
	private const string GS_ROBOT_APPLAYED          = "01_robot_appied";
	private const string GS_TAKE_PATIFON            = "01_take_patifon";
	private const string GS_TALK_DONE               = "01_talk_done";
	private const string GS_MASTER_IN_ROOM          = "01_master_in_room";
	private const string GS_KETTLE_PICKED           = "01_kettle_picked";
	private const string GS_VISITED                 = "01_master_visited";
	private const string GS_BIRDS_PLACED            = "01_bird_solved";
	private const string GS_PUZZLE_FOUND            = "03_puzzle_found";

	//  SOUNDS  ----------------------------------------------------------------
	private const string S_IDLE 					= "music/robots_castle_1";

	//  MOVIES  ----------------------------------------------------------------
	private const string M_ABOUT_OILER              = "01_davinchino_dialog_about_oiler";
	/// <summary>
	/// Each M_/MT_/MV_ triple is passed together to CreateMasterDialog as movie name, display time
	/// for PlayMovie, and voice clip.
	/// </summary>
	private const float  MT_ABOUT_OILER             = 12;
	private const string MV_ABOUT_OILER             = "01/01_davinchino_dialog_about_oiler_voice";

	private const string M_CLICK_APPLY_ROBOT_1      = "01_click_apply_robot1";
	private const float  MT_CLICK_APPLY_ROBOT_1     = 5;
	private const string MV_CLICK_APPLY_ROBOT_1     = "01/01_click_apply_robot1_voice";

	private const string M_APPLY_ROBOT              = "01_apply_robot";
	private const float  MT_APPLY_ROBOT             = 25;
	private const string MV_APPLY_ROBOT             = "01/01_apply_robot_voice";

	private const string M_APPLY_ROBOT_2            = "01_click_apply_robot2";
	private const float  MT_APPLY_ROBOT_2           = 4;
	private const string MV_APPLY_ROBOT_2           = "01/01_click_apply_robot2_voice";

	// DREAMSCOPES -------------------------------------------------------------
	private const string D_APPLY_ROBOT_2            = "01_click_apply_robot2";
	private const string D_APPLY_ROBOT_4            = "01_click_apply_robot4";
	private const string D_APPLY_ROBOT_5            = "01_click_apply_robot5";
	private const string D_ABOUT_PATIFON            = "01_about_patifon";

	//  TOOLS  -----------------------------------------------------------------
	private const string T_OILER                    = "01_oiler";
	private const string T_ROBOT                    = "03_robot";
	private const string T_PART_OF_PUZZLE           = "03_part_of_puzzle";
	private const string T_GLASSES                  = "01_glasses";
	private const string T_ARROW_COMPASS            = "08_arrow_compass";

	// ROOMS    ----------------------------------------------------------------
	private const string LVL_Z_TABLE                = "01_zoom_table";
	private const string LVL_1_ROOM                 = "01_room";
	private const string LVL_4_PRISON               = "04_prison";
	private const string LVL_MG_BIRDS               = "01_mg_birds";

	// ACTIVE ZONES -----------------------------------------------------------
	[SerializeField] private ActiveZone m_zoneApplyOiler;
	[SerializeField] private ActiveZone m_zoneApplyRobot;
	[SerializeField] private ActiveZone m_zoneApplyGlasses;
	[SerializeField] private ActiveZone m_zonePortalBack;
	[SerializeField] private ActiveZone m_zonePortalMgBirds;
	[SerializeField] private ActiveZone m_zoomTable;
	[SerializeField] private ActiveZone m_zoneTipHandy;

	// DREAMSCOPES   ----------------------------------------------------------
	[SerializeField] private DreamscopeRegion m_regionGlasses;
	[SerializeField] private DreamscopeRegion m_regionRobot;
	[SerializeField] private DreamscopeRegion m_regionOiler;

	//  ANIMATIONS  ------------------------------------------------------------
	[SerializeField] private Sprite m_animationSmallCrack;
	[SerializeField] private Sprite m_animationMasterWithRobot;
	[SerializeField] private Sprite m_animationMaster;

	//  LAYERS  ----------------------------------------------------------------
	[SerializeField] private Sprite m_layerKettle;
	[SerializeField] private Sprite m_layerBirds;
	[SerializeField] private Sprite m_layerArrow;

	// TUTORIAL
	private Tutorial2Step step1;
	private Tutorial2Step step2;

	//  INIT  ------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		// Same level the back portal leads to.
		m_returnLocationID = LVL_1_ROOM;

		CreateZoomLink(m_zoomTable, LVL_Z_TABLE);
		CreateLevelLink(m_zonePortalBack, LVL_1_ROOM, Cursor.Type.MoveDown);

		// Once the birds minigame is complete, the portal zone gets no link at all.
		if (!GameState.Has(GS_MG_BIRDS_COMPLETE))
			CreateMGLink(m_zonePortalMgBirds, LVL_MG_BIRDS, Cursor.Type.Zoom);
		
		// Everything hidden here is revealed later by click handlers, tool tasks, ValidateLayers
		// or the random crack loop.
		m_animationSmallCrack.Hide();
		m_animationMasterWithRobot.Hide();
		m_zoneApplyRobot.Hide();
		m_zoneApplyGlasses.Hide();
		m_layerBirds.Hide();
		m_regionGlasses.Hide();
		m_regionRobot.Hide();
		m_regionOiler.Hide();
	}

	//  START  -----------------------------------------------------------------
	public override void Start()
	{
		base.Start();

		Profiles.current.journal.GoalsAdd("wiki/viki_01");

		ShowTipOnClick(m_zoneTipHandy, new[] {"01_music_box_1", "01_music_box_2"});

		// AddTutorial subscribes step1 to m_zoneApplyOiler before OnMasterClick is subscribed on
		// the next line.
		AddTutorial();

		m_zoneApplyOiler.onMouseClick += OnMasterClick;

		AudioSystem.PlayInternoise("01/internoise");

		// On a later visit after the talk, the oiler region is restored, because OnMasterClick
		// will not run again to show it.
		if (GameState.Has(GS_TALK_DONE))
			m_regionOiler.Show();

		// With no tool selected, a click only plays a hint dialog, and the null onFinish means
		// nothing follows it.
		m_zoneApplyRobot.onMouseClick += responder => {
			if (InventoryPanel.instance.activeTool == null)
				CreateMasterDialog(M_CLICK_APPLY_ROBOT_1, "01_click_apply_robot1.srt", MV_CLICK_APPLY_ROBOT_1, MT_CLICK_APPLY_ROBOT_1, null);
		};

		PlayRandomAnimation(m_animationSmallCrack);

		// The zone is hidden while its dialog plays so it can't be clicked again, and onFinish
		// shows it again.
		m_zoneApplyGlasses.onMouseClick += a => {
			if (InventoryPanel.instance.activeTool == null)
			{
				m_zoneApplyGlasses.Hide();

				CreateMasterDialog(M_APPLY_ROBOT_2, "01_click_apply_robot2.srt", MV_APPLY_ROBOT_2, MT_APPLY_ROBOT_2, () => {
						m_zoneApplyGlasses.Show();
					});
			}
		};

		// When task.complete is false, the handler adds a journal page, sets
		// GS_MASTER_DIALOG_IN_ROOM and loads the room level. Otherwise the robot zone is revealed
		// here.
		AddApplyToolTask(T_OILER, m_zoneApplyOiler, task => {
			m_zoneApplyOiler.Hide();
			m_regionRobot.Show();
			m_regionOiler.Hide();

			if (!task.complete)
			{
                Profiles.current.journal.AddPage("Chapter_01/Story_01_04");

                GameState.Set(GS_MASTER_DIALOG_IN_ROOM, true);

				App.LoadLevel(LVL_1_ROOM);
			}
			else
				m_zoneApplyRobot.Show();
		});

		// The region handoff and the animation swap run in both branches. The journal pages,
		// dialog, puzzle piece and GS_ROBOT_APPLAYED run only when task.complete is false.
		AddApplyToolTask(T_ROBOT, m_zoneApplyRobot, task => {
			m_zoneApplyRobot.Hide();
			m_zoneApplyGlasses.Show();

			m_regionRobot.Hide();
			m_regionGlasses.Show();

			if (!task.complete)
			{
                Profiles.current.journal.AddPage("Chapter_01/Story_01_07");
                Profiles.current.journal.AddPage("Chapter_01/Story_01_08");

				CreateMasterDialog(M_APPLY_ROBOT, "01_apply_robot.srt", MV_APPLY_ROBOT, MT_APPLY_ROBOT, () =>  {
						// After the dialog the robot zone reappears, and 0.5 later one puzzle
						// piece is granted: the existing tool's piecesFound is incremented, or a
						// new tool is added and incremented.
						m_zoneApplyRobot.Show();

						AddTimer(0.5f, timer =>  {
								var part = Tools.Have(T_PART_OF_PUZZLE) ? Tools.Get(T_PART_OF_PUZZLE) : Tools.Add(T_PART_OF_PUZZLE);
								part.piecesFound++;

								ToolFoundScreen.Show(part, null);

								InventoryPanel.Reload(true);
							});
					});

				// Set as soon as the movie starts, before its onFinish runs.
				GameState.Set(GS_ROBOT_APPLAYED, true);
			}

			m_animationMaster.Hide();
			m_animationMasterWithRobot.Show();
		});

		// The prison level loads whatever task.complete is.
		AddApplyToolTask(T_GLASSES, m_zoneApplyGlasses, task => {
			m_zoneApplyGlasses.Hide();
			m_regionGlasses.Hide();

			App.LoadLevel(LVL_4_PRISON);
		});

		// Runs last, so its GameState checks override visibility set earlier in Start, for example
		// hiding all apply zones when GS_MASTER_IN_ROOM is set.
		ValidateLayers();
	}

	/// <summary>
	/// Acts only when no tool is active. It shows the oiler region, records a journal page and
	/// hides the zone for the dialog. When the dialog ends it shows the zone again and sends
	/// "01_dialog_end" to tutorial step1, matching that step's second action object.
	/// </summary>
	private void OnMasterClick(MouseResponder m)
	{
		if (InventoryPanel.instance.activeTool == null)
		{
			m_regionOiler.Show();

            Profiles.current.journal.AddPage("Chapter_01/Story_01_03");

			m_zoneApplyOiler.Hide();

			CreateMasterDialog(M_ABOUT_OILER, "01_davinchino_dialog_about_oiler.srt", MV_ABOUT_OILER, MT_ABOUT_OILER, () => {
				m_zoneApplyOiler.Show();

				if (this.step1 != null && !Tutorial2.isComplete)
				{
					this.step1.OnElementAction("01_dialog_end");
				}
			});

			// Set immediately, not on dialog end, so Start shows the oiler region on the next
			// visit even if the scene was left mid-dialog.
			GameState.Set(GS_TALK_DONE, true);
		}
	}

	/// <summary>
	/// The delay comes from Randomizer.Int(5, 10). The sprite is shown only while it plays, then
	/// hidden. The loop reschedules itself from onFinish instead of recursing on the stack, so it
	/// repeats for as long as this scene's timers fire.
	/// </summary>
	private void PlayRandomAnimation(Sprite anim)
	{
		AddTimer(Randomizer.Int(5, 10), t => {
				anim.Show();

				anim.PlayAnimation(ChangeType.StartToEnd).onFinish = () => {
					anim.Hide();
					PlayRandomAnimation(anim);
				};
			});
	}

	/// <summary>
	/// The table zoom can take the kettle or the arrow, so layers are checked again when it closes.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);

		ValidateLayers();
	}

	void ValidateLayers()
	{
		if (Tools.Have(T_ARROW_COMPASS))
			m_layerArrow.Hide();

		if (GameState.Has(GS_BIRDS_PLACED))
			m_layerBirds.Show();

		// Marks the scene as visited on the first validation.
		if (!GameState.Has(GS_VISITED))
			GameState.Set(GS_VISITED, true);

		// When the master has moved to the room, all apply zones and both master animations are
		// hidden, whatever Start showed.
		if (GameState.Has(GS_MASTER_IN_ROOM))
		{
			m_zoneApplyOiler.Hide();
			m_zoneApplyRobot.Hide();
			m_zoneApplyGlasses.Hide();

			m_animationMaster.Hide();
			m_animationMasterWithRobot.Hide();
		}

		if (GameState.Has(GS_KETTLE_PICKED))
			m_layerKettle.Hide();

		// маленькая деталька получаeтся
		var part = Tools.Get(T_PART_OF_PUZZLE);

		// A piece is granted only after the robot was used, in two cases: GS_PUZZLE_FOUND is set
		// and exactly one piece is held, or neither the flag nor the tool exists. For example,
		// with the flag set and piecesFound == 1, the timer raises it to 2, and a later validation
		// then fails both tests.
		if (Tools.AlreadyBeenUsed(T_ROBOT))
		{
			if ((GameState.Has(GS_PUZZLE_FOUND) && part != null && part.piecesFound == 1) ||
				(!GameState.Has(GS_PUZZLE_FOUND) && part == null))
			{
				AddTimer(0.5f, timer => {
						var p = Tools.Have(T_PART_OF_PUZZLE) ? Tools.Get(T_PART_OF_PUZZLE) : Tools.Add(T_PART_OF_PUZZLE);
						p.piecesFound++;

						ToolFoundScreen.Show(p, null);
						InventoryPanel.Reload(true);
					});
			}
		}
	}

	/// <summary>
	/// onFinish may be null. It runs before StopVoice, so the voice is stopped after the caller's
	/// follow-up code.
	/// </summary>
	private void CreateMasterDialog(string movieName, string subtitles, string voice, float displayTime, System.Action onFinish)
	{
		PlayVoice(voice);

		var m = PlayMovie(movieName, displayTime, subtitles);

		m.onFinish += () => {
			if (onFinish != null)
				onFinish();

			StopVoice(voice);
		};
	}

	private void AddTutorial()
	{
		// Without an in-game panel, or once the tutorial is complete, no steps are created.
		if (IngamePanel.instance == null || Tutorial2.isComplete)
			return;

		var tutorial = Tutorial2.instance;
		tutorial.availablesResponders.Add(IngamePanel.instance.menuButton);
		tutorial.availablesResponders.Add(InventoryPanel.instance.btnInventoryLocked);
		tutorial.availablesResponders.Add(InventoryPanel.instance.btnInventoryUnlocked);

		this.step1 = new Tutorial2Step
		{
			actionText = "02_dialog_action",
			text = "02_dialog",
			position = new Vector2(App.widescreen ? 518 : 562, 805),
			scene = this,
			arrows = new List<Vector2>
			{
				new Vector2(1249, 244+372),
			},
			availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>
			{
				new Tutorial2Step.TutorialActionObject(){
					alredyUsed = false,
					element = this.m_zoneApplyOiler,
					displayAction = Tutorial2Step.DisplayAction.Hide,
					stepAction = Tutorial2Step.StepAction.AcivateAllResponders,
				},
				new Tutorial2Step.TutorialActionObject(){
					alredyUsed = false,
					displayAction = Tutorial2Step.DisplayAction.None,
					stepAction = Tutorial2Step.StepAction.None,
					elementName = "01_dialog_end"
				}
			},
		};
		// Every click on the oiler zone is reported to step1, in addition to OnMasterClick.
		this.m_zoneApplyOiler.onMouseClick += this.step1.OnElementAction;

		// Step2 completes on whichever comes first: the back portal, the panel's return button, or
		// the "01_on_leave_tutorial" event that OnLeave sends.
		this.step2 = new Tutorial2Step
		{
			actionText = "03_portal_back_action",
			text = "03_portal_back",
			position = new Vector2(845, 673),
			scene = this,
			arrows = new List<Vector2>
			{
				App.widescreen ? new Vector2(1600+400, 100+0) : new Vector2(1600, 100+50),
				new Vector2(945, 100+24),
			},
			availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>
			{
				new Tutorial2Step.TutorialActionObject(){
					alredyUsed = false,
					displayAction = Tutorial2Step.DisplayAction.None,
					stepAction = Tutorial2Step.StepAction.Complete,
					element = this.m_zonePortalBack,
				},
				new Tutorial2Step.TutorialActionObject(){
					alredyUsed = false,
					displayAction = Tutorial2Step.DisplayAction.None,
					stepAction = Tutorial2Step.StepAction.Complete,
					element = IngamePanel.instance.returnButton,
				},
				new Tutorial2Step.TutorialActionObject(){
					alredyUsed = false,
					displayAction = Tutorial2Step.DisplayAction.None,
					stepAction = Tutorial2Step.StepAction.Complete,
					elementName = "01_on_leave_tutorial",
				}
			},
		};
		this.m_zonePortalBack.onMouseClick += this.step2.OnElementAction;
		IngamePanel.instance.returnButton.onMouseClick += this.step2.OnElementAction;

		tutorial.RegisterTutorialStep(1, this.step1);
		tutorial.RegisterTutorialStep(2, this.step2);

		// If the tutorial is already at step 1 after starting, RevertStep(1) is called on it.
		tutorial.Start(this, true);

		if (Tutorial2.currentStep == 1)
		{
			Tutorial2.instance.RevertStep(1);
		}
	}

	public override void OnBecameTop()
	{
		base.OnBecameTop();

		// A child named after the oiler movie means that dialog is still on screen, so the
		// tutorial overlay is hidden.
		if (transform.FindChild(M_ABOUT_OILER) != null)
		{
			Tutorial2.instance.HideTutorial();
		}
	}

	public override void OnLeave()
	{
		// Sends the leave event to step2 before base.OnLeave runs.
		if (!Tutorial2.isComplete && this.step2 != null)
		{
			this.step2.OnElementAction("01_on_leave_tutorial");
		}

		base.OnLeave();
	}
}
