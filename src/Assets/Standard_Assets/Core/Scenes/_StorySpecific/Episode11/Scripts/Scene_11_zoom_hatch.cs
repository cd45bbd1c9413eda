/*
 * Runs a hatch zoom as one chain. The opener key reveals the grid, and opening the grid offers the
 * gun. The gun reveals the emblem, the emblem reveals the ring zone, and the ring removes the
 * glass to offer the lamp, whose pickup disables the scene. The grid and glass sequences are
 * rewound and shown ahead of time so later steps can play them. Each step checks task.complete
 * and, when it is already set, skips sounds and animations and shows the end state.
 */
using UnityEngine;

public class Scene_11_zoom_hatch : ZoomSceneTall {

	const string GS_HATCH_OPEN = "11_hatch_open", GS_GUN_PICKED = "11_gun_picked";

	#region Items name's 

	const string T_OPENER = "12_opener_for_hatch", T_GUN = "11_gun", T_RING = "12_ring", T_LAMP = "11_lamp#1", T_EMBLEM = "11_emblem";

	#endregion

	#region Sounds

	const string S_REMOVE_GLASS = "11/remove_glass", S_OPEN_GRID = "11/open_grid", S_APPLY_KEY = "11/open_apply_key";

	#endregion

	const string TIP_KEY = "11_zoom_hatch_key", TIP_GLASS = "11_zoom_hatch_glass";

	[SerializeField] ActiveZone m_zoneApplyKey, m_zoneOpenGrid, m_zonePickedGun, m_zoneApplyRing, m_zonePickedLamp, m_zoneFindEmblem;
	[SerializeField] Sprite m_layerGun, m_layerLamp, m_layerGlass, m_layerEmblem;
	[SerializeField] CompositionSequence m_animationKey, m_animationGlass, m_animationGridOpen;

	public override void Awake() {
		base.Awake();
		m_animationKey.Stop();
		m_animationGlass.StopAndHide();
		m_animationGridOpen.StopAndHide();
		m_zoneOpenGrid.Hide();
		m_zonePickedGun.Hide();
		m_zonePickedLamp.Hide();
		m_zoneApplyRing.Hide();
		m_zoneFindEmblem.Hide();
	}

	public override void Start() {
		base.Start();

		AddApplyToolTask(T_OPENER, m_zoneApplyKey,
			(task) => {
				m_zoneApplyKey.Hide();
				// First use plays the key sequence and reveals the grid zone and the rewound grid
				// sequence only at its end; an already complete task shows that same state at
				// once.
				if (!task.complete) {
					PlaySound(S_APPLY_KEY);
					m_animationKey.Play();
					m_animationKey.onFinish = (finish) => {
						m_animationKey.StopAndHide();
						m_zoneOpenGrid.Show();
						m_animationGridOpen.Rewind(true);
						m_animationGridOpen.Rewind(false);
						m_animationGridOpen.Show();
					};
				} else {
					m_zoneOpenGrid.Show();
					m_animationKey.StopAndHide();
					m_animationGridOpen.Rewind(true);
					m_animationGridOpen.Rewind(false);
					m_animationGridOpen.Show();
				}
			},
			TIP_KEY, false);

		AddTriggerTask(m_zoneOpenGrid, (task) => {
			m_zoneOpenGrid.Hide();
			// A fresh open plays the grid, then offers the gun and swaps the static glass layer
			// for the rewound glass sequence, which the ring step later plays.
			if (!task.complete) {
				PlaySound(S_OPEN_GRID);
				GameState.Set(GS_HATCH_OPEN, true);
				m_animationGridOpen.ShowAndPlay();
				m_animationGridOpen.onFinish = (sequence) => {
					m_animationGridOpen.Stop();
					m_zonePickedGun.Show();
					m_animationGlass.Rewind(true);
					m_animationGlass.Rewind(false);
					m_animationGlass.Show();
					m_layerGlass.Hide();
				};
			} else {
				m_animationGridOpen.Show();
				m_animationGridOpen.Rewind(true);
				m_zonePickedGun.Show();
				m_animationGlass.Rewind(true);
				m_animationGlass.Rewind(false);
				m_animationGlass.Show();
				m_layerGlass.Hide();
			}
		}, Cursor.Type.HandAnimated);

		AddFindToolTask(T_GUN, m_layerGun.gameObject, m_zonePickedGun, (task) => {
			m_zonePickedGun.Hide();
			// Picking the gun reveals the emblem zone, which in turn reveals the ring zone, so
			// gun, emblem and ring follow in that order.
			m_zoneFindEmblem.Show();
			if (!task.complete) {
				Profiles.current.journal.GoalsAdd("wiki/viki_13");
				GameState.Set(GS_GUN_PICKED, true);
			}
		});

		AddFindToolTask(T_EMBLEM, m_layerEmblem.gameObject, m_zoneFindEmblem, (task) => {
			m_zoneApplyRing.Show();
		});

		AddApplyToolTask(T_RING, m_zoneApplyRing, (task) => {
			m_zoneApplyRing.Hide();
			if (!task.complete) {
				// The lamp zone appears at once, but input stays blocked until the glass sequence
				// finishes.
				m_inputBlocker.Show();
				m_zonePickedLamp.Show();
				PlaySound(S_REMOVE_GLASS);
				m_animationGlass.Play();
				m_animationGlass.onFinish = (finish) => {
					m_inputBlocker.Hide();
				};
			} else {
				m_animationGlass.Rewind(true);
				m_zonePickedLamp.Show();
			}
		}, TIP_GLASS, false);

		AddFindToolTask(T_LAMP, m_layerLamp.gameObject, m_zonePickedLamp, (task) => { 
			m_zonePickedLamp.Hide();
			if (task.complete) {
				DisableAt(1.5f);
			}
		});
	}

	/// <summary>
	/// Calls DisableAt(1.5f) when a tool named "11_lamp" finishes being found.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool) {
		base.OnToolFoundFinish(tool);
		if (tool.name == "11_lamp") {
			DisableAt(1.5f);
		}
	}
}
