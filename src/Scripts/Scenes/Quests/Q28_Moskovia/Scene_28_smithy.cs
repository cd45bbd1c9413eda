/*
 * Runs the smithy scene, where the robot, the coal boiler, the boat and the water crane are all
 * rebuilt by ValidateLayers from saved game state and inventory. Awake wires the zoom, level and
 * minigame links and stops most animations. Start adds the click and trigger handlers and then
 * calls ValidateLayers, which runs again each time a zoom closes, so flags set inside zooms take
 * effect on return. One-off cutscenes are guarded with SetIfNot, and later visits jump to their
 * end state. The robot's idle loop is shared: handlers turn off its cycling and chain the next
 * animation from its onFinish.
 */
using UnityEngine;

public class Scene_28_smithy : QuestScene
{
    // Levels
    private const string LVL_Z_OVEN             = "28_zoom_oven";
    private const string LVL_Z_ROBOT_HEAD       = "28_zoom_robot_head";
    private const string LVL_Z_TUBE             = "28_zoom_tube";
    private const string LVL_WRECKAGE           = "26_wreckage";
    private const string LVL_MG_KEYS            = "28_mg_keys";
    private const string LVL_Z_ANVIL            = "28_zoom_anvil";

    // Tools
    private const string T_COAL                 = "27_coal";
    private const string T_SHOVEL_COAL          = "28_shovel_coal";
    private const string T_PICK                 = "28_pick";
    private const string T_CRYSTAL              = "28_crystal";
    private const string T_THREE_FORMS_OF_KEYS  = "28_three_forms_of_keys";
    private const string T_PIECES_OF_KEYS       = "27_pieces_of_key";
    private const string T_CLAY                 = "26_clay";
    private const string T_BUCKET               = "27_bucket";
    private const string T_BUCKET_OF_WATER      = "28_bucket_of_water";
    private const string T_TUBE                 = "26_tube";
    private const string T_METAL_MONGOOSE       = "28_metal_mongoose";
    private const string T_THREE_KEYS           = "28_three_keys";
    private const string T_THREE_FORMS_WITH_KEYS= "28_three_forms_with_keys";
    private const string T_SPRING               = "27_spring";
    
    // Game states
    private const string GS_MG_28_KEYS_FORMS_CREATED         = "28_mg_keys_forms_created";       //< флаг: формы созданы
    private const string GS_CRANE_OPENED                     = "28_zoom_tube_crane_opened";
    private const string GS_ROBOT_HELMET_OPENED              = "28_robot_helmet_opened";
    private const string GS_TOOL_METAL_MONGOOSE_CREATED      = "28_tool_metal_mongoose_created";
    private const string GS_TOOL_THREE_KEYS_CREATED          = "28_three_keys_created";
    private const string GS_28_ZOOM_HEAD_CRYSTAL_APPLIED     = "28_zoom_head_crystal_applied";
    private const string GS_28_ROBOT_ENABLING_ANIMATION_PLAYED = "28_robot_enabling_animation_played";
    /// <summary>
    /// Misspelled as it is stored. The oven zoom sets this same key, so both spellings must match
    /// exactly.
    /// </summary>
    private const string GS_COAL_APPLAYED      = "28_coal_applayed";
    private const string GS_BOAT_RUN           = "28_boat_run";
    private const string GS_BOAT_COMPLETE      = "28_boat_complete";
    private const string GS_CRANE_COMPLETE     = "28_crane_complete";
    private const string GS_TUBE_APPLAYED      = "28_tube_applayed";
    private const string GS_ANIM_WATER_PLAYED  = "28_anim_water_played";
    private const string GS_METAL_WRONG_APPLYING = "28_metal_wrong_applying";
    
    // Tips
    private const string TIP_CLICK_ON_ROBOT = "28_click_on_robot";
    private const string TIP_CLICK_ON_MONGOOSE = "28_click_on_mongoose_form";
    private const string TIP_EMPTY_ANVIL    = "28_empty_anvil";

    // sounds
    private const string S_TRAVEL = "28/travel";
    private const string S_ROBOT_MOCK_ACTION = "28/robot_mock_action";
    private const string S_ROBOT_BROKEN_MANGUST = "28/robot_broken_mangust";
    private const string S_ROBOT_BROKEN_FORMS = "28/robot_broken_forms";
    private const string S_WATER = "28/apply_water";
    // ===============================================
    // Объекты
    [SerializeField] private ActiveZone m_portalBack;
    
    [SerializeField] private ActiveZone m_zoneApplyThreeFormsOfKeys;
    [SerializeField] private ActiveZone m_zoneFindMetalMongoose;
    [SerializeField] private ActiveZone m_zoneFindThreeKeys;
    [SerializeField] private ActiveZone m_zoneTriggerCreateKeys;
    [SerializeField] private ActiveZone m_zoneTriggerCreateMetalMongoose;
    
    [SerializeField] private ActiveZone m_zoneZoomOven;
    [SerializeField] private ActiveZone m_zoneZoomRobotHead;
    [SerializeField] private ActiveZone m_zoneZoomTube;
    [SerializeField] private ActiveZone m_zoneMgKeyForms;
    [SerializeField] private ActiveZone m_zoneTipClickOnRobot;
    [SerializeField] private ActiveZone m_zoneTipOnMongoose;
    /// <summary>
    /// Click zone that plays the robot's beat. Awake hides it. It is shown again by the mongoose
    /// steps, at the end of each beat, and once the three keys are held.
    /// </summary>
    [SerializeField] private ActiveZone m_zoneDelegateBeat;
    [SerializeField] private ActiveZone m_zoneZoomAnvil;
    
    [SerializeField] private Sprite m_layerTube;
    [SerializeField] private Sprite m_layerHelmetClosed;
    [SerializeField] private Sprite m_layerHelmetOpened;
    [SerializeField] private Sprite m_layerBucket;
    [SerializeField] private Sprite m_layerSpring;

    [SerializeField] private CompositionSequence m_animationBoiler;
    [SerializeField] private CompositionSequence m_animationBoatRun;
    [SerializeField] private CompositionSequence m_animationBoatAction;
    [SerializeField] private CompositionSequence m_animationWater;
    [SerializeField] private CompositionSequence m_animAnimalInserting;
    [SerializeField] private CompositionSequence m_animKeyInserting;
    [SerializeField] private CompositionSequence m_animRobotBreakKeys;
    [SerializeField] private CompositionSequence m_animRobotBreakMongoose;
    [SerializeField] private CompositionSequence m_animRobotEnabling;
    [SerializeField] private CompositionSequence m_animRobotIdle;
    [SerializeField] private CompositionSequence m_animRobotBeat;
    /// <summary>
    /// ValidateLayers destroys all four spark sequences on visits after the boat has arrived. Only
    /// the first one is null-checked, and that check guards the group.
    /// </summary>
    [SerializeField] private CompositionSequence m_animSparksPour1;
    [SerializeField] private CompositionSequence m_animSparksPour2;
    [SerializeField] private CompositionSequence m_animSparksPour3;
    [SerializeField] private CompositionSequence m_animSparksPour4;

    public override void Awake()
    {
        base.Awake();
        
        // The return location is the wreckage level, the same level the back portal opens.
        m_returnLocationID = LVL_WRECKAGE;
        
        CreateZoomLink(m_zoneZoomOven, LVL_Z_OVEN);
        CreateZoomLink(m_zoneZoomRobotHead, LVL_Z_ROBOT_HEAD);
        CreateZoomLink(m_zoneZoomTube, LVL_Z_TUBE);
        CreateLevelLink(m_portalBack, LVL_WRECKAGE, Cursor.Type.MoveDown);
        CreateMGLink(m_zoneMgKeyForms, LVL_MG_KEYS, Cursor.Type.Zoom);
        CreateZoomLink(m_zoneZoomAnvil, LVL_Z_ANVIL);
        
        // Start state: sequences are stopped and most are hidden, so ValidateLayers can then show
        // what the saved state calls for. m_animAnimalInserting is only rewound here, and it stays
        // visible until a mongoose handler hides it.
        m_animationBoiler.StopAndHide();
        m_animationBoatRun.Stop();
        m_animationBoatAction.StopAndHide();
        m_animationWater.Stop();
        m_animAnimalInserting.Rewind(true);
        m_animKeyInserting.Stop();
        m_animRobotBreakKeys.StopAndHide();
        m_animRobotBreakMongoose.StopAndHide();
        m_animRobotEnabling.Stop();
        m_animRobotIdle.StopAndHide();
        m_animRobotBeat.StopAndHide();
        m_layerTube.Hide();
        m_layerSpring.Hide();
        m_zoneTipOnMongoose.Hide();
        m_zoneFindThreeKeys.Hide();
        m_zoneTriggerCreateKeys.Hide();
        m_zoneDelegateBeat.Hide();
    }
    
    public override void Start() 
    {
        base.Start();
        
        AudioSystem.PlayInternoise("28/internoise");
        AudioSystem.PlayMusic("episode_4");
        
        ShowTipOnClick(m_zoneTipClickOnRobot, TIP_CLICK_ON_ROBOT);
        ShowTipOnClick(m_zoneTipOnMongoose, TIP_CLICK_ON_MONGOOSE);

        m_zoneDelegateBeat.cursor = Cursor.Type.HandAnimated;
        // The beat runs in stages. The apply-forms visibility is saved, and that zone and the beat
        // zone are hidden while the robot moves. Idle stops cycling, so its current loop ends, and
        // its onFinish then swaps in the beat.
        m_zoneDelegateBeat.onMouseClick += delegate
        {
            bool prevZoneKeysState = m_zoneApplyThreeFormsOfKeys.visible;
            m_zoneApplyThreeFormsOfKeys.Hide();
            m_zoneDelegateBeat.Hide();
            m_animRobotIdle.cyclic = false;
            m_animRobotIdle.onFinish = delegate(CompositionSequence animRobotIdle)
            {
                m_zoneZoomAnvil.Hide();
                m_animRobotIdle.StopAndHide();
                // When the beat ends, the scene returns to its earlier state: idle cycles again,
                // the beat zone reappears and the apply-forms zone gets its saved visibility back.
                // The anvil zoom reopens only if the three keys are not held yet.
                m_animRobotBeat.onFinish = delegate(CompositionSequence animRobotBeat)
                {
                    if (!Tools.Have(T_THREE_KEYS))
                    {
                        m_zoneZoomAnvil.Show();
                    }
                    animRobotBeat.Hide();
                    animRobotBeat.Rewind();
                    m_animRobotIdle.cyclic = true;
                    m_animRobotIdle.ShowAndPlay();
                    m_zoneDelegateBeat.Show();
                    m_zoneApplyThreeFormsOfKeys.visible = prevZoneKeysState;
                };
                PlaySound(S_ROBOT_MOCK_ACTION);
                m_animRobotBeat.ShowAndPlay();
                // Clearing onFinish stops the idle loop, once restarted, from running this beat
                // handler again.
                m_animRobotIdle.onFinish = null;
                m_animRobotIdle.onFinish = null;
            };
        };
        
        // Mongoose trigger. When complete is false, the hint and created flags are set, the anvil
        // zoom is closed off, and the break-mongoose animation plays after the current idle loop
        // ends. When that animation finishes, the anvil zoom, the find-mongoose zone and the beat
        // zone appear. When complete is true, the same end state is set at once, with the break
        // sequence shown through Rewind instead of being played.
        AddTriggerTask(m_zoneTriggerCreateMetalMongoose, delegate(Task task) 
        {
            m_zoneTriggerCreateMetalMongoose.Hide();
            m_zoneTipOnMongoose.Hide();
            if (task.complete == false)
            {
                // The anvil zoom registers this flag with GlobalHint for its take-mongoose zone
                // and sets it to false when the mongoose is first taken.
                GameState.Set("28_mangoose_ready_to_hint", true);
                m_zoneZoomAnvil.Hide();
                GameState.Set(GS_TOOL_METAL_MONGOOSE_CREATED, true);
                m_animRobotIdle.cyclic = false;
                m_animRobotIdle.onFinish = delegate(CompositionSequence anim) 
                {
                    m_zoneZoomAnvil.Hide();
                    m_animRobotIdle.Hide();
                    m_animAnimalInserting.Hide();
                    m_animRobotBreakMongoose.onFinish += delegate(CompositionSequence createMongoose) 
                    {
                        m_zoneZoomAnvil.Show();
                        m_zoneFindMetalMongoose.Show();
                        m_zoneDelegateBeat.Show();
                    };
                    PlaySound(S_ROBOT_BROKEN_MANGUST);
                    m_animRobotBreakMongoose.ShowAndPlay();
                };
            }
            else
            {
                m_animRobotBreakMongoose.Show();
                m_animRobotBreakMongoose.Rewind();
                m_animRobotBreakMongoose.Rewind(true);
                m_zoneFindMetalMongoose.Show();
                m_animRobotIdle.Hide();
                m_animAnimalInserting.Hide();
                m_zoneDelegateBeat.Show();
            }
        }, Cursor.Type.HandAnimated);
        
        // The keys trigger follows the mongoose pattern. On first completion the keys flags are
        // set, and after the idle loop ends the break-keys animation plays; the find-keys zone and
        // the anvil zoom appear afterwards. Otherwise idle is stopped and the break sequence and
        // find-keys zone are shown at once. ValidateLayers shows this zone only after the forms
        // with keys were used and before the keys exist.
        AddTriggerTask(m_zoneTriggerCreateKeys, delegate(Task task) 
        {
            m_zoneTriggerCreateKeys.Hide();
            if (task.complete == false)
            {
                // Read by the anvil zoom's GlobalHint entry for the take-keys zone, which the
                // anvil sets back to false on the first take.
                GameState.Set("28_keys_ready_to_hint", true);
                m_zoneZoomAnvil.Hide();
                GameState.Set(GS_TOOL_THREE_KEYS_CREATED, true);
                m_animRobotIdle.cyclic = false;
                m_animRobotIdle.onFinish += delegate(CompositionSequence anim) 
                {
                    m_zoneZoomAnvil.Hide();
                    m_animRobotIdle.Hide();
                    m_animKeyInserting.Hide();
                    m_animRobotBreakKeys.onFinish += delegate(CompositionSequence breakKeys) 
                    {
                        m_zoneFindThreeKeys.Show();
                        m_zoneZoomAnvil.Show();
                    };
                    PlaySound(S_ROBOT_BROKEN_FORMS);
                    m_animRobotBreakKeys.ShowAndPlay();
                };
            }
            else
            {
                m_animKeyInserting.Hide();
                m_animRobotIdle.StopAndHide();
                m_animRobotBreakKeys.Show();
                m_animRobotBreakKeys.Rewind(true);
                m_zoneFindThreeKeys.Show();
            }
        }, Cursor.Type.HandAnimated);
        // Runs after every handler is attached, because some branches assign onFinish callbacks
        // and start animations.
        ValidateLayers();
    }
    
    public override void OnZoomClose(ZoomScene zoom) 
    {
        base.OnZoomClose(zoom);
        // Zooms such as the oven and the anvil change flags and inventory that ValidateLayers
        // reads, so the scene is rebuilt each time one closes.
        ValidateLayers();
    }
    
    /// <summary>
    /// Maps the current flags and inventory onto layers, zones and animations in numbered steps.
    /// Later steps can override earlier ones. For example, step 11 restarts idle, but the final
    /// keys check hides it again while the made keys still wait on the anvil.
    /// </summary>
    private void ValidateLayers()
    {
        // The bucket layer shows only while the bucket has been used and the bucket of water is
        // not in inventory. Before the bucket is used, or once the water bucket is held, the layer
        // is hidden.
        if (Tools.AlreadyBeenUsed(T_BUCKET))
        {
            if (Tools.Have(T_BUCKET_OF_WATER))
            {
                m_layerBucket.Hide();
            }
            else
            {
                m_layerBucket.Show();
            }
        }
        else
        {
            m_layerBucket.Hide();
        }
        // 2) уголь
        if (GameState.Has(GS_COAL_APPLAYED))
        {
            m_animationBoiler.ShowAndPlay();
        }
        else
        {
            m_animationBoiler.StopAndHide();
        }
        // 3) лодка
        if (GameState.Has(GS_BOAT_RUN))
        {
            // Stores a key-minigame tip only when none is stored yet: variant 1 if the clay was
            // already used, otherwise variant 0.
            if ((string)GameState.Get("28_mg_keys_tip_on_visit", string.Empty) == string.Empty)
            {
                GameState.Set("28_mg_keys_tip_on_visit", minigame_num_28_keys.TipVariants[Tools.AlreadyBeenUsed(T_CLAY) ? 1 : 0]);
            }
            // 3.1 применен верный инструмент
            if (Tools.AlreadyBeenUsed(T_THREE_FORMS_OF_KEYS))
            {
                GameState.Remove(GS_METAL_WRONG_APPLYING);
                // 3.1.1 событие применения выполняется первый раз
                if (GameState.SetIfNot(GS_BOAT_COMPLETE, true))
                {
                    // выдаем подсказку на мини-игру под моста
                    GameState.Set("28_mg_keys_tip_on_visit", minigame_num_28_keys.TipVariants[3]);
                    PlaySound(S_TRAVEL);
                    m_inputBlocker.Show();
                    m_animationBoatRun.Play();
                    m_animationBoatRun.onFinish = delegate(CompositionSequence sequence) 
                    {
                        m_inputBlocker.Hide();
                        m_animationBoatRun.StopAndHide();
                        m_animationBoatAction.ShowAndPlay();
                    };
                }
                else // 3.1.2 событие применения выполнялось не первый раз
                {
                    m_animationBoatRun.StopAndHide();
                    m_animationBoatAction.Rewind();
                    if (m_animSparksPour1 != null)
                    {
                        m_animSparksPour1.Destroy();
                        m_animSparksPour2.Destroy();
                        m_animSparksPour3.Destroy();
                        m_animSparksPour4.Destroy();
                    }
                    m_animationBoatAction.Show();
                }
            }
            // 3.2 применен неверный инструмент
            else
            {
                // The forms were not used. GS_BOAT_RUN is removed, so the oven has to start the
                // boat again, and the wrong-applying flag is set. The boat runs out and plays its
                // action, then the run sequence plays backwards. Input is blocked until the action
                // ends, and the oven zoom stays hidden until the backward run finishes.
                PlaySound(S_TRAVEL);
                GameState.Remove(GS_BOAT_RUN);
                GameState.Set(GS_METAL_WRONG_APPLYING, true);
                m_inputBlocker.Show();
                m_animationBoatRun.Play();
                m_zoneZoomOven.Hide();
                m_animationBoatRun.onFinish = delegate(CompositionSequence sequence) 
                                              {
                                                  m_animationBoatRun.StopAndHide();
                                                  m_animationBoatAction.onFinish += delegate(CompositionSequence anim) 
                                                                                    {
                                                                                        m_inputBlocker.Hide();
                                                                                        anim.Hide();
                                                                                        // Here sequence is the run sequence itself; it is
                                                                                        // shown again so it can play in reverse.
                                                                                        sequence.Show();
                                                                                        sequence.onFinish = delegate(CompositionSequence reverse) 
                                                                                        {
                                                                                            m_zoneZoomOven.Show();
                                                                                        };
                                                                                        sequence.PlayBackwards();
                                                                                    };
                                                  m_animationBoatAction.ShowAndPlay();
                                                                      
                                              };
            }
        }
        // 4) кран
        if (GameState.Has(GS_TUBE_APPLAYED) && GameState.Has(GS_BOAT_COMPLETE))
        {
            if (GameState.SetIfNot(GS_CRANE_COMPLETE, true))
            {
                GameState.Set(GS_ANIM_WATER_PLAYED, true);
                GameState.Set("28_mg_keys_tip_on_visit", string.Empty);
                PlaySound(S_WATER);
                m_animationWater.ShowAndPlay();
                m_animationWater.onFinish += delegate(CompositionSequence a) 
                                             {
                                                 App.LoadLevel(LVL_MG_KEYS);    
                                             };
            }
        }
        else if (GameState.Has(GS_TUBE_APPLAYED))
        {
            PlaySound(S_WATER);
            GameState.Remove(GS_TUBE_APPLAYED);
            m_animationWater.ShowAndPlay();
        }
        
        // 5) Do we need to add mongoose creation zone?
        if (!Tools.Have(T_METAL_MONGOOSE))
        {
            if (GameState.Has(GS_TOOL_METAL_MONGOOSE_CREATED))
            {
                m_zoneFindMetalMongoose.Show();
            }
            else
            {
                m_zoneFindMetalMongoose.Hide();
            }
        }
        // 6) анимация робота после установки кристалла
        if (GameState.Has(GS_28_ZOOM_HEAD_CRYSTAL_APPLIED))
        {
            if (GameState.SetIfNot(GS_28_ROBOT_ENABLING_ANIMATION_PLAYED, true))
            {
                m_animRobotEnabling.onFinish += delegate(CompositionSequence anim) 
                {
                    m_animRobotEnabling.Hide();
                    m_animRobotIdle.ShowAndPlay();
                };
                m_animRobotEnabling.Play();
            }
            // eсли металлическая мангуста еще не создана
            else if (!GameState.Has(GS_TOOL_METAL_MONGOOSE_CREATED))
            {
                m_animRobotEnabling.Hide();
                m_animRobotIdle.ShowAndPlay();
            }
            else    // eсли металлическая мангуста уже создана
            {
                m_animRobotEnabling.Hide();
            }
            // eсли металлическая мангуста еще не создана
            if (!GameState.Has(GS_TOOL_METAL_MONGOOSE_CREATED))
            {
                m_zoneTriggerCreateMetalMongoose.Show();
                m_zoneTipClickOnRobot.Hide();
            }
            else
            {
                m_zoneTriggerCreateMetalMongoose.Hide();
            }
        }
        else
        {
            m_zoneTriggerCreateMetalMongoose.Hide();
        }
        // 7) update layer with robot tube
        m_layerTube.visible = Tools.AlreadyBeenUsed(T_TUBE);
        // 8) layer of robot head
        if (GameState.Has(GS_ROBOT_HELMET_OPENED) && !GameState.Has(GS_28_ZOOM_HEAD_CRYSTAL_APPLIED))
        {
            m_layerHelmetClosed.Hide();
            m_layerHelmetOpened.Show();
            m_layerHelmetOpened.opacity = 1f;
            if (!Tools.Have(T_SPRING))
            {
                m_layerSpring.Show();
            }
            else
            {
                m_layerSpring.Hide();
            }
        }
        else if (m_animRobotEnabling.visible)
        {   
            m_layerHelmetClosed.Show();
            m_layerHelmetOpened.Hide();
            m_layerHelmetOpened.opacity = 0f;
        }
        
        // 10) if three forms with keys are in inventory
        if (Tools.Have(T_THREE_FORMS_WITH_KEYS))
        {
            // Once the forms with keys are held, the key-minigame link is hidden.
            m_zoneMgKeyForms.Hide();
        }
        // 11) если металлическая мангуста создана
        if (Tools.Have(T_METAL_MONGOOSE))
        {
            m_animRobotBreakMongoose.StopAndHide();
            m_animRobotIdle.cyclic = true;
            m_animRobotIdle.ShowAndPlay();
            m_animRobotIdle.onFinish = null;
        }
        // The forms with keys have been used on the anvil but the keys are not made yet. The
        // create-keys trigger replaces the beat zone, and the insert sequence is rewound.
        if (Tools.AlreadyBeenUsed(T_THREE_FORMS_WITH_KEYS) && !GameState.Has(GS_TOOL_THREE_KEYS_CREATED))
        {
            m_zoneDelegateBeat.Hide();
            m_zoneTriggerCreateKeys.Show();
            m_animKeyInserting.Rewind(true);
        }
        // Final keys state. Once the keys are held, the beat zone returns and the key sequences
        // are hidden. While the keys are made but not taken, idle is hidden, which overrides step
        // 11.
        if (Tools.Have(T_THREE_KEYS))
        {
            m_zoneDelegateBeat.Show();
            m_zoneTriggerCreateKeys.Hide();
            m_animKeyInserting.StopAndHide();
            m_animRobotBreakKeys.StopAndHide();
        }
        else if (GameState.Has(GS_TOOL_THREE_KEYS_CREATED))
        {
            m_animRobotIdle.StopAndHide();
        }
    }
}
