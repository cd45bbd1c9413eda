/*
 * Runs the ornithopter close-up. Pressing the start button opens the hangar doors and unrolls a
 * paper, and then six lever zones and an instruction zone appear. The levers respond only once the
 * balloon flag and the instruction flag are both set. The player must then pull them in index
 * order 0 to 5; each correct pull hides its zone and moves the true ready_to_fly flag one step on.
 * A wrong pull schedules ResetLevers after one second, which shows every lever zone again and
 * replays the stored return animations. Pulling lever 5 in turn loads the meadow level.
 */
using UnityEngine;

public class Scene_12_zoom_ornothopter : QuestScene {
	#region Constants

	private const string GS_ORNOTOPTER_START = "12_ornotopter_start";
	private const string GS_INSTRUCTION_COMPLETE = "12_instruction_complete";
	private const string GS_BALLOON_DONE = "11_balloon_done";


	private const string T_GAFF = "12_boathook";

	private const string LVL_12_HANGAR = "12_hangar";
	private const string LVL_13_MEADOW = "13_meadow";
	private const string LVL_Z_NOTE = "12_zoom_note";
	#endregion

	#region SerializeFields

	[SerializeField] ActiveZone m_zoneStartButton;
	[SerializeField] ActiveZone m_zoneLever1;
	[SerializeField] ActiveZone m_zoneLever2;
	[SerializeField] ActiveZone m_zoneLever3;
	[SerializeField] ActiveZone m_zoneLever4;
	[SerializeField] ActiveZone m_zoneLever5;
	[SerializeField] ActiveZone m_zoneLever6;
	[SerializeField] ActiveZone m_zoneTakeGaff;
	[SerializeField] ActiveZone m_zoneInstruction;
	[SerializeField] ActiveZone m_zonePortalBack;
	[SerializeField] ActiveZone m_zoneTipFuel;


	[SerializeField] Sprite m_layerLever1;
	[SerializeField] Sprite m_layerLever2;
	[SerializeField] Sprite m_layerLever3;
	[SerializeField] Sprite m_layerLever4Up;
	[SerializeField] Sprite m_layerLever4Down;
	[SerializeField] Sprite m_layerLever51;
	[SerializeField] Sprite m_layerLever52;
	[SerializeField] Sprite m_layerLever6;
	[SerializeField] Sprite m_layerGaff;
	[SerializeField] Sprite m_layerInstruction;
	[SerializeField] Sprite m_ponterGas;



	[SerializeField] CompositionSequence m_animationOilEmpty;
	[SerializeField] CompositionSequence m_animationOilFull;
	[SerializeField] CompositionSequence m_animationOpenDoor;
	[SerializeField] CompositionSequence m_animationPaper;
	#endregion

	/// <summary>
	/// Index of the lever expected next. It grows by one with each correct pull, reaching 6 after
	/// lever 5, and drops back to 0 on a wrong pull.
	/// </summary>
	private int m_lastIndex;

	/// <summary>
	/// One slot per lever number 0 to 5. TurnLever fills each slot with that lever's animation back
	/// to rest, and ResetLevers runs every filled slot.
	/// </summary>
	System.Action[] m_actions = new System.Action[6];
	/// <summary>
	/// Starts with every lever zone and the instruction zone hidden and the door, paper and oil
	/// sequences stopped. Lever 4's up pose is hidden so that it starts in the down pose. The zones
	/// come back through the start trigger or ValidateLayers.
	/// </summary>
	public override void Awake() {
		base.Awake();
		m_returnLocationID = LVL_12_HANGAR;
		CreateLevelLink(m_zonePortalBack, LVL_12_HANGAR, Cursor.Type.MoveDown);
		m_animationPaper.StopAndHide();
		m_animationOpenDoor.Stop();
		m_zoneTipFuel.Hide();
		m_animationOilEmpty.StopAndHide();
		m_animationOilFull.StopAndHide();
		m_layerLever4Up.Hide();
		m_zoneLever2.Hide();
		m_zoneLever3.Hide();
		m_zoneLever4.Hide();
		m_zoneLever1.Hide();
		m_zoneLever5.Hide();
		m_zoneLever6.Hide();
		m_layerInstruction.Hide();
		m_zoneLever1.cursor = Cursor.Type.HandAnimated;
		m_zoneLever2.cursor = Cursor.Type.HandAnimated;
		m_zoneLever3.cursor = Cursor.Type.HandAnimated;
		m_zoneLever4.cursor = Cursor.Type.HandAnimated;
		m_zoneLever5.cursor = Cursor.Type.HandAnimated;
		m_zoneLever6.cursor = Cursor.Type.HandAnimated;
		m_zoneInstruction.cursor = Cursor.Type.Zoom;
		m_zoneInstruction.Hide();

	}
	public override void Start() {
		base.Start();
		// Ties each lever zone to the ready_to_fly flag of the same number. TurnLever and
		// ResetLevers move these flags as the sequence advances.
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneLever1.name, "12_ornitopter_ready_to_fly_0");

		GlobalHint.RegisterMiniQuestInfo(name, m_zoneLever2.name, "12_ornitopter_ready_to_fly_1");

		GlobalHint.RegisterMiniQuestInfo(name, m_zoneLever3.name, "12_ornitopter_ready_to_fly_2");

		GlobalHint.RegisterMiniQuestInfo(name, m_zoneLever4.name, "12_ornitopter_ready_to_fly_3");

		GlobalHint.RegisterMiniQuestInfo(name, m_zoneLever5.name, "12_ornitopter_ready_to_fly_4");

		GlobalHint.RegisterMiniQuestInfo(name, m_zoneLever6.name, "12_ornitopter_ready_to_fly_5");

		GlobalHint.RegisterMiniQuestInfo(name, m_zoneInstruction.name, GS_INSTRUCTION_COMPLETE, false);

		ShowTipOnClick(m_zoneTipFuel, "12_fuel");

		AddFindToolTask(T_GAFF, m_layerGaff.gameObject, m_zoneTakeGaff);

		// Each lever handler passes TurnLever four things: its number, an animation to the pulled
		// pose, an animation back to rest, and its own zone.
		m_zoneLever1.onMouseClick += (responder) => {
			TurnLever(0, ()=> {
				m_layerLever1.RunAction(
					Actions.Spawn.Create(
						Actions.RotateTo.Create(0.5f, -20),
						Actions.LocalMoveTo.Create(0.5f, new Vector3(1554, 682, -200))
					)
				);
			}, () => {
				m_layerLever1.RunAction(
					Actions.Spawn.Create(
						Actions.RotateTo.Create(0.5f, 0),
						Actions.LocalMoveTo.Create(0.5f, new Vector3(1546.226f, 662.3668f, -200))
					)
				);
			}, responder as ActiveZone);
		};

		m_zoneLever2.onMouseClick += (responder) => {
			TurnLever(1, ()=> {
				m_layerLever2.RunAction(
					Actions.Spawn.Create(
						Actions.RotateTo.Create(0.5f, 6),
						Actions.LocalMoveTo.Create(0.5f, new Vector3(718, 952, -200))
					)
				);
			}, () => {
				m_layerLever2.RunAction(
					Actions.Spawn.Create(
						Actions.RotateTo.Create(0.5f, 0),
						Actions.LocalMoveTo.Create(0.5f, new Vector3(714f, 970f, -200f))
					)
				);
			}, responder as ActiveZone);
		};

		m_zoneLever3.onMouseClick += (responder) => {
			TurnLever(2, ()=> {
				m_layerLever3.RunAction(
					Actions.LocalMoveTo.Create(0.5f, new Vector3(462, 1082, -500))
				);
			}, () => {
				m_layerLever3.RunAction(
					Actions.LocalMoveTo.Create(0.5f, new Vector3(459f, 1276f, -500f))
				);
			}, responder as ActiveZone);
		};

		// Lever 4 shows its pull by cross-fading between two sprites instead of moving one.
		m_zoneLever4.onMouseClick += (responder) => {
			TurnLever(3, ()=> {
				m_layerLever4Down.FadeOutAndHide();
				m_layerLever4Up.ShowAndFadeIn();
			}, () => {
				m_layerLever4Down.ShowAndFadeIn();
				m_layerLever4Up.FadeOutAndHide();
			}, responder as ActiveZone);
		};

		m_zoneLever5.onMouseClick += (responder) => {
			TurnLever(4, ()=> {
				m_layerLever51.RunAction(
					Actions.Spawn.Create(
						Actions.RotateTo.Create(0.5f, 54),
						Actions.LocalMoveTo.Create(0.5f, new Vector3(1239f, 976f, -200f))
					)
				);
				m_layerLever52.RunAction(
					Actions.Spawn.Create(
						Actions.RotateTo.Create(0.5f, 30),
						Actions.LocalMoveTo.Create(0.5f, new Vector3(1272, 970, -200))
					)
				);
			}, () => {
				m_layerLever51.RunAction(
					Actions.Spawn.Create(
						Actions.RotateTo.Create(0.5f, 0),
						Actions.LocalMoveTo.Create(0.5f, new Vector3(1226f, 928f, -200f))
					)
				);
				m_layerLever52.RunAction(
					Actions.Spawn.Create(
						Actions.RotateTo.Create(0.5f, 0),
						Actions.LocalMoveTo.Create(0.5f, new Vector3(1261, 925, -200))
					)
				);
			}, responder as ActiveZone);
		};

		// Lever 6 shows its pull by squashing its sprite to 82% of its height.
		m_zoneLever6.onMouseClick += (responder) => {
			TurnLever(5, ()=> {
				m_layerLever6.RunAction(Actions.ScaleTo.Create(0.5f, new Vector3(1, 0.82f, 1)));
			}, () => {
				m_layerLever6.RunAction(Actions.ScaleTo.Create(0.5f, new Vector3(1, 1, 1)));
			}, responder as ActiveZone);
		};


		// On the first press, while the task is not yet complete, this records the start flag and
		// chains the door animation, then the paper, then shows the zones. On later loads it shows
		// both sequences rewound and shows the zones at once.
		AddTriggerTask(m_zoneStartButton, (task)=>{
			m_zoneStartButton.Hide();
			if(!task.complete) {
				GameState.Set(GS_ORNOTOPTER_START, true);
				PlaySound("12/open_angar_doors");
				m_animationOpenDoor.ShowAndPlay();
				m_animationOpenDoor.onFinish = (sequence) => {
					m_animationPaper.ShowAndPlay();
				};
				m_animationPaper.onFinish = (sequence) => {
					m_zoneInstruction.Show();
					m_zoneLever2.Show();
					m_zoneLever3.Show();
					m_zoneLever4.Show();
					m_zoneLever1.Show();
					m_zoneLever5.Show();
					m_zoneLever6.Show();
				};
			} else {
				m_animationOpenDoor.Show();
				m_animationOpenDoor.Rewind(true);
				m_animationPaper.Show();
				m_animationPaper.Rewind(true);
				m_zoneInstruction.Show();
				m_zoneLever2.Show();
				m_zoneLever3.Show();
				m_zoneLever4.Show();
				m_zoneLever1.Show();
				m_zoneLever5.Show();
				m_zoneLever6.Show();
			}
			// The oil gauge follows the balloon flag. With the flag, the full-oil sequence plays
			// and the gas pointer sits at x 311. Without it, the empty sequence plays and the fuel
			// tip zone is shown.
			if(GameState.Has(GS_BALLOON_DONE)) {
				m_zoneTipFuel.Hide();
				m_ponterGas.x = 311;
				m_animationOilEmpty.StopAndHide();
				m_animationOilFull.ShowAndPlay();
			} else {
				m_zoneTipFuel.Show();
				m_animationOilEmpty.ShowAndPlay();
				m_animationOilFull.StopAndHide();
			}
		}, Cursor.Type.HandAnimated);

		// Closing the instruction card sets the instruction flag once. If the balloon is already
		// done, it also sets ready_to_fly_0, which starts the lever order at step 0.
		m_zoneInstruction.onMouseClick += (responder) => {
			ShowPostCard(m_layerInstruction, ()=> {
				if(!GameState.Has(GS_INSTRUCTION_COMPLETE)) {
					if(GameState.Has(GS_BALLOON_DONE)) {
						GameState.Set("12_ornitopter_ready_to_fly_0", true);
					}
					GameState.Set(GS_INSTRUCTION_COMPLETE, true);
				}
			});
		};

		// Shows the levers right away when both flags were already set on an earlier visit.
		ValidateLayers();
	}

	/// <summary>
	/// Rechecks the flags after a zoom view closes, since they may have changed while it was open.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom) {
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	/// <summary>
	/// Shows all six lever zones only when the balloon and instruction flags are both set. It never
	/// hides them.
	/// </summary>
	void ValidateLayers () {
		if(GameState.Has(GS_BALLOON_DONE) &&
			GameState.Has(GS_INSTRUCTION_COMPLETE)) {
			m_zoneLever2.Show();
			m_zoneLever3.Show();
			m_zoneLever4.Show();
			m_zoneLever1.Show();
			m_zoneLever5.Show();
			m_zoneLever6.Show();
		}
	}

	/// <summary>
	/// Example: with m_lastIndex at 2, pulling lever 2 clears flag 2, sets flag 3, raises
	/// m_lastIndex to 3 and hides that zone. Pulling lever 4 instead plays its pulled pose, stores
	/// its return animation, starts a one-second reset timer and sets m_lastIndex back to 0.
	/// </summary>
	void TurnLever(int number, System.Action on, System.Action off, ActiveZone zone) {
		// Until both flags are set, a pull only shows a tip and nothing moves.
		if(!GameState.Has(GS_BALLOON_DONE) ||
			!GameState.Has(GS_INSTRUCTION_COMPLETE)) {
			ShowTip("12_click_on_lever");
			return;
		}
		if(on != null) {
			on();
		}
		m_actions[number] = off;
		// The clip number is the lever number modulo 3, so levers 0 and 3 play clip 0 and lever 4
		// plays clip 1.
		PlaySound("12/turn_lever_" + number%3);
		if(m_lastIndex != number) {
			AddTimer(1.0f, (timer)=>{
				ResetLevers();
			});
			m_lastIndex = 0;
		} else {
			// Moves the true flag from the current step to the next. The pre-increment makes the
			// second Set use the advanced index.
			GameState.Set(string.Format("12_ornitopter_ready_to_fly_{0}", m_lastIndex), false);
			GameState.Set(string.Format("12_ornitopter_ready_to_fly_{0}", ++m_lastIndex), true);
			zone.Hide();
			// Lever 5 is last in the order, so reaching this point means all six levers were
			// pulled in turn.
			if(number == 5) {
				Win();
			}
		}
	}

	void Win() {
		App.LoadLevel(LVL_13_MEADOW);
	}

	/// <summary>
	/// Undoes a wrong sequence. It shows every zone again and, when GameState has flag 0, sets flag
	/// 0 and clears flags 1 to 5. It then runs every stored return animation.
	/// </summary>
	void ResetLevers() {
		m_zoneLever2.Show();
		m_zoneLever3.Show();
		m_zoneLever4.Show();
		m_zoneLever1.Show();
		m_zoneLever5.Show();
		m_zoneLever6.Show();
		if(GameState.Has("12_ornitopter_ready_to_fly_0")) {
			GameState.Set("12_ornitopter_ready_to_fly_0", true);
			GameState.Set("12_ornitopter_ready_to_fly_1", false);
			GameState.Set("12_ornitopter_ready_to_fly_2", false);
			GameState.Set("12_ornitopter_ready_to_fly_3", false);
			GameState.Set("12_ornitopter_ready_to_fly_4", false);
			GameState.Set("12_ornitopter_ready_to_fly_5", false);
		}
		foreach (var action in m_actions) {
			if(action != null) {
				action();
			}
		}
	}
}
