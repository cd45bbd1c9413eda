/*
 * A roots minigame: the first click on the mushroom zone sets "mg_roots_win" and schedules
 * DisableAt(1.5f).
 */
using System;
using UnityEngine;

public class Scene_24_mg_roots : ZoomSceneWide {
    [SerializeField] private ActiveZone m_zoneApplyMushroom;
    
    public override void Awake() {
        base.Awake();
    }

    public override void Start() {
        base.Start();
        
        AddTriggerTask(
            m_zoneApplyMushroom,
            (task) => {
                m_zoneApplyMushroom.Hide();

                // On restore, the zone is only hidden.
                if (!task.complete) {
                    GameState.Set("mg_roots_win");
                    DisableAt(1.5f);
                }
            },
            Cursor.Type.HandAnimated
        );
    }
}
