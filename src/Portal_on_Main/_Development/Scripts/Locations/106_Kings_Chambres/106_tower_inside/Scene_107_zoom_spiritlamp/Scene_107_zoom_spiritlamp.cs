/*
 * Runs a two-step heating chain. Applying the kettle reveals the matches zone. Applying matches
 * sets the lamp-enabled game-state flag, which the dungeon scene reads to choose its kettle
 * layers, and starts the boiling animation and sound. The hot kettle can then be picked up, which
 * stops the boiling sound and hides every steam sprite. The zoom closes 1.5 seconds after the hot
 * kettle is found.
 */
using UnityEngine;
public class Scene_107_zoom_spiritlamp : ZoomSceneTall
{
    const string T_KETTLE       = "107_kettle";
    const string T_MATCHES      = "102_matches";
    const string T_HOT_KETTLE   = "107_hot_kettle";

    const string TIP_KETTLE     = "107_zoom_02_click_on_spiritlamp";
    const string TIP_MATCHES    = "107_zoom_02_click_on_spiritlamp_if_teapot_alredy_applyed";
    
    /// <summary>
    /// The dungeon scene checks the same literal string, so both must stay equal.
    /// </summary>
    public const string GS_107_ZOOM_SPIRITLAMP_LAMP_ENABLED = "107_zoom_spiritlamp_lamp_enabled";

    const string S_SPIRITLAMP_BOILING          = "107/107_zoom_spiritlamp_boiling";
    const string S_SPIRITLAMP_ENABLING_LAMP    = "107/107_zoom_spiritlamp_enabling_lamp";
    const string S_SPIRITLAMP_KETTLE_APPLYING  = "107/107_zoom_spiritlamp_kettle_applying";

    [SerializeField]
    ActiveZone m_zoneApplyKettle;

    [SerializeField]
    ActiveZone m_zoneApplyingMatches;

    [SerializeField]
    ActiveZone m_zoneEnableSpiritLamp;

    [SerializeField]
    ActiveZone m_zoneFindHotKettle;

    [SerializeField]
    Sprite m_layerHotKettle;

    [SerializeField]
    Sprite[] m_layerSteam;

    [SerializeField]
    CompositionSequence m_animApplyingMatches;
    [SerializeField]
    CompositionSequence m_animBoiling;
    [SerializeField]
    CompositionSequence m_animKettleApplying;

    public override void Awake()
    {
        base.Awake();

        // The matches zone starts hidden and is shown only by the kettle task, so matches cannot
        // be applied before the kettle.
        m_zoneApplyingMatches.Hide();
        m_zoneApplyKettle.Show();
        m_zoneEnableSpiritLamp.Hide();
        m_zoneFindHotKettle.Hide();

        m_animApplyingMatches.StopAndHide();
        m_animBoiling.StopAndHide();
        m_animKettleApplying.Stop();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_KETTLE, m_zoneApplyKettle, delegate (Task task) {
            m_zoneApplyKettle.Hide();
            if (!task.complete)
            {
                m_zoneApplyingMatches.Show();
                m_inputBlocker.Show();
                m_animKettleApplying.onFinish += delegate (CompositionSequence anim)
                {
                    m_inputBlocker.Hide();
                };
                m_animKettleApplying.Play();
                PlaySound(S_SPIRITLAMP_KETTLE_APPLYING);
            }
            else
            {
                m_animKettleApplying.Rewind(true);
                m_zoneApplyingMatches.Show();
            }
        }, TIP_KETTLE);



        AddApplyToolTask(T_MATCHES, m_zoneApplyingMatches, delegate (Task task) {
            // Drops the active tool only when one is selected.
            if (GenericPanel<InventoryPanel>.instance.activeTool != null)
            {
                GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
            }

            m_zoneApplyingMatches.Hide();

            if (!task.complete)
            {
                GameState.Set(GS_107_ZOOM_SPIRITLAMP_LAMP_ENABLED, true);

                m_zoneFindHotKettle.Show();
                m_inputBlocker.Show();
                // On first use, the matches animation replaces the kettle animation. When it ends
                // it hides itself, unblocks input and starts boiling. The find zone is already
                // visible, but input stays blocked until then.
                m_animApplyingMatches.onFinish += delegate (CompositionSequence anim)
                {
                    m_animApplyingMatches.Hide();
                    m_inputBlocker.Hide();
                    m_animBoiling.ShowAndPlay();
                };
                m_animKettleApplying.Hide();
                m_animApplyingMatches.ShowAndPlay();
                // The boiling sound starts only after the lamp-enabling sound finishes, with its
                // second argument true.
                PlaySound(S_SPIRITLAMP_ENABLING_LAMP).onFinish += delegate(AudioItem sound)
                {
                    PlaySound(S_SPIRITLAMP_BOILING, true);
                };
            }
            else
            {
                // The already-complete branch skips straight to the boiling state with no input
                // block.
                m_animKettleApplying.Hide();
                m_animApplyingMatches.Hide();
                m_animBoiling.ShowAndPlay();
                m_zoneFindHotKettle.Show();
                PlaySound(S_SPIRITLAMP_BOILING, true);
            }

        }, TIP_MATCHES, true);


        AddFindToolTask(T_HOT_KETTLE, m_layerHotKettle.gameObject, m_zoneFindHotKettle, delegate (Task task)
        {
            StopSound(S_SPIRITLAMP_BOILING);
            foreach(Sprite item in m_layerSteam)
            {
                item.Hide();
            }
        });
    } //Start

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_HOT_KETTLE)
        {
            DisableAt(1.5f);
        }
    } //OnToolFoundFinish
}
