/*
 * Zoom onto the robot's leg where the sprout tree tool is applied. The first use adds a journal
 * page and saves GS_BRANCH_USED, which the meadow's ValidateLayers turns into the robot-falling
 * movie. The zoom then disables itself.
 */
using UnityEngine;

public class Scene_13_zoom_leg : ZoomSceneWide 
{
    const string TIP_LUMBERJACK = "13_lumberjack";

    const string T_SPROUT_TREE = "24_sprout_tree";

    const string GS_BRANCH_USED = "13_branch_used";



    [SerializeField]
    ActiveZone m_zoneApplyBranch;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_SPROUT_TREE, m_zoneApplyBranch, (task) =>
        {
            m_zoneApplyBranch.Hide();
            if (!task.complete)
            {
                Profiles.current.journal.AddPage("Chapter_03/Story_03_24");
                GameState.Set(GS_BRANCH_USED, true);
            }

            Disable();
        }, TIP_LUMBERJACK, false);
    }
}
