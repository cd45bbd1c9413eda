/*
 * Runs the tree entrance hub: it links to three levels and two zooms, gives the machete if it is
 * missing, runs the robot rope step and the honey stick step that yields the resin tool, and
 * rebuilds layer visibility from game state. ValidateLayers runs at the end of Start and after
 * every zoom closes, because the winch and idols zooms set the flags it reads. The bridge and cave
 * animations play once, guarded by "already played" flags; later passes rewind them to their end
 * state instead.
 */
using UnityEngine;

public class Scene_22_entrance_tree : QuestScene {
	private const string LVL_Z_WINCH = "22_zoom_winch";
	private const string LVL_Z_IDOLS = "22_zoom_idols";
	private const string LVL_19_TREE_ROOTS = "19_tree_roots";
	private const string LVL_22_POND_IN_THE_ROOTS = "25_pond_in_the_roots";
	private const string LVL_23_TREE_INSIDE = "23_tree_inside";
	private const string T_MACHETE = "22_machete";
	private const string T_HONEY_STICK = "20_honey_stick";
	private const string T_ADHENSIVE_RESIN = "22_adhesive_resin";
	private const string T_IDOLS = "21_idols";
	private const string GS_ROPE_READY = "22_rope_ready";
	private const string GS_ROPE_ATTACHED = "22_zoom_winch_rope_attached";
	private const string GS_PORTAL_TO_25_OPENED = "22_portal_to_25_opened";
	private const string GS_BRIDGE_ANIMATION_ALRESDY_PLAYED = "22_bridge_animation_already_played";
	private const string GS_CAVE_ANIMATION_ALRESDY_PLAYED = "22_cave_animation_already_played";
	private const string M_JIMMY_GET_ROPE = "22_jimmy_rope";
	private const float MT_JIMMY_GET_ROPE = 7.0f;
	private const string MS_JIMMY_GET_ROPE = "22/apply_robot_sfx";
	private const string TIP_RESIN = "22_resin";
	private const string TIP_ROBOT = "22_apply_robot";
	private const string TIP_BRIDGE = "22_bridge";
	private const string TIP_ROOTS = "22_roots";
	private const string S_INTERNOISE = "22/idle";
	private const string S_UP_BRIDGE = "22/up_bridge";
	private const string S_OPENING = "22/opening";
	private const string S_APPLY_STICK = "22/apply_stick";
	[SerializeField] private ActiveZone m_portalBack = null;
	[SerializeField] private ActiveZone m_portalPondInTheRoots = null;
	[SerializeField] private ActiveZone m_portalTreeInside = null;
	[SerializeField] private ActiveZone m_zoneApplyRobot = null;
	[SerializeField] private ActiveZone m_zoneZoomIdols = null;
	[SerializeField] private ActiveZone m_zoneApplyHoneyStick = null;
	[SerializeField] private ActiveZone m_zoneZoomWinch = null;
	[SerializeField] private ActiveZone m_zoneBridgeTip = null;
	[SerializeField] private ActiveZone m_zoneRootsTip = null;
	[SerializeField] private GameContainer m_containerDefaultLight = null;
	[SerializeField] private GameContainer m_containerRightLight = null;
	[SerializeField] private Sprite m_layerBridgeDonw = null;
	[SerializeField] private Sprite m_layerFiguresDefault = null;
	[SerializeField] private Sprite m_layerFiguresRight = null;
	[SerializeField] private Sprite m_layerMachete = null;
	[SerializeField] private Sprite m_layerNode = null;
	[SerializeField] private Sprite m_layerRopeAfterBridteUp = null;
	[SerializeField] private Sprite m_layerRopeAfterRobotUsed = null;
	[SerializeField] private Sprite m_layerRopeBeforeRobotUsed = null;
	[SerializeField] private Sprite m_layerRopeCircles = null;
	[SerializeField] private Sprite m_layerRopePartOnWinch = null;
	[SerializeField] private CompositionSequence m_animBridgeUp = null;
	[SerializeField] private CompositionSequence m_animCaveOpening = null;
	[SerializeField] private CompositionSequence m_animHoneyStick = null;

	public override void Awake()
	{
		base.Awake();

		m_animBridgeUp.Hide();
		m_animCaveOpening.Stop();
		m_portalPondInTheRoots.Hide();
		m_portalTreeInside.Hide();
		// Sets the baseline look with no progress applied; ValidateLayers later overlays whatever
		// progress the game state records.
		SetStartLayersState();
		m_animHoneyStick.Stop();

		m_returnLocationID = LVL_19_TREE_ROOTS;
		CreateLevelLink(m_portalBack, LVL_19_TREE_ROOTS, Cursor.Type.MoveDown);
		CreateLevelLink(m_portalPondInTheRoots, LVL_22_POND_IN_THE_ROOTS, Cursor.Type.MoveRightUp);
		CreateLevelLink(m_portalTreeInside, LVL_23_TREE_INSIDE, Cursor.Type.MoveUp);
		CreateZoomLink(m_zoneZoomWinch, LVL_Z_WINCH);
		CreateZoomLink(m_zoneZoomIdols, LVL_Z_IDOLS);
	}

	/// <summary>
	/// The net result is: bridge down, machete lying, rope before the robot step, rope part on the
	/// winch, default light shown, right light and both figure layers hidden.
	/// </summary>
	private void SetStartLayersState()
	{
		m_layerBridgeDonw.Show();
		m_containerDefaultLight.Hide();
		m_layerFiguresDefault.Hide();
		m_layerFiguresRight.Hide();
		m_layerMachete.Show();
		m_layerNode.Hide();
		m_layerRopeAfterBridteUp.Hide();
		m_layerRopeAfterRobotUsed.Hide();
		m_layerRopeBeforeRobotUsed.Show();
		m_layerRopeCircles.Hide();
		m_layerRopePartOnWinch.Show();
		m_containerDefaultLight.Show();
		m_containerRightLight.Hide();
	}

	public override void Start()
	{
		base.Start();

		// У лягухи нет тут мачете. Дадим ей его.
		if (!Tools.Have(T_MACHETE))
			Tools.Add(T_MACHETE).state = Tool.State.New;

		Profiles.current.journal.AddPage("Chapter_03/Story_03_20");
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneApplyRobot.name, GS_ROPE_READY);

		AudioSystem.PlayInternoise(S_INTERNOISE);
		AudioSystem.StopMusic();

		ShowTipOnClick(m_zoneBridgeTip, TIP_BRIDGE);
		ShowTipOnClick(m_zoneRootsTip, TIP_ROOTS);

		// Runs alongside the generic roots tip and adds a special tip only when the active
		// inventory tool is the machete.
		m_zoneRootsTip.onMouseClick += delegate {
			// Если активный инструмент мачете, то показываем особую подсказку.
			if (InventoryPanel.instance.activeTool != null && InventoryPanel.instance.activeTool.name == T_MACHETE)
				ShowTip("22_apply_machete");
		};

		// If the rope is already ready, the robot step is skipped and the rope switches straight
		// to its after-robot layer.
		if (GameState.Has(GS_ROPE_READY))
		{
			// Ничего не делаем с роботом - трос уже готов.
			m_zoneApplyRobot.Hide();
			m_layerRopeBeforeRobotUsed.FadeOutAndHide();
			m_layerRopeAfterRobotUsed.ShowAndFadeIn();
		}
		else
		{
			// The trigger task is bound to a fresh ActiveZone added to this object, while clicks
			// come through m_zoneApplyRobot; the handler below marks the task complete by hand.
			var tt = AddRobotTriggerTask(gameObject.AddComponent<ActiveZone>());

			if (tt.complete)
			{
				m_zoneApplyRobot.Hide();
			}

			m_zoneApplyRobot.onMouseClick += delegate {
				// Only an active robot completes the step; a deactivated robot shows a tip, and
				// any other state does nothing.
				if (RobotAssistant.state == RobotAssistant.State.Active)
				{
					m_zoneApplyRobot.Hide();
					RobotAssistant.Deactivate();
					IngamePanel.instance.HideRobotAssistant();
					IngamePanel.instance.ShowRobotAssistant();
					m_layerRopeBeforeRobotUsed.FadeOutAndHide();
					m_layerRopeAfterRobotUsed.ShowAndFadeIn();
					tt.complete = true;
					GameState.Set(GS_ROPE_READY, true);
					// This hint flag is reset to false each time the winch zoom starts, and that
					// zoom registers it for its attach-rope zone.
					GameState.Set("22_rope_redy_to_hint", true);
					PlaySound(MS_JIMMY_GET_ROPE);
					var movie = PlayMovie(M_JIMMY_GET_ROPE, MT_JIMMY_GET_ROPE);
					// The sound is stopped when the 7-second movie finishes.
					movie.onFinish += () => StopSound(MS_JIMMY_GET_ROPE);
				}
				else if (RobotAssistant.state == RobotAssistant.State.Deactive)
				{
					ShowTip(TIP_ROBOT);
				}
			};
		}

		// Задание по примененияю смолы на дерево.
		AddApplyToolTask(T_HONEY_STICK, m_zoneApplyHoneyStick, delegate(Task task) {
			m_zoneApplyHoneyStick.Hide();

			if (!task.complete)
			{
				PlaySound(S_APPLY_STICK);
				m_inputBlocker.Show();
				// The handler is subscribed before Play, so it is in place when the sequence ends;
				// input stays blocked until the resin tool screen is shown.
				m_animHoneyStick.onFinish += delegate(CompositionSequence anim) {
					m_inputBlocker.Hide();
					ToolFoundScreen.Show(Tools.Add(T_ADHENSIVE_RESIN), null);
				};
				m_animHoneyStick.Play();
			}
			else
			{
				// On a repeat visit the resin is granted only if it is missing, and the stick
				// animation is destroyed rather than played.
				if (!Tools.Have(T_ADHENSIVE_RESIN))
					ToolFoundScreen.Show(Tools.Add(T_ADHENSIVE_RESIN), null);

				m_animHoneyStick.Destroy();
			}
		}, TIP_RESIN);

		RobotAssistant.ShowBackLightIfNeeded(this);

		// Runs after all tasks are registered, so progress from earlier visits or zooms shows on
		// entry.
		ValidateLayers();
	}

	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);

		// Zooms change rope, portal and idol state, so layers are recomputed each time one closes.
		ValidateLayers();
	}

	private void ValidateLayers()
	{
		// The rope knot shows once the winch zoom attaches the rope; the portal-opened branch
		// below hides it again.
		if (GameState.Has(GS_ROPE_ATTACHED))
		{
			m_layerNode.Show();
		}

		// Once the winch opens the portal, all rope layers and the lowered bridge are hidden. The
		// "played" flag is set before playback, so any later call, such as after another zoom
		// closes, takes the rewind branch and the finish handler is attached only once.
		if (GameState.Has(GS_PORTAL_TO_25_OPENED))
		{
			m_layerNode.Hide();
			m_layerRopeAfterBridteUp.Hide();
			m_layerRopeAfterRobotUsed.Hide();
			m_layerRopeBeforeRobotUsed.Hide();
			m_layerRopeCircles.Hide();
			m_layerRopePartOnWinch.Hide();
			m_layerBridgeDonw.Hide();

			// Если анимация уже была показана, то не показываем ее второй раз.
			if (GameState.Has(GS_BRIDGE_ANIMATION_ALRESDY_PLAYED))
			{
				m_animBridgeUp.Show();
				m_animBridgeUp.Rewind(true);
				m_portalPondInTheRoots.Show();
				m_zoneBridgeTip.Hide();
			}
			else
			{
				PlaySound(S_UP_BRIDGE);
				GameState.Set(GS_BRIDGE_ANIMATION_ALRESDY_PLAYED, true);
				m_animBridgeUp.onFinish += delegate { ShowTip("22_bridge_up"); m_portalPondInTheRoots.Show(); m_zoneBridgeTip.Hide(); };
				m_animBridgeUp.ShowAndPlay();
			}
		}

		// After the machete is picked up, it is no longer drawn lying in the scene.
		if (Tools.Have(T_MACHETE))
		{
			m_layerMachete.Hide();
		}

		// Placing the idols shows the default figures. Once the idols zoom is also disabled, the
		// right light and figures appear and the portal into the tree opens, with the cave
		// animation played only on the first pass.
		if (Tools.AlreadyBeenUsed(T_IDOLS))
		{
			if (GameState.Has("22_zoom_idols_disabled"))
			{
				m_containerDefaultLight.Hide();
				m_containerRightLight.Show();
				m_layerFiguresDefault.Hide();
				m_layerFiguresRight.Show();
				m_portalTreeInside.Show();
				m_zoneRootsTip.Hide();

				// Если анимация зоны "Корни" уже показывалась, то просто корень с идолами будет показан.
				if (GameState.Has(GS_CAVE_ANIMATION_ALRESDY_PLAYED))
				{
					m_animCaveOpening.Rewind(true);
				}
				else
				{
					ShowTip("22_open_roots");
					PlaySound(S_OPENING);
					GameState.Set(GS_CAVE_ANIMATION_ALRESDY_PLAYED, true);
					m_animCaveOpening.Play();
				}
			}
			else
			{
				m_layerFiguresDefault.Show();
			}
		}
	}
}
