/*
 * Runs the hall location and its bridge puzzle. Awake wires the portals, zoom links and the ships
 * minigame link, hides most zones and starts the looping smoke sprites. Start registers six
 * bridges with a BridgeDesigner, which restores each bridge's placed state from GameState.
 * Applying the remote opens the select-then-move puzzle, and once every bridge is placed
 * onComplete reveals the zoom zones. ValidateLayers rebuilds zone and layer visibility from
 * GameState and inventory. It runs at the end of Start, after every zoom closes and when the
 * delegate zone is clicked, so it has to give the same result each time it is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Scene_33_hall : QuestScene 
{
	private const string LVL_31_BEDROOM		= "32_bedroom";
	private const string LVL_34_ANCLE_ROOM	= "34_uncle_room";
	private const string LVL_35_			= "35_laboratory";
	private const string LVL_Z_DOOR			= "33_zoom_door";
	private const string LVL_Z_HEAD			= "33_zoom_head";
	private const string LVL_Z_PANEL		= "33_zoom_panel";
	private const string LVL_Z_SPHERE		= "33_zoom_sphere";
	private const string LVL_MG_SHIP   		= "33_mg_metall_disks";

	private const string GS_BALL_ANIMATION_SHOWED	= "33_ball_animation_showed";
	private const string GS_BRIDGES_ALREADY_CREATED	= "33_bridges_already_created";
	private const string GS_33_VALVE_ALREADY_USERD	= "33_valve_already_userd";
	private const string GS_ARMOR_ACTIVATED			= "31_armor_activated";

	private const string T_PUNCHCARD			= "33_punch_card";
	private const string T_PRESS_FROM_THE_BOOK	= "33_press_from_the_book";
	private const string T_SHIP					= "34_ship";
	private const string T_REMOTE_CONSROL		= "32_remote_control";

	private const string TIP_REMOTE_CONSROL	= "33_click_on_location_with_upped_bridges";
	private const string TIP_SEQURITIES		= "33_click_on_securities";

	#region Sounds

	private const string S_MOVE_BRIDGE	= "33/move_bridge";

	#endregion

	[SerializeField] private ActiveZone m_portal35;
	[SerializeField] private ActiveZone m_portalBack;
	[SerializeField] private ActiveZone m_portalAncleRoom;
	/// <summary>
	/// Stands in for the level-35 portal until the armor is activated: a click shows the securities
	/// tip and re-runs ValidateLayers, and ValidateLayers swaps it for m_portal35.
	/// </summary>
	[SerializeField] private ActiveZone m_zoneDelegateUpdatePortal35;
	[SerializeField] private ActiveZone m_zoneMgBridges;
	[SerializeField] private ActiveZone m_zoneMgShips;
	[SerializeField] private ActiveZone m_zoneZoomDoor;
	[SerializeField] private ActiveZone m_zoneZoomHead;
	[SerializeField] private ActiveZone m_zoneZoomPanel;
	[SerializeField] private ActiveZone m_zoneZoomSphere;

	/// <summary>
	/// Move zones are the targets clicked after a bridge has been selected; BridgeDesigner shows
	/// only those of bridges that are not yet placed.
	/// </summary>
	[SerializeField] private ActiveZone	m_moveDown1;
	[SerializeField] private ActiveZone	m_moveDown2;
	[SerializeField] private ActiveZone	m_moveLeft1;
	[SerializeField] private ActiveZone	m_moveLeft2;
	[SerializeField] private ActiveZone	m_moveRight1;
	[SerializeField] private ActiveZone	m_moveRight2;

	/// <summary>
	/// Select zones pick a bridge; each one is paired with the move zone of the same bridge name in
	/// RegisterBridge.
	/// </summary>
	[SerializeField] private ActiveZone	m_selectDown1;
	[SerializeField] private ActiveZone	m_selectDown2;
	[SerializeField] private ActiveZone	m_selectLeft1;
	[SerializeField] private ActiveZone	m_selectLeft2;
	[SerializeField] private ActiveZone	m_selectRight1;
	[SerializeField] private ActiveZone	m_selectRight2;

	/// <summary>
	/// Containers grouping the select and move zones; Awake hides both, and the designer then shows
	/// or hides the individual zones.
	/// </summary>
	[SerializeField] private GameContainer m_zonesSelect;
	[SerializeField] private GameContainer m_zonesMove;

	[SerializeField] private Sprite m_layerRemote;
	[SerializeField] private Sprite m_layerLadder;

	[SerializeField] private	CompositionSequence	m_animationRobotsIdle1;
	[SerializeField] private	CompositionSequence	m_animationOpenBall;

	[SerializeField] private	CompositionSequence	m_animationBridgeDown1InSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeDown1NotInSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeDown1RightMove;
	[SerializeField] private	CompositionSequence	m_animationBridgeDown1WrongMove;

	[SerializeField] private	CompositionSequence	m_animationBridgeDown2InSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeDown2NotInSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeDown2RightMove;
	[SerializeField] private	CompositionSequence	m_animationBridgeDown2WrongMove;
	
	[SerializeField] private	CompositionSequence	m_animationBridgeLeft1InSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeLeft1NotInSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeLeft1RightMove;
	[SerializeField] private	CompositionSequence	m_animationBridgeLeft1WrongMove;

	[SerializeField] private	CompositionSequence	m_animationBridgeLeft2InSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeLeft2NotInSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeLeft2RightMove;
	[SerializeField] private	CompositionSequence	m_animationBridgeLeft2WrongMove;
	
	[SerializeField] private	CompositionSequence	m_animationBridgeRight1InSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeRight1NotInSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeRight1RightMove;
	[SerializeField] private	CompositionSequence	m_animationBridgeRight1WrongMove;

	[SerializeField] private	CompositionSequence	m_animationBridgeRight2InSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeRight2NotInSitu;
	[SerializeField] private	CompositionSequence	m_animationBridgeRight2RightMove;
	[SerializeField] private	CompositionSequence	m_animationBridgeRight2WrongMove;

	/// <summary>
	/// Each sprite is driven by its own RandomPlaying loop started in Awake.
	/// </summary>
	[SerializeField] private Sprite[] m_animSmoke;

	/// <summary>
	/// Created in Start rather than Awake, so it exists only after Start has run; it keeps the
	/// puzzle's selection and per-bridge state.
	/// </summary>
	private BridgeDesigner m_desinger;

	/// <summary>
	/// Most zones start hidden here; Start, the designer and ValidateLayers decide which ones
	/// become visible.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		m_zoneZoomDoor.Hide();
		m_zoneZoomHead.Hide();
		m_zoneZoomPanel.Hide();
		m_zoneZoomSphere.Hide();
		m_zoneMgShips.Hide();
		m_zoneMgBridges.Show();

		m_portalAncleRoom.Hide();
		m_zoneDelegateUpdatePortal35.Hide();
		m_portal35.Hide();

		m_layerRemote.Hide();

		m_animationOpenBall.Stop();

		m_zonesSelect.Hide();
		m_zonesMove.Hide();

		m_returnLocationID = LVL_31_BEDROOM;

		CreateLevelLink(m_portalBack, LVL_31_BEDROOM, Cursor.Type.MoveDown);
		CreateLevelLink(m_portalAncleRoom, LVL_34_ANCLE_ROOM, Cursor.Type.MoveRightUp);
		CreateLevelLink(m_portal35, LVL_35_, Cursor.Type.MoveUp);
		CreateZoomLink(m_zoneZoomDoor, LVL_Z_DOOR);
		CreateZoomLink(m_zoneZoomHead, LVL_Z_HEAD);
		CreateZoomLink(m_zoneZoomPanel, LVL_Z_PANEL);
		CreateZoomLink(m_zoneZoomSphere, LVL_Z_SPHERE);
		CreateMGLink(m_zoneMgShips, LVL_MG_SHIP, Cursor.Type.Zoom);

		foreach(Sprite anim in m_animSmoke) {
			RandomPlaying(anim);
		}
	}

	private void RandomPlaying(Sprite anim) {
		anim.Hide();
		
		// Both bounds of the delay are drawn at random first (a lower bound from 2–4, an upper
		// bound from 5–8), and the delay is then drawn between them, so each smoke sprite gets its
		// own irregular rhythm.
		anim.AddTimer(Randomizer.Float(Randomizer.Float(2, 4), Randomizer.Float(5, 8)), (t) => {
			anim.Show();
			// Re-scheduling from onFinish restarts the cycle only after the animation ends, so one
			// sprite never has two plays overlapping.
			anim.PlayAnimation(ChangeType.StartToEnd).onFinish = () => {
				RandomPlaying(anim);
			};
		});
	}

	public override void Start()
	{
		base.Start();

		GlobalHint.RegisterMiniQuestInfo(this.name, m_layerRemote.name, "33_remote_ready_to_hint", true);
		GlobalHint.RegisterMiniQuestInfo(this.name, m_portal35.name, "33_gate_ready_to_hint", true);

		// Once the armor is active the gate hint is switched off, so hints stop pointing at a
		// portal that is already open.
		if (GameState.Has(GS_ARMOR_ACTIVATED))
			GameState.Set("33_gate_ready_to_hint", false);
		
		AudioSystem.PlayInternoise("33/internoise");
		AudioSystem.PlayMusic("roboti_zamok_1");

		// Each RegisterBridge call reads "33_bridges_" + name + "in_situ" from GameState, so
		// bridges placed on an earlier visit come back already in place.
		m_desinger = new BridgeDesigner();
		
		m_desinger.RegisterBridge("down_1", m_moveDown1, m_selectDown1, 
			  m_animationBridgeDown1InSitu, m_animationBridgeDown1NotInSitu, 
			  m_animationBridgeDown1RightMove, m_animationBridgeDown1WrongMove);
		m_desinger.RegisterBridge("down_2", m_moveDown2, m_selectDown2, 
			  m_animationBridgeDown2InSitu, m_animationBridgeDown2NotInSitu, 
			  m_animationBridgeDown2RightMove, m_animationBridgeDown2WrongMove);

		m_desinger.RegisterBridge("left_1", m_moveLeft1, m_selectLeft1, 
			  m_animationBridgeLeft1InSitu, m_animationBridgeLeft1NotInSitu, 
			  m_animationBridgeLeft1RightMove, m_animationBridgeLeft1WrongMove);
		m_desinger.RegisterBridge("left_2", m_moveLeft2, m_selectLeft2, 
			  m_animationBridgeLeft2InSitu, m_animationBridgeLeft2NotInSitu, 
			  m_animationBridgeLeft2RightMove, m_animationBridgeLeft2WrongMove);

		m_desinger.RegisterBridge("right_1", m_moveRight1, m_selectRight1, 
			  m_animationBridgeRight1InSitu, m_animationBridgeRight1NotInSitu, 
			  m_animationBridgeRight1RightMove, m_animationBridgeRight1WrongMove);
		m_desinger.RegisterBridge("right_2", m_moveRight2, m_selectRight2, 
			  m_animationBridgeRight2InSitu, m_animationBridgeRight2NotInSitu, 
			  m_animationBridgeRight2RightMove, m_animationBridgeRight2WrongMove);

		// Fires when the last bridge is placed. It saves GS_BRIDGES_ALREADY_CREATED, retires the
		// minigame zone, opens the zoom zones and gives the inventory panel back.
		m_desinger.onComplete = () =>
		{
			GameState.Set("33_remote_ready_to_hint", false);

			ShowTip("33_bridges_complete");
			GameState.Set(GS_BRIDGES_ALREADY_CREATED, true);
			m_zoneMgBridges.Hide();
			
			m_zoneZoomDoor.Show();
			m_zoneZoomPanel.Show();
			m_zoneZoomSphere.Show();
			m_zoneDelegateUpdatePortal35.Show();

			if(m_layerRemote != null)
				m_layerRemote.Hide();

			GenericPanel<InventoryPanel>.Show();
			GenericPanel<MinigamePanel>.Hide();
			// Clearing onSkip stops the minigame panel's skip button from calling into this
			// designer after the puzzle is done.
			GenericPanel<MinigamePanel>.instance.onSkip = null;
		};

		// The callback runs both on a fresh use and when the task is already complete on a return
		// visit. Only a fresh use plays the sound, shows the tip and opens the select zones, while
		// the layer swap happens in both cases.
		AddApplyToolTask(T_REMOTE_CONSROL, m_zoneMgBridges, (Task task) => {
			m_zoneMgBridges.Hide();

			m_layerRemote.Show();

			if(!task.complete) {
				GameState.Set("33_remote_ready_to_hint", true);

				PlaySound("33/apply_remote", false);

				ShowTip("33_apply_remote");
				m_zonesSelect.Show();
			}

			// The minigame panel is only swapped in while the bridges are unfinished, so restoring
			// a completed task leaves the inventory panel in place.
			if(!GameState.Has(GS_BRIDGES_ALREADY_CREATED)) {
				GenericPanel<InventoryPanel>.Hide();
				GenericPanel<MinigamePanel>.Show();
				// The skip button places every remaining bridge through BridgeDesigner.Skip, which
				// also fires onComplete.
				GenericPanel<MinigamePanel>.instance.onSkip += () => {
					m_desinger.Skip();
				};
			}
		}, TIP_REMOTE_CONSROL, false);
		
		// Restores the finished layout when every bridge was already placed on load. It mirrors
		// onComplete but writes no state and shows no tip.
		if(m_desinger.Completed()) {
			m_zoneMgBridges.Hide();
			
			m_zoneZoomDoor.Show();
			m_zoneZoomPanel.Show();
			m_zoneZoomSphere.Show();
			m_zoneDelegateUpdatePortal35.Show();
			
			m_layerRemote.Hide();

			GenericPanel<InventoryPanel>.Show();
			GenericPanel<MinigamePanel>.Hide();
			GenericPanel<MinigamePanel>.instance.onSkip = null;
		}

		m_zoneDelegateUpdatePortal35.cursor = Cursor.Type.Zoom;
		m_zoneDelegateUpdatePortal35.onMouseClick = (responder) => {
			ShowTip(TIP_SEQURITIES);
			ValidateLayers();
		};
		
		// Runs after the designer is set up, so its visibility choices win over the ones made
		// above.
		ValidateLayers();
	}

	/// <summary>
	/// Zoom scenes set flags such as the door and head "disabled" states, so the hall re-checks its
	/// layers whenever one closes.
	/// </summary>
	public override void OnZoomClose (ZoomScene zoom)
	{
		base.OnZoomClose (zoom);
		ValidateLayers();
	}

	private void ValidateLayers() {
		// The head zoom is offered once the valve has been used and until the head zoom has
		// disabled itself. The ladder is raised to y = 800 and the panel zoom is hidden while it
		// is offered.
		if(GameState.Has(GS_33_VALVE_ALREADY_USERD) && !GameState.Has("33_zoom_head_disabled")) {
			// SetIfNot gates the tip, so it shows only on the call that first sets the flag.
			if(GameState.SetIfNot("33_ladder_up_tip_showed", true)) {
				ShowTip("33_ladder_up");
			}

			m_zoneZoomHead.Show();
			m_layerLadder.y = 800;
			m_zoneZoomPanel.Hide();
		}
		else {
			m_zoneZoomHead.Hide();
		}

		// The ships minigame is reachable only while the punch card is held and the press from the
		// book has not been obtained.
		if(Tools.Have(T_PUNCHCARD) && !Tools.Have(T_PRESS_FROM_THE_BOOK))
			m_zoneMgShips.Show();
		else
			m_zoneMgShips.Hide();

		if(GameState.Has("33_zoom_door_disabled")) {
			m_portalAncleRoom.Show();
			m_zoneZoomDoor.Hide();
		}
		else {
			m_portalAncleRoom.Hide();
		}

		if(GameState.Has(GS_ARMOR_ACTIVATED)) {
			m_portal35.Show();
			
			m_zoneDelegateUpdatePortal35.Hide();
			
			m_animationRobotsIdle1.StopAndHide();
		}
		else {
			m_portal35.Hide();

			m_zoneDelegateUpdatePortal35.Show();
		}

		// With the punch card held, the ball's opening animation plays on the first check only.
		// Later checks rewind it instead, and the order of the two Rewind calls depends on whether
		// the ship tool has been used.
		if(Tools.Have(T_PUNCHCARD)) {
			if(GameState.SetIfNot(GS_BALL_ANIMATION_SHOWED, true)) {
				PlaySound("33/open_ball", false);
				m_animationOpenBall.Play();
			}
			else if(!Tools.AlreadyBeenUsed(T_SHIP)) {
				m_animationOpenBall.Rewind(false);
				m_animationOpenBall.Rewind();
			}
			else {
				m_animationOpenBall.Rewind();
				m_animationOpenBall.Rewind(false);
			}
		}
	}

	/// <summary>
	/// Drives a select-then-move puzzle: clicking a bridge's select zone highlights it and shows
	/// the move zones. Clicking the move zone with the same name places the bridge; any other move
	/// zone makes it shake back. Only one bridge can be selected at a time.
	/// </summary>
	class BridgeDesigner
	{
		/// <summary>
		/// m_bridgeSelected and m_selectedBridge change together: true with a name, or false with
		/// an empty string.
		/// </summary>
		private bool m_bridgeSelected;
		private string m_selectedBridge = string.Empty;

		private class BridgeData {
			public ActiveZone ZoneMoveTo;
			public ActiveZone ZoneSelectZone;
			
			public CompositionSequence AnimInSitu;
			public CompositionSequence AnimNotInSitu;
			public CompositionSequence AnimMove;
			public CompositionSequence AnimShake;
			
			/// <summary>
			/// Mirrors the GameState key "33_bridges_" + name + "in_situ"; once true it is never
			/// reset here.
			/// </summary>
			public bool InSitu;
		}

		/// <summary>
		/// Keyed by bridge name; Dictionary.Add throws if the same name is registered twice.
		/// </summary>
		private Dictionary<string, BridgeData> m_bridges = new Dictionary<string, BridgeData> ();

		public BridgeDesigner ()
		{
			onComplete = null;
		}

		public Action onComplete {get;set;}

		public void RegisterBridge(string name, ActiveZone zoneMoveTo, ActiveZone zoneSelect, CompositionSequence animInSitu,
		                           CompositionSequence animNotInSitu, CompositionSequence animMove, CompositionSequence animShake) {
			var bridgeData = new BridgeData ();
			
			bridgeData.AnimInSitu = animInSitu;
			bridgeData.AnimMove = animMove;
			bridgeData.AnimNotInSitu = animNotInSitu;
			bridgeData.AnimShake = animShake;
			bridgeData.ZoneMoveTo = zoneMoveTo;
			bridgeData.ZoneSelectZone = zoneSelect;
			// The key joins the name and "in_situ" with no separator, for example
			// "33_bridges_down_1in_situ"; Move and Skip build the same string.
			bridgeData.InSitu = GameState.Has("33_bridges_" + name + "in_situ");

			m_bridges.Add(name, bridgeData);

			// Both transitional animations start hidden; the matching in-place or out-of-place
			// loop is shown below.
			bridgeData.AnimShake.StopAndHide();
			bridgeData.AnimMove.StopAndHide();
			
			if(bridgeData.InSitu) {
				bridgeData.ZoneMoveTo.Hide();
				bridgeData.ZoneSelectZone.Hide();

				bridgeData.AnimNotInSitu.StopAndHide();
				bridgeData.AnimInSitu.ShowAndPlay();
			}
			else {
				bridgeData.ZoneMoveTo.Hide();
				bridgeData.ZoneSelectZone.Show();

				bridgeData.AnimNotInSitu.ShowAndPlay();
				bridgeData.AnimInSitu.StopAndHide();

				// Click handlers are attached only to bridges not yet placed, so a bridge restored
				// as placed can never be selected. The lambdas capture the name parameter, so each
				// zone reports its own bridge.
				bridgeData.ZoneMoveTo.onMouseClick += (responder) => { Move(name); };
				bridgeData.ZoneSelectZone.onMouseClick += (responder) => { Select(name); };
			}
		}

		/// <summary>
		/// Returns false at the first bridge that is not placed; with no bridges registered it
		/// returns true.
		/// </summary>
		public bool Completed() {
			foreach(var bridge in m_bridges.Values) {
				if(!bridge.InSitu) 
					return false;
			}

			return true;
		}

		private void Select(string name) {
			if (!m_bridgeSelected) {
				// Selecting highlights the bridge by setting the shader's _Shininess to 1 on its
				// "bridge" child. Deselecting, and the wrong-move branch in Move, set it back to
				// 0.
				m_bridges [name].AnimNotInSitu.GetChild("bridge").GetComponent<CompositionSequence>().material.SetFloat("_Shininess", 1);
				m_bridgeSelected = true;
				HideSelectZones ();
				ShowMoveZones ();
				m_selectedBridge = name;

				HideSelectZones ();
				ShowMoveZones ();
			}
			else {
				m_bridges [name].AnimNotInSitu.GetChild("bridge").GetComponent<CompositionSequence>().material.SetFloat("_Shininess", 0);
				m_bridgeSelected = false;
				ShowSelectZones ();
				HideMoveZones ();
				m_selectedBridge = string.Empty;

				HideMoveZones ();
				ShowSelectZones ();
			}
		}

		/// <summary>
		/// Clicks do nothing unless a bridge is selected. The clicked move zone's name is compared
		/// with the selected name to decide between placing the bridge and shaking it back.
		/// </summary>
		private void Move(string name) {
			if (m_bridges.ContainsKey (name) && m_bridgeSelected) {
				if(name.Equals(m_selectedBridge)) {
					var bridge = m_bridges[name];

					AudioSystem.PlaySound(S_MOVE_BRIDGE, false);
				
					// The state is saved before the animation runs, so leaving mid-animation still
					// keeps the bridge placed.
					GameState.Set("33_bridges_" + name + "in_situ", true);
					bridge.InSitu = true ;
				
					bridge.AnimNotInSitu.StopAndHide();
					bridge.AnimMove.ShowAndPlay();

					// When the move animation ends, the bridge switches to its looping in-place
					// animation.
					bridge.AnimMove.onFinish += (sequence) => {
						bridge.AnimMove.StopAndHide();
						bridge.AnimInSitu.ShowAndPlay();
					};

					// Select zones come back only for unplaced bridges, because ShowSelectZones
					// skips placed ones.
					HideMoveZones();
					ShowSelectZones();
					
					// Checked after every correct placement, so onComplete fires on the move that
					// places the last bridge.
					if(Completed() && onComplete != null)
						onComplete();
				}
				else {
					// A wrong target shakes the selected bridge, not the one whose move zone was
					// clicked.
					var bridge = m_bridges[m_selectedBridge];
					
					HideMoveZones();
					ShowSelectZones();

					// The bridge's own select zone stays hidden during the shake and is re-shown
					// in onFinish, so it cannot be re-selected mid-animation.
					bridge.ZoneSelectZone.Hide();

					bridge.AnimNotInSitu.GetChild("bridge").GetComponent<CompositionSequence>().material.SetFloat("_Shininess", 0);
					bridge.AnimNotInSitu.StopAndHide();
					bridge.AnimShake.ShowAndPlay();
					bridge.AnimShake.onFinish += (sequence) => {
						bridge.AnimShake.StopAndHide();
						bridge.AnimNotInSitu.ShowAndPlay();

						bridge.ZoneSelectZone.Show();
					};
				}

				// The selection is cleared after both a right and a wrong move, so every move
				// attempt needs a fresh select.
				m_bridgeSelected = false;
				m_selectedBridge = string.Empty;
			}
		}
		
		private void ShowSelectZones() {
			foreach(var bridge in m_bridges.Values) {
				if(!bridge.InSitu)
					bridge.ZoneSelectZone.Show();
			}
		}

		private void HideSelectZones() {
			foreach(var bridge in m_bridges.Values) {
				bridge.ZoneSelectZone.Hide();
			}
		}

		private void ShowMoveZones() {
			foreach(var bridge in m_bridges.Values) {
				if(!bridge.InSitu)
					bridge.ZoneMoveTo.Show();
			}
		}
		
		private void HideMoveZones() {
			foreach(var bridge in m_bridges.Values) {
				bridge.ZoneMoveTo.Hide();
			}
		}

		/// <summary>
		/// Marks every unplaced bridge as placed, saves it and plays its move animation when both
		/// sequences exist. Already placed bridges only have their key written again. Completion is
		/// checked inside the loop, and all zones are hidden at the end.
		/// </summary>
		public void Skip() {
			foreach(var pair in m_bridges) {
				var bridge = pair.Value;

				if(!bridge.InSitu) {
					bridge.InSitu = true;
				
					GameState.Set("33_bridges_" + pair.Key + "in_situ", true);

					if(bridge.AnimNotInSitu != null && bridge.AnimMove != null) {
						bridge.AnimNotInSitu.StopAndHide();
						bridge.AnimMove.ShowAndPlay();
					
						var saved = pair;

						bridge.AnimMove.onFinish += (sequence) => {
							saved.Value.AnimMove.StopAndHide();
							saved.Value.AnimInSitu.ShowAndPlay();
						};
					}
				}
				else {
					GameState.Set("33_bridges_" + pair.Key + "in_situ", true);
				}
				
				if(Completed() && onComplete != null)
					onComplete();
			}

			HideMoveZones();
			HideSelectZones();
		}
	}
}
