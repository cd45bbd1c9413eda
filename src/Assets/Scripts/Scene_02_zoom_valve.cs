/*
 * Runs the valve zoom: clicking with no tool shows a tip, and applying the valve shows it with its
 * path and reveals the turn zone. Turning sets GS_VALVE_TURN and closes the zoom; the outside
 * scene's ValidateLayers then starts the water.
 */
using UnityEngine;

public class Scene_02_zoom_valve : ZoomSceneRound {
    private const string GS_VALVE_TURN = "02_valve_turn";

    private const string TIP_VALVE = "02_valve";
    private const string TIP_TURN_VALVE = "02_turn_valve";

    private const string T_VALVE = "01_valve";

    [SerializeField] ActiveZone m_zoneApplyValve;
    [SerializeField] ActiveZone m_zoneTurnOn;

    [SerializeField] Sprite m_layerValve;
    [SerializeField] Sprite m_layerValvePath;

    public override void Awake()
    {
        base.Awake();

        m_zoneTurnOn.Hide();

        m_layerValve.Hide();
        m_layerValvePath.Hide();
    }

    public override void Start()
    {
        base.Start();

        m_zoneApplyValve.onMouseClick += click => 
        {
            if (InventoryPanel.instance.activeTool == null)
                ShowTip(TIP_VALVE);
        };

        AddApplyToolTask(T_VALVE, m_zoneApplyValve, task => 
        {
            m_zoneApplyValve.Hide();
            m_zoneTurnOn.Show();
            
            m_layerValve.Show();
            m_layerValvePath.Show();

            // The sound and the turn tip apply only when the valve is applied now, not when the
            // task is restored.
            if (!task.complete)
            {
                PlaySound("02/apply_valve");

                ShowTip(TIP_TURN_VALVE);
            }
        });

        AddTriggerTask(m_zoneTurnOn,
                       task => 
                       {
                           // The flag and Disable() run only on a fresh trigger, so restoring the
                           // completed task does not close the zoom.
                           if (!task.complete)
                           {
                               GameState.Set(GS_VALVE_TURN, true);
                               Disable();                                 
                           }
                       },
                       Cursor.Type.HandAnimated);
    }
}
