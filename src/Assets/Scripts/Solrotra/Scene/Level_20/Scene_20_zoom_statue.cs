/*
 * Statue close-up where applying the shield sets the flag the village uses to swap the assegai
 * layer for the shield, plays the animation and then hands over the assegai through the found-tool
 * screen before closing after 1.5 s. An already completed task grants the assegai only if it is
 * missing and rewinds the animation to its end.
 */
using UnityEngine;

/// <summary>
/// Zoom scene_20_zoom_statue.
/// </summary>
public class Scene_20_zoom_statue : ZoomSceneTall
{
    #region Consts: Private

    private const string GS_SHIELD_APPLAYED = "20_shield_applayed";

    private const string T_SHIELD = "19_shield";
    private const string T_ASSEGAI = "20_assegai";

    private const string TIP_STATUE = "20_zoom_statue";

    private const string S_APPLY_SHIELD = "20/apply_shield";

    #endregion

    #region Fields: Serialized

    [SerializeField]
    private ActiveZone m_zoneApplyShield;

    [SerializeField]
    private CompositionSequence m_animationApplyShield;

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Awake this instance.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        // Stopped so the animation runs only when the shield is applied.
        m_animationApplyShield.Stop();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_SHIELD, m_zoneApplyShield,
            task =>
        {
            m_zoneApplyShield.Hide();
            if (!task.complete)
            {
                // Set before the animation so the village shows the shield even if the zoom is
                // left early.
                GameState.Set(GS_SHIELD_APPLAYED, true);
                PlaySound(S_APPLY_SHIELD);
                m_animationApplyShield.Play();
                // Assigned with =, replacing any earlier handler; the zoom closes only after the
                // found-tool screen.
                m_animationApplyShield.onFinish = sequence => ToolFoundScreen.Show(Tools.Add(T_ASSEGAI), screen => DisableAt(1.5f));
            }
            else
            {
                // The guard keeps a second assegai from being added when the task is restored.
                if (!Tools.Have(T_ASSEGAI))
                {
                    ToolFoundScreen.Show(Tools.Add(T_ASSEGAI), screen => DisableAt(1.5f));
                }
                m_animationApplyShield.Rewind(false);
                m_animationApplyShield.Rewind(true);
            }
        },
            TIP_STATUE);
    }
    #endregion
}
