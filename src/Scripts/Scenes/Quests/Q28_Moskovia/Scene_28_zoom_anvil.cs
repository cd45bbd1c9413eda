/*
 * Anvil close-up where the tools made by the robot are picked up and the forms with keys are
 * applied. ValidateLayers runs at the end of Start. It shows the mongoose with its stones when the
 * smithy has flagged the mongoose as created and it is not held, and it does the same for the
 * three keys. Start registers hint flags with GlobalHint, and on first completion the tasks set
 * those flags to false, so the smithy's true values stop applying once each step is done.
 */
using UnityEngine;

public class Scene_28_zoom_anvil : ZoomSceneRound
{
    // tools
    private const string T_CRYSTAL                  = "28_crystal";
    private const string T_METAL_MONGOOSE           = "28_metal_mongoose";
    private const string T_THREE_KEYS               = "28_three_keys";
    private const string T_THREE_FORMS_WITH_KEYS    = "28_three_forms_with_keys";
    // game states
    private const string GS_TOOL_METAL_MONGOOSE_CREATED = "28_tool_metal_mongoose_created";
    private const string GS_TOOL_THREE_KEYS_CREATED     = "28_three_keys_created";
    // Tips
    private const string TIP_CLICK_ON_MONGOOSE  = "28_click_on_mongoose_form";
    private const string TIP_EMPTY_ANVIL        = "28_empty_anvil";
    // ===============================================
    [SerializeField] private ActiveZone m_zoneApplyForms;
    [SerializeField] private ActiveZone m_zoneTakeKeys;
    [SerializeField] private ActiveZone m_zoneTakeMangoose;
    [SerializeField] private ActiveZone m_zoneMangooseTip;
    
    [SerializeField] private GameContainer m_layerKeys;
    [SerializeField] private Sprite m_layerKeysStones;
    [SerializeField] private Sprite m_layerLeysInForms;
    
    [SerializeField] private GameContainer m_layerMongoose;
    [SerializeField] private Sprite m_layerMongooseInForm;
    [SerializeField] private Sprite m_layerMongooseStones;


    /// <summary>
    /// Tool layers and zones start hidden, except the mongoose-in-form layer, which stays until the
    /// mongoose is created.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_layerKeys.Hide();
        m_layerKeysStones.Hide();
        m_layerLeysInForms.Hide();
        m_layerMongoose.Hide();
        m_layerMongooseStones.Hide();
        m_zoneApplyForms.Hide();
        m_zoneTakeKeys.Hide();
        m_zoneTakeMangoose.Hide();
    }
    
    public override void Start()
    {
        base.Start();
        
        ShowTipOnClick(m_zoneMangooseTip, TIP_CLICK_ON_MONGOOSE);
        
        // Links each zone to the state flag that the smithy or this zoom toggles.
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneTakeMangoose.name, "28_mangoose_ready_to_hint", true);
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneTakeKeys.name, "28_keys_ready_to_hint", true);
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneApplyForms.name, "28_apply_keys_ready_to_hint", true);
        // The first take sets the mongoose hint flag to false. On replay, the stones layer is
        // hidden and the apply-forms zone is shown.
        AddFindToolTask(T_METAL_MONGOOSE, m_layerMongoose.gameObject, m_zoneTakeMangoose, delegate(Task task) 
                                                                                              {
                                                                                                  m_zoneTakeMangoose.Hide();
                                                                                                  if (task.complete == false)
                                                                                                  {
                                                                                                      GameState.Set("28_mangoose_ready_to_hint", false);
                                                                                                  }
                                                                                                  else
                                                                                                  {
                                                                                                      m_layerMongooseStones.Hide();
                                                                                                      m_zoneApplyForms.Show();
                                                                                                  }
                                                                                              });
                                                      
        // Applying the forms with keys shows them on the anvil. This tool then counts as used,
        // which lets the smithy show its create-keys trigger. TIP_EMPTY_ANVIL is passed as the
        // tip.
        AddApplyToolTask(T_THREE_FORMS_WITH_KEYS, m_zoneApplyForms, delegate(Task task)
                                                                    {
                                                                        m_zoneApplyForms.Hide();
                                                                        m_layerLeysInForms.Show();
                                                                        if (task.complete == false)
                                                                        {
                                                                            GameState.Set("28_apply_keys_ready_to_hint", false);
                                                                        }
                                                                    }, TIP_EMPTY_ANVIL);
        // The first take of the keys sets the 27_zoom_capsule hint flag, clears the keys hint and
        // calls Disable. On replay only the stones layer is hidden.
        AddFindToolTask(T_THREE_KEYS, m_layerKeys.gameObject, m_zoneTakeKeys, delegate(Task task) 
                                                                                   {
                                                                                       if (task.complete == false)
                                                                                       {
                                                                                           GameState.Set("27_zoom_capsule_ready_to_hint", true);
                                                                                           GameState.Set("28_keys_ready_to_hint", false);
                                                                                           Disable();
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           m_layerKeysStones.Hide();
                                                                                       }
                                                                                   });
        ValidateLayers();
    }

    /// <summary>
    /// A created tool either waits on the anvil with its stones and take zone, or, if already held,
    /// shows no layer. Either way, its in-form layer is hidden, and for the mongoose the tip zone
    /// is hidden too.
    /// </summary>
    private void ValidateLayers()
    {
        if (GameState.Has(GS_TOOL_METAL_MONGOOSE_CREATED))
        {
            if (!Tools.Have(T_METAL_MONGOOSE))
            {
                m_zoneTakeMangoose.Show();
                m_layerMongoose.Show();
                m_layerMongooseStones.Show();
            }
            m_layerMongooseInForm.Hide();
            m_zoneMangooseTip.Hide();
        }
        if (GameState.Has(GS_TOOL_THREE_KEYS_CREATED))
        {
            if (!Tools.Have(T_THREE_KEYS))
            {
                m_layerKeysStones.Show();
                m_layerKeys.Show();
                m_zoneTakeKeys.Show();
            }
            m_layerLeysInForms.Hide();
        }
    }
}
