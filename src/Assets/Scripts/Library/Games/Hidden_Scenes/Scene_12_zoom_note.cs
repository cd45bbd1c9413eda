/*
 * Wide zoom whose Start sets two game-state flags, one by a literal key, as soon as the note
 * opens, with no input or task needed.
 */
using UnityEngine;

public class Scene_12_zoom_note : ZoomSceneWide
{
	#region Constants

	private const string GS_INSTRUCTION_COMPLETE = "12_instruction_complete";

	#endregion

	#region ZoomScene methods

	public override void Awake ()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		GameState.Set("12_ornitopter_ready_to_fly", true);
		GameState.Set(GS_INSTRUCTION_COMPLETE, true);
	}

	#endregion
}
