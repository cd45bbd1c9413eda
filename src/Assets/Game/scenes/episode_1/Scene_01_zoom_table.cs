/*
 * Zoom on the table with two pickups, a kettle and a compass arrow, each registered through
 * AddFindToolTask with its layer and zone. The kettle's take zone is hidden in Awake and shown
 * only by the arrow's handler, so the arrow must be found first. Taking the kettle sets the flag
 * the master scene reads to hide its kettle layer, and then calls DisableAt(1.5f).
 */
using UnityEngine;

public class Scene_01_zoom_table : ZoomSceneRound
{
	//  GAME STATES  -----------------------------------------------------------
	private const string GS_KETTLE_PICKED = "01_kettle_picked";

	//  TOOLS  -----------------------------------------------------------------
	private const string T_KETTLE = "01_kettle";
	private const string T_ARROW_COMPASS = "08_arrow_compass";
	private const string GS_ARROW_PICKED = "08_arrow_picked";

	//  ACTIVE ZONES  ----------------------------------------------------------
	[SerializeField] private ActiveZone m_zoneTakeTeapot;
	[SerializeField] private ActiveZone m_zoneArrow;

	//  LAYERS  ----------------------------------------------------------------
	[SerializeField] private Sprite m_layerTeapot;
	[SerializeField] private Sprite m_layerArrow;

	public override void Awake()
	{
		base.Awake();

		m_layerTeapot.Show();
		m_zoneTakeTeapot.Hide();
	}

	public override void Start()
	{
		base.Start();

		// The flag is set only when task.complete is false.
		AddFindToolTask(T_KETTLE, m_layerTeapot.gameObject, m_zoneTakeTeapot, task => {
			if (!task.complete)
			{
				GameState.Set(GS_KETTLE_PICKED, true);
			}
		});

		// The kettle zone is shown in both branches, so it stays reachable on later visits.
		AddFindToolTask(T_ARROW_COMPASS, m_layerArrow.gameObject, m_zoneArrow, task => {
			m_zoneTakeTeapot.Show();

			if (!task.complete)
			{
				GameState.Set(GS_ARROW_PICKED, true);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// Only the kettle schedules DisableAt; finding the arrow leaves the zoom open.
		if (tool.name == T_KETTLE)
		{
			DisableAt(1.5f);
		}
	}
}
