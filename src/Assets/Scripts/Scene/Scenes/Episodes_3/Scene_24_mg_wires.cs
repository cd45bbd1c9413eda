/*
 * A self-completing wires minigame: Start sets its flag and schedules DisableAt(1.5f).
 */
using UnityEngine;

public class Scene_24_mg_wires : ZoomSceneWide {
    public override void Awake() {
        base.Awake();
    }

    public override void Start() {
        base.Start();

        GameState.Set("24_mg_wires_complete");

        DisableAt(1.5f);
    }
}
