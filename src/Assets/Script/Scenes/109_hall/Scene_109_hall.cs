/*
 * Sets up the upper hall: links to the elevator, laboratory, uncle room and statue zoom, plus
 * balloon and flask layers driven by tool state. ValidateLayers runs at Start and after each
 * closed zoom, so syringe and balloon changes made in the statue zoom show as soon as it closes.
 */
using UnityEngine;

public class Scene_109_hall : QuestScene {
    const string LVL_Z_STATUE = "109_zoom_statue";
    const string LVL_Z_ELEVATOR = "108_zoom_elevator";

    const string LVL_110_LABORATORY = "110_laboratory";
    const string LVL_111_UNCLE_ROOM = "111_uncle_room";
    const string LVL_108_ELEVATOR = "108_elevator";

    const string GS_TIP_FIRST_VISIT_ALREADY_SHOWED = "109_on_tip_on_first_visit_already_showed";
    const string TIP_FIRST_VISIT = "109_on_first_visit";

    const string T_SYRINGE = "110_syringe_with_liquid";
    const string T_BALLOON = "109_balloon";

    const string M_LIFT_UP = "108_to_109";
    const float MT_LIFT_UP = 7;
    const string S_LIFT_UP = "109/109_lift_up";

    [SerializeField]
    ActiveZone m_portal110;
    [SerializeField]
    ActiveZone m_portal111;
    [SerializeField]
    ActiveZone m_portalBack;

    [SerializeField]
    ActiveZone m_zoneZoomStatue;

    [SerializeField]
    Sprite m_layerBalloon;
    [SerializeField]
    Sprite m_layerFlask;

    public override void Awake() {
        base.Awake();

        CreateLevelLink(m_portalBack, LVL_108_ELEVATOR, Cursor.Type.MoveDown);
        CreateLevelLink(m_portal110, LVL_110_LABORATORY, Cursor.Type.MoveUp);
        CreateLevelLink(m_portal111, LVL_111_UNCLE_ROOM, Cursor.Type.MoveUp);
        CreateZoomLink(m_zoneZoomStatue, LVL_Z_STATUE);
    }

    public override void Start() {
        base.Start();

        ValidateLayers();
        AudioSystem.PlayMusic("roboti_zamok_1");
        Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_15");
        // The lift movie, its sound and the first-visit tip run only on the SetIfNot branch; the
        // lift sound is stopped when the 7 s movie finishes.
        if (GameState.SetIfNot (GS_TIP_FIRST_VISIT_ALREADY_SHOWED, true)) {
			PlaySound(S_LIFT_UP, false);
            var m = PlayMovie(M_LIFT_UP, MT_LIFT_UP);
            m.onFinish += () => {
                ShowTip(TIP_FIRST_VISIT);
				StopSound(S_LIFT_UP);
			};
        }
    }

    public override void OnZoomClose(ZoomScene zoom) {
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    public void ValidateLayers() {
        // With the syringe unused only the flask shows; with the syringe used and the balloon not
        // held only the balloon shows; once the balloon is held neither shows.
        m_layerBalloon.visible = Tools.AlreadyBeenUsed(T_SYRINGE) && !Tools.Have(T_BALLOON);
        m_layerFlask.visible = !Tools.AlreadyBeenUsed(T_SYRINGE);
    }
}
