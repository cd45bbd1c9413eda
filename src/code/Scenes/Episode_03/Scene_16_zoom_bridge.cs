/*
 * Runs the bridge-lock close-up as a chain of three zones. Moving the connector reveals the lock
 * zone, applying the lock tool reveals the close trigger, and closing the lock disables the zoom
 * after 1.5 s. The dais reads the lock-applied and lock-closed flags set here to show the lock
 * layers and the observatory door.
 */
using UnityEngine;

public class Scene_16_zoom_bridge : ZoomSceneRound  {

	const string GS_LOCK_APPLAYED = "16_lock_applayed";
	const string GS_CONNECTOR_MOVED = "16_zoom_bridge_connector_moved";
	const string GS_LOCK_CLOSED = "16_zoom_bridge_lock_closed";

	const string T_LOCK = "14_castle";

	const string TIP_LOCK = "16_zoom_bridge";

	#region Variables

	[SerializeField]
	ActiveZone m_zoneApplyLock, m_zoneTriggerCloseLock, m_zoneTriggerMoveConnector;

	[SerializeField]
	Sprite m_layerConnectorDown,
		   m_layerConnectorUp,
		   m_layerLockClosed,
		   m_layerLockOpened;

	#endregion

	public override void Awake() {
		base.Awake();

		m_zoneTriggerMoveConnector.Show();
		m_zoneTriggerCloseLock.Hide();
		m_zoneApplyLock.Hide();
		
		m_layerConnectorDown.Hide();
		m_layerLockClosed.Hide();
		m_layerLockOpened.Hide();
	}

	public override void Start() {
		base.Start();

		AddTriggerTask(m_zoneTriggerMoveConnector, delegate(Task task) {
			// GS_CONNECTOR_MOVED here and GS_LOCK_APPLAYED below are set in both branches; only
			// the sounds depend on task.complete.
			GameState.Set(GS_CONNECTOR_MOVED);
			m_zoneTriggerMoveConnector.Hide();
			m_layerConnectorUp.FadeOutAndHide();
			m_layerConnectorDown.ShowAndFadeIn();
			m_zoneApplyLock.Show();

			if (!task.complete) {
				PlaySound("16/move_connector");
			}
		}, Cursor.Type.HandAnimated);

		AddApplyToolTask(T_LOCK, m_zoneApplyLock, delegate(Task task) {
			GameState.Set(GS_LOCK_APPLAYED);
			m_zoneApplyLock.Hide();
			m_zoneTriggerCloseLock.Show();

			m_layerLockOpened.ShowAndFadeIn();

			if (!task.complete) {
				PlaySound("16/apply_lock");
			}
		}, TIP_LOCK, false);
		
		AddTriggerTask(m_zoneTriggerCloseLock, delegate(Task task) {
			// Unlike the earlier steps, GS_LOCK_CLOSED is set only in the not-complete branch,
			// while the layer swap and DisableAt run either way.
			if (!task.complete) {
				GameState.Set(GS_LOCK_CLOSED);
				ShowTip("16_apply_lock");
				PlaySound("16/close_lock");
			}

			m_zoneTriggerCloseLock.Hide();
			m_layerLockOpened.FadeOutAndHide();
			m_layerLockClosed.ShowAndFadeIn();
			DisableAt(1.5f);
		
		}, Cursor.Type.HandAnimated);
		
	}

}
