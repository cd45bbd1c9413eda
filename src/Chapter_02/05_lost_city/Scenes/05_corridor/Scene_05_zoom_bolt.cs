/*
 * Runs the bolt zoom: applying the lever tool inserts a bolt, then a move zone appears. Triggering
 * the move zone sets GS_GRID_OPEN, which the corridor reads to show its open grid, and then closes
 * the zoom. Clicking the bolt with no tool shows a hint.
 */
using UnityEngine;

public class Scene_05_zoom_bolt : ZoomSceneRound
{
	const string GS_BOLT_PLACED = "05_bol_placed";
	const string GS_GRID_OPEN = "05_grid_open";
	const string TIP_ZOOM_BOLT	= "05_zoom_bolt";

	const string T_LEVER_BLINDS = "06_lever_blinds";
	const string S_APPLY_BOLT	= "05/apply_bolt";

	[SerializeField] ActiveZone m_zoneBolt;
	[SerializeField] ActiveZone m_zoneMove;

	[SerializeField] Sprite m_layerBolt;
	[SerializeField] CompositionSequence m_animationInsert;

	public override void Awake()
	{
		base.Awake();
		m_layerBolt.Hide();
		m_zoneMove.Hide();
		m_animationInsert.Hide();
	}
	public override void Start()
	{
		 base.Start();
		m_zoneBolt.onMouseClick += ( MouseResponder a ) =>
		{
			if( GenericPanel<InventoryPanel>.instance.activeTool == null )
				ShowTip(TIP_ZOOM_BOLT);
		};
		AddApplyToolTask( T_LEVER_BLINDS, m_zoneBolt, delegate(Task task) 
		{
			m_zoneBolt.Hide();
			// When the task is not yet complete, GS_BOLT_PLACED is set and the insert animation
			// plays, with its sound delayed 0.5 s. The move zone appears only after the animation
			// finishes. Otherwise the bolt layer and move zone are shown at once.
			if(!task.complete)
			{
				AddTimer(0.5f, delegate (Timer timer) 
            {
				    PlaySound( S_APPLY_BOLT, false);
				});
				GameState.Set( GS_BOLT_PLACED, true );
				m_animationInsert.ShowAndPlay();
				m_animationInsert.onFinish = delegate ( CompositionSequence finish ) 
				{ 
					m_animationInsert.Hide();
					m_layerBolt.Show();
					m_zoneMove.Show();
				};
			}
		   else
			{
				m_animationInsert.Hide();
				m_layerBolt.Show();
				m_zoneMove.Show();
			}
		}, false);

		AddTriggerTask(  m_zoneMove, delegate(Task task)
        {
			m_zoneMove.Hide(); 
			// GS_GRID_OPEN is set and the zoom closes only when the task is not yet complete.
			if(!task.complete)
			{
				GameState.Set( GS_GRID_OPEN, true );
				Disable();
			}
        }, Cursor.Type.HandAnimated );
	}
}
