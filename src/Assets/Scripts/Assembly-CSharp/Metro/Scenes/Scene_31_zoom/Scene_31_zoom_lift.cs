/*
 * Drives the lift zoom, whose contents depend on the time set on the clock zoom. Start reads
 * GS_CURRENT_TIME, which the clock stores as one of the three GS_CLOCK_IN_* names, and reveals the
 * matching banana, champagne or pennant in place of the door. Opening the zoom marks supper as
 * viewed. Applying the sponge, and then placing the schedule piece, mark breakfast and lunch as
 * viewed; these are the flags the clock requires before it accepts each time. Taking all three
 * items disables the zoom.
 */
using UnityEngine;

public class Scene_31_zoom_lift : ZoomSceneTall
{
        
    const string GS_SUPPER_VIEWED = "31_supper_viewed";
    const string GS_BREKKER_VIEWED = "31_brekker_viewed";
    const string GS_LUNCH_VIEWED = "31_lunch_viewed";

    const string T_SPONG = "31_sponge";
    const string T_PRICE = "32_piece_of_schedule";
    const string T_BANANA = "31_banana";
    const string T_PENNANT = "31_pennant";
    const string T_CHAMPAGNE = "31_champagne";
    

    const string GS_CLOCK_IN_SUPPER = "31_clock_in_supper";
    const string GS_CLOCK_IN_BREKKER = "31_clock_in_brekker";
    const string GS_CLOCK_IN_LUNCH = "31_clock_in_lunch";
    const string GS_CURRENT_TIME = "31_current_time";

    const string TIP_DINNER = "31_zoom_lift_click_on_dinner_time";
    const string TIP_DIRTY_PART = "31_zoom_lift_click_on_dirty_part";
    const string TIP_BREAKFAST = "31_zoom_lift_click_on_breakfast_time";
    const string TIP_MISSING_PART = "31_zoom_lift_click_on_missing_part";
    const string TIP_LUNCH = "31_zoom_lift_click_on_lunch_time";

    const string S_SPONGE = "31/sponge";

    [SerializeField]
    ActiveZone m_zoneSupper;    
    [SerializeField]
    ActiveZone m_zoneApplySponge;
    [SerializeField]
    ActiveZone m_zoneApplyTable;
    [SerializeField]
    ActiveZone m_zoneTakeBanana;
    [SerializeField]
    ActiveZone m_zoneTakeChampagne;
    [SerializeField]
    ActiveZone m_zoneTakePennant;
    [SerializeField]
    ActiveZone m_zoneTipBreakfast;
    [SerializeField]
    ActiveZone m_zoneTipDinner;
    [SerializeField]
    ActiveZone m_zoneTipLunch;
    [SerializeField]
    Sprite m_layerBanana;
    [SerializeField]
    Sprite m_layerChampagne;
    [SerializeField]
    Sprite m_layerPennant;
    [SerializeField] 
    Sprite m_layerDoor;
    [SerializeField]
    GameContainer m_layerPartOfPrice;
    [SerializeField]
    GameContainer m_layerChampageC;
    [SerializeField]
    GameContainer m_layerBananaC;
    [SerializeField]
    GameContainer m_layerForkC;
    [SerializeField]
    CompositionSequence m_animationSpoung;

    /// <summary>
    /// Everything that depends on progress starts hidden; Start then shows only what GameState
    /// allows.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_layerBanana.Hide();
        m_layerChampagne.Hide();
        m_layerPennant.Hide();
        m_zoneTakeBanana.Hide();
        m_zoneTakeChampagne.Hide();
        m_zoneTakePennant.Hide();
        m_zoneApplyTable.Hide();
        m_animationSpoung.Stop();
        m_layerChampageC.Hide();
        m_layerBananaC.Hide();
        m_layerForkC.Hide();
        m_layerPartOfPrice.Hide();
        m_zoneTipBreakfast.Hide();
        m_zoneTipDinner.Hide();
        m_zoneTipLunch.Hide();
    }

      public override void Start()
    {
        base.Start();
        // Opening the lift clears any of the item hint flags that the clock set after a correct
        // time.
        if(GameState.Has("31_banana_ready_to_hint"))
            GameState.Set("31_banana_ready_to_hint", false);
        if (GameState.Has("31_champage_ready_to_hint"))
            GameState.Set("31_champage_ready_to_hint", false);
        if (GameState.Has("31_penant_ready_to_hint"))
            GameState.Set("31_penant_ready_to_hint", false);
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneTakeBanana.name, "31_banana_ready_to_hint", true);
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneTakeChampagne.name, "31_champage_ready_to_hint", true);
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneTakePennant.name, "31_penant_ready_to_hint", true);
        GameState.SetIfNot(GS_SUPPER_VIEWED, true);
        if (GameState.Has("31_clock_supper_ready_to_hint") == false)
            GameState.Set("31_clock_supper_ready_to_hint", true);

        ShowTipOnClick(m_zoneTipBreakfast, TIP_BREAKFAST);
        ShowTipOnClick(m_zoneTipDinner, TIP_DINNER);
        ShowTipOnClick(m_zoneTipLunch, TIP_LUNCH);

        // The empty default means no time has been stored yet. That falls to the default case,
        // which reveals no item and leaves the door layer visible.
        string timeRezult = (string)GameState.Get(GS_CURRENT_TIME,string.Empty);
        switch (timeRezult)
        {
            case GS_CLOCK_IN_LUNCH:
                m_layerDoor.Hide();
                m_layerPennant.Show();
                m_layerForkC.Show();
                m_zoneTakePennant.Show();

                break;
            case GS_CLOCK_IN_BREKKER:
                m_layerDoor.Hide();
                m_layerBanana.Show();
                m_zoneTakeBanana.Show();
                m_layerBananaC.Show();
                break;
            case GS_CLOCK_IN_SUPPER:
                m_layerDoor.Hide();
                m_layerChampagne.Show();
                m_zoneTakeChampagne.Show();
                m_layerChampageC.Show();
                break;
            default:
                break;

        }
        

       
        // Each pickup clears the clock hint for its time and then checks whether all three items
        // are now held.
        AddFindToolTask(T_BANANA, m_layerBanana.gameObject, m_zoneTakeBanana, task=>
            {
                GameState.Set("31_clock_brekker_ready_to_hint", false);
                CheckToDisable();
            });
        AddFindToolTask(T_CHAMPAGNE, m_layerChampagne.gameObject, m_zoneTakeChampagne, task =>
        {
            GameState.Set("31_clock_supper_ready_to_hint", false);
            CheckToDisable();
        });
        AddFindToolTask(T_PENNANT, m_layerPennant.gameObject, m_zoneTakePennant, task =>
        {
            GameState.Set("31_clock_lunch_ready_to_hint", false);
            CheckToDisable();
        });
        // Clicking supper reveals the dinner tip zone; the tip text is shown automatically only on
        // the first trigger.
        AddTriggerTask(m_zoneSupper, task=>
            {
                m_zoneSupper.Hide();                
                m_zoneTipDinner.Show();                                   
                if(!task.complete)
                    ShowTip(TIP_DINNER);
            }, Cursor.Type.Zoom);
       
        // The table zone is shown only here, so the schedule piece can be placed only after the
        // sponge has been applied.
        AddApplyToolTask(T_SPONG, m_zoneApplySponge, task =>
            {
                m_zoneTipBreakfast.Show();
                m_zoneApplySponge.Hide();
                m_zoneApplyTable.Show();
                if(!task.complete)
                {
                    PlaySound(S_SPONGE);
                    m_animationSpoung.Play();
                    // These flags let the clock accept the breakfast time and point a hint toward
                    // it.
                    GameState.Set("31_clock_brekker_ready_to_hint", true);
                    GameState.Set(GS_BREKKER_VIEWED, true);
                }
                else
                {
                    
                    m_animationSpoung.StopAndHide();
                }
            },TIP_DIRTY_PART);

        AddApplyToolTask(T_PRICE, m_zoneApplyTable, task =>
            {
                m_zoneApplyTable.Hide();
                m_layerPartOfPrice.Show();
                m_zoneTipLunch.Show();
            if (!task.complete)
            {
                // These flags let the clock accept the lunch time and point a hint toward it.
                GameState.Set("31_clock_lunch_ready_to_hint", true);
                GameState.Set(GS_LUNCH_VIEWED, true);
            }
            },TIP_MISSING_PART);
        

            
    }
        private void CheckToDisable()


        {
            // The zoom disables only once the banana, champagne and pennant are all held, in
            // whatever order they were taken.
            if (Tools.Have(T_BANANA) && Tools.Have(T_CHAMPAGNE) && Tools.Have(T_PENNANT))
            {
                Disable();
                
            }
        }
    
}
