/*
 * Runs a winch zoom: once the entrance robot step marks the rope ready, the attach-rope trigger
 * appears. Attaching sets the rope-attached flag and reveals the rotate trigger, and rotating sets
 * the portal-opened flag that the entrance scene reads. After that the zoom disables in 1.5
 * seconds if the machete is held and otherwise closes at once; OnToolFoundFinish handles the
 * machete arriving after the portal is open.
 */
using UnityEngine;

public class Scene_22_zoom_winch : ZoomSceneWide {
	private const string T_MACHETE = "22_machete";
	private const string GS_ROPE_READY = "22_rope_ready";
	private const string GS_ROPE_ATTACHED = "22_zoom_winch_rope_attached";
	private const string GS_PORTAL_TO_25_OPENED = "22_portal_to_25_opened";
	private const string TIP_ROPE = "22_zoom_winch";
	[SerializeField] private ActiveZone m_zoneTriggerAttachRope = null;
	[SerializeField] private ActiveZone m_zoneFindMachete = null;
	[SerializeField] private ActiveZone m_zoneTriggerRotateWinch = null;
	[SerializeField] private ActiveZone m_zoneTip = null;
	[SerializeField] private Sprite m_layerMachete = null;
	[SerializeField] private Sprite m_layerRope1 = null;
	[SerializeField] private Sprite m_layerRope2 = null;
	[SerializeField] private Sprite m_layerRope3 = null;
	[SerializeField] private Sprite m_layerRope4 = null;

	public override void Awake()
	{
		base.Awake();

		m_layerRope1.Hide();
		m_layerRope2.Hide();
		// Rope3 is the look before the rope is ready; rope2 is added on top once it is.
		m_layerRope3.Show();
		m_layerRope4.Hide();
		m_zoneTriggerRotateWinch.Hide();
		m_zoneTriggerAttachRope.Hide();
		m_layerMachete.Hide();
		m_zoneFindMachete.Hide();
	}

	public override void Start()
	{
		base.Start();

		GlobalHint.RegisterMiniQuestInfo(name, m_zoneTriggerAttachRope.name, "22_rope_redy_to_hint", true);

		// Cleared every time this zoom starts, after the entrance robot step set it to true.
		GameState.Set("22_rope_redy_to_hint", false);

		if (GameState.Has(GS_ROPE_READY))
		{
			m_layerRope2.Show();
			m_zoneTip.Hide();
			m_zoneTriggerAttachRope.Show();
		}

		ShowTipOnClick(m_zoneTip, TIP_ROPE);

		// Прикрепить трос.
		AddTriggerTask(m_zoneTriggerAttachRope, delegate(Task task) {
			m_zoneTriggerAttachRope.Hide();
			m_layerRope1.Show();
			m_layerRope2.Hide();
			m_layerRope3.Hide();
			m_layerRope4.Hide();
			m_zoneTriggerRotateWinch.Show();

			if (!task.complete)
			{
				PlaySound("22/rope");
				GameState.Set(GS_ROPE_ATTACHED, true);
			}
		}, Cursor.Type.HandAnimated);


		// Подвинуть лебедку.
		AddTriggerTask(m_zoneTriggerRotateWinch, delegate(Task task) {
			m_zoneTriggerRotateWinch.Hide();

			// Only the repeat-visit branch switches to the final rope4 layer; the first time, the
			// rope1 look from the attach step stays.
			if (task.complete)
			{
				m_layerRope1.Hide();
				m_layerRope2.Hide();
				m_layerRope3.Hide();
				m_layerRope4.Show();
			}

			// The exit branch runs only when SetIfNot returns true.
			if (GameState.SetIfNot(GS_PORTAL_TO_25_OPENED, true))
			{
				if (Tools.Have(T_MACHETE))
					DisableAt(1.5f);
				else
					CloseAt(0f);
			}
		}, Cursor.Type.HandAnimated);
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if (tool.name == T_MACHETE && GameState.Has(GS_PORTAL_TO_25_OPENED))
		{
			DisableAt(1.5f);
		}
	}
}
