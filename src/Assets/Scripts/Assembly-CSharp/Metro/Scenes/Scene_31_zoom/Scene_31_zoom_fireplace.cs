/*
 * Lets the player apply the helmet to the coal zone to obtain the helmet with coal. On the first
 * application, a scooping animation plays before the new item is added and shown on the tool-found
 * screen. On the completed path, the item screen appears without the animation. In both paths the
 * fireplace hint flag is cleared once that screen closes, and the zoom disables itself 1.5 seconds
 * later.
 */
using UnityEngine;

public class Scene_31_zoom_fireplace : ZoomSceneRound
{
    const string T_HELMET_WHITH_COAL = "31_helmet_with_coal";
    
    const string T_HELMET = "35_helmet";
    const string TIP_HAT = "31_zoom_fireplace_click_on_coal";
    const string S_INTERNOISE = "31/fire_intrnoise";
    
    [SerializeField]
    ActiveZone m_zoneTakeCoal;
    const string S_APPLAY_HELMET = "31/apply_helm";



    [SerializeField]
    CompositionSequence m_animationScoopCoal1;

    public override void Awake()
    {
        base.Awake();
        // Hidden at load so the scoop appears only when the helmet is applied.
        m_animationScoopCoal1.StopAndHide();
        
    }

    public override void Start()
    {
        base.Start();
        PlayInternoise(S_INTERNOISE);
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneTakeCoal.name, "31_fire_place_ready_to_hint", true);
        AddApplyToolTask(T_HELMET, m_zoneTakeCoal, task =>
            {   
                m_zoneTakeCoal.Hide();
                if (!task.complete)
                {
                    // The hint flag stays on while the animation runs and is cleared only after
                    // the item screen is closed.
                    GameState.Set("31_fire_place_ready_to_hint", true);
                    PlaySound(S_APPLAY_HELMET) ; 
                    m_animationScoopCoal1.ShowAndPlay();
                    m_animationScoopCoal1.onFinish += sequence =>
                        {
                            m_animationScoopCoal1.StopAndHide();
                            ToolFoundScreen.Show(Tools.Add(T_HELMET_WHITH_COAL),
                                t =>
                                    {
                                        GameState.Set("31_fire_place_ready_to_hint", false);
                                        DisableAt(1.5f);
                                    });
                        };
                                      
                }                     
                else                            
                {                      
                    ToolFoundScreen.Show(Tools.Add(T_HELMET_WHITH_COAL),t=>                                                                                      
                        {                                    
                            GameState.Set("31_fire_place_ready_to_hint", false);
                            DisableAt(1.5f);
                        });
                }
            }, TIP_HAT);
    }  
}
