/*
 * Round zoom with one find task for the second tetris element. Finding it sets the tetris
 * completion flag that the mail zoom reads, and the zoom then closes.
 */
using UnityEngine;

public class Scene_12_zoom_colb_with_teris : ZoomSceneRound
{
	#region Constants

	private const string GS_ZOOM_TETRIS_COMPLETE = "12_zoom_tetris_complete";
	private const string T_TETRIS = "12_tetris_element#2";

	#endregion

	#region Variables

	[SerializeField]
	private ActiveZone m_zoneTakeTetris;
	[SerializeField]
	private Sprite m_layerTetris;

	#endregion
	#region ZoomScene methods

	public override void Awake ()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_TETRIS, m_layerTetris.gameObject, m_zoneTakeTetris, task => {
			if (!task.complete)
			{
				GameState.Set(GS_ZOOM_TETRIS_COMPLETE, true);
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

		// There is no name check here: the end of any found screen in this zoom schedules the
		// disable for 1.5 seconds later.
		DisableAt(1.5f);
	}

	#endregion
}
