/*
 * Zoom on the cabin where the rusty razor can be picked up. Awake stops both animations and hides
 * the idle one and the take zone. Start then reverses this by showing the zone, playing the idle
 * loop and registering the find task.
 */
using UnityEngine;

public class Scene_25_zoom_cabin : ZoomSceneWide
{
	private const string T_RUSTY_RAZOR 	= "25_rusty_razor";
	private const string T_MACHETE 		= "22_machete";

	private const string TIP_LIANS 		= "25_zoom_cabin_lians";

	private const string S_INTERNOISE 	= "25/cabin_idle";
	private const string S_CUTING 		= "25/cabin_cuting";

	[SerializeField] private ActiveZone m_zoneTakeRazer;
	[SerializeField] private ActiveZone m_zoneApplyMachete;
	[SerializeField] private Sprite m_layerRazer;

	[SerializeField] private CompositionSequence m_animationCuting;
	[SerializeField] private CompositionSequence m_animationIdle;

	public override void Awake()
	{
		base.Awake();

		m_animationIdle.StopAndHide();
		m_animationCuting.Stop();

		m_zoneTakeRazer.Hide();
	}

	public override void Start()
	{
		base.Start();

		PlayInternoise(S_INTERNOISE);

		m_zoneApplyMachete.Hide();

		m_zoneTakeRazer.Show();
		m_animationCuting.StopAndHide();
		m_animationIdle.ShowAndPlay();

		AddFindToolTask(T_RUSTY_RAZOR, m_layerRazer.gameObject, m_zoneTakeRazer)
		;
	}
	
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// Only finding the razor schedules DisableAt after 1.5.
		if (tool.name == T_RUSTY_RAZOR)
		{
			DisableAt(1.5f);
		}
	}
}
