/*
 * Runs the level 14 dummy zoom, which yields three items. The net is found directly, and the
 * bobber is found after the propeller opens the dummy's mouth. The jar with worms comes from
 * digging with the shovel and then applying the jar. The zoom calls DisableAt(1.5f) once the
 * bobber, the jar with worms and the net are all held. That check is repeated in each find
 * callback, after the jar's found screen and in OnToolFoundFinish, since the items can be
 * collected in any order.
 */
using UnityEngine;

public class Scene_14_zoom_dummy : ZoomSceneTall
{
    #region Consts

    protected const string
        T_NET = "14_net",
        T_PROPELLER = "18_propeller",
        T_BOBBER = "14_bobber",
        T_SHOVEL = "18_shovel",
        T_JAR = "14_jar",
        T_JAR_WITH_WORMS = "14_jar_with_worms",

        TIP_PROPELLER = "14_zoom_dummy_propeller",
        TIP_EARTH = "14_zoom_dummy_earth",
        TIP_WORMS = "14_zoom_dummy_worms",

        S_PROPELLER = "14/propeller",
        S_DIGGING	= "14/digging";

    #endregion

	#region Inpector Variables

    [SerializeField] ActiveZone m_zoneApplyJar;
    [SerializeField] ActiveZone m_zoneApplyPropeller;
    [SerializeField] ActiveZone m_zoneApplyShovel;
    [SerializeField] ActiveZone m_zoneFindBobber;
    [SerializeField] ActiveZone m_zoneFindNet;

    [SerializeField] Sprite m_layerMouthClose;
    [SerializeField] Sprite m_layerNet;
    [SerializeField] Sprite m_layerMouthOpen;
    [SerializeField] Sprite m_layerPropeller;
    [SerializeField] Sprite m_layerBobber;

    [SerializeField] CompositionSequence m_animApplyShovel;
    [SerializeField] CompositionSequence m_animWorms;

    #endregion

    /// <summary>
    /// The open mouth, propeller, bobber zone and jar zone start hidden and appear only through the
    /// propeller and shovel tasks.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_layerMouthOpen.Hide();
        m_layerPropeller.Hide();
        m_zoneFindBobber.Hide();
        m_zoneApplyJar.Hide();
        m_animApplyShovel.Stop();
    }

    public override void Start()
    {
        base.Start();
        AddFindToolTask(T_NET, m_layerNet.gameObject, m_zoneFindNet, task => {
            m_zoneFindNet.Hide();
            if (task.complete && Tools.Have(T_BOBBER) && Tools.Have(T_JAR_WITH_WORMS))
                DisableAt(1.5f);
        });

        AddApplyToolTask(T_PROPELLER, m_zoneApplyPropeller, task => {
            // The tip appears only on a fresh apply; the open mouth, propeller and bobber zone are
            // shown either way.
            if(!task.complete)
        		ShowTip("14_open_mouth");
            m_zoneApplyPropeller.Hide();
            m_layerMouthClose.Hide();
            m_layerMouthOpen.Show();
            m_zoneFindBobber.Show();
            m_layerPropeller.Show();
            PlaySound(S_PROPELLER, true);
        }, TIP_PROPELLER);

        AddFindToolTask(T_BOBBER, m_layerBobber.gameObject, m_zoneFindBobber, task => {
            m_zoneFindBobber.Hide();
            if (task.complete && Tools.Have(T_JAR_WITH_WORMS) && Tools.Have(T_NET))
                DisableAt(1.5f);
        });

        AddApplyToolTask(T_SHOVEL, m_zoneApplyShovel, task => {
        	m_zoneApplyShovel.Hide();
        	// A fresh dig plays the shovel animation and reveals the worms and jar zone when it
        	// ends. An already complete task shows them at once and calls Rewind(true) instead of
        	// playing.
        	if (!task.complete) {
                PlaySound(S_DIGGING, false);
	            m_animApplyShovel.onFinish = anim => {
	                m_animWorms.Play();
	                m_zoneApplyJar.Show();
	            };
	            m_animApplyShovel.Play();
            } else {
                m_zoneApplyJar.Show();
            	m_animApplyShovel.Rewind(true);
            	m_animWorms.Play();
            }
        }, TIP_EARTH);

        AddApplyToolTask(T_JAR, m_zoneApplyJar, task => {
        	m_zoneApplyJar.Hide();
        	m_animWorms.Hide();
        	// The jar with worms is added only on a fresh apply; its found screen then checks
        	// whether the zoom can close.
        	if (!task.complete) {
	            ToolFoundScreen.Show(Tools.Add(T_JAR_WITH_WORMS), tool => {
	                if (Tools.Have(T_BOBBER) && Tools.Have(T_NET))
	                    DisableAt(1.5f);
	            });
	        }
        }, TIP_WORMS);
    }

    /// <summary>
    /// Repeats the close check each time a found-tool screen ends.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (Tools.Have(T_BOBBER) && Tools.Have(T_JAR_WITH_WORMS) && Tools.Have(T_NET))
            DisableAt(1.5f);
    }
}
