/*
 * A zoom where the bobber tool is applied: the bobber sprite starts hidden, and applying the tool
 * shows it, hides the bare fishing line and the zone, then calls DisableAt(1.5f).
 */
using UnityEngine;

public class Scene_14_zoom_bobber : ZoomSceneRound {

    #region Consts

    protected const string
        T_BOBBER = "14_bobber",

        TIP_APPLY_BOBBER = "14_zoom_berth_apply_bobber";

    #endregion

    #region Inspector Variables

    [SerializeField] ActiveZone m_zoneApplyBobber;
    [SerializeField] Sprite m_layerBobber;
    [SerializeField] Sprite m_layerFishingLine;

    #endregion

    public override void Awake()
    {
        base.Awake();
        m_layerBobber.Hide();
    }

    public override void Start()
    {
        base.Start();
        AddApplyToolTask(T_BOBBER, m_zoneApplyBobber, task => {
            m_layerBobber.Show();
            m_layerFishingLine.Hide();
            m_zoneApplyBobber.Hide();
            DisableAt(1.5f);
        }, TIP_APPLY_BOBBER);
    }

}
