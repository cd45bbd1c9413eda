/*
 * Lets the player apply the wing fan to the bird. The first time, it shows a tip, plays a sound
 * and sets 03_apply_wing_fan, which the yard reads when the bird is pulled.
 */
using UnityEngine;

public class Scene_03_zoom_bird : ZoomSceneRound
{
	private const string T_WINGS = "01_wing_fan";
	private const string TIP_WINGS = "03_bird_without_wings";
	private const string GS_APPLY_WINGS = "03_apply_wing_fan";
	private const string S_APPLY_WINGS = "03/apply_wings";
	
	[SerializeField] ActiveZone m_zoneApplyWings;
	[SerializeField] Sprite m_layerWings;
	
	public override void Awake()
	{
		base.Awake();
	
		m_layerWings.Hide();
	}
	
	public override void Start()
	{
		base.Start();
		
		AddApplyToolTask(T_WINGS, m_zoneApplyWings, (task) =>
		{
			m_zoneApplyWings.Hide();
			m_layerWings.Show();
			// The zoom closes after 1.5 on both branches.
			DisableAt(1.5f);
		
			if (!task.complete)
			{
				ShowTip("03_insert_wings");

				PlaySound(S_APPLY_WINGS);
				GameState.Set(GS_APPLY_WINGS, true);
			}
		}, TIP_WINGS, false);
	}
}
