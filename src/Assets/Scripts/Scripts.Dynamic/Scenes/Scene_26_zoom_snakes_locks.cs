/*
 * Opens the lock close-up: applying the metal mongoose tool hides its zone, and when the task is
 * not yet complete it sets the lock-opened flag, plays the open sequence and loads the abatis
 * level once the sequence finishes; an already-complete task loads that level straight away.
 */
using UnityEngine;

public class Scene_26_zoom_snakes_locks : ZoomSceneWide
{
    private const string T_METAL_MONGOOSE = "28_metal_mongoose";
    
    private const string LVL_MG_ABATIS = "26_mg_abatis";
    
    private const string TIP_MANGUST = "26_zoom_lock_mangust";
    
    private const string S_APPLY_MANGUST = "26/apply_mangust";
    
    // Элементы сцены
    
    [SerializeField] private ActiveZone m_zoneApplyMetalMongoose;
    
    [SerializeField] private CompositionSequence m_animationOpen;


    public override void Awake()
    {
        base.Awake();
        
        m_animationOpen.Stop();
    }


    public override void Start()
    {
        base.Start();
        
        AddApplyToolTask(T_METAL_MONGOOSE, m_zoneApplyMetalMongoose, task =>
        {
            m_zoneApplyMetalMongoose.Hide();

            if (!task.complete)
            {
                GameState.Set("26_lock_opened", true);
                
                PlaySound(S_APPLY_MANGUST);
                
                m_animationOpen.Play();

                m_animationOpen.onFinish = (seq) =>
                {
                    App.LoadLevel(LVL_MG_ABATIS);
                };
            }
            else
            {
                // There is no animation on this path, so the level change happens at once.
                App.LoadLevel(LVL_MG_ABATIS);
            }
        }, TIP_MANGUST);
    }
} 
