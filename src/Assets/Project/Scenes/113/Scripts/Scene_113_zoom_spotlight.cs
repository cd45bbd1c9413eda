/*
 * Zoom scene in which applying the lamp item to its zone plays the lamp animation and then
 * disables the zoom. The apply callback hides the zone and stores a "<name>_disabled" flag in
 * GameState. If the task is not yet complete, it plays the animation and sound and disables after
 * the animation's duration plus 0.5 s. Otherwise it rewinds the animation with looping on and
 * disables after 1.5 s.
 */
using UnityEngine;

public class Scene_113_zoom_spotlight : ZoomSceneRound
{
    private const string T_LAMP = "113_lamp";

    private const string TIP_LAMP = "113_zoom_03";

    private const string S_SPOTLIGHT_APPLY_LAMP = "113/113_zoom_spotlight_apply_lamp";

    [SerializeField]
    private ActiveZone m_zoneApplyLamp;

    [SerializeField]
    private CompositionSequence m_animApplyingLamp;

    public override void Awake()
    {
        base.Awake();
        // Stopped in Awake so the animation stays still until the lamp is applied.
        m_animApplyingLamp.Stop();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_LAMP, m_zoneApplyLamp, task =>
        {
            m_zoneApplyLamp.Hide();
            GameState.Set(name + "_disabled", true);

            if (!task.complete)
            {
                DisableAt(m_animApplyingLamp.duration + 0.5f);

                m_animApplyingLamp.Play();
                PlaySound(S_SPOTLIGHT_APPLY_LAMP);
            }
            else
            {
                m_animApplyingLamp.Rewind(loop: true);

                DisableAt(1.5f);
            }
        }
        , TIP_LAMP
        );
    }
}
