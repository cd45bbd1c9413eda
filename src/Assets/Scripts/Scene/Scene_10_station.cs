/*
 * Runs the station location. Awake hides every optional layer and zone and registers eight
 * LevelState objects on a static StateMachine. Start connects clicks and tool use to state
 * activations. ValidateLayers rebuilds the picture from GameState flags on start and after each
 * zoom closes. StateMachine stores each state's active flag in GameState under the scene name, so
 * progress survives reloads. OnEnter plays the first-time effects, while OnStart restores the
 * finished look without replaying them. Other scenes can queue a state with ActiveteRemote, and it
 * is entered the next time Start runs here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Math = System.Math;

public class Scene_10_station : QuestScene {

	#region Key

	private const string GS_COVER_OPEN = "10_cover_open";
	private const string GS_MG_PUNCH_COMPLETE = "10_mg_punch_done";
	private const string GS_MAGNET_PICKED = "10_magnet_picked";
	private const string GS_CRANE_PICKED = "10_crane_picked";
	private const string GS_MG_SNAKE_COMPLETE = "10_mg_snake";
	private const string GS_VISITED = "10_visited";
	private const string GS_HATCH_OPEN = "10_hatch_open";
	private const string GS_ROBOT_RUN = "10_robot_run";
	private const string GS_BONE_PICKED = "10_bone_picked";
	private const string GS_ELECTRO_PANEL_ON = "10_zoom_electrical_panel_on";
	/// <summary>
	/// Same string as GS_POINT_OPENED in the electrical panel zoom. That is how opening the cover
	/// there shows m_layerCorkOpen here.
	/// </summary>
	private const string GS_POINT_OPEN = "10_zoom_electrical_power_point_opened";
	private const string GS_FUSE_DONE = "10_fuse_done";
	private const string GS_DOOR_OPEN = "10_door_open";
	private const string GS_DOOR_LEFT_OPEN = "10_door_left_open";
	private const string GS_MG_SNAKE_WIN = "10_mg_snake_win";

	#endregion

	#region Level

	private const string LVL_Z_ELECTRICAL_PANEL = "10_zoom_electrical_panel";
	private const string LVL_Z_FUSE = "10_zoom_fuse";
	private const string LVL_Z_ROUND_GRID = "10_zoom_round_grid";
	private const string LVL_CORRIDOR = "05_corridor";
	private const string LVL_TRAM = "11_tram";
	private const string LVL_Z_PUNCH = "10_zoom_punch";
	private const string LVL_MG_SNAKE = "10_mg_snake";
	private const string LVL_Z_WALL = "10_zoom_wall";

	#endregion

	#region Movies

	private const string M_BEGIN_MOVIE = "10_comandor";
	private const string M_BONE = "10_bone";
	private const float MT_BEGIN_MOVIE = 7f;
	private const float MT_BONE = 8f;

	#endregion

	#region Toolkeys

	private const string T_IRON_BONE = "10_iron_bone";
	private const string T_LADDER = "11_ladder";

	#endregion

	private const float TIME_TRAM_UP_ANIMATION = 1.5f;

	private const string SCENE_NAME = "10_station";

	#region Sounds

	private const string S_IDLE = "10/10_idle";
	private const string S_BROKEN_LEVER = "10/broken_lever";
	private const string S_LEVER_UP = "10/lever_up";
	private const string S_TRAM_UP = "10/tram_up";
	private const string S_COMMANDOR = "10/comandor_10";
	private const string S_OPEN_TRAM_DOOR = "10/open_tram_door";

	#endregion

	#region Tips

	private const string TIP_AFTER_MOVIE = "10_afte_movie";
	private const string TIP_BROKEN_LEVER = "10_broken_lever";
	private const string TIP_APPLY_LADDER = "10_apply_ladder";

	#endregion

	#region Scene objects

	[SerializeField]
	private ActiveZone m_portalBack;
	[SerializeField]
	private ActiveZone m_portalLevel11;

	[SerializeField]
	private ActiveZone m_zoneLever;
	[SerializeField]
	private ActiveZone m_zoneMgSnake;
	[SerializeField]
	private ActiveZone m_zoneZoomElectricalPanel;
	[SerializeField]
	private ActiveZone m_zoneZoomFuse;

	[SerializeField]
	private ActiveZone m_zoneZoomRoundGrid;

	[SerializeField]
	private ActiveZone m_zoneLeverWork;
	[SerializeField]
	private ActiveZone m_zonePickedBone;
	[SerializeField]
	private ActiveZone m_zoneApplyLadder;
	[SerializeField]
	private ActiveZone m_zoneRobot;

	[SerializeField]
	private ActiveZone m_zoneZoomPunch;
	[SerializeField]
	private ActiveZone m_zoneZoomWall;

	[SerializeField]
	private Sprite m_leverB2;

	[SerializeField]
	private Sprite m_layerHatchOpen;
	[SerializeField]
	private Sprite m_layerHatchClose;
	[SerializeField]
	private Sprite m_layerCorkOpen;
	[SerializeField]
	private Sprite m_layerHose;
	[SerializeField]
	private Sprite m_layerBone;
	[SerializeField]
	private Sprite m_layeDoorOpen;
	[SerializeField]
	private Sprite m_layerDoorLeft;
	[SerializeField]
	private Sprite m_layerPatchOpen;
	[SerializeField]
	private Sprite m_layerPatchClose;
	[SerializeField]
	private Sprite m_layerMagnet;
	[SerializeField]
	private Sprite m_layerCrane;
	[SerializeField]
	private Sprite m_layerCover;
	[SerializeField]
	private Sprite m_layerMechanism;

	[SerializeField]
	private CompositionSequence m_animationLever;
	[SerializeField]
	private CompositionSequence m_animationTramUp;
	[SerializeField]
	private CompositionSequence m_animationBrokenTram;
	[SerializeField]
	private CompositionSequence m_animationHoseLie;
	[SerializeField]
	private CompositionSequence m_animationDoorOpening;
	[SerializeField]
	private CompositionSequence m_animationSmoke1;
	[SerializeField]
	private CompositionSequence m_animationSmoke2;
	[SerializeField]
	private CompositionSequence m_animationSmoke3;
	[SerializeField]
	private CompositionSequence m_animationDoorLeft;
	[SerializeField]
	private CompositionSequence m_animationLadder;
	[SerializeField]
	private CompositionSequence m_animationTramIdle2;
	[SerializeField]
	private CompositionSequence m_animationRobotTo;
	[SerializeField]
	private CompositionSequence m_animationRobotFrom;
	#endregion

	/// <summary>
	/// Static, so it outlives each scene instance. Awake re-points it with SetScene, and AddState
	/// ignores a state type that is already registered, so reloading the scene adds no duplicates.
	/// </summary>
	public static readonly StateMachine stateMachine = new StateMachine(SCENE_NAME);

	public override void Awake() {
		base.Awake();

		m_returnLocationID = LVL_CORRIDOR;

		CreateZoomLink(m_zoneZoomElectricalPanel, LVL_Z_ELECTRICAL_PANEL);
		CreateZoomLink(m_zoneZoomFuse, LVL_Z_FUSE);
		CreateZoomLink(m_zoneZoomRoundGrid, LVL_Z_ROUND_GRID);
		CreateZoomLink(m_zoneZoomPunch, LVL_Z_PUNCH);
		CreateZoomLink(m_zoneZoomWall, LVL_Z_WALL);
		CreateMGLink(m_zoneMgSnake, LVL_MG_SNAKE, Cursor.Type.Zoom);
		CreateLevelLink(m_portalBack, LVL_CORRIDOR, Cursor.Type.MoveDown);
		CreateLevelLink(m_portalLevel11, LVL_TRAM, Cursor.Type.MoveUp);
		m_portalLevel11.cursor = Cursor.Type.MoveUp;

		// Baseline: every optional layer, zone and animation starts hidden or stopped.
		// ValidateLayers and the OnStart or General of each active state then reveal what progress
		// allows.
		m_animationLever.Stop();

		m_animationTramUp.StopAndHide();

		m_animationHoseLie.Stop();

		m_animationBrokenTram.StopAndHide();
		m_layerCorkOpen.Hide();
		m_layerHose.Hide();
		m_zoneLeverWork.Hide();
		m_zoneZoomElectricalPanel.Hide();
		m_portalLevel11.Hide();
		m_zoneZoomRoundGrid.Hide();
		m_zonePickedBone.Hide();
		m_layerBone.Hide();
		m_layeDoorOpen.Hide();
		m_animationDoorOpening.StopAndHide();
		m_animationSmoke1.StopAndHide();
		m_animationSmoke2.StopAndHide();
		m_animationSmoke3.StopAndHide();
		m_animationDoorLeft.StopAndHide();
		m_animationLadder.StopAndHide();
		m_animationRobotTo.StopAndHide();
		m_animationRobotFrom.StopAndHide();
		m_layerPatchOpen.Hide();
		m_zoneMgSnake.Hide();
		m_zoneZoomWall.Hide();
		m_layerMechanism.Hide();
		m_zoneRobot.Hide();

		// Priorities set the order in which Start restores and scans states: visit 0, ladder 1,
		// lever 2, robot 3, lever work 4, snake 5, panel 6, fuse 7. So the panel is handled before
		// its child, the fuse.
		stateMachine.SetScene(this);
		stateMachine.AddState(new StateLadder(), "state_ladder", 1);
		stateMachine.AddState(new StateLever(), "state_lever", 2);
		stateMachine.AddState(new StateLeverWork(), "state_lever_work", 4);
		stateMachine.AddState(new StateRobot(), "state_robot", 3);
		stateMachine.AddState(new StateVisit(), "state_visit", 0);
		stateMachine.AddState(new StateElectricPanel(), "state_electrical_panel", 6);
		stateMachine.AddState(new StateFuse(), "state_fuse", 7);
		stateMachine.AddState(new StateMGSnake(), "state_mg_snake", 5);
	}

	public override void Start() {
		base.Start();

		AudioSystem.PlayInternoise(S_IDLE);
		AudioSystem.StopMusic();

		// Each smoke puff loops for the scene's lifetime, with a fresh random 3 to 8 second pause
		// between plays.
		PlayAnimationRandom(m_animationSmoke1, 3f, 8f);
		PlayAnimationRandom(m_animationSmoke2, 3f, 8f);
		PlayAnimationRandom(m_animationSmoke3, 3f, 8f);

		#region Содержимое тулкитов
		// Applying the ladder always hides its zone, but the state is entered only when the task
		// was not already complete. The tip key is picked at random between two values each time
		// Start runs.
		AddApplyToolTask(T_LADDER, m_zoneApplyLadder, (Task task) => {
			m_zoneApplyLadder.Hide();
			if (!task.complete) {
				stateMachine.ActivateState("state_ladder");
			}
		}, Randomizer.Bool() ? TIP_APPLY_LADDER : "10_need_ladder");
		AddTriggerTask(m_zoneLever, (Task task) => {
			if (!task.complete) {
				stateMachine.ActivateState("state_lever");
			}
		}, Cursor.Type.HandAnimated);
		#endregion

		AddTriggerTask(m_zoneLeverWork, (Task task) => {
			if (!task.complete) {
				stateMachine.ActivateState("state_lever_work");
			}
		}, Cursor.Type.HandAnimated);

		// Records GS_BONE_PICKED, which StateRobot checks so the bone is not shown again.
		AddFindToolTask(T_IRON_BONE, m_layerBone.gameObject, m_zonePickedBone, (Task task) => {
			if (!task.complete) {
				GameState.Set(GS_BONE_PICKED, true);
			}
		});

		#region РОБОТ

		// The two trailing actions wrap the robot's trip. The first blocks input and pushes
		// m_leverB2 to z -7300 during the flight. The second shows the tip, unblocks input and
		// returns the sprite to z -500.
		AddRobotTriggerTask(m_zoneRobot, (Task task) => {
			m_zoneZoomRoundGrid.Hide();
			if (!task.complete) {
				stateMachine.ActivateState("state_robot");
			}
		}, m_animationRobotTo, m_animationRobotFrom, () => {
			PlaySound("10/fly_into_tube", false);
			m_inputBlocker.Show();
			m_leverB2.z = -7300f;
		}, () => {
			ShowTip("10_after_movie_with_robot");
			m_inputBlocker.Hide();
			m_leverB2.z = -500f;
		}
		);

		#endregion

		// Extra click handler on the lever zone, alongside its trigger task. Until a state hides
		// the zone, each click plays the lever forward with the broken tram while input is
		// blocked, then plays it backwards and restores the idle tram.
		m_zoneLever.onMouseClick += responder => {
			m_inputBlocker.Show();
			m_animationTramIdle2.Hide();
			m_animationLever.Play();
			m_animationBrokenTram.ShowAndPlay();
			PlaySound(S_LEVER_UP, false);
			// Assigned, not added, so repeated clicks replace the handler rather than stacking it.
			m_animationLever.onFinish = finish => {
				m_animationLever.PlayBackwards();
				m_inputBlocker.Hide();
				m_animationTramIdle2.Show();
				m_animationBrokenTram.StopAndHide();
			};
		};

		ValidateLayers();
	}

	/// <summary>
	/// A zoom can set flags or queue states with ActiveteRemote, so the layers are rebuilt when one
	/// closes.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom) {
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	/// <summary>
	/// onFinish is reassigned on every cycle, so each animation holds a single handler. That
	/// handler hides it and schedules the next play with a new random timer.
	/// </summary>
	private void PlayAnimationRandom(CompositionSequence anim, float min, float max) {
		AddTimer(Randomizer.Float(min, max), (timer) => {
			anim.ShowAndPlay();
			anim.onFinish = finish => {
				anim.Hide();
				PlayAnimationRandom(anim, min, max);
			};
		});
	}

	/// <summary>
	/// Called on Start and after each zoom closes, so stateMachine.Start runs OnStart for every
	/// active state again and enters any queued ones. Activating state_visit acts only on the first
	/// run; after that its flag exists and ActivateState returns at once, so the intro movie plays
	/// once.
	/// </summary>
	private void ValidateLayers() {
		stateMachine.Start();
		stateMachine.ActivateState("state_visit");

		// While GS_ROBOT_RUN is set, a simulated click on the robot zone replays the robot trip.
		// StateLeverWork.OnEnter removes the flag.
		if (GameState.Has(GS_ROBOT_RUN)) {
			m_zoneRobot.LeftMouseClick(Vector2.zero);
		}

		if (GameState.Has(GS_HATCH_OPEN)) {
			m_layerHatchOpen.Show();
			m_layerHatchClose.Hide();
		} else {
			m_layerHatchClose.Show();
			m_layerHatchOpen.Hide();
		}

		if (GameState.Has(GS_POINT_OPEN)) {
			m_layerCorkOpen.Show();
		}

		if (GameState.Has(GS_MAGNET_PICKED)) {
			m_layerMagnet.Hide();
		}

		if (GameState.Has(GS_CRANE_PICKED)) {
			m_layerCrane.Hide();
		}

		if (GameState.Has(GS_MG_PUNCH_COMPLETE)) {
			m_zoneZoomPunch.Hide();
		}

		if (GameState.Has(GS_COVER_OPEN)) {
			m_layerMechanism.Show();
			m_layerCover.Hide();

			// With the cover open, the lever sprite moves to a fixed position and is tilted about
			// z, keeping the current w component.
			m_leverB2.x = 990.5f;
			m_leverB2.y = 379.8f;
			m_leverB2.transform.rotation = new Quaternion(0f, 0f, 0.17453292f, m_leverB2.transform.rotation.w);
		}
	}

	#region Local classes

	private class StateLadder : LevelState {
		/// <summary>
		/// Does not call base, so General is skipped. The snake zone appears only once the ladder
		/// animation finishes.
		/// </summary>
		public override void OnEnter(Scene_10_station scene) {
			scene.PlaySound("10/apply_ladder", false);
			scene.m_animationLadder.ShowAndPlay();
			scene.m_animationLadder.onFinish += seq => scene.m_zoneMgSnake.Show();
		}

		public override void OnStart(Scene_10_station scene) {
			// Rewinds instead of playing, so a restored scene shows the ladder without its sound
			// or animation.
			scene.m_animationLadder.Rewind(false);
			scene.m_animationLadder.Rewind(true);
			scene.m_animationLadder.Show();
			scene.m_zoneMgSnake.Show();
		}
	}

	private class StateLever : LevelState {

		public override void OnEnter(Scene_10_station scene) {
			base.OnEnter(scene);
			scene.PlaySound(S_BROKEN_LEVER, false);
			// The object returned by PlayMovie takes the finish callback, which shows the tip and
			// stops the sound started just before.
			scene.PlayMovie(M_BONE, MT_BONE).onFinish = () => {
				scene.ShowTip(TIP_BROKEN_LEVER);
				scene.StopSound(S_BROKEN_LEVER);
			};
		}

		public override void OnStart(Scene_10_station scene) {
			base.OnStart(scene);
			scene.m_animationLever.Stop();

		}

		/// <summary>
		/// Runs on both enter and restore. The round grid zoom stays hidden once the robot state is
		/// active.
		/// </summary>
		protected override void General(Scene_10_station scene) {
			if (!stateMachine.StateActiveted("state_robot")) {
				scene.m_zoneZoomRoundGrid.Show();
			} else {
				scene.m_zoneZoomRoundGrid.Hide();
			}
			scene.m_layerPatchOpen.Show();
			scene.m_layerPatchClose.Hide();
		}
	}

	private class StateLeverWork : LevelState {
		public override void OnEnter(Scene_10_station scene) {
			base.OnEnter(scene);

			scene.m_animationTramIdle2.StopAndHide();
			scene.PlaySound(S_LEVER_UP, false);
			scene.PlaySound(S_TRAM_UP, false);
			// Clears the flag that makes ValidateLayers replay the robot trip.
			GameState.Remove(GS_ROBOT_RUN);
			scene.m_animationLever.Play();
			scene.m_animationTramUp.ShowAndPlay();
			scene.m_animationHoseLie.Play();
			// The panel zoom becomes reachable only after the tram finishes rising.
			scene.m_animationTramUp.onFinish = sequence => {
				scene.m_animationTramUp.Stop();
				scene.m_zoneZoomElectricalPanel.Show();
			};

		}

		public override void OnStart(Scene_10_station scene) {
			base.OnStart(scene);

			// Restore path: the tram and hose are set with Rewind(true) instead of being played,
			// and the panel zoom is offered at once.
			scene.m_animationTramIdle2.StopAndHide();
			scene.m_animationTramUp.Show();
			scene.m_animationTramUp.Rewind(true);
			scene.m_animationHoseLie.Rewind(true);
			scene.m_zoneZoomElectricalPanel.Show();

		}

		/// <summary>
		/// Both lever zones go away once the lever has worked, on enter and on restore alike.
		/// </summary>
		protected override void General(Scene_10_station scene) {
			scene.m_zoneLeverWork.Hide();
			scene.m_zoneLever.Hide();
		}
	}

	private class StateRobot : LevelState {
		/// <summary>
		/// Offers the working lever in place of the broken one and shows the bone until it is
		/// picked.
		/// </summary>
		protected override void General(Scene_10_station scene) {
			scene.m_zoneLeverWork.Show();
			scene.m_zoneLever.Hide();
			if (!GameState.Has(GS_BONE_PICKED)) {
				scene.m_layerBone.Show();
				scene.m_zonePickedBone.Show();
			}
		}
	}

	private class StateVisit : LevelState {
		/// <summary>
		/// Overrides without base, so there is no General step. OnStart is empty, so a later visit
		/// adds no journal page, sound or movie.
		/// </summary>
		public override void OnEnter(Scene_10_station scene) {
			Profiles.current.journal.AddPage("Chapter_02/Story_02_19");
			scene.PlaySound(S_COMMANDOR, false);
			scene.PlayMovie(M_BEGIN_MOVIE, MT_BEGIN_MOVIE).onFinish = () => {
				scene.ShowTip(TIP_AFTER_MOVIE);
				scene.StopSound(S_COMMANDOR);
			};
		}

		public override void OnStart(Scene_10_station scene) {
		}
	}

	private class StateElectricPanel : LevelState {

		/// <summary>
		/// Naming the fuse as a child lets ActivateState enter it right after this state, if it was
		/// queued by ActiveteRemote.
		/// </summary>
		public StateElectricPanel() {
			childStates.Add("state_fuse");
		}

		public override void OnStart(Scene_10_station scene) {
			base.OnStart(scene);
			scene.m_animationDoorOpening.Show();
			scene.m_animationDoorOpening.Rewind(true);
			scene.m_animationDoorOpening.Rewind(false);
		}

		/// <summary>
		/// Runs on enter and on restore: hides the panel zoom zone and swaps the hose animation for
		/// its static layer.
		/// </summary>
		protected override void General(Scene_10_station scene) {
			scene.m_zoneZoomElectricalPanel.Hide();
			scene.m_animationHoseLie.Hide();
			scene.m_layerHose.Show();
		}
	}

	private class StateFuse : LevelState {
		public StateFuse() {
			// ActiveteStatesIfNeeded enters a queued fuse state only once state_electrical_panel
			// is active.
			parentStates.Add("state_electrical_panel");
		}
		public override void OnEnter(Scene_10_station scene) {
			// Input stays blocked until the door animation ends and is replaced by the static
			// open-door layer. The tram portal appears at once.
			scene.m_inputBlocker.Show();
			scene.m_animationDoorOpening.ShowAndPlay();
			scene.m_portalLevel11.Show();
			scene.PlaySound(S_OPEN_TRAM_DOOR, false);
			scene.m_animationDoorOpening.onFinish = finish => {
				scene.m_animationDoorOpening.Hide();
				scene.m_layeDoorOpen.Show();
				scene.m_inputBlocker.Hide();
			};
		}

		public override void OnStart(Scene_10_station scene) {
			scene.m_animationDoorOpening.Hide();
			scene.m_layeDoorOpen.Show();
			scene.m_portalLevel11.Show();
		}
	}

	private class StateMGSnake : LevelState {

		public override void OnEnter(Scene_10_station scene) {
			base.OnEnter(scene);
			scene.PlaySound("10/door_open", false);
			scene.m_animationDoorLeft.ShowAndPlay();
			scene.m_animationDoorLeft.onFinish = finish => {
				scene.m_zoneZoomWall.Show();

			};
		}

		public override void OnStart(Scene_10_station scene) {
			base.OnStart(scene);
			scene.m_animationDoorLeft.Show();
			scene.m_animationDoorLeft.Rewind(true);
			// On restore, the wall zoom is offered only while the magnet or the crane has not yet
			// been picked.
			if (!GameState.Has(GS_MAGNET_PICKED) || !GameState.Has(GS_CRANE_PICKED)) {
				scene.m_zoneZoomWall.Show();
			}
		}

		protected override void General(Scene_10_station scene) {
			scene.m_layerDoorLeft.Hide();
			scene.m_zoneMgSnake.Hide();
		}

	}

	#endregion
}

/// <summary>
/// Base for the station's states. By default both OnEnter and OnStart call General, which holds the
/// layout shared by first entry and restore. Overrides that do not call base also skip General.
/// </summary>
public abstract class LevelState {
	public int priority {
		get;
		set;
	}
	/// <summary>
	/// Every parent must be active before ActiveteStatesIfNeeded enters a queued state. Children
	/// are checked right after ActivateState enters this one.
	/// </summary>
	protected readonly List<string> parentStates = new List<string>();
	public readonly List<string> childStates = new List<string>();

	public virtual void OnEnter(Scene_10_station scene) {
		General(scene);
	}
	public virtual void OnStart(Scene_10_station scene) {
		General(scene);
	}
	public virtual void OnLeave(Scene_10_station scene) {

	}

	protected virtual void General(Scene_10_station scene) { }

	public bool ParentStatesActiveted(StateMachine stateMachine) {
		foreach(var state in parentStates) {
			if(!stateMachine.StateActiveted(state)) {
				return false;
			}
		}
		return true;
	}
}

/// <summary>
/// Keeps no active set of its own; every flag lives in GameState. A key is the scene name plus a
/// marker plus the state name, so "10_station" + "_active_state_" + "state_lever" gives
/// "10_station_active_state_state_lever". The "_activate_remove_" marker builds the queued flag the
/// same way.
/// </summary>
public class StateMachine {

	private const string STATE_KEY = "_active_state_";
	private const string REMOTE_ACTIVATED_KEY = "_activate_remove_";

	private Scene_10_station _curentScene;
	private string _sceneName = string.Empty;
	private List<KeyValuePair<string, LevelState>> _states;


	public StateMachine(string sceneName) {
		_sceneName = sceneName;
		_states = new List<KeyValuePair<string, LevelState>>();
	}

	public void SetScene(Scene_10_station scene) {
		_curentScene = scene;
	}

	/// <summary>
	/// Priority is written before the duplicate check. A state whose type is already registered is
	/// dropped. The list is re-sorted by ascending priority after each add.
	/// </summary>
	public void AddState(LevelState state, string stateName, int priority = 0) {
		state.priority = priority;
		if(!StateAlreadyExist(state)) {
			_states.Add(new KeyValuePair<string, LevelState>(stateName, state));
			_states.Sort((pair, valuePair) => (pair.Value.priority.CompareTo(valuePair.Value.priority)));
		}
	}

	/// <summary>
	/// Does nothing for unknown names or for states already active. The flag is set before OnEnter,
	/// so StateActiveted already reports this state during OnEnter. Any child queued remotely is
	/// then entered and unqueued.
	/// </summary>
	public void ActivateState(string stateName) {
		var state = GetStateByName(stateName);
		if(state != null && !GameState.Has(_sceneName + STATE_KEY + stateName)) {
			GameState.Set(_sceneName + STATE_KEY + stateName, true);
			state.OnEnter(_curentScene);
			foreach(var childStateName in state.childStates) {
				ActivateStateIfNeeed(childStateName);
			}
		}
	}

	/// <summary>
	/// Only queues. The pending flag is set if it is not already set, the state is registered and
	/// the state is not active. Nothing runs until Start or a parent's ActivateState picks it up.
	/// </summary>
	public void ActiveteRemote(string stateName) {
		if(!GameState.Has(_sceneName + REMOTE_ACTIVATED_KEY + stateName) && StateAlreadyExist(GetStateByName(stateName)) && !StateActiveted(stateName)) {
			GameState.Set(_sceneName + REMOTE_ACTIVATED_KEY + stateName, true);
		}
	}

	/// <summary>
	/// Clears the active flag and calls OnLeave. A queued flag is left as it is.
	/// </summary>
	public void DeactivateState(string stateName) {
		var state = GetStateByName(stateName);
		if(state != null) {
			GameState.Remove(_sceneName + STATE_KEY + stateName);
			state.OnLeave(_curentScene);
		}
	}

	/// <summary>
	/// Activates first and clears the queue flag after. Parents are not checked here, unlike in
	/// ActiveteStatesIfNeeded.
	/// </summary>
	private void ActivateStateIfNeeed(string stateName) {
		if(GameState.Has(_sceneName + REMOTE_ACTIVATED_KEY + stateName) && !StateActiveted(stateName)) {
			ActivateState(stateName);
			GameState.Remove(_sceneName + REMOTE_ACTIVATED_KEY + stateName);
		}
	}

	/// <summary>
	/// One pass in ascending priority. A queued state is entered only if all its parents are
	/// already active at the moment it is reached.
	/// </summary>
	public void ActiveteStatesIfNeeded() {
		foreach(var pair in _states) {
			if(GameState.Has(_sceneName + REMOTE_ACTIVATED_KEY + pair.Key) && !StateActiveted(pair.Key) && pair.Value.ParentStatesActiveted(this)) {
				ActivateState(pair.Key);
				GameState.Remove(_sceneName + REMOTE_ACTIVATED_KEY + pair.Key);
			}
		}
	}

	/// <summary>
	/// Restores active states first with OnStart, then enters queued ones with OnEnter, so new
	/// effects play over the restored layout.
	/// </summary>
	public void Start() {
		foreach(var item in _states) {
			if(GameState.Has(_sceneName + STATE_KEY + item.Key)) {
				item.Value.OnStart(_curentScene);
			}
		}
		ActiveteStatesIfNeeded();
	}

	public bool StateActiveted(string stateName) {
		if(GameState.Has(_sceneName + STATE_KEY + stateName)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Compares by runtime type, not by name, so two states of one class cannot both be registered,
	/// even under different names.
	/// </summary>
	private bool StateAlreadyExist(LevelState state) {
		foreach(var item in _states) {
			if(state.GetType() == item.Value.GetType()) {
				return true;
			}
		}
		return false;
	}

	private LevelState GetStateByName(string stateName) {
		foreach(var item in _states) {
			if(item.Key == stateName) {
				return item.Value;
			}
		}
		return null;
	}
}
