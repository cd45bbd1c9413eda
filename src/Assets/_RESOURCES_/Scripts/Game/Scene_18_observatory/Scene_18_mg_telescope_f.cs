/*
 * Telescope view that counts as completed as soon as it starts. Start registers its hint and click
 * tip, adds the journal page and sets the flags that the observatory and the planets minigame
 * check.
 */
using UnityEngine;

public class Scene_18_mg_telescope_f : ZoomSceneTall
{
	
	private const string GS_TELESCOPE_COMPLETE = "18_mg_telescope_complete";
	
	[SerializeField]
	private ActiveZone m_zoneTip;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		GlobalHint.RegisterMiniQuestInfo(base.name, this.m_zoneTip.name, "18_view_planets_hint", false);
		base.ShowTipOnClick(this.m_zoneTip, new string[]
		{
			"18_zoom_telescope_info"
		});
		// The planets-ready flag is raised here only once, and only if the glass sun is already in
		// the inventory.
		if (!GameState.Has("18_planets_ready_to_play") && Tools.Have("14_glass_sun"))
		{
			GameState.Set("18_planets_ready_to_play", true);
		}
		GameState.Set("18_view_planets_hint", true);
		Profiles.current.journal.AddPage("Chapter_03/Story_03_14");
		GameState.Set("18_mg_telescope_complete", true);
	}
}
