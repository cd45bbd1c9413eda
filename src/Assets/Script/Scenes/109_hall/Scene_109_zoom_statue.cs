/*
 * Runs the statue close-up: applying the syringe plays the flask action and unlocks the balloon
 * pickup, and taking the balloon leads to DisableAt. Each task plays animations for a fresh action
 * and sets the end state directly when the action was done earlier.
 */
using UnityEngine;

public class Scene_109_zoom_statue : ZoomSceneWide {
    const string T_SYRINGE = "110_syringe_with_liquid";
    const string T_BALLOON = "109_balloon";

    const string TIP_SYRINGE = "109_zoom_01_click_on_bulbs";

    const string S_STATUE_COLBS_ACTION = "109/109_zoom_statue_colbs_action";
    const string S_SATTUE_COVER_OPENING = "109/109_zoom_statue_cover_opening";
	const string S_STATUE_IDLE = "109/109_zoom_statue_idle";

    [SerializeField]
    ActiveZone m_zoneApplySyringe;
    [SerializeField]
    ActiveZone m_zoneTakeBalloon;

    [SerializeField]
    Sprite m_layerBalloon;

    [SerializeField]
    CompositionSequence m_animColbsAction;
    [SerializeField]
    CompositionSequence m_animCoverOpening;
    

    public override void Awake() {
        base.Awake();
        
        // The balloon can only be taken once the syringe task shows this zone.
        m_zoneTakeBalloon.Hide();
        m_animCoverOpening.Rewind(false);
        m_animCoverOpening.Rewind(true);
        m_animColbsAction.Stop();
    }

    public override void Start() {
        base.Start();
		PlayInternoise(S_STATUE_IDLE);
        AddApplyToolTask(T_SYRINGE, m_zoneApplySyringe, task => {
            m_zoneApplySyringe.Hide();
            if (!task.complete)
            {
                // The pickup zone shows at once, but input stays blocked until the flask animation
                // finishes.
                m_inputBlocker.Show();
                m_zoneTakeBalloon.Show();
                m_animColbsAction.onFinish += anim => { m_inputBlocker.Hide(); };
				PlaySound(S_STATUE_COLBS_ACTION, false);
                m_animColbsAction.Play();
            }
            else
            {
                m_animColbsAction.Rewind(false);
                m_animColbsAction.Rewind(true);
                m_zoneTakeBalloon.Show();
            }
        }, TIP_SYRINGE);

        // On a later visit, when the balloon was already taken, DisableAt is set to 1.5 s; a fresh
        // pickup gets the same delay through OnToolFoundFinish.
        AddFindToolTask(T_BALLOON, m_layerBalloon.gameObject, m_zoneTakeBalloon, task => {
            if (task.complete)
            {
                DisableAt(1.5f);
            }
        });
    }

    /// <summary>
    /// Only the balloon leads to DisableAt here; any other tool just gets the base handling.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool) {
        base.OnToolFoundFinish(tool);
        if (tool.name == T_BALLOON) {
            DisableAt(1.5f);
        }
    }
}
