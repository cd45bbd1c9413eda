/*
 * Runs a zoom where the player collects a circular saw and a taser, each through its own find-tool
 * task grouped under one composite task. A looping shocker sound plays until the taser flag is
 * set. Each task callback hides the tool's zone and layers. The GameState flag is written only
 * when the task is not yet complete.
 */
using UnityEngine;

public class Scene_04_zoom_controllers : ZoomSceneWide
{
	const string GS_TASER_PICKED = "04_taser_picked";
	const string GS_SAW_PICKED = "04_circular_saw_picked";

	const string S_SHOCKER = "04/shocker";
	const string CT_NAME = "04_controllers_picked";
	const string T_CIRCULAR_SAW = "04_circular_saw";
	const string T_TASER = "04_taser";

	[SerializeField] ActiveZone m_zoneSaw;
	[SerializeField] ActiveZone m_zoneShocker;
	
	[SerializeField] Sprite m_layerSaw;
	[SerializeField] Sprite m_layerShockerTool;
	[SerializeField] Sprite m_layerShockerAnimation;
	
	public override void Start()
	{
		base.Start();
		// The sound is passed true here but false elsewhere, and only picking the taser stops it.
		if ( !GameState.Has( GS_TASER_PICKED ) )
			PlaySound( S_SHOCKER, true );

		var compositeTask = MakeCompositeTask( CT_NAME, new Task[] {
			AddFindToolTask( T_CIRCULAR_SAW, m_layerSaw.gameObject, m_zoneSaw, delegate(Task task)
			{
				m_zoneSaw.Hide();
				// Children of the saw layer are moved back to the "Default" Unity layer by name
				// once the saw is taken.
				foreach ( Transform child in m_layerSaw.transform )
					child.gameObject.layer = LayerMask.NameToLayer( "Default" );
				if( false == task.complete )
					GameState.Set( GS_SAW_PICKED, true );
			}),
			AddFindToolTask( T_TASER, m_layerShockerTool.gameObject, m_zoneShocker, delegate(Task task)
			{
				m_zoneShocker.Hide();
				m_layerShockerAnimation.Hide();
				if( false == task.complete )
				{
					StopSound( S_SHOCKER );
					GameState.Set( GS_TASER_PICKED, true );
				}
			})
		});
		// The composite callback closes the zoom only when task.complete is true.
		compositeTask.onComplete = delegate(Task task ) { if( task.complete ) DisableAt(1.5f); };

	}
    protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish( tool );
		// && binds tighter than ||, so this reads as (saw found and taser held) or (taser found
		// and saw held). For example, finding the saw while already holding the taser schedules
		// DisableAt(1.5f).
		if(tool.name == T_CIRCULAR_SAW  && Tools.Have( T_TASER ) ||
			tool.name == T_TASER         && Tools.Have(  T_CIRCULAR_SAW )	)
			DisableAt(1.5f);
	}

}
