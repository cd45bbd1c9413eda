/*
 * Oven close-up where coal and the moved silver together start the boat. The pick and shovel can
 * be taken, and taking the shovel unlocks the coal zone and the silver trigger. Coal and silver
 * can then be done in either order. Whichever step finds the other already done sets GS_BOAT_RUN,
 * plays the fuse and schedules the zoom to close or be disabled after it. The smithy's
 * ValidateLayers reacts to that flag when the zoom closes.
 */
using System;
using UnityEngine;

public class Scene_28_zoom_oven : ZoomSceneWide
{
    // game states
    private const string GS_COAL_APPLAYED = "28_coal_applayed";
    private const string GS_BOAT_RUN = "28_boat_run";
    // tools
    private const string T_COAL = "27_coal";
    private const string T_SHOVEL_COAL = "28_shovel_coal";
    private const string T_PICK = "28_pick";
    private const string T_THREE_FORMS_OF_KEYS = "28_three_forms_of_keys";
    // tips
    private const string TIP_COAL = "28_zoom_oven_click_on_coal_target_place";
    // sounds
    private const string S_IDLE_1	        = "28/zoom_02_idle_1";		
    private const string S_IDLE_2	        = "28/zoom_02_idle_2";
    private const string S_SILVER_TAKING    = "28/zoom_02_silver_taking";
    private const string S_BURNING          = "28/zoom_02_burning";
    //
    [SerializeField] private ActiveZone m_zoneApplyCoal;
    [SerializeField] private ActiveZone m_zoneFindPick;
    [SerializeField] private ActiveZone m_zoneFindShovelCoal;
    [SerializeField] private ActiveZone m_zoneTriggerMoveSilver;

    [SerializeField] private Sprite     m_layerScoop;
    [SerializeField] private Sprite     m_layerPick;

    [SerializeField] private CompositionSequence m_animCoalsIdle;
    [SerializeField] private CompositionSequence m_animFuseSilver;
    [SerializeField] private CompositionSequence m_animIdleWithScoop;
    [SerializeField] private CompositionSequence m_animSilverTaking;
    [SerializeField] private CompositionSequence m_animCoalBurn;
    [SerializeField] private CompositionSequence m_animCoal;
    
    
    public override void Awake() 
    {
        base.Awake();
        
        m_animCoalsIdle.StopAndHide();
        m_animFuseSilver.StopAndHide();
        m_animIdleWithScoop.ShowAndPlay();
        m_animSilverTaking.StopAndHide();
        m_zoneApplyCoal.Hide();
        m_zoneTriggerMoveSilver.Hide();
        m_animCoalBurn.Stop();
        m_animCoal.Hide();
    }

    public override void Start() 
    {
        base.Start();

        PlayInternoise(S_IDLE_1);
        
        // Until the key forms are used, clears the key built from the zoom and zone names that the
        // coal task reads below. Together with the smithy removing GS_BOAT_RUN after a wrong
        // attempt, this lets the silver step run again.
        if (!Tools.AlreadyBeenUsed(T_THREE_FORMS_OF_KEYS))
        {
            GameState.Remove(name + m_zoneTriggerMoveSilver.name + "_trg");
        }

        // The pick has no callback. Whether it is still held decides between DisableAt and CloseAt
        // below.
        AddFindToolTask(T_PICK, m_layerPick.gameObject, m_zoneFindPick, null);
        AddFindToolTask(T_SHOVEL_COAL, m_layerScoop.gameObject, m_zoneFindShovelCoal, delegate(Task task) 
        {
            m_zoneFindShovelCoal.Hide();
            m_zoneTriggerMoveSilver.Show();
            m_zoneApplyCoal.Show();
        });
        // On the first coal, the coal-applied flag is set, which runs the smithy boiler, and the
        // burning sound plays, followed by the second idle ambience. If the silver was already
        // moved, the boat starts, the fuse plays and the exit is scheduled after it. For example,
        // a 3 s fuse gives CloseAt(3), or DisableAt(3.5) when the forms were used and the pick is
        // held.
        AddApplyToolTask(T_COAL, m_zoneApplyCoal, delegate(Task task) 
        {
            if (task.complete == false)
            {
                GameState.Set(GS_COAL_APPLAYED, true);
                PlaySound(S_BURNING).onFinish += delegate(AudioItem item) 
                {
                    PlayInternoise(S_IDLE_2);
                };
                if (GameState.Has(name + m_zoneTriggerMoveSilver.name + "_trg"))
                {
                    GameState.Set(GS_BOAT_RUN, true);
                    if (Tools.AlreadyBeenUsed(T_THREE_FORMS_OF_KEYS))
                    {
                        if (Tools.Have(T_PICK))
                        {
                            DisableAt(m_animFuseSilver.duration + 0.5f);
                        }
                        else
                        {
                            CloseAt(m_animFuseSilver.duration);
                        }
                    }
                    else
                    {
                        CloseAt(m_animFuseSilver.duration);
                    }
                    m_animSilverTaking.Hide();
                    m_animFuseSilver.ShowAndPlay();
                    PlaySound("28/melting_iron");
                }
                m_animCoal.Show();
                m_animCoalBurn.ShowAndPlay();
            }
            else if (!GameState.Has(GS_BOAT_RUN))
            {
                PlayInternoise(S_IDLE_2);
                m_animCoalBurn.Show();
                m_animCoal.Show();
                m_animCoalBurn.Rewind(true);
            }
            m_zoneApplyCoal.Hide();
        }, TIP_COAL);
        // The silver trigger sets GS_BOAT_RUN only if coal is already in. The first time, the
        // taking animation plays, and if coal is in it hands over to the fuse, with the exit
        // scheduled after both. For example, 2 s of taking plus 3 s of fuse gives CloseAt(5).
        AddTriggerTask(m_zoneTriggerMoveSilver, delegate(Task task) 
        {
            if (Tools.AlreadyBeenUsed(T_COAL))
            {
                GameState.Set(GS_BOAT_RUN, true);
            }
            m_zoneTriggerMoveSilver.Hide();
            if (task.complete == false)
            {
                PlaySound(S_SILVER_TAKING);
                m_animIdleWithScoop.Hide();
                PlaySound(S_SILVER_TAKING);
                if (Tools.AlreadyBeenUsed(T_COAL))
                {
                    if (Tools.AlreadyBeenUsed(T_THREE_FORMS_OF_KEYS))
                    {
                        if (Tools.Have(T_PICK))
                        {
                            DisableAt(m_animSilverTaking.duration + m_animFuseSilver.duration + 0.5f);
                        }
                        else
                        {
                            CloseAt(m_animSilverTaking.duration + m_animFuseSilver.duration);
                        }
                    }
                    else
                    {
                        CloseAt(m_animSilverTaking.duration + m_animFuseSilver.duration);
                    }
                }
                m_animSilverTaking.onFinish = delegate(CompositionSequence a) 
                                              {
                                                  if (Tools.AlreadyBeenUsed(T_COAL))
                                                  {
                                                      m_animSilverTaking.Hide();
                                                      m_animFuseSilver.ShowAndPlay();
                                                  }
                                              };
                m_animSilverTaking.ShowAndPlay();
            }
            else
            {
                // On replay, taking is shown through Rewind(true). If coal is in, the fuse plays
                // again, and its onFinish schedules a fixed exit: DisableAt(1.5) or CloseAt(0).
                m_animSilverTaking.Show();
                m_animSilverTaking.Rewind(true);
                m_animIdleWithScoop.Hide();
                if (Tools.AlreadyBeenUsed(T_COAL))
                {
                    m_animFuseSilver.onFinish += delegate(CompositionSequence a) 
                    {
                        if (Tools.AlreadyBeenUsed(T_THREE_FORMS_OF_KEYS))
                        {
                            if (Tools.Have(T_PICK))
                            {
                                DisableAt(1.5f);
                            }
                            else
                            {
                                CloseAt(0f);
                            }
                        }
                        else
                        {
                            CloseAt(0f);
                        }
                    };
                    m_animSilverTaking.Hide();
                    m_animFuseSilver.ShowAndPlay();
                }
            }

        }, Cursor.Type.HandAnimated);
    }
}
