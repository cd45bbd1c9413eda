/*
 * Opens the zoomed grate. Clicking the wire removes it, swaps the closed layer for the open one
 * and reveals the bolt zone, and the bolt is then found as the blinds lever tool. The first
 * opening sets the grid flag and plays a sound. The zoom disables itself 1.5 seconds after the
 * lever is found.
 */
using UnityEngine;

// решетка
public class Scene_06_zoom_pipes : ZoomSceneRound
{
	const string T_LEVER_BLINDS = "06_lever_blinds";
	const string GS_GRID_OPEN = "06_grid_open";

	[SerializeField] ActiveZone m_zoneBolt;
	[SerializeField] ActiveZone m_zoneWire;

	[SerializeField] Sprite m_layerOpen;
	[SerializeField] Sprite m_layerClose;
	[SerializeField] Sprite m_layerWire;
	[SerializeField] Sprite m_layerBolt;

	public override void Awake()
	{
		base.Awake();

		m_layerOpen.Hide();
		m_zoneBolt.Hide();
	}

	public override void Start()
	{
		base.Start();

		AddTriggerTask(m_zoneWire, delegate(Task task) {
			m_zoneWire.Hide();
			m_zoneBolt.Show();
			m_layerWire.Hide();
			m_layerClose.Hide();
			m_layerOpen.Show();
			if (!task.complete)
			{
				GameState.Set(GS_GRID_OPEN, true);
				PlaySound("06/open_grid");
			}
		}, Cursor.Type.HandAnimated);
		
		AddFindToolTask(T_LEVER_BLINDS, m_layerBolt.gameObject, m_zoneBolt, delegate(Task task) {
			if (task.complete)
			{
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		if (tool.name == T_LEVER_BLINDS)
		{
			DisableAt(1.5f);
		}
	}
}
