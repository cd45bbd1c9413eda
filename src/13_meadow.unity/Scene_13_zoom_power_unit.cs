/*
 * Runs a three-step zoom. Applying the empty power box plays an insert animation, which then
 * reveals a valve zone. Triggering the valve sets the full-power-box game state and plays a
 * charging animation under the input blocker, then a looping glow, and reveals a find zone.
 * Finding the power box stops the glow and closes the zoom after 1.5 seconds. The first two
 * callbacks check task.complete and, when it is true, set the end state at once with no sound.
 */
using UnityEngine;

public class Scene_13_zoom_power_unit : ZoomSceneWide
{
    // Tools
    private const string T_POWER_BOX = "13_power_box";
    private const string T_EMPTY_POWER_BOX = "13_empty_power_box";

    // GameStates
    private const string GS_POWER_BOX_FULL = "13_zoom_power_unit_power_box_full";

    // Tooltips
    private const string TIP_POWER_UNIT = "13_zoom_power_unit";

    [SerializeField]
    ActiveZone m_zoneApplyEmptyPowerBox;

    [SerializeField]
    ActiveZone m_zoneFindPowerBox;

    [SerializeField]
    ActiveZone m_zoneTriggerVentil;

    [SerializeField]
    Sprite m_layerCrane;

    [SerializeField]
    Sprite m_layerCraneShadow;

    [SerializeField]
    CompositionSequence m_animGlow;

    [SerializeField]
    CompositionSequence m_animInseert;

    [SerializeField]
    CompositionSequence m_animCharging;

    public override void Awake()
    {
        base.Awake();

        // Only the apply zone starts visible; the task callbacks in Start reveal the valve zone
        // and then the find zone.
        m_zoneFindPowerBox.Hide();
        m_zoneTriggerVentil.Hide();

        m_animGlow.StopAndHide();
        m_animInseert.Stop();
        m_animCharging.StopAndHide();

        m_layerCrane.Show();
        m_layerCraneShadow.Show();
    }

    public override void Start()
    {
        base.Start();

        // For an already complete task, the insert animation is rewound rather than played, and
        // the valve zone is shown at once instead of from onFinish.
        AddApplyToolTask(T_EMPTY_POWER_BOX, m_zoneApplyEmptyPowerBox, (Task task) => 
        {
            m_zoneApplyEmptyPowerBox.Hide();

            if (!task.complete)
            {
                PlaySound("13/colb_inserting");

                m_animInseert.onFinish += (CompositionSequence anim) => 
                {
                    m_zoneTriggerVentil.Show();
                };
                m_animInseert.Play();
            }
            else
            {
                m_animInseert.Rewind();
                m_zoneTriggerVentil.Show();
            }
        }, TIP_POWER_UNIT);

        AddTriggerTask(m_zoneTriggerVentil, (Task task) => 
        {
            GameState.Set(GS_POWER_BOX_FULL, true);

            m_animInseert.Hide();
            m_zoneTriggerVentil.Hide();

            if (!task.complete)
            {
                // The blocker is hidden only when charging finishes, so the find zone shown here
                // is covered until the glow starts.
                m_inputBlocker.Show();
                m_zoneFindPowerBox.Show();

                PlaySound("13/colb_pouring");

                // With destroysOnEnd set, the charging sequence is removed after its single play;
                // the complete branch calls Destroy directly for the same end state.
                m_animCharging.destroysOnEnd = true;
                m_animCharging.onFinish += (CompositionSequence anim) =>
                {
                    m_inputBlocker.Hide();
                    m_animGlow.ShowAndPlay();
                };
                m_animCharging.ShowAndPlay();
            }
            else
            {
                m_animGlow.ShowAndPlay();
                m_zoneFindPowerBox.Show();

                m_animCharging.Destroy();
            }
        }, Cursor.Type.HandAnimated);

        AddFindToolTask(T_POWER_BOX, m_zoneFindPowerBox, (Task task) => 
        {
            m_animGlow.StopAndHide();

            if (task.complete)
            {
                DisableAt(1.5f);
            }
        });
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_POWER_BOX)
            DisableAt(1.5f);
    }
}
