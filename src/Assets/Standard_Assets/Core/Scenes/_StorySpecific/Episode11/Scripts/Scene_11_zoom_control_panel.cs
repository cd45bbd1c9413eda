/*
 * Runs a steam control panel zoom. Clicking the cranes in one fixed chain stops their steam one by
 * one and counts them in GS_STEM_HIDDED. The last crane needs the crane tool, and using it reveals
 * the ticket and the portal to the minipanel zoom. Once the minipanel state is set, the big handle
 * turns and the scene disables itself. Gauge arrows jitter every frame.
 */
using UnityEngine;

public class Scene_11_zoom_control_panel : ZoomSceneWide {

	#region GameStates

	const string GS_TICKED_VIEWED = "11_ticked_viewed", GS_BIG_HANDLE_TURN = "11_big_handle_turn", GS_MINIPANEL_OK = "11_zoom_minipanel_ok", GS_STEM_HIDDED = "11_zoom_minipanel_hidded";
	const string LVL_Z_MINIPANEL = "11_zoom_minipanel";

	#endregion

	const string T_CARANE = "10_crane";

	const string TIP_CRANE = "11_zoom_control_panel_crane", TIP_TICKET = "11_zoom_control_panel_ticket";

	/// <summary>
	/// Index into the three-tip cycle for the ticket: 0, 1, 2, then back to 0.
	/// </summary>
	int m_tip_counter = 0;

	[SerializeField] ActiveZone m_zoneCrane1, m_zoneCrane2, m_zoneCrane3, m_zoneCrane4, m_zoneCrane5, m_zoneCrane6, m_zoneCrane7, m_zoneCrane8, m_zoneCrane9, m_zoneBigHandle, m_zoneTicket, m_portalToMinipanel;
	[SerializeField] Sprite m_layerCrane1, m_layerCrane2, m_layerCrane3, m_layerCrane4, m_layerCrane6, m_layerCrane7, m_layerCrane9, m_layerBigHandle, m_layerMinipanel; 
	[SerializeField] Sprite m_layerArrow1, m_layerArrow2, m_layerArrow3, m_layerArrow4, m_layerArrow5;
	[SerializeField] CompositionSequence m_animationSteam1, m_animationSteam2, m_animationSteam3, m_animationSteam4, m_animationSteam5, m_animationSteam6, m_animationSteam7, m_animationSteam8;

	public override void Awake() {
		base.Awake();
		CreateZoomLink(m_portalToMinipanel, LVL_Z_MINIPANEL);
		m_portalToMinipanel.Hide();

		m_zoneCrane1.Hide(); m_zoneCrane2.Hide(); m_zoneCrane4.Hide();
		m_zoneCrane5.Hide(); m_zoneCrane6.Hide(); m_zoneCrane7.Hide();
		m_zoneCrane8.Hide(); m_zoneCrane9.Hide();

		m_layerCrane4.Hide();
		m_zoneTicket.Hide();

		m_layerMinipanel.Hide();
		m_zoneBigHandle.Hide();
	}


	public override void Start() {
		base.Start();
		PlaySound("11/steam", true);
		// The steam counter restarts at 0 each Start and every crane callback adds 1; that
		// callback casts the stored value to float, so it must stay a float.
		GameState.Set(GS_STEM_HIDDED, 0f);
		// The cranes form one chain, 3, 2, 1, 9, 8, 6, 7, each hiding itself and revealing the
		// next; the last link reveals crane 4, which needs the crane tool.
		AddCraneTriggerTask(m_zoneCrane3, m_zoneCrane2, m_layerCrane3, m_animationSteam1);
		AddCraneTriggerTask(m_zoneCrane2, m_zoneCrane1, m_layerCrane2, m_animationSteam7);
		AddCraneTriggerTask(m_zoneCrane1, m_zoneCrane9, m_layerCrane1, m_animationSteam4);
		AddCraneTriggerTask(m_zoneCrane9, m_zoneCrane8, m_layerCrane9, m_animationSteam2);
		AddCraneTriggerTask(m_zoneCrane8, m_zoneCrane6, m_layerCrane6, m_animationSteam3);
		AddCraneTriggerTask(m_zoneCrane6, m_zoneCrane7, m_layerCrane6, m_animationSteam5);
		AddCraneTriggerTask(m_zoneCrane7, m_zoneCrane4, m_layerCrane7, m_animationSteam6);

		AddApplyToolTask(T_CARANE, m_zoneCrane4, (task) => {
			m_portalToMinipanel.Show();
			m_zoneCrane4.Hide();
			m_layerCrane4.Show();
			m_animationSteam8.StopAndHide();
			StopSound("11/steam");

			if (!task.complete) {
				PlaySound("11/rotate_crane");
				m_layerCrane4.PlayAnimation(ChangeType.StartToEnd);
			} else {
				// Jumps to the last frame: with 12 frames, frame becomes 11.
				m_layerCrane4.frame = m_layerCrane4.framesCount - 1;
			}
			m_zoneTicket.Show();
		},
		TIP_CRANE, false);

		AddTriggerTask(m_zoneTicket, (task) => {
			Profiles.current.journal.AddPage("Chapter_02/Story_02_20");
			GameState.Set(GS_TICKED_VIEWED, true);
		}, Cursor.Type.Zoom);

		m_zoneTicket.onMouseClick += (responder) => {
			// The first click shows "11_brocken_ticket", the second "11_brocken_ticket2", and the
			// third shows TIP_TICKET and resets, so a fourth click starts over.
			switch(m_tip_counter) {
				case 0:
					m_tip_counter++;
					ShowTip("11_brocken_ticket");
					break;
				case 1:
					m_tip_counter++;
					ShowTip("11_brocken_ticket2");
					break;
				case 2:
					m_tip_counter = 0;
					ShowTip(TIP_TICKET);
					break;
			}
		};

		ValidateLayers();
	}

	public override void DoUpdate(float timeDelta) {
		base.DoUpdate(timeDelta);
		RotateArrow(m_layerArrow1);
		RotateArrow(m_layerArrow2);
		RotateArrow(m_layerArrow3);
		RotateArrow(m_layerArrow4);
		RotateArrow(m_layerArrow5);
	}

	/// <summary>
	/// Jitters a gauge sprite by adding a z turn of Randomizer.Float(-1, 1) degrees each frame. If
	/// the quaternion's z component passes 0.2617994 or -0.2617994, the rotation is reset first. A
	/// null sprite is skipped.
	/// </summary>
	static void RotateArrow(Sprite Arrow) {
		if (Arrow != null) {
			if (Arrow.transform.rotation.z > 0.2617994f || Arrow.transform.rotation.z < -0.2617994f) {
				Arrow.transform.rotation = new Quaternion(0, 0, 0, 0);
			}
			Arrow.transform.Rotate(new Vector3(0, 0, Randomizer.Float(-1, 1)));
		}
	}

	public override void OnZoomClose(ZoomScene zoom) {
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	/// <summary>
	/// Runs at Start and after any zoom closes. Once GS_MINIPANEL_OK is set, it blocks input, shows
	/// the minipanel and plays the big handle to its end, then sets GS_BIG_HANDLE_TURN and calls
	/// DisableAt(1.5f).
	/// </summary>
	void ValidateLayers() {
		if (GameState.Has(GS_MINIPANEL_OK)) {
			m_inputBlocker.Show();
			m_layerMinipanel.Show();
			m_zoneBigHandle.Show();
			m_layerBigHandle.PlayAnimation(ChangeType.StartToEnd).onFinish += 
				() => {
					GameState.Set(GS_BIG_HANDLE_TURN, true);
					DisableAt(1.5f);
				}
			;
			PlaySound("11/handle");
		}
	}

	/// <summary>
	/// Registers one link of the crane chain: trigger is hidden, toShow is revealed and the steam
	/// sequence anim is stopped. The sprite animation plays on a fresh turn or is set to its last
	/// frame when the task is already complete.
	/// </summary>
	Task AddCraneTriggerTask(ActiveZone trigger, ActiveZone toShow, Sprite animation, CompositionSequence anim) {
		return AddTriggerTask(trigger, (task) => {
			GameState.Set(GS_STEM_HIDDED, (float)GameState.Get(GS_STEM_HIDDED) + 1f);
			trigger.Hide();
			toShow.Show();
			anim.StopAndHide();
			if (!task.complete) {
				PlaySound("11/rotate_crane");
				animation.PlayAnimation(ChangeType.StartToEnd);
			} else {
				animation.frame = animation.framesCount - 1;
			}
		}, Cursor.Type.HandAnimated);
	}
}
