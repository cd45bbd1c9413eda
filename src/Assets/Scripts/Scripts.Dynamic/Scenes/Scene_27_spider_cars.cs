/*
 * Drives the robot hall scene: Awake sets the return location and back portal and hides most zones
 * and layers, and Start wires a chain of tool tasks and state-driven reveals. Robot work runs in
 * order: applying the robot head shows the pick zone, the pick shows the turn trigger, turning
 * crashes the coal and shows the shovel zone, and the shovel yields coal. Once the talk flag from
 * scene 26 is set, Tom appears and the left door opens to the capsule zoom. ValidateLayers keeps
 * the two dreamscope regions in step with the keys state and runs again whenever a zoom closes.
 */
using UnityEngine;

public class Scene_27_spider_cars : QuestScene
{
    private const string GS_ROBOT_HELMET_OPENED = "27_robot_helmet_opened";
    
    private const string GS_DOOR_OPEN = "27_door_open";
    
    private const string GS_TOM_GOODBYE = "27_tom_goodbye";
    
    private const string GS_DIALOG_SHOWED = "27_dialog_showed";
    
    private const string GS_KEYS_BROKEN = "27_keys_broken";
    
    private const string GS_CRYSTAL_COMPLETE = "27_crystal_complete";

    private const string GS_FIRST_VISIT = "27_first_visit";
    
    private const string GS_TOM_TALK_DONE = "26_tom_talk_done";
    
    private const string LVL_Z_CAPSULE = "27_zoom_capsule";

    private const string LVL_Z_HEAD = "27_zoom_head";

    private const string LVL_26_WRECKAGE = "26_wreckage";
    
    private const string T_HELBERT = "27_halberd";

    private const string T_BUCKET = "27_bucket";
    
    private const string T_CHAINS = "27_chains";

    private const string T_PICK = "28_pick";

    private const string T_SHOVEL = "28_shovel_coal";
    
    private const string T_COAL = "27_coal";
    
    private const string T_NEW_KEYS = "28_three_keys";
    
    private const string T_BROKEN_KEYS = "27_pieces_of_key";
    
    private const string T_SPRING = "27_spring";
    
    private const string T_ROBOT_HEAD = "26_robot_head";
    
    private const string D_TOM_FIRST = "27_tom_open";
    
    private const string D_TOM_AFTER_BROKEN = "27_tom_broken";
    
    private const string D_TOM_3 = "27_tom_with_keys";
    
    private const float DT_TOM_FIRST = 2.0f;
    
    private const float DT_TOM_AFTER_BROKEN = 7.0f;

    private const float DT_TOM_3 = 9.0f;

    private const string DV_TOM_FIRST = "27/27_tom_open_voice";
    
    private const string DV_TOM_AFTER_BROKEN = "27/27_tom_broken_voice";

    private const string DV_TOM_3 = "27/27_tom_with_keys_voice";
    
    private const string TIP_CLICK_ON_ROBOT = "27_click_on_robot";
    
    private const string TIP_ON_ROBOT_MOVIE_FINISHED = "27_after_movie_wth_ironbreaker";

    private const string TIP_CLICK_ON_DOR = "27_click_on_door";

    private const string TIP_CLICK_ON_HANDLER = "27_click_on_handler";
    
    private const string TIP_CLICK_ON_COAL_STONE = "27_click_on_coal_stone";

    private const string TIP_CLICK_ON_COAL = "27_click_on_coal";
    
    private const string M_INTRO = "27_alebarda";
    
    private const float MT_INTRO = 14.0f;
    
    private const string MS_INTRO = "27/robot_up_sfx";

    private const string S_ROBOT_ACTION = "27/robot_action";
    

    
    [SerializeField] private ActiveZone m_zoneApplyShowel;
    
    [SerializeField] private ActiveZone m_zoneTakeBucket;

    [SerializeField] private ActiveZone m_zoneTakeChain;
    
    [SerializeField] private ActiveZone m_zoneTakeHalbert;

    [SerializeField] private ActiveZone m_zoneTom; 

    [SerializeField] private ActiveZone m_zoneZoomCapsule;

    [SerializeField] private ActiveZone m_zoneApplyPick;
    
    [SerializeField] private ActiveZone m_zoneTurnRobot;
    
    [SerializeField] private ActiveZone m_portalBack;

    [SerializeField] private ActiveZone m_zoneRobotTip;
    
    [SerializeField] private ActiveZone m_zoneTipOnDoor;
    
    [SerializeField] private ActiveZone m_zoneTipOnCoalStone;

    [SerializeField] private ActiveZone m_zoneApplyHead;

    [SerializeField] private DreamscopeRegion m_dreamscopeLift;

    [SerializeField] private DreamscopeRegion m_dreamscopeKeys;

    [SerializeField] private Sprite m_layerCoal;

    [SerializeField] private GameContainer m_layerHebert;

    [SerializeField] private Sprite m_layerBucket;

    [SerializeField] private Sprite m_layerTom;

    [SerializeField] private Sprite m_layerChain;

    [SerializeField] private Sprite m_layerPik;

    [SerializeField] private GameContainer m_layerHead;
    
    [SerializeField] private CompositionSequence m_animationRightDoor;

    [SerializeField] private CompositionSequence m_animationRightCapsule;
    
    [SerializeField] private CompositionSequence m_animationLeftDoor;

    [SerializeField] private CompositionSequence m_animationCrashCoal;
    
    [SerializeField] private CompositionSequence m_animationRobotIdle1; 
    
    
    public override void Awake()
    {
        base.Awake();

        // The return location is the wreckage level, the same target as the back portal.
        m_returnLocationID = LVL_26_WRECKAGE;
        
        // A plain zoom link is made only while the three keys are not held; with the keys, the
        // capsule click is wired by hand at the end of Start so that it can play Tom's goodbye
        // dialog first.
        if (!Tools.Have(T_NEW_KEYS))
        {
            CreateZoomLink(m_zoneZoomCapsule, LVL_Z_CAPSULE);
        }
        
        CreateLevelLink(m_portalBack, LVL_26_WRECKAGE, Cursor.Type.MoveDown);

        m_animationLeftDoor.Stop();
        
        m_layerHebert.Hide();
        
        m_zoneTurnRobot.Hide();
        
        m_zoneApplyShowel.Hide();
        
        // The capsule zone stays hidden until the left-door block in Start shows it.
        m_zoneZoomCapsule.Hide();
        
        m_animationCrashCoal.StopAndHide();
        
        m_layerPik.Hide();

        m_zoneTom.Hide();
        
        m_layerTom.Hide();
        
        m_layerHead.Hide();
        
        m_zoneApplyPick.Hide();

        m_animationRobotIdle1.Stop();
    }
    
    
    
    public override void Start()
    {
        base.Start();
        
        AudioSystem.PlayInternoise("27/internoise");
        
        AudioSystem.PlayMusic("roboti_zamok_1");

        GlobalHint.RegisterMiniQuestInfo(name, m_zoneZoomCapsule.name, "27_zoom_capsule_ready_to_hint");
        
        ShowTipOnClick(m_zoneRobotTip, TIP_CLICK_ON_ROBOT);
        
        ShowTipOnClick(m_zoneTipOnCoalStone, TIP_CLICK_ON_COAL_STONE);

        ShowTipOnClick(m_zoneTipOnDoor, TIP_CLICK_ON_DOR);
        
        
        // The first-visit flag separates a return visit, which only sets up the end state, from
        // the first visit, which adds the journal page, sets the flag and plays the intro movie
        // with its sound effect.
        if (GameState.Has(GS_FIRST_VISIT))
        {
            m_animationRightDoor.StopAndHide();
            
            m_animationRightCapsule.StopAndHide();

            m_layerHebert.Show();
        }
        else
        {
            m_animationRightDoor.Rewind();
            
            m_animationRightDoor.Rewind(true);

            Profiles.current.journal.AddPage("Chapter_04/Story_04_03");
            
            GameState.Set(GS_FIRST_VISIT, true);
            
            PlaySound(MS_INTRO);
            
            var movie = PlayMovie(M_INTRO, MT_INTRO);

            // When the movie ends, the sound is stopped and the same end state as a return visit
            // is set up: the halberd is shown and the right door and capsule sequences are hidden,
            // plus a tip.
            movie.onFinish += () =>
            {
                StopSound(MS_INTRO);
                    
                m_layerHebert.Show();
                    
                ShowTip(TIP_ON_ROBOT_MOVIE_FINISHED);
                    
                m_animationRightDoor.StopAndHide();
                    
                m_animationRightCapsule.StopAndHide();
            };
        }

        
        // The halberd task sets the lever hint flag only when the task is not yet complete.
        AddFindToolTask(T_HELBERT, m_layerHebert.gameObject, m_zoneTakeHalbert, task =>
        {
            if (!task.complete)
            {
                GameState.Set("27_lever_ready_to_hint", true);
            }
        });
        
        AddFindToolTask(T_BUCKET, m_layerBucket.gameObject, m_zoneTakeBucket);
        
        AddFindToolTask(T_CHAINS, m_layerChain.gameObject, m_zoneTakeChain);

        // The head zone is not hidden in Awake, so this task is the entry point of the robot
        // chain; its callback shows the head, starts the idle sequence and opens the pick zone.
        AddApplyToolTask(T_ROBOT_HEAD, m_zoneApplyHead, task =>
        {
            m_zoneApplyHead.Hide();
            
            m_layerHead.Show();

            m_animationRobotIdle1.Play();

            m_zoneApplyPick.Show();
        }, "27_robot_without_head");
        
        
        m_zoneTom.cursor = Cursor.Type.Zoom;

        // The dialog is chosen in order: holding the three keys plays the with-keys dialog,
        // otherwise the broken-keys flag plays the after-broken dialog, otherwise the opening
        // dialog plays. Each finish sets the goodbye flag only if the keys are held at that
        // moment. The click does nothing until the door-open flag is set.
        m_zoneTom.onMouseClick += _ =>
        {
            if (GameState.Has(GS_DOOR_OPEN))
            {
                if (Tools.Have(T_NEW_KEYS))
                {
                    CreateDialogInScene(D_TOM_3, D_TOM_3, DV_TOM_3, DT_TOM_3, () =>
                    {
                        if (Tools.Have(T_NEW_KEYS))
                        {
                            GameState.SetIfNot(GS_TOM_GOODBYE, true);
                        }
                    });
                }
                else if (GameState.Has(GS_KEYS_BROKEN))
                {
                    CreateDialogInScene(D_TOM_AFTER_BROKEN, D_TOM_AFTER_BROKEN, DV_TOM_AFTER_BROKEN, DT_TOM_AFTER_BROKEN, () =>
                    {
                        if (Tools.Have(T_NEW_KEYS))
                        {
                            GameState.SetIfNot(GS_TOM_GOODBYE, true);
                        }
                    });
                }
                else
                {
                    CreateDialogInScene(D_TOM_FIRST, D_TOM_FIRST, DV_TOM_FIRST, DT_TOM_FIRST, () =>
                    {
                        if (Tools.Have(T_NEW_KEYS))
                        {
                            GameState.SetIfNot(GS_TOM_GOODBYE, true);
                        }
                    });
                }
            }
        };
        
        // Tom and the door depend on the talk flag set in scene 26. The code treats a true result
        // from SetIfNot as the first time the door flag is set: the door animates and the capsule
        // zone appears when it finishes. On later visits the door is rewound and the zone is shown
        // at once.
        if (GameState.Has(GS_TOM_TALK_DONE))
        {
            m_zoneTom.Show();
            
            m_layerTom.Show();

            if (GameState.SetIfNot(GS_DOOR_OPEN, true))
            {
                m_animationLeftDoor.Play();
                m_animationLeftDoor.onFinish = (seq) =>
                {
                    m_zoneZoomCapsule.Show();
                };
                m_zoneTipOnDoor.Hide();
            }
            else
            {
                m_animationLeftDoor.Rewind();
                m_animationLeftDoor.Rewind(true);
                m_zoneZoomCapsule.Show();
                m_zoneTipOnDoor.Hide();
            }
        }
        
        // This runs after the door block so that the lift region reads the current talk and keys
        // flags; it can also start the broken-keys dialog once.
        ValidateLayers();

        AddApplyToolTask(T_PICK, m_zoneApplyPick, task =>
        {
            m_zoneApplyPick.Hide();
            
            m_zoneTurnRobot.Show();

            m_layerPik.Show();

            if (!task.complete)
            {
                PlaySound("27/apply_pick");
            }
        }, TIP_CLICK_ON_HANDLER);

        // Turning the robot ends the idle sequence and removes the robot and coal-stone tip zones.
        // The shovel zone appears after the crash sequence finishes or, for an already-complete
        // task, straight away.
        AddTriggerTask(m_zoneTurnRobot, task =>
        {
            m_animationRobotIdle1.StopAndHide();

            m_zoneTipOnCoalStone.Hide();
            
            m_zoneTurnRobot.Hide();

            m_zoneRobotTip.Hide();
            
            if (!task.complete)
            {
                PlaySound(S_ROBOT_ACTION);

                m_animationCrashCoal.ShowAndPlay();

                m_animationCrashCoal.onFinish = (seq) =>
                {
                    m_zoneApplyShowel.Show();
                };
            }
            else
            {
                m_animationCrashCoal.Show();
                
                m_animationCrashCoal.Rewind();
                
                m_animationCrashCoal.Rewind(true);
                
                m_zoneApplyShowel.Show();
            }
        }, Cursor.Type.HandAnimated);
        
        // The coal is added and shown on the found screen only when the task is not yet complete;
        // the coal layer is hidden either way, so it stays gone on a revisit.
        AddApplyToolTask(T_SHOVEL, m_zoneApplyShowel, task =>
        {
            m_zoneApplyShowel.Hide();
            
            m_layerCoal.Hide();
            
            if (!task.complete)
            {
                ToolFoundScreen.Show(Tools.Add(T_COAL));
            }
            
        }, TIP_CLICK_ON_COAL);

        // With the keys held, a capsule click plays the goodbye dialog if the goodbye flag was not
        // set yet. Tom's dialogs can set that flag first. Once the flag is set, the click opens
        // the capsule zoom.
        if (Tools.Have(T_NEW_KEYS))
        {
            m_zoneZoomCapsule.cursor = Cursor.Type.Zoom;
            
            m_zoneZoomCapsule.onMouseClick += _ =>
            {
                if (GameState.SetIfNot(GS_TOM_GOODBYE, true))
                {
                    CreateDialogInScene(D_TOM_3, D_TOM_3, DV_TOM_3, DT_TOM_3);
                }
                else
                {
                    OpenZoom(LVL_Z_CAPSULE);
                }
            };
        }
    }



    /// <summary>
    /// The capsule zoom sets the broken-keys flag, so the layers and the one-time dialog are
    /// refreshed each time a zoom closes.
    /// </summary>
    public override void OnZoomClose(ZoomScene zoom)
    {
        base.OnZoomClose(zoom);
        
        ValidateLayers();
    }



    /// <summary>
    /// Example: with the keys broken, the three keys not held and the talk done, the lift region is
    /// hidden and the keys region is shown; once the three keys are held the two swap. Because of
    /// &amp;&amp;, SetIfNot on the dialog flag is only reached once the keys are broken, so the
    /// flag cannot be used up earlier.
    /// </summary>
    private void ValidateLayers()
    {
        m_dreamscopeLift.visible = (!GameState.Has(GS_KEYS_BROKEN) || Tools.Have(T_NEW_KEYS)) && GameState.Has(GS_TOM_TALK_DONE);
        
        m_dreamscopeKeys.visible = GameState.Has(GS_KEYS_BROKEN) && !Tools.Have(T_NEW_KEYS);

        if (GameState.Has(GS_KEYS_BROKEN) && GameState.SetIfNot(GS_DIALOG_SHOWED, true))
        {
            CreateDialogInScene(D_TOM_AFTER_BROKEN, D_TOM_AFTER_BROKEN, DV_TOM_AFTER_BROKEN, DT_TOM_AFTER_BROKEN);
        }
    }



    /// <summary>
    /// Starts the voice, then the movie with subtitles named after the dialog, for example
    /// 27_tom_open.srt for the opening dialog. When the movie finishes, the caller's callback runs
    /// before the voice is stopped; onFinish may be null.
    /// </summary>
    private void CreateDialogInScene(string movieName, string dialogName, string voice, float duration, System.Action onFinish = null)
    {
        PlayVoice(voice);
        
        var movie = PlayMovie(movieName, duration, dialogName + ".srt");

        movie.onFinish += () =>
        {
            onFinish?.Invoke();

            StopVoice(voice);
        };
    }
}
