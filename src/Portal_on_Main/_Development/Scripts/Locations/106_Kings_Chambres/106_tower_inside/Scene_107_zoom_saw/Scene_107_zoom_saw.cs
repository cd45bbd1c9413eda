/*
 * Applying the saw blade reveals the blade layer and the saw pickup zone. On first use this waits
 * for the attach animation; when the task is already complete it happens at once. Picking up the
 * saw closes the zoom after 1.5 seconds.
 */
using UnityEngine;
public class Scene_107_zoom_saw : ZoomSceneWide
{
    const string T_SAW_BLADE    = "106_saw_blade";
    const string T_SAW          = "107_saw";

    const string TIP_SAW_BLADE = "107_zoom_01_click_on_saw_handle";

    [SerializeField]
    ActiveZone m_zoneApplySawBlade;

    [SerializeField]
    ActiveZone m_zoneFindSaw;

    [SerializeField]
    Sprite m_layerSaw;

    [SerializeField]
    Sprite m_layerBlade;

    [SerializeField]
    CompositionSequence m_animSawBladeApplying;

    public override void Awake()
    {
        base.Awake();

        m_zoneApplySawBlade.Show();
        m_zoneFindSaw.Hide();
        // The blade layer stays hidden until the blade is applied.
        m_layerBlade.Hide();

        m_animSawBladeApplying.Stop();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_SAW_BLADE, m_zoneApplySawBlade, delegate (Task task)
        {
            m_zoneApplySawBlade.Hide();

            if (!task.complete)
            {
                // The blade and the pickup zone appear only after the animation ends, so the saw
                // cannot be taken mid-animation.
                m_animSawBladeApplying.onFinish += delegate (CompositionSequence anim) {
                    m_layerBlade.Show();
                    m_zoneFindSaw.Show();
                };
                m_animSawBladeApplying.Play();
                PlaySound("107/107_zoom_saw_apply_saw_blade");

            }
            else
            {
                m_animSawBladeApplying.Rewind(true);
                m_layerBlade.Show();
                m_zoneFindSaw.Show();                
            }
        }, TIP_SAW_BLADE);

        AddFindToolTask(T_SAW, m_layerSaw.gameObject, m_zoneFindSaw);
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_SAW)
        {
            DisableAt(1.5f);
        }
    } //OnToolFoundFinish
}
