/*
 * Heads zoom: applying 111_screwdrive plays the eye action, then the eye taking animation, grants
 * 110_eyes through the found-tool screen and closes 1.5 seconds after that screen. The flag
 * 110_head_need_hinted is registered with GlobalHint for the screwdriver zone. It is true while
 * the false-branch animations run and is set false before the eyes are granted, on both branches.
 */
using UnityEngine;

public class Scene_110_zoom_heads : ZoomSceneTall
{
    private const string T_SCREWDRIVE = "111_screwdrive";

    private const string T_EYES = "110_eyes";

    private const string TIP_SCREWDRIVE = "110_zoom_09_click_on_eyes";

    private const string S_HEADS_EYE_ACTION = "110/110_zoom_heads_eye_action";

    private const string S_HEADS_EYE_TAKING = "110/110_zoom_heads_eye_taking";

    private const string S_HEADS_IDLE = "110/110_zoom_heads_idle";

    [SerializeField]
    private ActiveZone m_zoneApplyScrewdriver;

    [SerializeField]
    private CompositionSequence m_animEyeAction;

    [SerializeField]
    private CompositionSequence m_animEyeTaking;

    public override void Awake()
    {
        base.Awake();
        m_animEyeAction.Stop();
        m_animEyeTaking.StopAndHide();
    }

    public override void Start()
    {
        base.Start();
        PlaySound("110/110_zoom_heads_idle", loop: true);
        // Registers this scene's name, the screwdriver zone's name and the flag with the global
        // hint system; the flag is toggled inside the task callback.
        GlobalHint.RegisterMiniQuestInfo(base.name, m_zoneApplyScrewdriver.name, "110_head_need_hinted");
        AddApplyToolTask("111_screwdrive", m_zoneApplyScrewdriver, delegate (Task task)
        {
            m_zoneApplyScrewdriver.Hide();
            if (!task.complete)
            {
                GameState.Set("110_head_need_hinted", value: true);
                m_animEyeAction.onFinish += delegate
                {
                    m_animEyeAction.Hide();
                    m_animEyeTaking.onFinish += delegate
                    {
                        GameState.Set("110_head_need_hinted", value: false);
                        // The result of Tools.Add goes straight to the found screen, and closing
                        // waits for that screen's callback.
                        ToolFoundScreen.Show(Tools.Add("110_eyes"), delegate
                        {
                            DisableAt(1.5f);
                        });
                    };
                    m_animEyeTaking.ShowAndPlay();
                    PlaySound("110/110_zoom_heads_eye_taking");
                };
                m_animEyeAction.Play();
                PlaySound("110/110_zoom_heads_eye_action");
            }
            else
            {
                m_animEyeAction.Hide();
                m_animEyeTaking.Show();
                m_animEyeTaking.Rewind(instantly: false);
                m_animEyeTaking.Rewind();
                GameState.Set("110_head_need_hinted", value: false);
                // True branch: the eyes are added only if they are not already held, so a repeat
                // visit adds no second copy; either way the zoom closes.
                if (!Tools.Have("110_eyes"))
                {
                    ToolFoundScreen.Show(Tools.Add("110_eyes"), delegate
                    {
                        DisableAt(1.5f);
                    });
                }
                else
                {
                    DisableAt(1.5f);
                }
            }
        }, "110_zoom_09_click_on_eyes");
    }
}
