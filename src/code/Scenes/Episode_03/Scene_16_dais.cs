/*
 * Drives the dais location. It builds zoom and level links, loops ambient animations on random
 * timers, plays the Benny and scolopendra movies from trigger tasks, and opens the observatory
 * door. Progress made inside zoom scenes reaches it through GameState flags and tool use, such as
 * the lock and bell flags set by the bridge and bell zooms. ValidateLayers reads these at the end
 * of Start and again whenever a zoom closes.
 */
using UnityEngine;

public class Scene_16_dais : QuestScene {

	const string GS_BRIDGE_DOWN = "16_bridge_down";
	const string GS_SHOT_DONE = "16_shot_done";
	const string GS_TROLLEY_RUN = "16_trolley_run";
	const string GS_FROM_16_LOC = "16_from_16_loc";
	const string GS_LOCK_APPLAYED = "16_lock_applayed";
	const string GS_LOCK_CLOSED = "16_zoom_bridge_lock_closed";

	const string T_GAUZE = "14_net";
	const string T_NEEDLE = "15_needle";
	const string T_HAT = "16_beekeepers_hat";
	const string T_BELL = "17_bell";

	const string LVL_Z_ROPE = "16_zoom_rope";
	const string LVL_Z_HAT = "16_zoom_hat";
	const string LVL_Z_BRIDGE = "16_zoom_bridge";
	const string LVL_Z_CROSSBOW = "16_zoom_crossbow";
	const string LVL_Z_BELL = "16_zoom_bell";
	const string LVL_15_ROOM_PROPHET = "15_room_prophet";
	const string LVL_19_TREE_ROOTS = "19_tree_roots";
	const string LVL_18_OBSERVATORY = "18_observatory";

	const float TIME_BIRDS_MIN = 9f;
	const float TIME_BIRDS_MAX = 15f;
	const float TIME_TO_NEXT_BIRDS = 2f;
	
	const float TIME_MIN_LEAF = 4f;
	const float TIME_MAX_LEAF = 11f;

	const float TIME_MIN_BAG = 9f;
	const float TIME_MAX_BAG = 16f;

	const string M_BEANY = "16_benny";
	const float MT_BEANY = 9f;

	const string M_SCOLOP = "16_scolopendra";
	const float MT_SCOLOP = 9f;
	
	const string TIP_BRIDGE_UP = "16_bridge_up";
	const string TIP_BRIDGE = "16_bridge";
	const string TIP_TO_19_LOC = "16_to_19_loc";

	const string TIP_BEANY = "16_click_on_benny_in_trolley";	
	const string S_OPEN_DOOR = "16/door_opening";

	#region Variables

	[SerializeField]
	ActiveZone m_portalBack, 
	           m_portalObservatory,
			   m_portalTreeRoots,
			   m_zoneTo19LocTip,
			   m_zoomCrossbow,
			   m_zoomRope,
			   m_zoomBridge,
			   m_zoneBeanyWithHeat,
			   m_zoneBeany,
			   m_zoomHat,
			   m_zoneTakeBridge,
			   m_zoneBridgeUpTip,
			   m_zoneOpenDoor,
			   m_zoneZoomBell;

	[SerializeField]
	DreamscopeRegion m_dreamscopeRegion;

	[SerializeField]
	Sprite m_layerBagDown,
		   m_layerBagUp,
		   m_layerBenny,
		   m_layerBrake,
	       m_layerBridgeDown,
		   m_layerBridgeUp,
		   m_layerHat,
		   m_layerHatWithNet,
		   m_layerLockClosed,
		   m_layerLockOpened,
		   m_layerFarPart,
		   m_layerBridgeBridgeUp,
		   m_layerHatWhitoutRopes,
		   m_layerObservatory,
		   m_layerObservatoryDoorOpened,
		   m_layerBell;

	[SerializeField]
	CompositionSequence m_animationBug,
		m_animationLeaf1,
		m_animationLeaf2,
		m_animationLeaf3,
		m_animationBagDown,
		m_animationBagOnBridge,
		m_animationBridgeDown,
		m_animationEmpryBag,
		m_animationShakeBridge,
		m_animationBeanyIdle,
		m_animationTuck;

	#endregion

	/// <summary>
	/// Sets the starting look before any state is read: the bridge is down, and the bag, hat and
	/// lock layers are hidden. Zones that depend on progress stay hidden until Start or
	/// ValidateLayers shows them. The input blocker is shown because Start uses it as the trigger
	/// for the scolopendra scene.
	/// </summary>
	public override void Awake() {
		base.Awake();

		m_layerBagDown.Hide();
		m_layerBagUp.Hide();
		m_layerBrake.Hide();
		m_layerBridgeDown.Show();
		m_layerBridgeUp.Hide();
		m_layerHat.Hide();
		m_layerHatWithNet.Hide();
		m_layerLockClosed.Hide();
		m_layerLockOpened.Hide();
		m_layerHatWhitoutRopes.Hide();

		CreateZoomLink(m_zoomRope, LVL_Z_ROPE);
		CreateZoomLink(m_zoomHat, LVL_Z_HAT);
		CreateZoomLink(m_zoomBridge, LVL_Z_BRIDGE);
		CreateZoomLink(m_zoomCrossbow, LVL_Z_CROSSBOW);
		CreateZoomLink(m_zoneZoomBell, LVL_Z_BELL);

		// Only the back portal passes true as the extra argument. The observatory and tree-root
		// portals are also hidden below and are shown later by the door task or ValidateLayers.
		CreateLevelLink(m_portalBack, LVL_15_ROOM_PROPHET, Cursor.Type.MoveDown, true);
		CreateLevelLink(m_portalObservatory, LVL_18_OBSERVATORY, Cursor.Type.MoveUp);
		CreateLevelLink(m_portalTreeRoots, LVL_19_TREE_ROOTS, Cursor.Type.MoveRightUp);

		m_zoneTakeBridge.Hide();
		m_zoomBridge.Hide();
		m_portalTreeRoots.Hide();
		m_portalObservatory.Hide();
		m_zoomHat.Hide();
		m_zoomCrossbow.Hide();
		m_dreamscopeRegion.Hide();

		m_animationBagDown.StopAndHide();
		m_animationBridgeDown.StopAndHide();
		m_animationEmpryBag.StopAndHide();
		m_animationShakeBridge.StopAndHide();
		m_animationBeanyIdle.StopAndHide();

		m_layerBridgeBridgeUp.Hide();

		m_zoneTakeBridge.cursor = Cursor.Type.MoveUp;

		m_inputBlocker.Show();

		m_zoneOpenDoor.Hide();
		m_layerObservatory.Hide();
		m_layerObservatoryDoorOpened.Hide();
	}

	public override void Start() {
		base.Start();
		
		AudioSystem.PlayInternoise("16/internoise");
		AudioSystem.PlayMusic("episode_3");

		ShowTipOnClick(m_zoneBridgeUpTip, TIP_BRIDGE_UP);
		ShowTipOnClick(m_zoneTo19LocTip, TIP_TO_19_LOC);
		ShowTipOnClick(m_zoneBeany, TIP_BEANY);

		m_zoneTo19LocTip.onMouseClick += delegate(MouseResponder responder) {
			Profiles.current.journal.AddPage("Chapter_03/Story_03_08");
		};

		Dreamscope.onShowAnimation += () => {
			Profiles.current.journal.AddPage("Chapter_03/Story_03_09");
		};

		// Each ambient animation loops on its own timer; for example, the leaves wait 4 to 11 s
		// between plays.
		PlayAnimationRandom(m_animationBug, TIME_BIRDS_MIN, TIME_MAX_BAG);
		PlayAnimationRandom(m_animationLeaf1, TIME_MIN_LEAF, TIME_MAX_LEAF);
		PlayAnimationRandom(m_animationLeaf2, TIME_MIN_LEAF, TIME_MAX_LEAF);
		PlayAnimationRandom(m_animationLeaf3, TIME_MIN_LEAF, TIME_MAX_LEAF);

		// Hides the trigger and Benny layer and shows the hat zoom and Benny tip zone. The goal,
		// journal page and movie run only while the task is not complete. The hat, idle animation
		// and dreamscope region appear after the movie ends, or at once in the complete branch.
		AddTriggerTask(m_zoneBeanyWithHeat, delegate(Task task) {
			m_zoneBeanyWithHeat.Hide();
			m_layerBenny.Hide();
			m_zoomHat.Show();
			m_zoneBeany.Show();
			if (!task.complete) {
				PlaySound("16/benny_sfx");
				Profiles.current.journal.GoalsAdd("wiki/viki_17");
				Profiles.current.journal.AddPage("Chapter_03/Story_03_07");
				PlayMovie(M_BEANY, MT_BEANY).onFinish += delegate {
					ShowTip("16_after_movie_with_beany");
					StopSound("16/benny_sfx");
					m_layerHat.Show();
					m_animationBeanyIdle.ShowAndPlay();
					m_animationTuck.StopAndHide();
					m_dreamscopeRegion.Show();
				};
			}
			else {
				m_animationBeanyIdle.ShowAndPlay();
				m_layerHat.Show();
				m_animationTuck.StopAndHide();
				m_dreamscopeRegion.Show();
			}

		}, Cursor.Type.HandAnimated);

		// Hides the blocker and shows the crossbow zoom. The sound and movie run only while the
		// task is not complete. Both branches end with the bridge raised, the bag-drop animation
		// playing and the far part hidden.
		AddTriggerTask(m_inputBlocker, delegate (Task task) {
			m_inputBlocker.Hide();
			m_zoomCrossbow.Show();

			if (!task.complete) {
				PlaySound("16/scolopendra_sfx");
				PlayMovie(M_SCOLOP, MT_SCOLOP).onFinish = delegate {
					ShowTip("16_after_movie_with_scolopenda");
					StopSound("16/scolopendra_sfx");
					m_zoomCrossbow.Show();
					m_layerBridgeDown.Hide();
					m_layerBridgeUp.Show();
					m_layerBagDown.Show();
					m_zoomCrossbow.Show();
					m_layerFarPart.Hide();
					m_animationBagOnBridge.StopAndHide();
					m_animationBagDown.ShowAndPlay();
					m_layerBridgeBridgeUp.Show();
				};

			}
			else {
				m_layerBridgeDown.Hide();
				m_layerBridgeUp.Show();
				m_layerBagDown.Show();
				m_zoomCrossbow.Show();
				m_layerFarPart.Hide();
				m_animationBagOnBridge.StopAndHide();
				m_animationBagDown.ShowAndPlay();
				m_layerBridgeBridgeUp.Show();
			}
		}, Cursor.Type.Default);

		// A plain click handler rather than a task, so the bridge shakes and the tip shows on
		// every click while the zone is visible.
		m_zoneTakeBridge.onMouseClick += delegate (MouseResponder responder) {
			m_animationShakeBridge.ShowAndPlay();
			ShowTip(TIP_BRIDGE);
		};

		AddTriggerTask(m_zoneOpenDoor, delegate(Task task) {
			m_zoneOpenDoor.Hide();
			
			if (!task.complete) {
				// The portal appears 0.25 s after the door layers start fading in, rather than at
				// once as in the complete branch.
				AddTimer(0.25f, delegate(Timer t) {
					m_portalObservatory.Show();
				});
				m_layerObservatory.ShowAndFadeIn();
				m_layerObservatoryDoorOpened.ShowAndFadeIn();
				PlaySound(S_OPEN_DOOR);
			}
			else {
				m_portalObservatory.Show();
				m_layerObservatory.Show();
				m_layerObservatoryDoorOpened.Show();
			}
		}, Cursor.Type.HandAnimated);

		ValidateLayers();
	}

	/// <summary>
	/// Hides the animation, waits a random time between min and max, then shows and plays it, and
	/// calls itself again when it finishes, so the cycle repeats with a fresh delay. onFinish is
	/// assigned rather than added to, so each round replaces the handler instead of stacking
	/// another.
	/// </summary>
	void PlayAnimationRandom(CompositionSequence anim, float min, float max) {
		anim.Hide();
		AddTimer(Randomizer.Float(min, max), delegate(Timer timer) {
			anim.ShowAndPlay();
			anim.onFinish = delegate(CompositionSequence finish) {
				PlayAnimationRandom(anim, min, max);
			};
		});
	}
	
	public override void OnZoomClose( ZoomScene zoom ) {
		base.OnZoomClose( zoom );

		// Once the bell has rung, closing a zoom loads the tree roots level, but only while
		// 19_tree_roots_visited is unset.
		if (GameState.Has("16_zoom_bell_ringing")
			&& !GameState.Has("19_tree_roots_visited")) {
			App.LoadLevel(LVL_19_TREE_ROOTS);
		}

		ValidateLayers();
	}
	
	/// <summary>
	/// Works out layers and zones from GameState and tool use. The blocks are independent checks,
	/// and later blocks override earlier ones where they touch the same objects.
	/// </summary>
	void ValidateLayers() {

		if (GameState.Has(GS_SHOT_DONE)) {
			m_layerBridgeBridgeUp.Hide();
			m_animationBagDown.StopAndHide();
			// The bridge-down sound and animation play once: GS_BRIDGE_DOWN is set here, so later
			// calls take the Rewind branch and only show the lowered bridge.
			if (!GameState.Has(GS_BRIDGE_DOWN)) {
				PlaySound("16/bridge_down");
				GameState.Set(GS_BRIDGE_DOWN);
				m_animationBridgeDown.ShowAndPlay();
				m_animationBridgeDown.onFinish = delegate(CompositionSequence sequence){
					m_animationBridgeDown.Stop();
				};
			}
			else {
				m_animationBridgeDown.Rewind(true);
				m_animationBridgeDown.Show();
			}
		}

		if (GameState.Has(GS_LOCK_APPLAYED)) {
			m_layerLockOpened.Show();	
		}

		if (GameState.Has(GS_SHOT_DONE) && !GameState.Has(GS_LOCK_CLOSED)) {
			m_zoneTakeBridge.Show();
			m_zoomBridge.Show();
			m_zoneBridgeUpTip.Hide();
		}

		// Comes after the shot and lock-applied blocks so that, once the lock is closed, it hides
		// the take-bridge zone and the opened lock that those blocks may have shown.
		if(GameState.Has(GS_LOCK_CLOSED)) {
			m_layerLockOpened.Hide();
			m_layerLockClosed.Show();
			m_zoneOpenDoor.Show();
			m_zoneTakeBridge.Hide();
			m_zoneBridgeUpTip.Hide();
		}

		// If the hat is not in the inventory, using the gauze shows the hat without ropes, and
		// using the needle swaps that for the hat with the net. If both were used, the needle
		// check runs last, so the hat with net is what stays visible.
		if (!Tools.Have(T_HAT)) {
			if (Tools.AlreadyBeenUsed(T_GAUZE)) {
				m_layerHatWhitoutRopes.Show();
				m_layerHat.Hide();
			}
			if (Tools.AlreadyBeenUsed(T_NEEDLE)) {
				m_layerHatWhitoutRopes.Hide();
				m_layerHatWithNet.Show();
			}
		}
		else {
			m_layerHat.Hide();
			m_layerHatWithNet.Hide();
			m_layerHatWhitoutRopes.Hide();
		}

		// GS_FROM_16_LOC replaces Benny's idle animation with the tuck animation.
		if (GameState.Has(GS_FROM_16_LOC)) {
			m_animationBeanyIdle.StopAndHide();
			m_animationTuck.ShowAndPlay();
		}

		if(GameState.Has("16_zoom_bell_ringing") && GameState.Has("19_tree_roots_visited")) {
			m_portalTreeRoots.Show();
			m_zoneTo19LocTip.Hide();
			m_dreamscopeRegion.Hide();
			m_zoneBeany.Hide();
		}

		m_layerBell.visible = Tools.AlreadyBeenUsed(T_BELL);

	}


}
