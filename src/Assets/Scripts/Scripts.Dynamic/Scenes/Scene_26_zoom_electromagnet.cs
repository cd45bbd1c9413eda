/*
 * Runs a close-up puzzle in three steps: applying the chains tool reveals the chain layer and a
 * turn trigger, and the trigger raises the magnet and opens a zone where the crystal can be found.
 * Awake hides every zone but the chain one and stops the magnet sequence, so each later step is
 * unlocked only by the callback of the step before it.
 */
using UnityEngine;

public class Scene_26_zoom_electromagnet : ZoomSceneTall
{
    private const string T_CHAINS = "27_chains";
    
    private const string T_CRYSTAL = "26_crystal";
    
    private const string GS_MAGNETE_UP = "26_magnete_up";

    private const string TIP_CHAIN = "26_zoom_magnet_chain";

    private const string S_MAGNET_ON = "26/magnete_on";
    
    // Элементы сцены

    [SerializeField] private ActiveZone m_zoneApplyChain;

    [SerializeField] private ActiveZone m_zoneFindCrystal;
    
    [SerializeField] private ActiveZone m_zoneTurnMagnet;

    [SerializeField] private Sprite m_layerChain;
    
    [SerializeField] private CompositionSequence m_animationCrystal;
    
    [SerializeField] private CompositionSequence m_animationMagnetUp;
    
    
    public override void Awake()
    {
        base.Awake();
        
        m_zoneApplyChain.Show();
        m_zoneFindCrystal.Hide();
        m_zoneTurnMagnet.Hide();
        
        m_layerChain.Hide();
        
        m_animationMagnetUp.Stop();
    }



    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_CHAINS, m_zoneApplyChain, task =>
        {
            m_layerChain.Show();

            m_zoneTurnMagnet.Show();
            m_zoneApplyChain.Hide();

            // The sound plays only when the task is not yet complete; the layer and zone changes
            // above happen either way.
            if (!task.complete)
            {
                PlaySound("26/apply_chain");
            }
        }, TIP_CHAIN);
        
        AddTriggerTask(m_zoneTurnMagnet, task =>
        {
            m_zoneTurnMagnet.Hide();

            if (!task.complete)
            {
                GameState.Set(GS_MAGNETE_UP, true);
                PlaySound(S_MAGNET_ON);
                m_animationMagnetUp.Play();
                m_zoneFindCrystal.Show();

                // Input is blocked while the magnet-up sequence plays and released from its
                // onFinish; assigning with = replaces any earlier handler on that sequence.
                m_inputBlocker.Show();

                m_animationMagnetUp.onFinish = (seq) =>
                {
                    m_inputBlocker.Hide();
                };
            }
            else
            {
                // When the task is already complete there is no sound, no state change and no
                // input blocking; the sequence is rewound with true and the crystal zone is shown
                // at once instead of after onFinish.
                m_animationMagnetUp.Rewind(true);

                m_zoneFindCrystal.Show();
            }
        }, Cursor.Type.HandAnimated);
       
        AddFindToolTask(T_CRYSTAL, m_animationCrystal.gameObject, m_zoneFindCrystal);
    }



    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        // Each tool-found finish in this zoom calls DisableAt(1.5f) after the base handling; the
        // crystal is the only find task registered here.
        DisableAt(1.5f);
    }
} 
