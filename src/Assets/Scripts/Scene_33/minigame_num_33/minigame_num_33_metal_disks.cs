/*
 * Runs a disk minigame in which every disk must sit on its winning side and be turned back
 * upright. After that, a ship is applied and a press is collected to finish. Each disk reports
 * drags through onUpdate, and IsWin is checked there and in Start. WinActions freezes the disks,
 * saves the solved flag and reveals the ship zone. The ship task then chains the insert, close and
 * open-hole animations before the press can be taken.
 */
using UnityEngine;
using System.Collections.Generic;

public class minigame_num_33_metal_disks : MinigameScene {

	private const string T_PRESS = "33_press_from_the_book";

	[SerializeField]
	private List<num_mg33_disk> m_disks;

	[SerializeField]
	private ActiveZone m_zoneApplyShip;

	[SerializeField]
	private CompositionSequence m_animationClose;
	[SerializeField]
	private CompositionSequence m_animationOpenHole;
	[SerializeField]
	private CompositionSequence m_animationInsertShip;

	[SerializeField]
	private GameContainer m_rightPartContoiner;

	[SerializeField]
	private ActiveZone m_zoneTakePress;
	[SerializeField]
	private Sprite m_layerPress;

	[SerializeField]
	private ActiveZone m_zoneInputBlocker;

	[SerializeField]
	private ActiveZone m_leftSphereZone;
	[SerializeField]
	private ActiveZone m_rightSphereZone;

	/// <summary>
	/// Keeps the per-drag onUpdate check from running WinActions more than once.
	/// </summary>
	private bool m_isWin;

	public override void Awake() {
		base.Awake();

		m_returnLocationID = "33_hall";

		m_zoneApplyShip.Hide();
		m_zoneTakePress.Hide();
		m_layerPress.Hide();

		m_animationClose.StopAndHide();
		m_animationInsertShip.StopAndHide();
		m_animationOpenHole.StopAndHide();
	}

	public void WinActions() {
		m_isWin = true;
		AllStop();
		m_zoneApplyShip.Show();
		GameState.Set("33_mg_disks_solved", true);
		readyToPlay = false;
		Debug.Log("State Set!!!");

		MinigamePanel.Hide();
		InventoryPanel.Show();
		AddTimer(0.5f, t => {
			ShowTip("33_mg_metal_disks_complete");
		});
	}

	public override void Start() {
		base.Start();

		if(GameState.Has("33_mg_disks_solved")) {
			foreach(var item in m_disks) {
				
				item.angle = item.winAngle;
			}
			WinActions();
			Debug.Log("Disks win state seted!!!");
			readyToPlay = false;
		} else {
			RandomPos();
		}

		foreach(var item in m_disks) {

			item.findeDisk = FindeDisk;
			// Each disk starts turned between 90 and 270 degrees, away from the near-0 or near-360
			// angle that IsWin requires.
			item.transform.eulerAngles = new Vector3(0f, 0f, Randomizer.Float(90f, 270f));
			item.m_zoneInputBlocker = m_zoneInputBlocker;
			item.m_zoneLeftSphere = m_leftSphereZone;
			item.m_zoneRightSphere = m_rightSphereZone;
			item.onUpdate = a => {
				if(m_isWin == false && IsWin()) {
					WinActions();
				}
			};
		}

		// This repeats the earlier solved check because the loop above overwrote the zero rotation
		// left by the first WinActions, and WinActions zeroes it again through AllStop.
		if(GameState.Has("33_mg_disks_solved")) {
			foreach(var item in m_disks) {

				item.angle = item.winAngle;
			}
			readyToPlay = false;
			WinActions();
			Debug.Log("Disks win state seted!!!");
		}

		if(m_isWin == false && IsWin()) {
			WinActions();
		}

		AddApplyToolTask("34_ship", m_zoneApplyShip, task => {
			m_zoneApplyShip.Hide();
			if(!task.complete) {
				PlaySound("33/mg_ball/apply_ship");
				m_animationInsertShip.ShowAndPlay();
				m_animationInsertShip.onFinish = seq => {
					PlaySound("33/mg_ball/close");
					m_animationClose.ShowAndPlay();
					m_rightPartContoiner.Hide();
				};
				m_animationClose.onFinish = seq => {
					m_animationOpenHole.ShowAndPlay();
					m_animationClose.Hide();
					m_layerPress.Show();
				};
				m_animationOpenHole.onFinish = a =>{
					m_zoneTakePress.Show();
				};
			} else {
				m_rightPartContoiner.Hide();
				m_animationInsertShip.StopAndHide();
				m_animationClose.StopAndHide();
				m_animationOpenHole.Show();
				m_animationOpenHole.Rewind(true);
				m_layerPress.Show();
				m_zoneTakePress.Show();

				AllStop();
			}
			
		}, "33_mg_ball_apply_ship");

		AddFindToolTask(T_PRESS, m_layerPress.gameObject, m_zoneTakePress, task => {
			m_zoneTakePress.Hide();
			if(task.complete) {
				AddTimer(0.5f, timer => {
					OnComplete();
				});
			}
			
		});
	}

	/// <summary>
	/// For the press only, the minigame completes 1.5 seconds after the found-tool sequence ends.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool) {
		base.OnToolFoundFinish(tool);
		if(tool.name == T_PRESS) {
			AddTimer(1.5f, timer => {
				OnComplete();
			});
		}
	}

	public void AllStop() {
		foreach(var item in m_disks) {
			item.StopRot();
			item.Aligne();
		}
	}

	/// <summary>
	/// Uses List.Find to return the first disk with this size and side, or null if there is none.
	/// Disks call it through findeDisk to get their swap partner.
	/// </summary>
	public num_mg33_disk FindeDisk(num_mg33_disk.diskOrientation tOrientation, int tSize) {
		return m_disks.Find(disk => {
			return disk.diskSize == tSize && disk.currOrientation == tOrientation;
		});
	}


	/// <summary>
	/// This scramble is fixed: it swaps the side and position of disks 0 and 3 and of disks 2 and
	/// 5, so the list needs at least six entries.
	/// </summary>
	public void RandomPos() {
		var tempOrientation = m_disks[0].currOrientation;
		m_disks[0].currOrientation = m_disks[3].currOrientation;
		m_disks[3].currOrientation = tempOrientation;
		var tempPos = m_disks[0].transform.position;
		m_disks[0].transform.position = m_disks[3].transform.position;
		m_disks[3].transform.position = tempPos;

		tempOrientation = m_disks[2].currOrientation;
		m_disks[2].currOrientation = m_disks[5].currOrientation;
		m_disks[5].currOrientation = tempOrientation;
		tempPos = m_disks[2].transform.position;
		m_disks[2].transform.position = m_disks[5].transform.position;
		m_disks[5].transform.position = tempPos;
	}

	public void SkipAnimDisks() {
		foreach(var item in m_disks) {
			item.HideZone();
			item.AligneAnim();
		}
		WinActions();
	}

	/// <summary>
	/// Walks the disks in list order and stops at the first one that is off its winning side or not
	/// upright. Upright means z matches 0 or 360 through IsSame with 10 as the last argument, since
	/// Euler z can read just under 360. Every disk that passes is snapped to exactly zero on the
	/// way.
	/// </summary>
	public bool IsWin() {
		foreach(var item in m_disks) {
			if(MG_Tools.MG_Tool_Functions.IsSame(item.transform.eulerAngles.z, 0f, 10f) || MG_Tools.MG_Tool_Functions.IsSame(item.transform.eulerAngles.z, 360f, 10f)) {
				if(item.currOrientation == item.winOrientation) {
					item.transform.eulerAngles = Vector3.zero;
					continue;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each misplaced disk swaps side and position with the disk half the list away. With six
	/// disks, half is 3, so index 1 pairs with 4 and index 4 with 1. The disks are then animated
	/// upright and WinActions runs.
	/// </summary>
	public override void OnSkip() {
		for(int i = 0; i < m_disks.Count; i++) {
			if(m_disks[i].currOrientation != m_disks[i].winOrientation) {
				var start = m_disks.Count / 2;

				int index = (i < start ? i + start : i - start);

				var tempOrientation = m_disks[i].currOrientation;
				m_disks[i].currOrientation = m_disks[index].currOrientation;
				m_disks[index].currOrientation = tempOrientation;

				var tempPos = m_disks[i].transform.position;
				m_disks[i].transform.position = m_disks[index].transform.position;
				m_disks[index].transform.position = tempPos;
			}
		}
		SkipAnimDisks();
	}
}
