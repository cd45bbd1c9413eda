/*
 * Runs one quest location built around a robot, a camera, a lever, a pile of woods, a safe and a
 * paint table, all steered by a flying robot assistant. Awake links the zoom zones and hides every
 * layer that depends on progress. Start registers the assistant's tool tasks and click handlers,
 * then calls ValidateLayers, which rebuilds visibility from GameState flags; ValidateLayers runs
 * again whenever a zoom closes and after the explosion movie. The flags m_leverPressed,
 * m_cameraTurn and m_robotMustBack let the camera-turn, lever and assistant-flight sequences wait
 * for one another when they overlap.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scene_06_zoom_chs : QuestScene
{
    /// <summary>
    /// These string values are the keys stored in GameState, so changing one makes this scene stop
    /// seeing progress already saved under the old key.
    /// </summary>
    const string GS_PLATE_PICKED = "06_plate_picked";
    const string GS_KEY_PICKED = "06_key_picked";
    const string GS_WHITE_TNT_USED = "06_white_tnt_used";
    const string GS_ROBOT_DESTROYED = "06_robot_destroyd";

    /// <summary>
    /// Keys for the dynamite zoom's paint-table progress; here they are only read, by
    /// ValidatePaintTableLayers.
    /// </summary>
    const string GS_TNT_APPLYED = "06_zoom_dynamite_tnt_applyed";
    const string GS_PUSH_BRUSHES = "06_zoom_dynamite_push_brushes";
    const string GS_BRUSH_IS_TAKED = "06_zoom_dynamite_brush_is_taked";
    const string GS_TNT_IS_COLORED = "06_zoom_dynamite_tnt_is_colored";
    const string GS_COLORED_TNT_TAKED = "06_zoom_dynamite_colored_tnt_taked";

    const string GS_TAKE_WIRED = "06_take_wire";
    const string GS_DISK_FOUND = "06_disk_found";
    const string GS_SAFE_OPEN = "06_safe_open";
    const string GS_TNT_ON_SAFE_FOUND = "06_red_tnt_pickde";
    const string GS_HANDLE_FOUND = "06_handle_found";
    const string GS_GEAR_FOUND = "06_gear_found";
    const string GS_HEAD_OPEN = "06_head_open";
    const string GS_PART_OF_HEAD_REMOVE = "06_part_of_head_remove";

    const string GS_TIP_SHOWED = "06_tip_showed";

    /// <summary>
    /// Tool ids passed to Tools, RobotInventoryPanel and the assistant tool tasks.
    /// </summary>
    const string T_KEY_SAFE = "06_key_safe";
    const string T_COLORED_TNT = "06_colored_sticks_dynamite";
    const string T_WRENCH = "05_wrench";
    const string T_BABIN = "06_babin";

    /// <summary>
    /// Tip ids passed to ShowTip and ShowTipOnClick.
    /// </summary>
    const string TIP_ROBOT_KICK = "06_robot_kick";
    const string TIP_ROBOT_KICK2 = "06_robot_kick2";
    const string TIP_ROBOT_LOOK = "06_robot_look";
    const string TIP_ROBOT_LOOK2 = "06_robot_look2";
    const string TIP_CLICK_ON_WOOD = "06_click_on_wood";
    const string TIP_CAMERA = "06_camera";
    const string TIP_MOVE_WOOD = "06_move_wood";
    const string TIP_LOG = "06_zoom_chs_log";

    /// <summary>
    /// Zoom scene ids opened by the zoom links made in Awake.
    /// </summary>
    const string LVL_Z_GLUE = "06_zoom_glue";
    const string LVL_Z_ROBOT = "06_zoom_robot";
    const string LVL_Z_HAND = "06_zoom_hand";
    const string LVL_Z_SAFE = "06_zoom_safe";
    const string LVL_Z_TNT = "06_zoom_dynamite";

    const string LVL_06_SECURITY_ROOM = "06_security_room";

    /// <summary>
    /// Sound paths for PlaySound, StopSound and PlaySoundAt; the looping ones (robot idle, robot
    /// lease) must be stopped by name before the next state's sound starts.
    /// </summary>
    const string S_ROBOT_TURN = "06/robot_turn";
    const string S_ROBOT_LEASE = "06/robot_leasen";
    const string S_ROBOT_EAT = "06/robot_eat";
    const string S_ROBOT_BOOM = "06/robot_boom";
    const string S_IDLE = "06/chs_idle";
    const string S_ROBOT_IDLE = "06/robot_idle";
    const string S_CAMERA = "06/camera_action";

    /// <summary>
    /// M_ROBOT_BOOM is played by PlayMovie with MT_ROBOT_BOOM as its duration; TIME_ROBOT_NOT_LOOK
    /// is the delay, in seconds, between a camera turn and the robot turning back.
    /// </summary>
    const string M_ROBOT_BOOM = "06_robot_boom";
    const float MT_ROBOT_BOOM = 4.0f;
    const float TIME_ROBOT_NOT_LOOK = 6;

    /// <summary>
    /// Scene zones, wired in the inspector.
    /// </summary>
    [SerializeField] ActiveZone m_zonePortalBack;
    [SerializeField] ActiveZone m_zoneZoomDynamite;
    [SerializeField] ActiveZone m_zoneZoomGlue;
    [SerializeField] ActiveZone m_zoneZoomRobot;
    [SerializeField] ActiveZone m_zoneZoomSafe;
    [SerializeField] ActiveZone m_zoneZoomHand;
    [SerializeField] ActiveZone m_zoneCam;
    [SerializeField] ActiveZone m_zonePickedKey;
    [SerializeField] ActiveZone m_zonePickedKeyLocked;
    [SerializeField] ActiveZone m_zoneWoods;
    [SerializeField] ActiveZone m_zoneRobotLever;
    [SerializeField] ActiveZone m_zoneWoodLock;
    [SerializeField] ActiveZone m_zoneGlueTips;
    [SerializeField] ActiveZone m_zoneApplyBabin;

    [SerializeField] Sprite m_layerKey;

    [SerializeField] Sprite m_layerBrush;
    [SerializeField] Sprite m_layerColoredTnt;
    [SerializeField] Sprite m_layerPaintsAfterPush;
    [SerializeField] Sprite m_layerTntOnTable;
    [SerializeField] Sprite m_layerAssistant;
    [SerializeField] Sprite m_layerAssistantNegative;
    [SerializeField] Sprite m_layerPlacedTnt;

    [SerializeField] Sprite m_layerSafeOpen;
    [SerializeField] Sprite m_layerSafeClose;
    [SerializeField] Sprite m_layerTNTOnSafe;

    [SerializeField] Sprite m_layerShadow;

    [SerializeField] Sprite m_layerHandle;
    [SerializeField] Sprite m_layerHand;
    [SerializeField] Sprite m_layerGear;

    [SerializeField] Sprite m_layerHeadClose;
    [SerializeField] Sprite m_layerHeadOpen;
    [SerializeField] Sprite m_layerHeadPart;

    [SerializeField] Sprite m_layerLight;
    [SerializeField] Sprite m_layerPlateOnHead;

    [SerializeField] Sprite m_layerBlueButton;

    [SerializeField] Sprite m_layerBabin;
    [SerializeField] Sprite m_layerBabinOnTable;

    [SerializeField] Sprite m_layerCameraClose;
    [SerializeField] Sprite m_layerCameraDoor;

    [SerializeField] CompositionSequence m_animationOffingVideo;
    [SerializeField] CompositionSequence m_animationOningVideo;
    [SerializeField] CompositionSequence m_animationIdleVideo;
    [SerializeField] CompositionSequence m_animationRobotEat;
    [SerializeField] CompositionSequence m_animationRobotIdle;
    [SerializeField] CompositionSequence m_animationRobotTurn;
    [SerializeField] CompositionSequence m_animationRobotTurnBack;
    [SerializeField] CompositionSequence m_animationRobotAttemtion;

    [SerializeField] CompositionSequence m_animationAssistantCameraTo;
    [SerializeField] CompositionSequence m_animationAssistantCameraFrom;

    [SerializeField] CompositionSequence m_animationAssistantSafeTo;
    [SerializeField] CompositionSequence m_animationAssistantSafeFrom;

    [SerializeField] CompositionSequence m_animationAssistantTableTo;
    [SerializeField] CompositionSequence m_animationAssistantTableFrom;

    [SerializeField] CompositionSequence m_animationAssistantTntTo;
    [SerializeField] CompositionSequence m_animationAssistantTntFrom;

    [SerializeField] CompositionSequence m_animationAssistantKeyTo;
    [SerializeField] CompositionSequence m_animationAssistantKeyFrom;

    [SerializeField] CompositionSequence m_animationWood1;

    /// <summary>
    /// Alternates the two kick tips in AssistantNegative; it only ever holds 0 or 1 between calls.
    /// </summary>
    int m_tipCounter = 0;

    /// <summary>
    /// Set when the look-away timer expires while the assistant is away; the key and TNT tasks'
    /// onReturned callbacks clear it and run RobotBack then.
    /// </summary>
    bool m_robotMustBack = false;
    /// <summary>
    /// True while the lever's eat animation is running; TurnCamera only records a request while it
    /// is set.
    /// </summary>
    bool m_leverPressed = false;
    /// <summary>
    /// Records a camera turn requested during the eat animation, so MoveWoods can replay it when
    /// that animation ends without TNT.
    /// </summary>
    bool m_cameraTurn = false;
    /// <summary>
    /// Guards the one-time 156-unit shift of the back portal, because ValidateLayers runs many
    /// times.
    /// </summary>
    bool m_portalBackShifted = false;

    public Scene_06_zoom_chs() { }

    /// <summary>
    /// Stored in GameState rather than a field, so a placed TNT is still known after leaving and
    /// re-entering the scene; reads false when the key is absent.
    /// </summary>
    bool tntPlaced
    {
        get { return (bool)GameState.Get("06_tnt_placed", false); }
        set { GameState.Set("06_tnt_placed", value); }
    }

    public override void Awake()
    {
        // Sets the return location, builds the zoom links and hides every progress-dependent layer
        // and animation; Start and ValidateLayers show what the saved state calls for.
        base.Awake();

        m_returnLocationID = LVL_06_SECURITY_ROOM;

        CreateZoomLink(m_zoneZoomGlue, LVL_Z_GLUE);
        CreateZoomLink(m_zoneZoomRobot, LVL_Z_ROBOT);
        CreateZoomLink(m_zoneZoomHand, LVL_Z_HAND);

        // The safe and dynamite zooms use the assistant's to/from flight animations instead of a
        // plain zoom link.
        CreateRobotZoomLink(m_zoneZoomSafe, LVL_Z_SAFE, m_animationAssistantSafeTo, m_animationAssistantSafeFrom);
        CreateRobotZoomLink(m_zoneZoomDynamite, LVL_Z_TNT, m_animationAssistantTableTo, m_animationAssistantTableFrom);

        CreateLevelLink(m_zonePortalBack, LVL_06_SECURITY_ROOM, Cursor.Type.MoveDown);

        // These three zooms belong to the destroyed robot and stay hidden until ValidateLayers
        // sees GS_ROBOT_DESTROYED.
        m_zoneZoomGlue.Hide();
        m_zoneZoomRobot.Hide();
        m_zoneZoomHand.Hide();
        m_zoneWoods.Hide();

        m_zonePickedKey.cursor = Cursor.Type.Slingshot;
        m_zoneRobotLever.cursor = Cursor.Type.HandAnimated;
        m_zoneZoomDynamite.cursor = Cursor.Type.PunishOut;
        m_zoneZoomSafe.cursor = Cursor.Type.PunishOut;
        m_zoneWoods.cursor = Cursor.Type.PunishOut;
        m_zoneGlueTips.cursor = Cursor.Type.Zoom;
        m_zonePickedKeyLocked.cursor = Cursor.Type.HandAnimated;
        m_zoneWoodLock.cursor = Cursor.Type.Zoom;

        m_layerColoredTnt.Hide();
        m_layerPaintsAfterPush.Hide();
        m_layerTntOnTable.Hide();
        m_layerPlacedTnt.Hide();
        m_zonePickedKey.Hide();

        m_animationOffingVideo.StopAndHide();
        m_animationOningVideo.StopAndHide();
        m_animationIdleVideo.StopAndHide();
        m_animationRobotEat.StopAndHide();
        m_animationRobotTurn.StopAndHide();
        m_animationRobotTurnBack.StopAndHide();
        m_animationRobotAttemtion.StopAndHide();

        m_layerSafeOpen.Hide();
        m_layerTNTOnSafe.Hide();

        m_layerHand.Hide();
        m_layerGear.Hide();

        m_layerHeadClose.Hide();
        m_layerHeadOpen.Hide();
        m_layerHeadPart.Hide();

        // Clicking the glue tips zone shows one of the two robot-look tips.
        ShowTipOnClick(m_zoneGlueTips,
                       TIP_ROBOT_LOOK,
                       TIP_ROBOT_LOOK2);

        m_animationAssistantCameraTo.StopAndHide();
        m_animationAssistantCameraFrom.StopAndHide();

        m_animationAssistantSafeTo.StopAndHide();
        m_animationAssistantSafeFrom.StopAndHide();

        m_animationAssistantTableTo.StopAndHide();
        m_animationAssistantTableFrom.StopAndHide();

        m_animationAssistantTntTo.StopAndHide();
        m_animationAssistantTntFrom.StopAndHide();

        m_animationAssistantKeyTo.StopAndHide();
        m_animationAssistantKeyFrom.StopAndHide();

        m_layerAssistantNegative.Hide();

        m_layerBabin.Hide();

        m_zoneCam.Hide();
        m_layerLight.Hide();

        m_layerCameraClose.Hide();
    }

    public override void Start()
    {
        base.Start();

        // Sets this location's music and background noise.
        AudioSystem.PlayMusic("robocop_1");
        AudioSystem.PlayInternoise(S_IDLE);

        // The assistant is made interactive only while the robot still stands; once it is
        // destroyed the assistant layer is hidden instead.
        if (!GameState.Has(GS_ROBOT_DESTROYED))
        {
            PlaySound(S_ROBOT_IDLE, true);
            RobotAssistant.StartRobotInteractive(m_layerAssistant, m_layerAssistant.pos);
        }
        else
            m_layerAssistant.Hide();

        // Added with += so it runs beside the handler CreateRobotZoomLink set; the sound plays
        // only when an interactive assistant is at its start position, that is, when a flight can
        // begin.
        m_zoneZoomSafe.onMouseClick += (responder) =>
        {
            if (RobotAssistant.interactive &&
                RobotAssistant.inStartPosition)
                PlaySound("06/fly_to_button");
        };

        m_zoneZoomDynamite.onMouseClick += (responder) =>
        {
            if (RobotAssistant.interactive &&
                RobotAssistant.inStartPosition)
                PlaySound("06/fly_to_button");
        };

        // Plain assignment replaces any earlier handler, so clicking a locked zone only plays the
        // assistant's refusal.
        m_zonePickedKeyLocked.onMouseClick = (responder) =>
        {
            AssistantNegative();
        };

        m_zoneWoodLock.onMouseClick = (responder) =>
        {
            AssistantNegative();
        };

        #region Safe key tool task
        // Sends the assistant to fetch the safe key from m_zonePickedKey; that zone is shown only
        // while the camera has the robot turned away.
        AddRobotFindToolTask(T_KEY_SAFE, 
                             m_layerKey.gameObject, 
                             m_zonePickedKey, 
                             m_animationAssistantKeyTo, 
                             m_animationAssistantKeyFrom,
                             onComplete: (task) =>
                             {
                                 // The key zones and layer are hidden on both branches, while the
                                 // GS_KEY_PICKED flag and the inventory key are set only when
                                 // task.complete is false.
                                 m_zonePickedKey.Hide();
                                 m_zonePickedKeyLocked.Hide();
                                 m_layerKey.Hide();

                                 if (!task.complete)
                                 {
                                     GameState.Set(GS_KEY_PICKED, true);
                                     RobotInventoryPanel.instance.AddTool(T_KEY_SAFE);
                                 }
                             },
                             onClick: () => 
                             {
                                 // Before the flight: hide the assistant's shadow, block input and
                                 // mark the assistant away from its start position.
                                 PlaySound("06/fly_to_key");

                                 m_layerShadow.Hide();

                                 m_inputBlocker.Show();
                                 RobotAssistant.inStartPosition = false;
                             },
                             onReturned: () =>
                             {
                                 // After the flight: undo onClick's changes, then run a robot
                                 // turn-back the look-away timer deferred while the assistant was
                                 // away.
                                 m_layerShadow.Show();

                                 m_inputBlocker.Hide();
                                 RobotAssistant.inStartPosition = true;

                                 if (m_robotMustBack)
                                 {
                                     m_robotMustBack = false;
                                     RobotBack();
                                 }
                             }
        );
        #endregion

        // Set again after the task has taken this zone, so the zone carries the Slingshot cursor
        // once Start ends.
        m_zonePickedKey.cursor = Cursor.Type.Slingshot;

        // Clicking the woods without a tool shows the log tip.
        ShowTipOnClick(m_zoneWoods, TIP_LOG);

        #region Apply white dynamite
        // Sends the assistant with the colored TNT to the woods; multiuse is true and no scroll
        // position is given.
        AddRobotApplyToolTask(T_COLORED_TNT, 
                              m_zoneWoods, 
                              m_animationAssistantTntTo, 
                              m_animationAssistantTntFrom,
                              onComplete: (task) =>
                              {
                                  // The placed-TNT layer shows and the woods zone hides on both
                                  // branches; tntPlaced, GS_WHITE_TNT_USED and the tool removal
                                  // happen only when task.complete is false.
                                  m_layerPlacedTnt.Show();

                                  m_zoneWoods.Hide();

                                  if (!task.complete)
                                  {
                                      tntPlaced = true;
                                      GameState.Set(GS_WHITE_TNT_USED, true);
                                      RobotInventoryPanel.instance.RemoveTool();
                                  }
                              },
                              onClick: () => 
                              {
                                  // The active tool is dropped from both inventory panels and the
                                  // robot slot cleared before the assistant flies, so no tool
                                  // stays held during the flight.
                                  PlaySound("06/fly_to_dinamite");

                                  m_layerShadow.Hide();

                                  GenericPanel<InventoryPanel>.instance.DropActiveTool(false, true);
                                  RobotInventoryPanel.instance.DropActiveTool(false);
                                  RobotInventoryPanel.instance.slot.tool = null;

                                  m_inputBlocker.Show();
                                  RobotAssistant.inStartPosition = false;
                              },
                              onReturned: () =>
                              {
                                  m_layerShadow.Show();

                                  m_inputBlocker.Hide();
                                  RobotAssistant.inStartPosition = true;

                                  if (m_robotMustBack)
                                  {
                                      m_robotMustBack = false;
                                      RobotBack();
                                  }
                              },
                              scrollPosition:null,
                              multiuse: true
        );
        #endregion

        m_zoneWoods.cursor = Cursor.Type.PunishOut;

        #region Apply babin
        ShowTipOnClick(m_zoneApplyBabin, "06_empty_camera");

        // Sends the assistant with the babin to the empty camera; applying it is what makes the
        // camera zone clickable.
        AddRobotApplyToolTask(T_BABIN, 
                              m_zoneApplyBabin, 
                              m_animationAssistantCameraTo, 
                              m_animationAssistantCameraFrom,
                              onComplete: (task) =>
                              {
                                  m_layerLight.Show();
                                  m_layerBabin.Show();

                                  m_zoneApplyBabin.Hide();
                                  m_zoneCam.Show();

                                  // When task.complete is false the camera door fades out and the
                                  // closed camera fades in; otherwise both change at once.
                                  if (!task.complete)
                                  {
                                      RobotInventoryPanel.instance.RemoveTool();

                                      m_layerCameraDoor.FadeOutAndHide();
                                      m_layerCameraClose.ShowAndFadeIn();
                                  }
                                  else
                                  {
                                      m_layerCameraDoor.Hide();
                                      m_layerCameraClose.Show();
                                  }
                              },
                              onClick: () => 
                              {
                                  PlaySound("06/fly_to_button");

                                  m_layerShadow.Hide();

                                  GenericPanel<InventoryPanel>.instance.DropActiveTool(false, true);
                                  RobotInventoryPanel.instance.DropActiveTool(false);
                                  RobotInventoryPanel.instance.slot.tool = null;

                                  m_inputBlocker.Show();
                                  RobotAssistant.inStartPosition = false;
                              },
                              onReturned: () =>
                              {
                                  m_layerShadow.Show();

                                  m_inputBlocker.Hide();
                                  RobotAssistant.inStartPosition = true;
                              }
        );
        #endregion

        m_zoneApplyBabin.cursor = Cursor.Type.PunishOut;

        // Each click on the camera flies the assistant there with TurnCamera as the call made at
        // the camera; the camera sound is scheduled at the to-animation's duration so it starts on
        // arrival, and RobotBack stops it.
        m_zoneCam.onMouseClick += (responder) =>
        {
            RobotAssistant.FlyToPosition(m_animationAssistantCameraTo,
                                         m_animationAssistantCameraFrom,
                                         TurnCamera,
                                         onClick: () =>
                                         {
                                             PlaySound("06/fly_to_button");

                                             PlaySoundAt(S_CAMERA, m_animationAssistantCameraTo.duration);
                                             m_inputBlocker.Show();
                                             m_layerShadow.Hide();
                                         },
                                         onReturned: () =>
                                         {
                                             m_inputBlocker.Hide();
                                             m_layerShadow.Show();
                                         }
            );
        };

        // The lever starts the robot's eat animation, which carries the woods and any placed TNT.
        m_zoneRobotLever.onMouseClick += (responder) =>
        {
            MoveWoods();
        };

        // The light runs a sequence of two IlluminateTo actions, ending at 0.5 and 0.0, repeated
        // with -1 as the repeat count.
        m_layerLight.RunAction(Actions.Repeat.Create(Actions.Sequence.Create(Actions.IlluminateTo.Create(0.5f, 0.5f), Actions.IlluminateTo.Create(0.5f, 0.0f)), -1));

        // Layers are checked before the tutorial starts, so the tutorial step sees the scene as
        // saved.
        ValidateLayers();
        AddTutorial();
    }

    void ShowHintedToolForApply(string toolName)
    {
        // An empty tool name does nothing; otherwise the apply-hint flag is reset and the tool's
        // icon in the robot inventory is circled.
        if (toolName != string.Empty)
        {
            GameState.Set("is_applytooltask_hinted", string.Empty);

            var toolSprite = RobotInventoryPanel.instance.GetObject<Sprite>("tool_" + toolName, true);
            if (toolSprite != null)
            {
                // A clone of the hint circle is parented to the tool icon, sized 213 by 211,
                // centered on it and excluded from mouse input.
                var tempLayer = IngamePanel.instance.hintCircle.Clone();
                tempLayer.transform.parent = toolSprite.transform;
                tempLayer.width = 213.0f;
                tempLayer.height = 211.0f;
                tempLayer.HotSpotToCenter();
                tempLayer.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
                tempLayer.ignoreMouse = true;
                tempLayer.visible = true;
                tempLayer.opacity = 1.0f;

                // The robot inventory is opened so the circled icon can be seen.
                RobotInventoryPanel.DoOpen();

                tempLayer.PlayAnimation(ChangeType.StartToEnd);
                // The clone plays once and is destroyed after framesCount / FPS seconds, e.g. 30
                // frames at 15 FPS gives 2 seconds.
                Destroy(tempLayer.gameObject, tempLayer.framesCount/tempLayer.FPS);
            }
        }
    }
    
    public override Vector2? GlobalHintCandidate()
    {
        // Hint order follows the puzzle: apply the babin; then take the key if its zone is
        // showing, or turn the camera to show it; then turn the camera so the woods open, or apply
        // the TNT to them; then pull the lever. Otherwise the base hint is used.
        if (Tools.HaveAlive(T_BABIN))
        {
            ShowHintedToolForApply(T_BABIN);
            return m_zoneApplyBabin.globalPos;
        }
        else if (Tools.AlreadyBeenUsed(T_BABIN))
        {
            if (!Tools.Have(T_KEY_SAFE) && m_zonePickedKey.visible)
                return m_zonePickedKey.globalPos;
            else if (!Tools.Have(T_KEY_SAFE) && !m_zonePickedKey.visible)
                return m_zoneCam.globalPos;
            else if (Tools.Have(T_COLORED_TNT) && !Tools.AlreadyBeenUsed(T_COLORED_TNT) && !m_zoneWoods.visible)
                return m_zoneCam.globalPos;
            else if (Tools.Have(T_COLORED_TNT) && !Tools.AlreadyBeenUsed(T_COLORED_TNT) && m_zoneWoods.visible)
            {
                ShowHintedToolForApply(T_COLORED_TNT);
                return m_zoneWoods.globalPos;
            }
            else if (Tools.AlreadyBeenUsed(T_COLORED_TNT) && !GameState.Has(GS_ROBOT_DESTROYED))
                return m_zoneRobotLever.globalPos;
        }

        return base.GlobalHintCandidate();
    }

    private void AssistantNegative()
    {
        // Input is blocked and the assistant is swapped for its refusal animation until that
        // animation finishes.
        m_inputBlocker.Show();
        m_layerAssistant.Hide();

        // Once the colored TNT is taken the tip points to the woods; before that the two kick tips
        // alternate, e.g. counter 0 shows KICK and becomes 1, counter 1 shows KICK2, becomes 2 and
        // is reset to 0.
        if (GameState.Has(GS_COLORED_TNT_TAKED))
            ShowTip(TIP_CLICK_ON_WOOD);
        else
        {
            ShowTip(m_tipCounter++ % 2 == 0 ? TIP_ROBOT_KICK : TIP_ROBOT_KICK2);
            if (m_tipCounter >= 2)
                m_tipCounter = 0;
        }

        m_layerAssistantNegative.Show();
        m_layerAssistantNegative.PlayAnimation(ChangeType.StartToEnd).onFinish = () =>
        {
            m_layerAssistantNegative.Hide();
            m_layerAssistant.Show();
            m_inputBlocker.Hide();
        };
    }

    void TurnCamera()
    {
        // While the eat animation runs, the turn is only recorded in m_cameraTurn for MoveWoods to
        // replay.
        if (m_leverPressed == false)
        {
            // The camera tip is shown once across visits, since its flag is stored in GameState.
            if (!GameState.Has(GS_TIP_SHOWED))
            {
                GameState.Set(GS_TIP_SHOWED, true);
                ShowTip(TIP_CAMERA);
            }

            PlaySound(S_ROBOT_TURN);
            StopSound(S_ROBOT_IDLE);
            m_cameraTurn = false;

            // While the robot looks away, the locked zones give way to the woods zone and, if the
            // key is still there, the key zone; the lever hides so it cannot start the eat
            // animation mid-turn.
            m_zonePickedKeyLocked.Hide();
            m_zoneWoodLock.Hide();
            m_zoneWoods.Show();

            if (!GameState.Has(GS_KEY_PICKED))
                m_zonePickedKey.Show();

            m_zoneRobotLever.Hide();

            m_animationOningVideo.ShowAndPlay();

            // The camera's on-video hands over to its idle loop, and the robot's turn hands over
            // to its attention animation with the lease sound looping.
            m_animationOningVideo.onFinish = (finish) =>
            {
                m_animationIdleVideo.ShowAndPlay();
                m_animationOningVideo.Hide();
            };

            m_animationRobotTurn.ShowAndPlay();
            m_animationRobotIdle.Hide();

            m_animationRobotTurn.onFinish = (finish) =>
            {
                PlaySound(S_ROBOT_LEASE, true);
                m_animationRobotAttemtion.ShowAndPlay();
                m_animationRobotTurn.Hide();
            };

            // After TIME_ROBOT_NOT_LOOK seconds the robot turns back at once if the assistant is
            // home; otherwise the turn waits for the assistant's onReturned.
            AddTimer(TIME_ROBOT_NOT_LOOK, (timer) =>
            {
                if (RobotAssistant.inStartPosition)
                    RobotBack();
                else
                    m_robotMustBack = true;
            });
        }
        else
        {
            m_cameraTurn = true;
        }
    }

    void RobotBack()
    {
        // Reverses TurnCamera: camera off-video and robot turn-back play, and the lever comes back
        // only when the turn-back finishes.
        StopSound(S_ROBOT_LEASE);
        PlaySound(S_ROBOT_TURN);

        m_animationIdleVideo.Hide();
        m_animationOffingVideo.ShowAndPlay();
        m_animationOffingVideo.onFinish = (finish) =>
        {
            // The camera sound scheduled by the camera click is stopped when the off-video ends.
            StopSound(S_CAMERA);
            m_animationOffingVideo.Hide();
        };

        m_animationRobotAttemtion.Hide();
        m_animationRobotTurnBack.ShowAndPlay();
        m_animationRobotTurnBack.onFinish = (finish) =>
        {
            m_zoneRobotLever.Show();

            PlaySound(S_ROBOT_IDLE, true);
            m_animationRobotIdle.Show();
            m_animationRobotTurnBack.Hide();
        };

        // The key and woods zones close again; the locked versions return only for items not yet
        // taken or used.
        m_zonePickedKey.Hide();

        if (!GameState.Has(GS_KEY_PICKED))
            m_zonePickedKeyLocked.Show();

        if (!GameState.Has(GS_WHITE_TNT_USED))
            m_zoneWoodLock.Show();

        m_zoneWoods.Hide();
    }

    void MoveWoods()
    {
        // Adds the journal goal on every lever pull and marks the eat animation as running.
        Profiles.current.journal.GoalsAdd("wiki/viki_06");

        m_leverPressed = true;

        m_animationRobotIdle.Hide();
        m_zoneRobotLever.Hide();

        StopSound(S_ROBOT_IDLE);
        PlaySound(S_ROBOT_EAT);

        m_animationRobotEat.ShowAndPlay();

        m_layerBlueButton.Hide();

        // A placed TNT is reparented to the wood animation so it moves with the woods, and is
        // hidden 1.8 seconds in.
        if (tntPlaced)
        {
            m_layerPlacedTnt.transform.parent = m_animationWood1.transform;

            AddTimer(1.8f, (timer) =>
            {
                m_layerPlacedTnt.Hide();
            });
        }

        // When the eat animation ends, the lever returns; what follows depends on whether TNT was
        // placed.
        m_animationRobotEat.onFinish = (finish) =>
        {
            m_layerBlueButton.Show();
            m_animationRobotEat.Hide();

            m_zoneRobotLever.Show();

            if (tntPlaced)
            {
                // With TNT, the robot is marked destroyed, input and the robot inventory are
                // closed, and the explosion movie plays for MT_ROBOT_BOOM seconds; m_leverPressed
                // is left true.
                Profiles.current.journal.AddPage("Chapter_02/Story_02_06");

                GameState.Set(GS_ROBOT_DESTROYED, true);

                m_inputBlocker.Show();
                GenericPanel<RobotInventoryPanel>.Hide();

                PlaySound(S_ROBOT_BOOM);

                PlayMovie(M_ROBOT_BOOM, MT_ROBOT_BOOM).onFinish = () =>
                {
                    // After the movie the inventory returns, the assistant stops and
                    // ValidateLayers shows the destroyed-robot layers and zooms.
                    AchievementsScreen.FindNewAchievementPart(9);

                    m_zoneRobotLever.Hide();
                    m_inputBlocker.Hide();
                    GenericPanel<InventoryPanel>.Show();

                    RobotAssistant.StopRobotInteractive();

                    ValidateLayers();
                };
            }
            else
            {
                // Without TNT the robot returns to idle, the lever is free again and a camera turn
                // requested meanwhile is replayed.
                ShowTip(TIP_MOVE_WOOD);

                PlaySound(S_ROBOT_IDLE, true);

                m_leverPressed = false;
                m_animationRobotIdle.Show();

                if (m_cameraTurn)
                    TurnCamera();
            }
        };
    }

    void ValidateLayers()
    {
        // The head plate shows only after the robot is destroyed and while the wrench is not yet
        // used.
        m_layerPlateOnHead.visible = !Tools.AlreadyBeenUsed(T_WRENCH) && GameState.Has(GS_ROBOT_DESTROYED);

        if (IngamePanel.instance)
            IngamePanel.instance.ShowReturnButtonIfNeeded(this);

        // The safe layers change only once GS_SAFE_OPEN is set; the TNT on the safe shows until it
        // is picked.
        if (GameState.Has(GS_SAFE_OPEN))
        {
            m_layerSafeClose.Hide();
            m_layerSafeOpen.Show();

            if (GameState.Has(GS_TNT_ON_SAFE_FOUND))
                m_layerTNTOnSafe.Hide();
            else
                m_layerTNTOnSafe.Show();
        }

        // A found handle removes the handle layer and the glue zoom.
        if (GameState.Has(GS_HANDLE_FOUND))
        {
            m_layerHandle.Hide();
            m_zoneZoomGlue.Hide();
        }

        // Once destroyed, the camera, lever, glue tips and idle robot go away, and the hand, gear,
        // head and zooms reflect what has been taken from the robot.
        if (GameState.Has(GS_ROBOT_DESTROYED))
        {
            if (!m_portalBackShifted)
            {
                m_portalBackShifted = true;
                // Moves the back portal down by 156 units once per scene instance.
                m_zonePortalBack.y += 156;
            }

            m_zoneCam.Hide();

            m_zoneRobotLever.Hide();
            m_zoneGlueTips.Hide();

            m_animationRobotIdle.Hide();

            m_layerHand.Show();

            if (GameState.Has(GS_GEAR_FOUND))
            {
                m_zoneZoomHand.Hide();
                m_layerGear.Hide();
            }
            else
            {
                m_zoneZoomHand.Show();
                m_layerGear.Show();
            }

            if (GameState.Has(GS_PART_OF_HEAD_REMOVE))
                m_layerHeadPart.Show();

            if (GameState.Has(GS_HEAD_OPEN))
            {
                m_layerHeadOpen.Show();
                m_layerHeadClose.Hide();
            }
            else
                m_layerHeadClose.Show();

            if (!GameState.Has(GS_HANDLE_FOUND))
                m_zoneZoomGlue.Show();

            if (!GameState.Has(GS_PLATE_PICKED))
                m_zoneZoomRobot.Show();

            m_zonePickedKeyLocked.Hide();
            m_zoneWoodLock.Hide();

            m_layerPlacedTnt.Hide();
        }

        // Used TNT keeps the woods zone hidden even if another path showed it.
        if (GameState.Has(GS_WHITE_TNT_USED))
            m_zoneWoods.Hide();

        ValidatePaintTableLayers();
    }

    /// <summary>
    /// Each flag is applied in order and later ones override earlier ones; with all five set, the
    /// table TNT is shown then hidden, the brush hidden then shown and the colored TNT shown then
    /// hidden. A false flag changes nothing, so the starting visibility comes from Awake or the
    /// inspector.
    /// </summary>
    void ValidatePaintTableLayers()
    {
        if ((bool)GameState.Get(GS_TNT_APPLYED, false))
            m_layerTntOnTable.Show();

        if ((bool)GameState.Get(GS_PUSH_BRUSHES, false))
            m_layerPaintsAfterPush.Show();

        if ((bool)GameState.Get(GS_BRUSH_IS_TAKED, false))
            m_layerBrush.Hide();

        if ((bool)GameState.Get(GS_TNT_IS_COLORED, false))
        {
            m_layerBrush.Show();
            m_layerColoredTnt.Show();
        }

        if ((bool)GameState.Get(GS_COLORED_TNT_TAKED, false))
        {
            m_layerTntOnTable.Hide();
            m_layerColoredTnt.Hide();
        }

        // The babin on the table is visible whenever Tools.Have reports the babin is not held.
        m_layerBabinOnTable.visible = !Tools.Have(T_BABIN);
    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        // Zooms change GameState, so the layers are rebuilt when one closes.
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    public override void OnLeave()
    {
        base.OnLeave();

        // Ends the assistant's interactive mode when leaving the scene.
        RobotAssistant.StopRobotInteractive();
    }

    /// <summary>
    /// Registers tutorial step 22 unless the tutorial is complete; the menu and inventory buttons
    /// stay usable and the input blocker is the step's only action object.
    /// </summary>
    void AddTutorial()
    {
        if (Tutorial2.isComplete)
            return;

        if (IngamePanel.instance != null)
            Tutorial2.instance.availablesResponders.Add(IngamePanel.instance.menuButton);

        if (GenericPanel<InventoryPanel>.instance != null)
        {
            Tutorial2.instance.availablesResponders.Add(GenericPanel<InventoryPanel>.instance.btnInventoryLocked);
            Tutorial2.instance.availablesResponders.Add(GenericPanel<InventoryPanel>.instance.btnInventoryUnlocked);
        }

        var step = new Tutorial2Step()
        {
            text = "22_chs" ,
            actionText = "22_chs_action",
            position = new Vector2(960, 540),
            scene = this,
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>
            {
                new Tutorial2Step.TutorialActionObject
                {
                    alredyUsed = false,
                    displayAction = Tutorial2Step.DisplayAction.None,
                    stepAction = Tutorial2Step.StepAction.None, 
                    element = m_inputBlocker
                }
            }
        };


        // Clicking the input blocker advances the step.
        m_inputBlocker.onMouseClick += step.OnElementAction;

        step.onStart += (Tutorial2Step startedStep) =>
        {
            // The blocker is shown when the step starts and hidden when it finishes, which also
            // marks the tutorial complete.
            m_inputBlocker.Show();
        };
        
        step.onFinish += (Tutorial2Step finishedStep) =>
        {
            Tutorial2.isComplete = true;
            m_inputBlocker.Hide();
        };

        Tutorial2.instance.RegisterTutorialStep(22, step);
        
        Tutorial2.instance.Start(this, false);
    }
}
