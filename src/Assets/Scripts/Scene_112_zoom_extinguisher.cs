/*
 * Zoom scene where the nippers cut a grate and a fire extinguisher is then picked up. Awake puts
 * everything in the uncut state. Start registers two tasks in sequence, with the apply-nippers
 * task revealing the zone of the find task. Each callback has a branch that plays animation and
 * sound when the task is not yet complete, and another that only restores visuals when it is. The
 * extinguisher is granted at most once, after which DisableAt(1.5f) is called.
 */
using System;
using UnityEngine;

public class Scene_112_zoom_extinguisher : ZoomSceneTall
{
    private const string GS_NIPPERS_ALDEDY_BEAN_USED_ON_LOCATION_112 = "112_nippers_already_bean_used";

    private const string T_NIPPERS = "113_nippers";
    private const string T_EXTINGUISHER = "112_extinguisher";

    private const string TIP_NIPPERS = "112_zoom_01_click_on_grid";
    private const string S_EXTINGUISHER_FIND_EXTINGUISHER = "112/112_zoom_extinguisher_find_fire_extuinguisher";
    private const string S_EXTINGUISHER_GRATE_CUTTING = "112/112_zoom_extinguisher_grate_cutting";

    [SerializeField] private ActiveZone m_zoneApplyNippers;
    [SerializeField] private ActiveZone m_zoneFindExtinguisher;

    [SerializeField] private CompositionSequence m_animFindFireExtuinguisher;
    [SerializeField] private CompositionSequence m_animNippersApplying;
    [SerializeField] private CompositionSequence m_animGrates;

    public override void Awake()
    {
        base.Awake();
        m_zoneFindExtinguisher.Hide();
        m_animNippersApplying.Stop();
        m_animFindFireExtuinguisher.Stop();
        m_animGrates.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_NIPPERS, m_zoneApplyNippers, task =>
        {
            // The nippers are dropped from the inventory panel in both branches.
            GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);

            m_zoneApplyNippers.Hide();

            if (!task.complete)
            {
                m_zoneFindExtinguisher.Show();
                // Input stays blocked until the cutting animation finishes, so the find zone just
                // shown cannot be clicked mid-cut.
                m_inputBlocker.Show();

                GameState.Set(GS_NIPPERS_ALDEDY_BEAN_USED_ON_LOCATION_112, true);

                m_animNippersApplying.onFinish += anim => { m_inputBlocker.Hide(); };
                m_animNippersApplying.Play();

                PlaySound(S_EXTINGUISHER_GRATE_CUTTING);
            }
            else
            {
                // Already complete: no sound or input block; the cutting animation is only rewound
                // and the find zone reopened.
                m_animNippersApplying.Rewind(false);
                m_animNippersApplying.Rewind(true);
                m_zoneFindExtinguisher.Show();
            }
        }, TIP_NIPPERS, true);

        AddTriggerTask(m_zoneFindExtinguisher, task =>
        {
            m_zoneFindExtinguisher.Hide();

            if (!task.complete)
            {
                m_animFindFireExtuinguisher.onFinish +=
                    anim =>
                    {
                        // DisableAt is called only after the tool-found screen reports back.
                        ToolFoundScreen.Show(Tools.Add(T_EXTINGUISHER), callBack => { DisableAt(1.5f); });
                    };

                m_animNippersApplying.Hide();
                m_animGrates.Show();

                m_animFindFireExtuinguisher.Play();

                PlaySound(S_EXTINGUISHER_FIND_EXTINGUISHER);
            }
            else
            {
                m_animNippersApplying.Hide();
                m_animGrates.Show();
                m_animFindFireExtuinguisher.Rewind(true);

                // Restoring a completed find grants the extinguisher again only if it is no longer
                // in the inventory.
                if (!Tools.Have(T_EXTINGUISHER))
                    ToolFoundScreen.Show(Tools.Add(T_EXTINGUISHER), callBack => { DisableAt(1.5f); });
                else
                    DisableAt(1.5f);
            }
        }, Cursor.Type.HandAnimated);
    }
}
