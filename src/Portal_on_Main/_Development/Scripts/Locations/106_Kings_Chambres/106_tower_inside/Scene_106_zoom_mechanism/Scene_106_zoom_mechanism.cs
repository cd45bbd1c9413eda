/*
 * Runs two independent tool chains in a zoom view. Applying the pin plays a spring animation and
 * reveals a spring to pick up. Applying acid plays an acid animation, grants the ball tool and
 * reveals a saw blade to pick up. Each apply callback has a first-time branch with animation,
 * sound and blocked input, and a completed branch that restores the end state directly. The zoom
 * closes 1.5 seconds after whichever of the spring and the saw blade is found second.
 */
using UnityEngine;
public class Scene_106_zoom_mechanism : ZoomSceneWide
{
    
    const string T_SPRING = "106_spring";
    const string T_BALL = "106_ball";
    const string T_ACID = "106_acid";
    const string T_SAW_BLADE = "106_saw_blade";
    const string T_PIN = "105_pin";

    const string GS_PIN_USED_ON_104_WATERPIPE = "104_zoom_waterpipe_pin_used";
    const string GS_PIN_USED_ON_106_MECHANISM = "106_zoom_mechanism_pin_used";

    const string TIP_ACID    = "106_zoom_01_click_on_ball";
    const string TIP_PIN     = "106_zoom_01_click_on_spring";

    const string S_ACID = "106/106_zoom_mechanism_acid";
    const string S_SPRING = "106/106_zoom_mechanism_spiral_open";

    [SerializeField]
    ActiveZone m_zoneApplyAcid;
    [SerializeField]
    ActiveZone m_zoneApplyPin;

    [SerializeField]
    ActiveZone m_zoneFindSawBlade;
    [SerializeField]
    ActiveZone m_zoneFindSpring;

    [SerializeField]
    Sprite m_layerSawBlade;
    [SerializeField]
    Sprite m_layerSpiral2;

    [SerializeField]
    CompositionSequence m_animAcidApplying;
    [SerializeField]
    CompositionSequence m_animSpring;

    public override void Awake()
    {
        base.Awake();

        // Both apply zones start visible and both find zones start hidden, so each pickup is
        // reachable only after its matching tool is applied.
        m_zoneApplyAcid.Show();
        m_zoneApplyPin.Show();
        
        m_zoneFindSawBlade.Hide();
        m_zoneFindSpring.Hide();

        m_animAcidApplying.Stop();

        // Stops the spring animation and rewinds it so it shows its initial frame until the pin is
        // applied.
        m_animSpring.Stop();
        m_animSpring.Rewind(true);
        m_animSpring.Rewind();
        
    }



    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_PIN, m_zoneApplyPin, delegate (Task task) {
            m_zoneApplyPin.Hide();

            // The pin is also used in the water-pipe zoom. It is dropped from the inventory here
            // only while that other use has not happened. The same condition is passed as the
            // task's last argument.
            if(!GameState.Has(GS_PIN_USED_ON_104_WATERPIPE))
            {
                GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
            }

            

            if(!task.complete)
            {
                GameState.Set(GS_PIN_USED_ON_106_MECHANISM, true);

                m_zoneFindSpring.Show();
                m_inputBlocker.Show();
                // When the spring animation ends, the spring sound is stopped as well as input
                // being unblocked.
                m_animSpring.onFinish += delegate (CompositionSequence anim)
                {
                    m_inputBlocker.Hide();
                    StopSound(S_SPRING);
                };

                m_animSpring.Play();
                PlaySound(S_SPRING);
            }else
            {
                m_zoneFindSpring.Show();
                m_animSpring.Rewind();
                m_animSpring.Rewind(true);
            }


        }, TIP_PIN, !GameState.Has(GS_PIN_USED_ON_104_WATERPIPE)) ;

        AddFindToolTask(T_SPRING, m_layerSpiral2.gameObject, m_zoneFindSpring);

        AddApplyToolTask(T_ACID, m_zoneApplyAcid, delegate (Task task) {
            m_zoneApplyAcid.Hide();
            if (!task.complete)
            {
                m_zoneFindSawBlade.Show();
                m_inputBlocker.Show();
                // On first use, the ball is added and announced only after the acid animation
                // finishes.
                m_animAcidApplying.onFinish += delegate (CompositionSequence anim)
                {
                    m_inputBlocker.Hide();

                    StopSound(S_ACID);
                    ToolFoundScreen.Show(Tools.Add(T_BALL));

                };
                m_animAcidApplying.Play();
                PlaySound(S_ACID);
            }
            else
            {
                m_animAcidApplying.Rewind();
                // Leaves the acid sequence positioned 0.7 s before its end rather than at either
                // extreme.
                m_animAcidApplying.Rewind(m_animAcidApplying.duration - 0.7f);
                m_zoneFindSawBlade.Show();
                // Tools.Have guards against adding the ball a second time on re-entry.
                if (!Tools.Have(T_BALL)) ToolFoundScreen.Show(Tools.Add(T_BALL));
            }
        }, TIP_ACID);

        AddFindToolTask(T_SAW_BLADE, m_layerSawBlade.gameObject, m_zoneFindSawBlade);
    } //Start

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        // Closes only when the second of the pair is found. For example, if the saw blade is found
        // while the spring is held, the zoom closes; if the saw blade is found first, it stays
        // open.
        if( (tool.name == T_SAW_BLADE && Tools.Have(T_SPRING)) || (tool.name == T_SPRING && Tools.Have(T_SAW_BLADE)) )
        {
            DisableAt(1.5f);
        }
    } //OnToolFoundFinish

}
