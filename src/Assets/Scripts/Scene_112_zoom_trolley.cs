/*
 * Zoom scene where applying the shovel uncovers a rocket part to pick up. When not yet complete,
 * the shovel task plays the dig animation and sound with input blocked. When already complete, it
 * only rewinds the animation. Either way it reveals the find zone, and finding the rocket part
 * leads to DisableAt after 1.5 s.
 */
using UnityEngine;

public class Scene_112_zoom_trolley : ZoomSceneWide
{
    private const string T_SHOVEL = "108_shovel";
    private const string T_ROCKET_PART = "112_rocket_tube";

    private const string TIP_SHOVEL = "112_zoom_03_click_on_stones";
    private const string TIP_ROCKET = "112_zoom_03_click_on_rocket_target_place";

    private const string S_TROLLEY_APPLY_SHOVEL = "112/112_zoom_trolley_apply_shovel";

    [SerializeField] private ActiveZone m_zoneApplyShovel;
    [SerializeField] private ActiveZone m_zoneFindRocketPart;
    [SerializeField] private ActiveZone m_zoneTipRocket;

    [SerializeField] private Sprite m_layerRocketPart;
    [SerializeField] private CompositionSequence m_animShovelApplying;

    public override void Awake()
    {
        base.Awake();
        m_zoneFindRocketPart.Hide();
        m_animShovelApplying.Stop();
    }

    public override void Start()
    {
        base.Start();

        ShowTipOnClick(m_zoneTipRocket, TIP_ROCKET);

        AddApplyToolTask(T_SHOVEL, m_zoneApplyShovel, task =>
        {
            m_zoneApplyShovel.Hide();
            if (!task.complete)
            {
                m_zoneFindRocketPart.Show();
                m_inputBlocker.Show();

                // Input unblocks only when the dig animation ends, so the revealed find zone
                // cannot be clicked during it.
                m_animShovelApplying.onFinish += anim => { m_inputBlocker.Hide(); };
                m_animShovelApplying.Play();

                PlaySound(S_TROLLEY_APPLY_SHOVEL);
            }
            else
            {
                m_animShovelApplying.Rewind(true);
                m_zoneFindRocketPart.Show();
            }
        }, TIP_SHOVEL);

        AddFindToolTask(T_ROCKET_PART, m_layerRocketPart.gameObject, m_zoneFindRocketPart);
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        // Only the rocket part schedules DisableAt; other found tools pass through to the base
        // handler alone.
        if (tool.name == T_ROCKET_PART)
            DisableAt(1.5f);
    }
}
