/*
 * Propeller pickup zoom. The first pickup sets "18_propeller_taked", and the zoom calls
 * DisableAt(1.5f) after the pickup finishes. If the task is already complete when the zoom starts,
 * it does so at once.
 */
using UnityEngine;

public class Scene_18_zoom_table : ZoomSceneRound
{
	
	private const string GS_PROPELLER_TAKED = "18_propeller_taked";
	private const string T_PROPELLER = "18_propeller";
	
	[SerializeField]
	private ActiveZone m_zoneTakePropeller;
	
	[SerializeField]
	private Sprite m_layerPropeller;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		base.AddFindToolTask("18_propeller", this.m_layerPropeller.gameObject, this.m_zoneTakePropeller, delegate (Task task)
		{
			if (!task.complete)
			{
				GameState.Set("18_propeller_taked", true);
			}
			else
			{
				this.DisableAt(1.5f);
			}
		});
	}
	
	/// <summary>
	/// Only the propeller's find-finish disables the zoom; other tools just run the base handling.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if (tool.name == "18_propeller")
		{
			this.DisableAt(1.5f);
		}
	}
}
