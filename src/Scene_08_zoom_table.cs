/*
 * Table view. Picking up the spyglass hides its shadow and reveals the flags zone. Clicking the
 * flags adds a journal page and marks the globe minigame as ready to play.
 */
using UnityEngine;

public class Scene_08_zoom_table : ZoomSceneWide {

	private const string GS_SPYGLASS_PICKED    = "08_spyglass_picked";
    private const string T_SPYGLASS            = "08_spyglass";
    private const string GOALS_06_CLICK_GATE   = "goals_06_click_gate";
	private const string TIP_FLAGS			   = "08_flags";

    [SerializeField] ActiveZone m_zoneSpyglass = null;
	[SerializeField] ActiveZone m_zoneFlags    = null;

	[SerializeField] Sprite m_layerSpyglass       = null;
	[SerializeField] Sprite m_layerSpyglassShadow = null;

	public override void Awake()
	{
		base.Awake();

		// The flags stay hidden until the spyglass task callback shows them.
		m_zoneFlags.Hide();
		m_zoneFlags.cursor = Cursor.Type.Zoom;
    }

	public override void Start()
	{
		base.Start();
		ShowTipOnClick(m_zoneFlags, TIP_FLAGS); 
        AddFindToolTask(T_SPYGLASS, m_layerSpyglass.gameObject, m_zoneSpyglass, task=>
        {
			m_layerSpyglassShadow.Hide();
			m_zoneFlags.Show();

            // The saved flag is written only on first completion, while the visual changes run
            // either way.
            if(!task.complete)
            {
                GameState.Set(GS_SPYGLASS_PICKED, true);
            }
        });

		AddTriggerTask(m_zoneFlags, task=>{
			if(!task.complete)
			{
				// Открытие страницы в журнале
				Profiles.current.journal.AddPage("Chapter_02/Story_02_11");

				GameState.Set("08_mg_globe_ready_to_play", true);
			}
		}, Cursor.Type.Zoom);
	}
}
