/*
 * Zoom on the electrical panel. Three trigger tasks form a chain: opening the handle reveals the
 * power point zone, opening the point reveals the plug zone, and plugging in queues
 * state_electrical_panel on the station's StateMachine. The point-opened flag is the one the
 * station reads to show its open cork layer.
 */
using System;
using UnityEngine;

public class Scene_10_zoom_electrical_panel : ZoomSceneTall {

	#region Key

	private const string GS_HANDLE_OPENED = "10_zoom_electrical_power_handle_opened";
	private const string GS_POINT_OPENED = "10_zoom_electrical_power_point_opened";

	#endregion


	#region Toolkeys

	private const string CT_NAME = "10_ct_electrical_panel";

	#endregion
	private const string TIP_10_ZOOM_EL_PANEL = "10_zoom_electrical_panel";

	#region Scene objects

	[SerializeField]
	private ActiveZone m_zoneHandleClick;
	[SerializeField]
	private ActiveZone m_zonePlugPowerOn;
	[SerializeField]
	private ActiveZone m_zonePowerPointOpen;
	[SerializeField]
	private ActiveZone m_zoneTipOnConnector;

	[SerializeField]
	private Sprite m_layerGreenLight;
	[SerializeField]
	private Sprite m_layerPlug1;
	[SerializeField]
	private Sprite m_layerShadow1;
	[SerializeField]
	private Sprite m_layerPlug2;
	[SerializeField]
	private Sprite m_layerShadow2;
	[SerializeField]
	private Sprite m_layerPowerPointCover1;
	[SerializeField]
	private Sprite m_layerHandle1;
	[SerializeField]
	private Sprite m_layerHandle2;
	[SerializeField]
	private Sprite m_layerPowerPointCover2;
	[SerializeField]
	private Sprite m_layerRedLight;
	#endregion

	public override void Awake() {
		base.Awake();

		m_layerGreenLight.Hide();
		m_layerPowerPointCover2.Hide();
		m_layerPlug2.Hide();
		m_layerShadow2.Hide();
		m_layerHandle1.Show();
		m_layerHandle2.Hide();
		m_zonePlugPowerOn.Hide();
		m_zonePowerPointOpen.Hide();

		ShowTipOnClick(m_zoneTipOnConnector, TIP_10_ZOOM_EL_PANEL);
	}

	public override void Start() {
		base.Start();

		#region Создание тасков

		// Each callback hides its own zone and reveals the next. Layer changes run whether or not
		// the task is complete, but sounds and flags only while it is not.
		AddTriggerTask(m_zoneHandleClick, (Task task) => {
			m_zoneHandleClick.Hide();
			m_zonePowerPointOpen.Show();
			m_layerHandle1.Hide();
			m_layerHandle2.Show();
			if (!task.complete) {
				GameState.Set(GS_HANDLE_OPENED, true);
			}
		}, Cursor.Type.HandAnimated);

		AddTriggerTask(m_zonePowerPointOpen, (Task task) => {
			m_zonePowerPointOpen.Hide();
			m_zonePlugPowerOn.Show();
			m_zoneTipOnConnector.Hide();
			m_layerPowerPointCover1.Hide();
			m_layerPowerPointCover2.Show();
			m_layerHandle2.Hide();
			if (!task.complete) {
				PlaySound("10/open_cover_in_zoom", false);
				GameState.Set(GS_POINT_OPENED, true);
			}
		}, Cursor.Type.HandAnimated);


		AddTriggerTask(m_zonePlugPowerOn, (Task task) => {
			m_zonePlugPowerOn.Hide();
			m_layerPlug1.Hide();
			m_layerShadow1.Hide();
			m_layerPlug2.Show();
			m_layerShadow2.Show();
			if (!task.complete) {
				PlaySound("10/plug_on", false);
				// Only queues the station state. It is entered when the station's
				// stateMachine.Start next runs, as it does when this zoom closes.
				Scene_10_station.stateMachine.ActiveteRemote("state_electrical_panel");
				DisableAt(1.5f);
			}

			// Flickers red and green at shrinking intervals of 0.2, 0.15, 0.13, 0.11 and 0.09
			// seconds, about 0.68 seconds in all, and ends on green. This runs every time the
			// callback does.
			m_layerRedLight.AddTimer(0.2f, (timer) => {
				m_layerRedLight.Hide();
				m_layerGreenLight.Show();

				m_layerGreenLight.AddTimer(0.15f, (timer2) => {
					m_layerGreenLight.Hide();
					m_layerRedLight.Show();

					m_layerRedLight.AddTimer(0.13f, (timer3) => {
						m_layerRedLight.Hide();
						m_layerGreenLight.Show();

						m_layerGreenLight.AddTimer(0.11f, (timer4) => {
							m_layerGreenLight.Hide();
							m_layerRedLight.Show();

							m_layerRedLight.AddTimer(0.09f, (timer5) => {
								m_layerRedLight.Hide();
								m_layerGreenLight.Show();
							});
						});
					});
				});
			});

		}, Cursor.Type.HandAnimated);

		#endregion
	}
}
