/*
 * Close-up where the ladder is applied and the clip is taken, and applying the ladder opens a link
 * to the robot close-up. It finishes when the robot close-up's flag is set and the clip is held.
 * That test is checked in three places: the clip task, ValidateLayers on start and after a
 * close-up closes, and OnToolFoundFinish. Finishing sets GS_ZOOM_LADDER_COMPLETE, which the
 * rooftop's slingshot task checks before showing this close-up's zone.
 */
using UnityEngine;

public class Scene_105_zoom_ladder : ZoomSceneWide
{
    private const string GS_ZOOM_ROBOT_COMPLETE = "105_zoom_robot_complete";
    private const string GS_ZOOM_LADDER_COMPLETE = "105_zoom_ladder_complete";

    private const string LVL_Z_ROBOT = "105_zoom_robot";

    private const string T_CLIP = "105_clip";
    private const string T_LADDER = "107_ladder";
   

    private const string TIP_LADDER = "105_zoom_04_click_on_parts";

    private const string S_LADDER = "105/105_zoom_ladder_apply_ladder";

    [SerializeField] private ActiveZone m_zoneApplyLadder;
    [SerializeField] private ActiveZone m_zoneTakeClip;
    [SerializeField] private ActiveZone m_zoneZoomRobot;

    [SerializeField] private Sprite m_layerClip;
    [SerializeField] private Sprite m_layerRopeLadder;

    public override void Awake()
    {
        base.Awake();
        CreateZoomLink(m_zoneZoomRobot, LVL_Z_ROBOT);
        m_zoneZoomRobot.Hide();
        m_layerRopeLadder.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddFindToolTask(T_CLIP, m_layerClip.gameObject, m_zoneTakeClip, delegate(Task task)
        {
            if (task.complete &&
                GameState.Has(GS_ZOOM_ROBOT_COMPLETE))
            {
                GameState.Set(GS_ZOOM_LADDER_COMPLETE, true);
                DisableAt(1.5f);
            }
        });

        AddApplyToolTask(T_LADDER, m_zoneApplyLadder, delegate(Task task)
        {
            m_zoneApplyLadder.Hide();
            m_layerRopeLadder.Show();
            // The robot link appears with the rope ladder but stays hidden once the robot close-up
            // is done.
            if (GameState.Has(GS_ZOOM_ROBOT_COMPLETE) == false)
            {
                m_zoneZoomRobot.Show();
            }
			
			
            if (task.complete == false)
            {
                PlaySound(S_LADDER);
            }
        }, TIP_LADDER);
        ValidateLayers();
    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        // Reruns the exit test after any close-up closes, such as the robot one opened from here.
        ValidateLayers();
    }

    private void ValidateLayers()
    {
        if (GameState.Has(GS_ZOOM_ROBOT_COMPLETE) &&
            Tools.Have(T_CLIP))
        {
            GameState.Set(GS_ZOOM_LADDER_COMPLETE, true);
            DisableAt(1.5f);
        }
    }
    
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (tool.name == T_CLIP && GameState.Has(GS_ZOOM_ROBOT_COMPLETE))
        {
            GameState.Set(GS_ZOOM_LADDER_COMPLETE, true);
            DisableAt(1.5f);
        }
    }
}
