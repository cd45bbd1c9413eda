/*
 * Boat zoom view: clicking the journal-note zone shows a digit tip, and on start a journal page is
 * added and the boat's hint-ready flag is cleared.
 */
using UnityEngine;

public class Scene_102_zoom_boat : ZoomSceneWide
{
    private const string TIP_DIGIT = "102_zoom_05_click_on_digit";

    [SerializeField]
    private ActiveZone m_zoneJournalNote;

    public override void Awake()
    {
        base.Awake();

        ShowTipOnClick(m_zoneJournalNote, TIP_DIGIT);
    }

    public override void Start()
    {
        base.Start();

        Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_06");

        GameState.Set("102_boat_ready_to_hint", false);
    }
}
