/*
 * Runs a panel puzzle that counts as solved only when four two-position toggles, a ten-step
 * rotating arrow and three vertically dragged sliders all match fixed targets and the ticket tool
 * has been applied. Awake sets the starting sprites and states. Start wires the click and drag
 * handlers, restores any saved layout and registers the ticket task. Every toggle, arrow step,
 * drag release and ticket use ends in CheckWin, which tests IsComplete and on success moves the
 * pointer, sets the solved flag and disables the scene. OnLeave writes the layout through
 * SaveStates, and RestoreStates reads it back on the next Start.
 */
using UnityEngine;

/**
 * Script: Scene_11_zoom_minipanel
 * Description: Minipanel puzzle scene with switches, arrow and ticket
 */

/// <summary>
/// Class represents the minipanel scene.
/// </summary>
public class Scene_11_zoom_minipanel : ZoomSceneWide {
	/// <summary>
	/// Two positions only. TurnSwitch flips between them, and a switch's green lamp is shown while
	/// that switch is Down.
	/// </summary>
	private enum SwitchState {
		Up,
		Down
	};

	private const string T_TICKET = "10_used_ticket"; // tool - Apply Ticket

	// Game states	
	private const string GS_MINIPANEL_OK = "11_zoom_minipanel_ok";
	/// <summary>
	/// Marks that SaveStates has run; without it RestoreStates changes nothing.
	/// </summary>
	private const string GS_STATES_SAVED = "11_zoom_minipanel_states_saved";
	/// <summary>
	/// Prefix for keys built as prefix + index (0 to 2) + "_X" or "_Y", one pair per big switch's
	/// global position.
	/// </summary>
	private const string GS_BIG_SWITCH_STATE = "11_mp_big_switch_";
	/// <summary>
	/// Prefix for keys built as prefix + index 0 to 3; each key stores true when that small switch
	/// was Up at save time.
	/// </summary>
	private const string GS_SWITCH_STATE = "11_mp_switch_";
	/// <summary>
	/// Used alone, without a suffix, as the key for the arrow index, which is saved as a float.
	/// </summary>
	private const string GS_ARROW_STATE = "11_mp_arrow_state_";

	// Names
	private const string TIP_TICKET = "11_zoom_miipanel_ticket"; // Tip - there's hole for bus ticket on the panel
	
	private const string S_APPLY_TICKET = "11/apply_ticket"; // Sound - puts the ticket into hole


	// Switches
	[SerializeField] private ActiveZone m_zoneBigSwitch1;
	[SerializeField] private ActiveZone m_zoneBigSwitch2;
	[SerializeField] private ActiveZone m_zoneBigSwitch3;

	// Arrows
	[SerializeField] private ActiveZone m_zoneMainArrowLeft;
	[SerializeField] private ActiveZone m_zoneMainArrowRight;

	// Small switches
	[SerializeField] private ActiveZone m_zoneSwitch1;
	[SerializeField] private ActiveZone m_zoneSwitch2;
	[SerializeField] private ActiveZone m_zoneSwitch3;
	[SerializeField] private ActiveZone m_zoneSwitch4;

	// Ticket zone
	[SerializeField] private ActiveZone m_zoneApplyTicket;

	// Switches layers
	[SerializeField] private Sprite m_layerBigSwitch1;
	[SerializeField] private Sprite m_layerBigSwitch2;
	[SerializeField] private Sprite m_layerBigSwitch3;

	// Arrow layers
	[SerializeField] private Sprite m_layerMainArrow;
	[SerializeField] private Sprite m_layerPointer;

	// Lamp layers
	[SerializeField] private Sprite m_layerGreenLamp1;
	[SerializeField] private Sprite m_layerSwitchCenter1;
	[SerializeField] private Sprite m_layerSwitchDown1;
	[SerializeField] private Sprite m_layerSwitchUp1;
	[SerializeField] private Sprite m_layerYellowLamp1;

	[SerializeField] private Sprite m_layerGreenLamp2;
	[SerializeField] private Sprite m_layerSwitchCenter2;
	[SerializeField] private Sprite m_layerSwitchDown2;
	[SerializeField] private Sprite m_layerSwitchUp2;
	[SerializeField] private Sprite m_layerYellowLamp2;

	[SerializeField] private Sprite m_layerGreenLamp3;
	[SerializeField] private Sprite m_layerSwitchCenter3;
	[SerializeField] private Sprite m_layerSwitchDown3;
	[SerializeField] private Sprite m_layerSwitchUp3;
	[SerializeField] private Sprite m_layerYellowLamp3;

	[SerializeField] private Sprite m_layerGreenLamp4;
	[SerializeField] private Sprite m_layerSwitchCenter4;
	[SerializeField] private Sprite m_layerSwitchDown4;
	[SerializeField] private Sprite m_layerSwitchUp4;
	[SerializeField] private Sprite m_layerYellowLamp4;

	[SerializeField] private CompositionSequence m_animationTicket; // Animation of the bus ticket going up

	private ApplyToolTask m_ticketTask; // Punch ticket task

	/// <summary>
	/// Index 0 to 3 matches m_zoneSwitch1 to m_zoneSwitch4 and is compared element by element with
	/// m_switchStatesBySol.
	/// </summary>
	private SwitchState[] m_switchStates; // Switch states

	private SwitchState[] m_switchStatesBySol; // Switch states solution

	/// <summary>
	/// Bounds for m_currentPos, matching the ten entries of m_angles (indices 0 to 9).
	/// </summary>
	private int m_leftLimit = 0;
	private int m_rightLimit = 9;

	/// <summary>
	/// Index into m_angles: 5 gives the starting angle -4.85, and IsComplete needs 6, which is
	/// -31.24.
	/// </summary>
	private int m_currentPos = 5; // Current arrow position
	private float[] m_angles = new float[] { 107.09f, 84.81f, 60.51f, 40.93f, 19.21f, -4.85f, -31.24f, -53.85f, -76.31f, -99.83f }; // Possible angles

	/// <summary>
	/// Awake this instance. Set up initial state of the scene.
	/// </summary>
	public override void Awake()
	{
		base.Awake();		
		
		// Visibility here must agree with the states set below. Switches 1 and 3 start Up, so
		// their down layer and green lamp are hidden. Switches 2 and 4 start Down, so their up
		// layer is hidden and their green lamp stays visible. Center layers start hidden, which
		// lets TurnSwitch accept clicks.
		m_layerSwitchCenter1.Hide();
		m_layerSwitchDown1.Hide();
		m_layerYellowLamp1.Hide();
		m_layerGreenLamp1.Hide();

		m_layerSwitchDown2.Show();
		m_layerSwitchUp2.Hide();
		m_layerYellowLamp2.Hide();
		m_layerSwitchCenter2.Hide();

		m_layerSwitchCenter3.Hide();
		m_layerSwitchDown3.Hide();
		m_layerYellowLamp3.Hide();
		m_layerGreenLamp3.Hide();

		m_layerSwitchCenter4.Hide();
		m_layerSwitchUp4.Hide();
		m_layerYellowLamp4.Hide();

		m_switchStates = new SwitchState[4];
		m_switchStates[0] = SwitchState.Up;
		m_switchStates[1] = SwitchState.Down;
		m_switchStates[2] = SwitchState.Up;
		m_switchStates[3] = SwitchState.Down;

		// The target is Up, Up, Down, Down against a start of Up, Down, Up, Down, so switches 2
		// and 3 must each end up flipped.
		m_switchStatesBySol = new SwitchState[4];
		m_switchStatesBySol[0] = SwitchState.Up;
		m_switchStatesBySol[1] = SwitchState.Up;
		m_switchStatesBySol[2] = SwitchState.Down;
		m_switchStatesBySol[3] = SwitchState.Down;

		// Rotates relative to the current rotation to reach the index-5 angle. Later moves use
		// RotateTo with absolute angles from the same table.
		m_layerMainArrow.transform.Rotate(0,0,m_angles[5]);
		m_animationTicket.StopAndHide();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{				
		base.Start();

		// Registers the hint under the same key that CheckWin sets once everything except the
		// ticket is solved.
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneSwitch1.name, "11_mini_panel_hint");

		// Small switch 1
		m_zoneSwitch1.cursor = Cursor.Type.HandAnimated;		
		m_zoneSwitch1.onMouseClick += click => {
			TurnSwitch(0, m_layerSwitchDown1, m_layerSwitchUp1, m_layerSwitchCenter1, m_layerGreenLamp1);
		};

		// Small switch 2
		m_zoneSwitch2.cursor = Cursor.Type.HandAnimated;
		m_zoneSwitch2.onMouseClick += click => {
			TurnSwitch(1, m_layerSwitchDown2, m_layerSwitchUp2, m_layerSwitchCenter2, m_layerGreenLamp2);
		};

		// Small switch 3
		m_zoneSwitch3.cursor = Cursor.Type.HandAnimated;
		m_zoneSwitch3.onMouseClick += click => {
			TurnSwitch(2, m_layerSwitchDown3, m_layerSwitchUp3, m_layerSwitchCenter3, m_layerGreenLamp3);
		};

		// Small switch 4
		m_zoneSwitch4.cursor = Cursor.Type.HandAnimated;
		m_zoneSwitch4.onMouseClick += click => {
			TurnSwitch(3, m_layerSwitchDown4, m_layerSwitchUp4, m_layerSwitchCenter4, m_layerGreenLamp4);
		};

		// Left arrow
		m_zoneMainArrowLeft.cursor = Cursor.Type.MoveLeft;
		m_zoneMainArrowLeft.onMouseClick += obj => {
			RotateTumbler(true);
		};

		// Right arrow
		m_zoneMainArrowRight.cursor = Cursor.Type.MoveRight;
		m_zoneMainArrowRight.onMouseClick += obj => {
			RotateTumbler(false);
		};

		// Switch 1
		m_layerBigSwitch1.cursor = Cursor.Type.HandAnimated;
		m_layerBigSwitch1.onMouseDown += responder => {
			MoveSwitch(m_layerBigSwitch1, m_zoneBigSwitch1);
		};

		// Switch 2
		m_layerBigSwitch2.cursor = Cursor.Type.HandAnimated;
		m_layerBigSwitch2.onMouseDown += responder => {
			MoveSwitch(m_layerBigSwitch2, m_zoneBigSwitch2);
		};

		// Switch 3
		m_layerBigSwitch3.cursor = Cursor.Type.HandAnimated;
		m_layerBigSwitch3.onMouseDown += responder => {
			MoveSwitch(m_layerBigSwitch3, m_zoneBigSwitch3);
		};

		// Runs after the handlers are wired, so restored switches go through the same TurnSwitch
		// path as clicks.
		RestoreStates();

		// Ticket zone tate
		m_ticketTask = AddApplyToolTask(T_TICKET, m_zoneApplyTicket, task => {
			m_zoneApplyTicket.Hide();
			// On first use the ticket plays its sound and animation, and CheckWin(true) lets the
			// ticket count even though the task is not yet marked complete. Otherwise the
			// animation is shown rewound instead of being replayed.
			if (!task.complete) {
				PlaySound(S_APPLY_TICKET);
				m_animationTicket.ShowAndPlay();				
				CheckWin(true);
			
			} else {		
				m_animationTicket.Show();
				m_animationTicket.Rewind(true);
			}
			
		}, TIP_TICKET);
	}

	/// <summary>
	/// Rotates the tumbler.
	/// </summary>
	/// <param name="left">If set to <c>true</c> left.</param>
	private void RotateTumbler(bool left) {
		
		// The sound plays even at a limit. There the position does not change, but the arrow still
		// re-runs its rotation.
		PlaySound("11/move_cursor");

		// Clamps to 0..9: at 9 a right click keeps 9, and at 0 a left click keeps 0.
		if (left && m_currentPos > m_leftLimit) {
			m_currentPos--;
			
		} else if (!left && m_currentPos < m_rightLimit) {
			m_currentPos++;
		}

		// Both arrow zones are hidden for the 0.5 s rotation so clicks cannot stack. The callback
		// shows them again and only then checks for a win against the new position.
		m_zoneMainArrowRight.Hide();
		m_zoneMainArrowLeft.Hide();
		m_layerMainArrow.RunAction(Actions.Sequence.Create(
			Actions.RotateTo.Create(0.5f,m_angles[m_currentPos]),
			Actions.CallFunc.Create(delegate {
				m_zoneMainArrowRight.Show();
				m_zoneMainArrowLeft.Show();
				CheckWin();
			})	
		));
	}

	/// <summary>
	/// Turns the switch.
	/// </summary>
	/// <param name="number">Number.</param>
	/// <param name="layerSwitchDown">Layer switch down.</param>
	/// <param name="layerSwitchUp">Layer switch up.</param>
	/// <param name="layerSwitchCenter">Layer switch center.</param>
	/// <param name="layerGreenLamp">Layer green lamp.</param>
	private void TurnSwitch(int number, Sprite layerSwitchDown, Sprite layerSwitchUp, Sprite layerSwitchCenter, Sprite layerGreenLamp) {
		// A visible center layer means a 0.5 s flip is still running (it is shown here and hidden
		// by the timer). Clicks during that time are ignored, so the state cannot flip twice
		// mid-animation.
		if (!layerSwitchCenter.visible) {
			PlaySound("11/click");
			switch (m_switchStates[number]) {
			case SwitchState.Down:
				{
					// Down to Up: the down sprite fades, the center sprite shows for 0.5 s, then
					// the up sprite appears and the green lamp goes off.
					m_switchStates[number] = SwitchState.Up;
					layerSwitchDown.FadeOutAndHide();
					layerSwitchCenter.ShowAndFadeIn();
					AddTimer(0.5f, timer => {
						layerSwitchCenter.FadeOutAndHide();
						layerSwitchUp.ShowAndFadeIn();
					});
					layerGreenLamp.FadeOutAndHide();
					break;
				}
			case SwitchState.Up:
				{
					// Up to Down mirrors the case above and lights the green lamp.
					m_switchStates[number] = SwitchState.Down;
					layerSwitchUp.FadeOutAndHide();
					layerSwitchCenter.ShowAndFadeIn();
					AddTimer(0.5f, timer => {
						layerSwitchCenter.FadeOutAndHide();
						layerSwitchDown.ShowAndFadeIn();
					});
					layerGreenLamp.ShowAndFadeIn();
					break;
				}
			default:
				{
					break;
				}
			}
			CheckWin();
		}
	}

	/// <summary>
	/// Moves the switch.
	/// </summary>
	/// <param name="layerSwitch">Layer switch.</param>
	/// <param name="edge">Edge.</param>
	private void MoveSwitch(Sprite layerSwitch, ActiveZone edge) {
		// X is captured once so the slider moves only vertically. dist is the collider's height
		// and is used for snapping on release.
		float sX = layerSwitch.globalPos.x;
		float dist = Mathf.Abs(edge.collider.bounds.max.y - edge.collider.bounds.min.y);
		AudioItem sound = null;
		App.TrackMouse(onTrack =>  {
			// Mouse positions outside the collider's vertical bounds are ignored, so the slider
			// stays inside them.
			if (edge.collider.bounds.min.y < onTrack.y) {
				if (edge.collider.bounds.max.y > onTrack.y) {
					// A drag sound is started only when none is playing. Its onFinish clears the
					// reference so a new one starts if dragging continues.
					if (sound == null) {
						sound = PlaySound("11/move_cursor_2");
						sound.onFinish += item => { sound = null;};
					}
					if ((sound != null)) {
						// Volume grows with how far the slider jumps this frame (the distance
						// between its old y and the mouse y), scaled by the global sound volume.
						sound.volume = Mathf.Abs(layerSwitch.globalPos.y - onTrack.y) * AudioSystem.SoundVolume;
					}
					layerSwitch.globalPos = new Vector2(sX, onTrack.y);
				}
			}			
		}, onFinish => {
			sound = null;
			StopSound("11/move_cursor_2");
			// Snaps on release by quarters of the height. With bounds 100 to 300 (dist 200), y
			// above 250 goes to 300, y below 150 goes to 100, and anything else goes to the
			// middle, 200.
			if (layerSwitch.globalPos.y > (edge.collider.bounds.max.y - dist/4f)) {
				layerSwitch.globalPos = new Vector2(sX, edge.collider.bounds.max.y);
			} else if(layerSwitch.globalPos.y < (edge.collider.bounds.min.y + dist/4f)) {
				layerSwitch.globalPos = new Vector2(sX, edge.collider.bounds.min.y);
			} else {
				    layerSwitch.globalPos = new Vector2(sX, edge.collider.bounds.min.y + dist/2f);
			}
			
			CheckWin();
		});
	}

	/// <summary>
	/// Checks the win.
	/// </summary>
	/// <param name="fromTask">If set to <c>true</c> from task.</param>
	private void CheckWin(bool fromTask = false) {
		// IsComplete(true) skips the ticket requirement, so the hint flag is set as soon as the
		// switches, arrow and sliders are right.
		if (IsComplete(true)) {
			GameState.Set("11_mini_panel_hint", true);
		}

		// Solving also needs the ticket unless fromTask is true. On success the pointer slides to
		// local x 840 over 0.3 s and the scene is disabled after 1.5 s.
		if (IsComplete(fromTask)) {
			m_layerPointer.MoveTo(new Vector2(840, m_layerPointer.transform.localPosition.y), 0.3f);
			GameState.Set(GS_MINIPANEL_OK, true);
			DisableAt(1.5f);
		}
	}

	/// <summary>
	/// Determines whether this instance is complete the specified fromTask.
	/// </summary>
	/// <returns><c>true</c> if this instance is complete the specified fromTask; otherwise, <c>false</c>.</returns>
	/// <param name="fromTask">If set to <c>true</c> from task.</param>
	private bool IsComplete(bool fromTask = false) {
		
		bool switchesCompleted =  m_switchStates[0] == m_switchStatesBySol[0] &&
			m_switchStates[1] == m_switchStatesBySol[1] &&
			m_switchStates[2] == m_switchStatesBySol[2] &&
			m_switchStates[3] == m_switchStatesBySol[3];
		
		bool arrowCompleted = m_currentPos == 6;
		
		// These checks use local y, while MoveSwitch snaps global positions. Slider 3 must rest
		// between 280 and 325, whereas sliders 1 and 2 only need to be above a threshold.
		bool bigSwitchesCompleted = m_layerBigSwitch1.transform.localPosition.y > 650 && 
									m_layerBigSwitch2.transform.localPosition.y > 340 && 
									m_layerBigSwitch3.transform.localPosition.y < 325 &&
									m_layerBigSwitch3.transform.localPosition.y > 280;

		// fromTask stands in for the ticket when this is called from the task callback, where
		// task.complete is still false.
		bool complete = (switchesCompleted && arrowCompleted && bigSwitchesCompleted && (m_ticketTask.complete || fromTask)); 


		return complete;
	}

	/// <summary>
	/// Restores the states.
	/// </summary>
	private void RestoreStates() {
		
		if (GameState.Has(GS_STATES_SAVED)) {
			
			// The arrow index was saved as a float and is truncated back to int. The key is read
			// without a default because SaveStates always writes it together with GS_STATES_SAVED.
			m_currentPos = (int)((float)GameState.Get(GS_ARROW_STATE));
			
			// Rotates back to the saved angle with the same 0.5 s animation and callback as a
			// click, including a CheckWin at the end.
			m_layerMainArrow.RunAction(Actions.Sequence.Create(
				Actions.RotateTo.Create(0.5f,m_angles[m_currentPos]),
				Actions.CallFunc.Create(delegate {
					// Restore main arrow position
					m_zoneMainArrowRight.Show();
					m_zoneMainArrowLeft.Show();
					CheckWin();
				})
			));

			// Each state is loaded inverted: a stored true (saved Up) becomes Down here. The
			// TurnSwitch calls below then flip it back to Up and fade in the matching sprite and
			// lamp.
			m_switchStates[0] = (bool)GameState.Get(GS_SWITCH_STATE + 0, false) == true ? SwitchState.Down : SwitchState.Up;
			m_switchStates[1] = (bool)GameState.Get(GS_SWITCH_STATE + 1, false) == true ? SwitchState.Down : SwitchState.Up;
			m_switchStates[2] = (bool)GameState.Get(GS_SWITCH_STATE + 2, false) == true ? SwitchState.Down : SwitchState.Up;
			m_switchStates[3] = (bool)GameState.Get(GS_SWITCH_STATE + 3, false) == true ? SwitchState.Down : SwitchState.Up;

			// Restore small switches
			TurnSwitch(0, m_layerSwitchDown1, m_layerSwitchUp1, m_layerSwitchCenter1, m_layerGreenLamp1);
			TurnSwitch(1, m_layerSwitchDown2, m_layerSwitchUp2, m_layerSwitchCenter2, m_layerGreenLamp2);
			TurnSwitch(2, m_layerSwitchDown3, m_layerSwitchUp3, m_layerSwitchCenter3, m_layerGreenLamp3);
			TurnSwitch(3, m_layerSwitchDown4, m_layerSwitchUp4, m_layerSwitchCenter4, m_layerGreenLamp4);

			// Restore big switches
			float X = (float)GameState.Get(GS_BIG_SWITCH_STATE + 0 + "_X", m_layerBigSwitch1.globalPos.x);
			float Y = (float)GameState.Get(GS_BIG_SWITCH_STATE + 0 + "_Y", m_layerBigSwitch1.globalPos.y);
			m_layerBigSwitch1.globalPos = new Vector2(X,Y);
		
			X = (float)GameState.Get(GS_BIG_SWITCH_STATE + 1 + "_X", m_layerBigSwitch2.globalPos.x);
			Y = (float)GameState.Get(GS_BIG_SWITCH_STATE + 1 + "_Y", m_layerBigSwitch2.globalPos.y);
			m_layerBigSwitch2.globalPos = new Vector2(X,Y);

			X = (float)GameState.Get(GS_BIG_SWITCH_STATE + 2 + "_X", m_layerBigSwitch3.globalPos.x);
			Y = (float)GameState.Get(GS_BIG_SWITCH_STATE + 2 + "_Y", m_layerBigSwitch3.globalPos.y);
			m_layerBigSwitch3.globalPos = new Vector2(X,Y);
		}
	
	}

	/// <summary>
	/// Saves the states.
	/// </summary>
	private void SaveStates() {

		GameState.Set(GS_STATES_SAVED, true);
		// Stored as a float; RestoreStates casts it back to int.
		GameState.Set(GS_ARROW_STATE, (float)m_currentPos);

		// Stores true for Up, the value that RestoreStates inverts before replaying TurnSwitch.
		GameState.Set(GS_SWITCH_STATE + 0, m_switchStates[0] == SwitchState.Up);
		GameState.Set(GS_SWITCH_STATE + 1, m_switchStates[1] == SwitchState.Up);
		GameState.Set(GS_SWITCH_STATE + 2, m_switchStates[2] == SwitchState.Up);
		GameState.Set(GS_SWITCH_STATE + 3, m_switchStates[3] == SwitchState.Up);

		GameState.Set(GS_BIG_SWITCH_STATE + 0 + "_X", m_layerBigSwitch1.globalPos.x);
		GameState.Set(GS_BIG_SWITCH_STATE + 0 + "_Y", m_layerBigSwitch1.globalPos.y);
		GameState.Set(GS_BIG_SWITCH_STATE + 1 + "_X", m_layerBigSwitch2.globalPos.x);
		GameState.Set(GS_BIG_SWITCH_STATE + 1 + "_Y", m_layerBigSwitch2.globalPos.y);
		GameState.Set(GS_BIG_SWITCH_STATE + 2 + "_X", m_layerBigSwitch3.globalPos.x);
		GameState.Set(GS_BIG_SWITCH_STATE + 2 + "_Y", m_layerBigSwitch3.globalPos.y);

	}

	public override void OnLeave()
	{
		// State is saved before the base OnLeave runs.
		SaveStates();
		base.OnLeave();
	}
}
