/*
 * Aerostat zoom view: on start it loops an idle sound, adds a journal page and clears the aerostat
 * hint-ready flag that the gateway scene registers, and the journal-note zone shows a digit tip
 * when clicked.
 */
using UnityEngine;

public class Scene_102_zoom_aerostat : ZoomSceneWide
{
    private const string S_IDLE = "102/102_zoom_aerostat_idle";

    private const string TIP_DIGIT = "102_zoom_03_click_on_digit";

    [SerializeField]
    private ActiveZone m_zoneJournalNote;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        PlaySound(S_IDLE, true);

        Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_05");

        GameState.Set("102_aerostat_ready_to_hint", false);

        ShowTipOnClick(m_zoneJournalNote, TIP_DIGIT);
    }
}
