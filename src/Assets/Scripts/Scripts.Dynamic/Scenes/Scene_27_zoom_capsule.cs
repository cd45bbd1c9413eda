/*
 * Runs the capsule close-up in two attempts. The first trigger sets the broken-keys flag that the
 * robot hall reads, plays the three key sequences and then swaps them for three fail sequences,
 * after which the apply-keys and take-keys zones appear with a tip. The broken pieces can then be
 * taken. Applying the three new keys brings back the key sequences and a second trigger, whose run
 * sets the capsule-complete flag and loads the parapet level.
 */
using UnityEngine;

public class Scene_27_zoom_capsule : ZoomSceneWide
{
    private const string GS_KEYS_BROKEN = "27_keys_broken";

    private const string GS_CAPSULE_COMPLETE = "27_capsule_complete";
    
    private const string T_BROKEN_KEYS = "27_pieces_of_key";
    
    private const string T_NEW_KEYS = "28_three_keys";
    
    private const string LVL_29_PARAPET = "29_parapet";
    
    private const string TIP_KEYS_DESTROYED = "27_zoom_capsule_keys_destroyed";

    private const string S_INTERNOISE = "27/zoom_02_idle";

    private const string S_KEY_FAIL = "27/key_fail";
    
    private const string S_ROTATION = "27/key_rotation";
    
    
    
    [SerializeField] private ActiveZone m_zoneApplyKeys;

    [SerializeField] private ActiveZone m_zoneFirstRun;

    [SerializeField] private ActiveZone m_zoneTakeKeys;

    [SerializeField] private ActiveZone m_zoneSecondRun;

    [SerializeField] private GameContainer m_layerKeys;
    
    [SerializeField] private CompositionSequence m_animationKey1;

    [SerializeField] private CompositionSequence m_animationKey2;

    [SerializeField] private CompositionSequence m_animationKey3;

    [SerializeField] private CompositionSequence m_animationFail1;

    [SerializeField] private CompositionSequence m_animationFali2;

    [SerializeField] private CompositionSequence m_animationFail3;
    
    
    
    public override void Awake ()
    {
        base.Awake();
        
        // Only the first-run zone is left visible; every later zone is revealed from task
        // callbacks.
        m_zoneApplyKeys.Hide();
        
        m_zoneTakeKeys.Hide();
        
        m_zoneSecondRun.Hide();
        
        m_animationFail1.StopAndHide();
        
        m_animationFali2.StopAndHide();
        
        m_animationFail3.StopAndHide();
        
        m_animationKey1.Stop();
        
        m_animationKey2.Stop();
        
        m_animationKey3.Stop();
    }
    
    
    
    public override void Start()
    {
        base.Start();
        
        PlayInternoise(S_INTERNOISE);

        AddTriggerTask(m_zoneFirstRun, task =>
        {
            m_zoneFirstRun.Hide();
            
            if (!task.complete)
            {
                Profiles.current.journal.AddPage("Chapter_04/Story_04_04");
                
                GameState.Set(GS_KEYS_BROKEN, true);
                
                PlaySound(S_KEY_FAIL);
                
                m_animationKey1.Play();
                
                m_animationKey2.Play();
                
                m_animationKey3.Play();
                
                // Only Key1's finish drives the next step: it hides all three key sequences and
                // shows and plays the fail ones, and Fail3's finish then reveals both zones and
                // the tip.
                m_animationKey1.onFinish = seq =>
                {
                    m_animationKey1.StopAndHide();
                    
                    m_animationKey2.StopAndHide();
                    
                    m_animationKey3.StopAndHide();

                    m_animationFail1.ShowAndPlay();
                
                    m_animationFali2.ShowAndPlay();
                
                    m_animationFail3.ShowAndPlay();
                    
                    m_animationFail3.onFinish = _ =>
                    {
                        m_zoneApplyKeys.Show();
                
                        m_zoneTakeKeys.Show();
                        
                        ShowTip(TIP_KEYS_DESTROYED);
                    };
                };
            }
            else
            {
                // When the task is already complete, both zones are shown at once and the fail
                // sequences are rewound with true instead of played, with no sound, journal page
                // or flag change.
                m_zoneApplyKeys.Show();
                
                m_zoneTakeKeys.Show();
                
                m_animationKey1.StopAndHide();
                    
                m_animationKey2.StopAndHide();
                    
                m_animationKey3.StopAndHide();

                m_animationFail1.Show();
                
                m_animationFali2.Show();
                
                m_animationFail3.Show();
                
                m_animationFail1.Rewind(true);
                
                m_animationFali2.Rewind(true);
                
                m_animationFail3.Rewind(true);
            }
        }, Cursor.Type.HandAnimated);
        
        // The callback is empty, so taking the pieces changes nothing else in this zoom.
        AddFindToolTask(T_BROKEN_KEYS, m_layerKeys.gameObject, m_zoneTakeKeys, task =>
        {
        });

        AddApplyToolTask(T_NEW_KEYS, m_zoneApplyKeys, task =>
        {
            m_zoneApplyKeys.Hide();
            
            m_zoneSecondRun.Show();
            
            // The key sequences that were hidden after the failure are shown again, ready for the
            // second run.
            m_animationKey1.Show();
            
            m_animationKey2.Show();
            
            m_animationKey3.Show();

            if (!task.complete)
            {
                PlaySound("27/apply_keys");
            }
        }, "27_need_three_keys");

        AddTriggerTask(m_zoneSecondRun, task =>
        {
            m_zoneSecondRun.Hide();

            if (!task.complete)
            {
                PlaySound(S_ROTATION);
                
                m_animationKey1.Play();
                
                m_animationKey2.Play();
                
                m_animationKey3.Play();
                
                // Assigning with = replaces the first run's Key1 handler, so this finish loads the
                // next level instead of starting the fail chain. When the task is already
                // complete, only the zone is hidden.
                m_animationKey1.onFinish = seq =>
                {
                    GameState.Set(GS_CAPSULE_COMPLETE, true);
                    
                    App.LoadLevel(LVL_29_PARAPET);
                };
            }

        }, Cursor.Type.HandAnimated);
    }
}
