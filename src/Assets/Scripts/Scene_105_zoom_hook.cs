/*
 * Close-up where the string bag with balls is hung on the hook; applying it shows the bag and core
 * layers and closes the close-up at 1.5 on both paths.
 */
using UnityEngine;

public class Scene_105_zoom_hook : ZoomSceneRound
{
    private const string GS_HOOK_DOWN = "105_hook_down";
    private const string T_BALLS = "104_stringbag_with_balls";
    private const string TIP_BALLS = "105_zoom_05_click_on_hook";

    [SerializeField] private ActiveZone m_zoneApplyBalls;
    [SerializeField] private Sprite m_layerBag;
    [SerializeField] private Sprite m_layerCore;

    public override void Awake()
    {
        base.Awake();
        m_layerBag.Hide();
        m_layerCore.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_BALLS, m_zoneApplyBalls, delegate(Task task)
        {
            m_zoneApplyBalls.Hide();
            m_layerBag.Show();
            m_layerCore.Show();
            DisableAt(1.5f);
			
            if (task.complete == false)
            {
                // Set on the not-complete path; the rooftop reads it to lower the bridge.
                GameState.Set(GS_HOOK_DOWN, true);
            }
        }, TIP_BALLS);
    }
}
