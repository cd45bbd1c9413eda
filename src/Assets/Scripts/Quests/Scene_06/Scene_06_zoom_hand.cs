/*
 * Lets the player take the wire tool from this zoom. The first take sets the gear-found flag, and
 * the zoom disables itself 1.5 seconds after the tool is found.
 */
using UnityEngine;

// мертвый робот(Кери)
public class Scene_06_zoom_hand : ZoomSceneRound
{
	const string GS_GEAR_FOUND = "06_gear_found";

	const string T_WIRE = "06_pimion_with_lights";

	[SerializeField] ActiveZone m_zoneWires;

	[SerializeField] Sprite m_layerWires;

	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_WIRE, m_layerWires.gameObject, m_zoneWires, delegate(Task task) {
			m_zoneWires.Hide();
			if (!task.complete)
			{
				GameState.Set(GS_GEAR_FOUND, true);
			}
			else
			{
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		if (tool.name == T_WIRE)
		{
			DisableAt(1.5f);
		}
	}
}
