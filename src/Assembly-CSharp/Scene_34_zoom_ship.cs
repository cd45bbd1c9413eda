/*
 * Runs the ship close-up: applying the anchor reveals the ship, taking it sets
 * GS_ZOOM_SHIP_COMPLETE, and the zoom disables itself 1.5 seconds after the find finishes.
 */
using UnityEngine;

public class Scene_34_zoom_ship : ZoomSceneTall
{
	private const string T_SHIP = "34_ship";
	private const string T_ANCHOR = "33_anchor";

	private const string GS_ZOOM_SHIP_COMPLETE = "34_zoom_ship_complete";
	private const string TIP_ANCHOR	= "34_zoom_ship_click_on_ship";
	
	private const string S_APPLY_ANCHOR = "34/apply_anchorn";

	[SerializeField] private ActiveZone m_zoneApplyAnchor;
	[SerializeField] private ActiveZone m_zoneTakeShip;

    [SerializeField] private CompositionSequence m_animAnchorApplying;

	public override void Awake()
	{
		base.Awake();

		m_animAnchorApplying.Stop();
		m_zoneTakeShip.Hide();
	}

	public override void Start()
	{
		base.Start();
			
		AddApplyToolTask(T_ANCHOR, m_zoneApplyAnchor, task =>
		{
			
			m_zoneApplyAnchor.Hide();
			
			if (!task.complete)
			{
				PlaySound(S_APPLY_ANCHOR);
				
				m_zoneTakeShip.Show();

				// Input stays blocked until the anchor animation ends; onFinish is assigned rather
				// than added, so it replaces any earlier handler.
				m_inputBlocker.Show();
				
				m_animAnchorApplying.onFinish = anim => { m_inputBlocker.Hide(); };
				
				m_animAnchorApplying.Play();
			}
			else
			{
				m_zoneTakeShip.Show();

				m_animAnchorApplying.Rewind(true);
			}
		}, TIP_ANCHOR);
		
		// The ship is picked from the anchor animation's object, through a zone only the anchor
		// task shows.
		AddFindToolTask(T_SHIP, m_animAnchorApplying.gameObject, m_zoneTakeShip, task =>
		{
			if (!task.complete)
			{
				GameState.Set(GS_ZOOM_SHIP_COMPLETE, true);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		DisableAt(1.5f);
	}
}
