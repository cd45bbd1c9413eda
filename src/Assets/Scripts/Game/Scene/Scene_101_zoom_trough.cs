/*
 * Zoom on the trough. Applying 103_spatula digs out 101_piece_of_cement, and 101_wrench is a
 * separate find. The zoom closes 1.5 s after both items are held, whichever comes last. The
 * cement's found-screen callback checks for the wrench, and OnToolFoundFinish checks for the
 * cement when the wrench is found.
 */
using System;
using UnityEngine;

[Serializable]
public class Scene_101_zoom_trough : ZoomSceneRound
{
    const string T_SPATULA = "103_spatula";
    const string T_CEMENT = "101_piece_of_cement";
    const string T_WRENCH = "101_wrench";

    const string TIP_SPATULA = "101_zoom_02_click_on_chest_part";
    const string TIP_GET_PART = "101_zoom_02_get_part";

    const string S_APPLY_SPATULA = "101/101_zoom_trough_apply_spatula";

    [SerializeField]
    ActiveZone m_zoneApplySpatula;
    [SerializeField]
    ActiveZone m_zoneTakeKey;
    [SerializeField]
    Sprite m_layerKey;
    [SerializeField]
    CompositionSequence m_animationsDigging;
    public override void Awake()
    {
        base.Awake();
        m_animationsDigging.Stop();
    }

    public override void Start()
    {
        base.Start();
        AddApplyToolTask(T_SPATULA, m_zoneApplySpatula, delegate(Task task)
        {
            m_zoneApplySpatula.Hide();
            if (!task.complete)
            {
				PlaySound(S_APPLY_SPATULA, false);
                m_animationsDigging.Play();
                m_animationsDigging.onFinish += delegate(CompositionSequence sequence)
                {
                    ToolFoundScreen.Show(Tools.Add(T_CEMENT), delegate(ToolFoundScreen tool)
                    {
                        ShowTip(TIP_GET_PART);
                        if (Tools.Have(T_WRENCH))
                        {
                            DisableAt(1.5f);
                        }
                    });
                };
            }
            else
            {
                // In the complete branch, the digging animation is hidden. The cement is
                // re-granted with its found screen and tip only if it is missing from inventory.
                m_animationsDigging.StopAndHide();
                if (!Tools.Have(T_CEMENT))
                {
                    ToolFoundScreen.Show(Tools.Add(T_CEMENT), delegate(ToolFoundScreen tool)
                    {
                        ShowTip(TIP_GET_PART);
                        if (Tools.Have(T_WRENCH))
                        {
                            DisableAt(1.5f);
                        }
                    });
                }
            }
        }, TIP_SPATULA, false);

        // There is no callback here; wrench completion is handled in OnToolFoundFinish.
        AddFindToolTask(T_WRENCH, m_layerKey.gameObject, m_zoneTakeKey);
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        // With the wrench found last, this closes the zoom. With the cement last, its found-screen
        // callback does.
        if (tool.name == T_WRENCH && Tools.Have(T_CEMENT))
        {
            DisableAt(1.5f);
        }
    }
}
