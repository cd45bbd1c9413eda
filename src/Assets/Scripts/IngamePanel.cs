/*
 * Drives the in-game HUD panel: the hint button and its cooldown fill, the tip banner, the diary,
 * menu, return, help and strategy-guide buttons, the robot assistant icons and the Dreamscope
 * cursor mode. Awake stores the single instance in a static field and wires the button handlers.
 * Most static methods act through that field and either do nothing or wait on a short timer while
 * it is unset. DoUpdate runs each frame to drain the hint cooldown, keep the Dreamscope animations
 * under the mouse and close the tip on click. Persistent state, such as the cooldown and which
 * items sit in the panel, lives in GameState keys that ValidateStartState reads back on start and
 * on Reload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IngamePanel : MouseResponder {
    /// <summary>
    /// Seconds the hint circle stays before HideHintDynamically starts fading it.
    /// </summary>
    private const float s_hintVisibilityTime = 2.2f;
    /// <summary>
    /// Full hint cooldown in seconds, and the denominator that maps the remaining cooldown to a
    /// fill frame in UpdateHintFill.
    /// </summary>
    private const float s_HintCooldownTime = 30f;
    /// <summary>
    /// GameState key that UpdateHintFill saves the remaining cooldown under on every call and that
    /// ValidateStartState restores it from.
    /// </summary>
    public const string s_hintCooldownState = "hint_cooldown";
    private const float c_tipShownTime = 4f;
    /// <summary>
    /// ShowDynamically subtracts this from the left edge of the view to get the left half's target
    /// x, so a negative value moves that half right.
    /// </summary>
    public const float LEFT_PANEL_X_OFFSET = -960;
    public const float RIGHT_PANEL_X_OFFSET = 148;


    /// <summary>
    /// Set in Awake; the static accessors and static helpers reach the panel through it.
    /// </summary>
    private static IngamePanel s_instance = null;

    /// <summary>
    /// True while the panel is on screen. Hide, Show and their animated versions check it so that a
    /// repeated call returns false, and DoUpdate drains the cooldown only while it is set.
    /// </summary>
    private bool m_visible = false;
    
    [SerializeField]
    private Button m_hintButton = null;

    [SerializeField]
    private CompositionSequence m_diaryGlow = null;
    
    [SerializeField]
    private CompositionSequence m_animationDiaryOnMouseEnter = null;

    [SerializeField]
    private Button m_helpButton = null;

    [SerializeField]
    private Sprite m_layerThoughtscope = null;
    [SerializeField]
    public Sprite m_animationRobotNotActive = null;
    [SerializeField]
    private Sprite m_assistantShadow = null;
    [SerializeField]
    public CompositionSequence m_animationRobotActive = null;
    [SerializeField]
    private CompositionSequence m_animationRobotFalse = null;
    [SerializeField]
    private CompositionSequence m_animationRobotTrue = null;
    [SerializeField]
    public CompositionSequence m_animationRobotEnable = null;

    [SerializeField]
    private Button m_buttonDiary = null;
    private bool m_diaryOpening = false;
    private bool m_diaryOpen = false;
    /// <summary>
    /// Set once the tip banner has finished sliding in; while true, holding the left mouse button
    /// closes the tip in DoUpdate. It is static because ShowTip and HideTip are static.
    /// </summary>
    private static bool m_hintShowed = false;

    [SerializeField]
    private Sprite m_hintFill = null;
    [SerializeField]
    private Sprite m_hintCircle = null;

    [SerializeField]
    private Button m_returnButton = null;
    [SerializeField]
    private Sprite m_layerHideSkip = null;

    /// <summary>
    /// Seconds left before the hint button enables again; zero means ready.
    /// </summary>
    private float m_hintCooldown = 0.0f;
    /// <summary>
    /// These flags make ValidateStartState add its handlers only once, even when Reload calls it
    /// again.
    /// </summary>
    private bool m_hintHandlersAdded = false;
    private bool m_thoughtscopeHandlersAdded = false;
    [SerializeField]
    private Sprite m_tipBg = null;
    [SerializeField]
    private TextMesh m_tipText = null;
    private static float TIP_BORDER_SIZE = 50;
    /// <summary>
    /// While this is null, ShowTip slides the banner in; HideTip destroys the timer when asked and
    /// clears the field in every case.
    /// </summary>
    private Timer m_hideTipTimer = null;

    [SerializeField]
    private GameObject m_panelLeft = null;
    [SerializeField]
    private GameObject m_panelRight = null;
    /// <summary>
    /// Last value given to hintTarget; the setter compares against it so the circle is not moved
    /// again for the same position.
    /// </summary>
    private Vector2 m_hintTarget = Vector2.zero;

    /// <summary>
    /// Record whether the inventory and hidden-object panels were open when this panel hid, so that
    /// the matching Show call reopens only those.
    /// </summary>
    public static bool m_inventoryWasVisible;
    public static bool m_hoPanelWasVisible;

    [SerializeField]
    private ColorPlane m_topFade = null;
    [SerializeField]
    private ColorPlane m_bottomFade = null;

    [SerializeField]
    private Button m_buttonStrategyGuide = null;
    [SerializeField]
    private Button m_menuButton = null;
    
    //dreamscope
    [SerializeField]
    public CompositionSequence m_animationDreamscopeActivation = null;
    
    [SerializeField]
    public CompositionSequence m_animationDreamscopeIdle = null;
    [SerializeField]
    public CompositionSequence m_animationDreamscopeFound = null;
    [SerializeField]
    public CompositionSequence m_animationDreamscopeStartFounding = null;
    [SerializeField]
    private CompositionSequence m_animationDreamscopeInPanel = null;

    /// <summary>
    /// Raised from OnHintButton each time a hint circle is shown.
    /// </summary>
    public event EventHandler<EventArgs> showHint;

    public Sprite hintCircle {
        get { return m_hintCircle; }
    }

    public static IngamePanel instance {
        get { return s_instance; }
    }

    private void Awake() {
        s_instance = this;

        m_visible = true;
        // Puts the panel at the origin with depth -5000; Hide and Show change only x and y, so
        // this depth is kept.
        transform.position = new Vector3(0, 0, -5000);

        // The diary hover animation starts hidden; entering the diary button plays it forward and
        // leaving plays it backwards.
        m_animationDiaryOnMouseEnter.StopAndHide();
        m_buttonDiary.onMouseEnter += delegate(MouseResponder responder) {
                                                  m_animationDiaryOnMouseEnter.ShowAndPlay();
                                              };
        m_buttonDiary.onMouseLeave += delegate(MouseResponder responder) {
                                                  m_animationDiaryOnMouseEnter.PlayBackwards();
                                              };
        buttonDiary.onMouseClick += OnDiaryClick;
        menuButton.onMouseClick += OnMenuButton;


        // The hint circle stays hidden until OnHintButton places it.
        m_hintCircle.Hide();

        // A left or right click on the tip background closes the tip and destroys any hide timer.
        m_tipBg.onMouseClick += HideTip;
        m_tipBg.onRightMouseClick += HideTip;

        // A zero delta refreshes the hint button and fill for the current cooldown without
        // draining it.
        UpdateHintFill(0);

        m_animationRobotActive.StopAndHide();
        m_animationRobotFalse.StopAndHide();
        m_animationRobotTrue.StopAndHide();
        m_animationRobotEnable.StopAndHide();

        m_assistantShadow.Hide();
        m_animationDreamscopeInPanel.StopAndHide();
        m_animationRobotNotActive.Hide();

        // All three robot graphics send clicks to ClickOnRobot, which picks its branch from
        // RobotAssistant.state, so the same click turns the robot on or off.
        m_animationRobotActive.GetChild("jimmy", false)
            .GetComponent<GameElement>().onMouseClick = ClickOnRobot;
        m_animationRobotNotActive.onMouseClick = ClickOnRobot;
        m_animationRobotEnable.GetChild("jimmy", false)
            .GetComponent<GameElement>().onMouseClick = ClickOnRobot;

        // Shows the icon for the saved robot state, only when the robot is already in the panel.
        ShowRobotAssistant();

        // Story pages and goals both light up the diary; the flag passed tells OnDiaryRecord which
        // kind of entry it was.
        NotificationCenter.AddObserver("JournalAddPage", (Notification e) => { OnDiaryRecord(e); });
        NotificationCenter.AddObserver("JournalAddGoal", (Notification e) => { OnDiaryRecord(e, false); });

        // The strategy guide button works only in collector's edition outside hardcore mode;
        // otherwise it is hidden.
        if (App.COLLECTORS_EDITION && !App.HARDCORE) {
            buttonStrategyGuide.onMouseClick = OnStrategyGuideButton;
        } else {
            buttonStrategyGuide.Hide();
        }
        // Runs last so that the visibility read from GameState overrides the defaults set above.
        ValidateStartState();
    }

    /// <summary>
    /// Runs after Awake: resets every Dreamscope animation and sets up the return button for the
    /// screen on top of the stack.
    /// </summary>
    private void Start() {
        // dreamscope setuping
        m_animationDreamscopeActivation.StopAndHide();
        m_animationDreamscopeIdle.StopAndHide();
        m_animationDreamscopeFound.StopAndHide();
        m_animationDreamscopeStartFounding.StopAndHide();
        m_animationDreamscopeInPanel.StopAndHide();

        instance.ShowReturnButtonIfNeeded(App.screenStack.Top() as Scene);
    }

    private void ShowDreamscope() {
        layerThoughtscope.Show();
    }

    private void HideDreamscope() {
        layerThoughtscope.Hide();
        m_animationDreamscopeInPanel.StopAndHide();
    }

    /// <summary>
    /// Enters Dreamscope cursor mode. Input goes to this panel, the start animation is rewound and
    /// shown, and the panel icon hides while DoUpdate keeps the animations at the mouse.
    /// </summary>
    public void ActivateDreamscope() {
        App.SetTargetResponder(this);
        m_animationDreamscopeStartFounding.Rewind(false);
        m_animationDreamscopeStartFounding.Show();
        Dreamscope.Activated();
        HideDreamscope();
    }

    /// <summary>
    /// Leaves Dreamscope mode and flies the start animation back to the panel icon.
    /// </summary>
    public void DeactivateDreamscope() {        
        // The miss tip appears only when nothing was found and no reveal is showing or animating.
        if (!Dreamscope.found && !Dreamscope.showing && !Dreamscope.showingAnimation )
        {    
            Scene.CurrentScene.ShowTip("dreamscope_miss");
        }
        // Restores the normal cursor, which DoUpdate set to None on every frame while the mode was
        // active.
        App.OverrideCursor(null);

        App.SetTargetResponder(null);

        Dreamscope.Deactivate();        
        m_animationDreamscopeIdle.StopAndHide();
        m_animationDreamscopeFound.StopAndHide();
        m_animationDreamscopeStartFounding.StopAndHide();
        m_animationDreamscopeActivation.StopAndHide();
        m_animationDreamscopeStartFounding.Rewind(false);
        m_animationDreamscopeStartFounding.Show();
        AudioSystem.PlaySound("dreamscope/fly_to_panel", false);        
        // The flight takes 1 second and ends at (1920, 50, -8500). On arrival the animation is
        // reparented next to the idle one, hidden, and reset to scale 1 and z -4000, and
        // ShowDreamscope shows the panel icon again.
        ToolFoundScreen.FlyToPanel(m_animationDreamscopeStartFounding, 
                                   1.0f, 
                                   new Vector3(1920, 50, -8500), 
                                   delegate(ToolFoundScreen screen) {
                                       m_animationDreamscopeStartFounding.transform.parent = m_animationDreamscopeIdle.transform.parent;
                                       m_animationDreamscopeStartFounding.StopAndHide();
                                       m_animationDreamscopeStartFounding.scale = new Vector2(1, 1);
                                       m_animationDreamscopeStartFounding.z = -4000;
                                       ShowDreamscope();
                                   },
                                   false);
    }

    /// <summary>
    /// Enables the return button and installs a click handler bound to this scene; each call
    /// replaces the previous handler.
    /// </summary>
    private void ShowReturnButton(Scene currentScene) {
        returnButton.enabled = true;
        // A click first tries to drop the held inventory tool, and if that takes the click nothing
        // else happens. Otherwise a ZoomScene sets the button up for its parent and then closes,
        // and any other scene loads its ReturnLocationID.
        returnButton.onMouseClick = delegate(MouseResponder a) {
                                        //drop active tool if not empty
                                        if ((GenericPanel<InventoryPanel>.instance != null) && (GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true))) {
                                            return;
                                        }
                                        // return to parent scene if it's ZoomScene
                                        if (currentScene is ZoomScene) {
                                            returnButton.enabled = false;// protection against double click: fail open screen zoom
                                            ShowReturnButtonIfNeeded(currentScene.GetParentScene());
                                            (currentScene as ZoomScene).CloseAt(0);
                                        } else {
                                            returnButton.enabled = false;// protection against double click: fail open screen map
                                            App.LoadLevel(currentScene.ReturnLocationID);
                                        }
                                    };
    }

    /// <summary>
    /// Clears the click handler even when the button was already disabled.
    /// </summary>
    public void HideReturnButton() {
        if (returnButton.enabled) {
            returnButton.Disable();
        }
        returnButton.onMouseClick = null;
    }

    /// <summary>
    /// A QuestScene with an empty ReturnLocationID has nowhere to return to, so the button is only
    /// disabled. Every other scene, zoom scenes included, gets a working button.
    /// </summary>
    public void ShowReturnButtonIfNeeded(Scene currentScene) {
        if (currentScene is QuestScene && currentScene.ReturnLocationID == String.Empty) {
            returnButton.enabled = false;
        } else {
            ShowReturnButton(currentScene);
        }
    }
    /// <summary>
    /// There are three outcomes. An active robot plays its true animation backwards and
    /// deactivates. An inactive robot in a scene with robot zones plays it forward, starts the
    /// looped fly sound and activates. Otherwise the negative animation plays and the idle icon
    /// returns. Each branch assigns onFinish with =, so a later click replaces the earlier callback
    /// instead of adding to it.
    /// </summary>
    private void ClickOnRobot(MouseResponder responder) {
        if (RobotAssistant.state == RobotAssistant.State.Active) {
            // The fly sound was started looping on activation, so it is stopped before the reverse
            // animation.
            AudioSystem.StopSound("common/animation_jimmy_fly");
            RobotAssistant.SetState(RobotAssistant.State.Deactivation);
            m_animationRobotActive.Hide();
            m_animationRobotTrue.Show();
            m_animationRobotTrue.PlayBackwards();
            m_animationRobotTrue.onFinish = delegate(CompositionSequence finish) {
                                                m_animationRobotTrue.StopAndHide();
                                                m_animationRobotNotActive.Show();
                                                RobotAssistant.Deactivate();
                                                // The backlight is decided by the scene on top of
                                                // the stack when the animation ends.
                                                RobotAssistant.ShowBackLightIfNeeded(App.screenStack.Top() as Scene);
                                            };
        } else if (RobotAssistant.SceneHaveRobotZones(App.screenStack.Top() as Scene)) {
            m_animationRobotEnable.StopAndHide();
            m_animationRobotNotActive.Hide();
            RobotAssistant.SetState(RobotAssistant.State.Activation);
            AudioSystem.PlaySound("common/animation_jimmy_true", false);
            m_animationRobotTrue.ShowAndPlay();
            m_animationRobotTrue.onFinish = delegate(CompositionSequence finish) {
                                                AudioSystem.PlaySound("common/animation_jimmy_fly", true);
                                                m_animationRobotTrue.StopAndHide();
                                                m_animationRobotActive.ShowAndPlay();
                                                RobotAssistant.Activate(App.screenStack.Top() as Scene);
                                            };
        } else {
            AudioSystem.PlaySound("common/animation_jimmy_negative", false);
            m_animationRobotNotActive.Hide();
            m_animationRobotFalse.ShowAndPlay();
            m_animationRobotFalse.onFinish = delegate(CompositionSequence finish) {
                                                m_animationRobotFalse.Hide();
                                                m_animationRobotNotActive.Show();
                                            };
        }
    }

    /// <summary>
    /// Scales the responder up to 1.2 and back down, 0.3 s each way, then calls itself again until
    /// the object is clicked or starts ignoring the mouse. Each pass adds another click handler
    /// with its own flag, and one click clears every flag.
    /// </summary>
    private static void BacklightObjectUntilClick(MouseResponder m) {
        bool cycle = true;
        m.onMouseClick += delegate(MouseResponder a) {
                                        cycle = false;
                                    };
        var scaleUp = Actions.ScaleTo.Create(0.3f, 1.2f);
        var scaleDown = Actions.ScaleTo.Create(0.3f, 1.0f);
        var run = Actions.Sequence.Create(scaleUp, scaleDown, Actions.CallFunc.Create(() =>
                                        {

                                            if (cycle && !m.ignoreMouse) {
                                                BacklightObjectUntilClick(m);
                                            }
                                        }));
        m.RunAction(run);
    }
    
    /// <summary>
    /// If Awake has not run yet, waits 0.05 s and then uses the instance.
    /// </summary>
    public static void BacklightReturnButton()
    {
        if (s_instance == null) {
            App.instance.AddTimer( 0.05f, ( t ) => { BacklightObjectUntilClick( s_instance.returnButton ); } );
        } else {
            BacklightObjectUntilClick(s_instance.returnButton);
        }
    }

    /// <summary>
    /// Rebuilds the panel from the profile and GameState. It can be called again, because the
    /// handler wiring is guarded by flags and subscriptions are added only once.
    /// </summary>
    public void ValidateStartState() {
        // For gameType 2 the hint and help buttons are hidden and the skip-hiding layer is shown;
        // no cooldown is restored in that case.
        if (Profiles.current.options.gameType == 2) {
            m_layerHideSkip.Show();
            hintButton.Hide();
            helpButton.Hide();
        } else {
            m_layerHideSkip.Hide();
            // Seeds the key with 0 on first run so the cast on the next line has a value to read.
            GameState.SetIfNot(s_hintCooldownState, 0f);
            m_hintCooldown = (float)GameState.Get(s_hintCooldownState);
            if (!m_hintHandlersAdded) {
                m_hintHandlersAdded = true;
                helpButton.onMouseClick += OnTransitionButtonClick;
                hintButton.onMouseClick += OnHintButton;

                // A click on the disabled hint button during cooldown shows a tip.
                hintButton.onDisabledClick += (_i) => ShowTip(Localization.GetString("hint_being_cooldowned", "tips"));
            }
        }
        if (!GameState.Has("diary_record_glow")) {
            m_diaryGlow.StopAndHide();
        }
        if (!GameState.Has("robot_in_panel")) {
            m_animationRobotActive.Hide();
            m_animationRobotNotActive.Hide();
        }
        // The thoughtscope icon follows its GameState key, which ActivateThoughtscope sets.
        if (!GameState.Has("thoughtscope_in_panel")) {
            layerThoughtscope.Hide();
        } else {
            layerThoughtscope.Show();
        }


        if (!m_thoughtscopeHandlersAdded) {
            m_thoughtscopeHandlersAdded = true;
            // Hovering plays the in-panel animation, and a click enters Dreamscope mode.
            layerThoughtscope.onMouseEnter += (responder) => { m_animationDreamscopeInPanel.ShowAndPlay(); };
            layerThoughtscope.onMouseLeave += (responder) => { m_animationDreamscopeInPanel.StopAndHide(); };
            layerThoughtscope.onMouseClick += (responder) => { ActivateDreamscope(); };
        }

        // Lets the inventory panel rebuild its own layers when it exists.
        if (GenericPanel<InventoryPanel>.instance != null) {
            GenericPanel<InventoryPanel>.instance.ValidateStartLayers();
        }
    }

    /// <summary>
    /// Re-runs ValidateStartState on the live instance so the panel matches the current GameState;
    /// does nothing before Awake.
    /// </summary>
    public static void Reload() {
        if (s_instance != null) {
            s_instance.ValidateStartState();
        }
    }

    /// <summary>
    /// Stores the key first so that later ValidateStartState calls keep the icon visible.
    /// </summary>
    public void ActivateThoughtscope() {
        GameState.Set("thoughtscope_in_panel", true);
        layerThoughtscope.Show();
    }

    public void ShowRobotAssistant() {
        //робот появился в панели
        if (!RobotAssistant.interactive && GameState.Has("robot_in_panel")) {
            m_assistantShadow.Show();
            if (RobotAssistant.state == RobotAssistant.State.Active) {
                m_animationRobotActive.Show();
                m_animationRobotNotActive.Hide();
            } else {
                m_animationRobotNotActive.Show();
                m_animationRobotActive.Hide();
            }
        }
    }

    /// <summary>
    /// Hides every robot graphic and stops the looped fly sound, whatever state the robot is in.
    /// </summary>
    public void HideRobotAssistant() {
        AudioSystem.StopSound("common/animation_jimmy_fly");
        m_assistantShadow.Hide();
        m_animationRobotNotActive.Hide();
        m_animationRobotActive.Hide();
        m_animationRobotTrue.Hide();
        m_animationRobotFalse.Hide();
        m_animationRobotEnable.StopAndHide();
    }
    
    /// <summary>
    /// Like BacklightReturnButton, waits 0.05 s when called before Awake has set the instance.
    /// </summary>
    public static void SetHintButtonIgnoreMouse(bool state) {
        if (s_instance == null) {
            App.instance.AddTimer(0.05f, (t) => {
                s_instance.hintButton.ignoreMouse = state;
            });
        } else {
            s_instance.hintButton.ignoreMouse = state;
        }
    }
    
    public static void SetReturnButtonIgnoreMouse(bool state) {
        if (s_instance == null) {
            App.instance.AddTimer(0.05f, (t) => {
                s_instance.returnButton.ignoreMouse = state;
            });
        } else {
            s_instance.returnButton.ignoreMouse = state;
        }
    }
    
    /// <summary>
    /// Standard event raise, skipped when no handler is subscribed.
    /// </summary>
    protected virtual void OnShowHint(EventArgs e) {
        if (showHint != null) {
            showHint(this, e);
        }
    }

    /// <summary>
    /// Finds a hint position in the top scene, marks it with the animated circle and starts the
    /// cooldown. Unlike the other buttons, dropping the held tool does not end the click here.
    /// </summary>
    private void OnHintButton(MouseResponder btn) {
        if ((GenericPanel<InventoryPanel>.instance != null) && (GenericPanel<InventoryPanel>.instance.activeTool != null)) {
            GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
        }
        Scene currentScene = App.screenStack.Top() as Scene;
        if (currentScene != null) {
            // Closes any open post card before showing the hint.
            currentScene.ClosePostCard();
            Vector2? targetPosition = null;
            if (!Tutorial2.isComplete && Tutorial2.currentStep == 7) // show hint for link on alisas scene, ugly, but work
                targetPosition = new Vector2(1169, 336);
            else {
                // When GlobalHint is available the scene's global candidate is used, otherwise its
                // local one; a null from either means there is no hint.
                if ( GlobalHint.Available )
                {
                    targetPosition = currentScene.GlobalHintCandidate( );
                } else
                {
                    targetPosition = currentScene.HintCandidate( );
                }
            }

            if (targetPosition != null) {
                AudioSystem.PlaySound("common/hint", false);
                Vector2 t = targetPosition.Value;
                m_hintCircle.pos = t;
                m_hintCircle.Show();
                m_hintCircle.PlayAnimation(ChangeType.StartToEnd);
                OnShowHint(EventArgs.Empty);
                m_hintCircle.opacity = 1;
                // The button stays disabled until UpdateHintFill sees the cooldown reach zero.
                hintButton.Disable();
                // Unity's Invoke calls HideHintDynamically by name after 2.2 s, so renaming that
                // method breaks this call.
                Invoke("HideHintDynamically", s_hintVisibilityTime);

                // A normal hint costs the full 30 s. If a transition was hinted, the one-shot flag
                // is cleared, the cooldown drops to 3 s and the portal cursor is shown.
                m_hintCooldown = s_HintCooldownTime;
                if ((bool) GameState.Get("is_transition_hinted", false)) {
                    GameState.Set("is_transition_hinted", false);
                    m_hintCooldown = 3.0f; // additional hint will be nearly ready
                    ShowHintCursorOnPortals(t);                    
                }

                ShowHintedToolForApply();

                // scroll scene if needed
                if (currentScene.scrolled) {
                    // In a scrollable scene, a target within 50 px of the left view edge scrolls
                    // fully left, and a target past the right edge scrolls fully right. Example:
                    // with scrollLeftDistance 200, scrollRightDistance 200, scene x -100 and
                    // target x 30, 30 < 100 + 50, so shift = 200 - (-100) = 300 and duration = 300
                    // / 400 = 0.75 s.
                    float shift = 0;
                    if (targetPosition.Value.x < Mathf.Abs(currentScene.x) + 50) {
                        shift = currentScene.scrollLeftDistance - currentScene.x;
                    }
                    else if (targetPosition.Value.x > -currentScene.x + UI.viewSize.x) {
                        shift = -(currentScene.scrollRightDistance + currentScene.x);
                    }

                    if (shift != 0) {
                        float duration = Mathf.Abs(shift) / (currentScene.scrollLeftDistance + currentScene.scrollRightDistance);
                        // Scrolling is turned off during the move. The hint circle runs the same
                        // eased move, which keeps it over the target, and its sequence turns
                        // scrolling back on at the end.
                        currentScene.scrolled = false;
                        var easeMove = Actions.EaseOut.Create(Actions.MoveBy.Create(duration, new Vector3(shift, 0)), 2);
                        var seq = Actions.Sequence.Create(easeMove.Clone() as Actions.SingleAction,
                                                    Actions.CallFunc.Create(() =>
                                                    {
                                                        if (currentScene != null) {
                                                            currentScene.scrolled = true;
                                                        }
                                                    }));
                        // The scene and the circle each run their own clone of the move action.
                        currentScene.RunAction(easeMove.Clone());
                        hintCircle.RunAction(seq);
                    }

                }
            } else {
                // No possible hints
                if (currentScene.isAllZoomsVisited) {
                    // With no target, the tip text depends on whether every zoom of the scene has
                    // been visited.
                    ShowTip(Localization.GetString("global_hint_empty", "tips"));
                } else {
                    ShowTip(Localization.GetString("not_all_zones_visited", "tips"));
                }
                AudioSystem.PlaySound("common/tip", false);
            }
        }
    }

    /// <summary>
    /// Uses the one-shot is_portal_hinted key, clearing it before use, so the cursor shows once for
    /// each time the key is set.
    /// </summary>
    private void ShowHintCursorOnPortals(Vector2 position) {
        string portal = (string)GameState.Get("is_portal_hinted", string.Empty);
        if (portal != string.Empty) {
            GameState.Set("is_portal_hinted", string.Empty);
            ActiveZone zone = App.screenStack.Top().GetObject<ActiveZone>(portal, true);
            if (zone.name == "portal_back") {
                TouchScreenHint.minLowBound = 230; //portal bottom edge
                m_hintCircle.y = TouchScreenHint.minLowBound; // weird initialization normalization
            }
            TouchScreenHint.ShowNavigationCursor(zone);
        }
    }

    /// <summary>
    /// Uses the one-shot is_applytooltask_hinted key and starts FindInventorySlot, which scrolls
    /// right first.
    /// </summary>
    private void ShowHintedToolIfNeeded() {
        string needTool = (string)GameState.Get("is_applytooltask_hinted", string.Empty);
        if (needTool != string.Empty) {
            GameState.Set("is_applytooltask_hinted", string.Empty);
            scrollLeftCheck = true;
            FindInventorySlot(needTool);
        }
    }
    
    /// <summary>
    /// Direction flag for FindInventorySlot: true while it still scrolls right, false once the
    /// right end is reached and it turns left.
    /// </summary>
    private bool scrollLeftCheck = true;
    /// <summary>
    /// Recursive search for the inventory sprite named tool_ plus the tool name. It scrolls right
    /// until FastScrollRight reports no movement, then scrolls left. A sprite found parked at y
    /// -100 is scrolled toward, by the screen half it lies in, and searched for again; otherwise a
    /// circle is dropped on it as in ShowHintedToolForApply.
    /// </summary>
    private void FindInventorySlot(string toolName) {
        Sprite toolSprite = GenericPanel<InventoryPanel>.instance.GetObject<Sprite>("tool_" + toolName, true);
        if (toolSprite == null) {
            if (scrollLeftCheck) {
                if (GenericPanel<InventoryPanel>.instance.FastScrollRight()) {
                    FindInventorySlot(toolName);
                } else {
                    scrollLeftCheck = false;
                    FindInventorySlot(toolName);
                }
            }
            else {
                if (GenericPanel<InventoryPanel>.instance.FastScrollLeft()) {
                    FindInventorySlot(toolName);
                } else {
                    Debug.Log("ERROR!");
                }
            }
        } else {
            if (toolSprite.transform.position.y == -100) { // hidden down
                if (toolSprite.transform.position.x < App.ScreenWidth / 2) {
                    GenericPanel<InventoryPanel>.instance.FastScrollRight();
                } else {
                    GenericPanel<InventoryPanel>.instance.FastScrollLeft();
                }
                FindInventorySlot(toolName);
            } else {
                Sprite c = m_hintCircle.Clone() as Sprite;
                c.transform.parent = toolSprite.transform;
                c.width = 213;
                c.height = 211;
                c.HotSpotToCenter();
                c.transform.localPosition = new Vector3(0, 0, -100);
                c.ignoreMouse = true;
                c.visible = true;
                c.opacity = 1;
                InventoryPanel.DoOpen();
                c.PlayAnimation(ChangeType.StartToEnd);
                Destroy(c.gameObject, c.framesCount / c.FPS); // destroy after explode
            }
        }
    }

    /// <summary>
    /// Uses the one-shot is_applytooltask_hinted key and flashes a copy of the hint circle on the
    /// needed tool. The copy goes in the robot inventory while the robot is interactive and in the
    /// normal inventory otherwise, and the matching panel is opened.
    /// </summary>
    private void ShowHintedToolForApply() {
        string needTool = (string)GameState.Get("is_applytooltask_hinted", string.Empty);
        if (needTool != string.Empty) {
            GameState.Set("is_applytooltask_hinted", string.Empty);

            Sprite toolSprite = null;
            if (!RobotAssistant.interactive) {
                toolSprite = GenericPanel<InventoryPanel>.instance.GetObject<Sprite>("tool_" + needTool, true);
            } else {
                toolSprite = RobotInventoryPanel.instance.GetObject<Sprite>("tool_" + needTool, true);
            }
            if (toolSprite != null) {
                // The copy is parented to the tool so it moves with it, sized 213 by 211 and
                // centered, placed 100 units in front, and set to ignore the mouse so it does not
                // take the tool's clicks.
                Sprite c = m_hintCircle.Clone() as Sprite;
                c.transform.parent = toolSprite.transform;
                c.width = 213;
                c.height = 211;
                c.HotSpotToCenter();
                c.transform.localPosition = new Vector3(0, 0, -100);
                c.ignoreMouse = true;
                c.visible = true;
                c.opacity = 1;
                if (!RobotAssistant.interactive) {
                    InventoryPanel.DoOpen();
                } else {
                    RobotInventoryPanel.DoOpen();
                }
                c.PlayAnimation(ChangeType.StartToEnd);
                // The copy lives for one playthrough of its frames; for example, 24 frames at 12
                // FPS give 2 seconds.
                Destroy(c.gameObject, c.framesCount/c.FPS); // destroy after explode
            }

        }
    }

    public Vector2 hintTarget {
        get {
            return m_hintTarget;
        }

        // Moves the circle only when the value changes.
        set {
            if (m_hintTarget == value) {
                return;
            }
            m_hintCircle.pos = value;
            m_hintTarget = value;
        }
    }
    
    public Button returnButton {
        get { return m_returnButton; }
    }

    public Button hintButton {
        get { return m_hintButton; }
    }

    public Button menuButton {
        get { return m_menuButton; }
    }

    public Sprite layerThoughtscope {
        get {
            return m_layerThoughtscope;
        }
    }       

    /// <summary>
    /// Dropping the held tool comes first; the guide loads only when nothing was dropped.
    /// </summary>
    private void OnStrategyGuideButton(MouseResponder sgButton) {
        if ((GenericPanel<InventoryPanel>.instance != null) && (GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true))) {
            return;
        }

        StrategyGuideScreen.Load();
    }

    /// <summary>
    /// Per-frame work: keeps the Dreamscope animations under the mouse, closes the tip, ends
    /// Dreamscope mode on click, drains the hint cooldown and handles the cheat key.
    /// </summary>
    public override void DoUpdate(float timeDelta) {                
        // While Dreamscope is active and not revealing, all four animations follow the mouse and
        // the system cursor is hidden on every frame.
        if (Dreamscope.activated && !Dreamscope.showing) {
            m_animationDreamscopeActivation.pos = App.mousePosition2D;            
            m_animationDreamscopeFound.pos = App.mousePosition2D;            
            m_animationDreamscopeIdle.pos = App.mousePosition2D;            
            m_animationDreamscopeStartFounding.pos = App.mousePosition2D;
            App.OverrideCursor(Cursor.Type.None);
        }

        // After deactivation, the activation animation keeps following the mouse for as long as it
        // stays visible.
        if (!Dreamscope.activated && m_animationDreamscopeActivation.visible && !Dreamscope.showing) {
            m_animationDreamscopeActivation.pos = App.mousePosition2D;                        
        }

        // Holding the left button closes the tip once it has fully slid in.
        if (Input.GetMouseButton(0) && m_hintShowed) {
            HideTip();
        }

        // Either mouse button ends Dreamscope mode when nothing has been found yet or a reveal
        // animation is playing.
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
            if ((Dreamscope.showingAnimation || !Dreamscope.found)) {
                if (Dreamscope.activated) {
                    DeactivateDreamscope();
                }                        
            }
        }


        // The cooldown drains only while this panel is visible and no minigame panel is open.
        if (!GenericPanel<MinigamePanel>.visible && m_visible) {
            UpdateHintFill(timeDelta);
        }


        // With cheats on, pressing R outside the console clears the minigame skip cooldown if a
        // minigame is open, and the hint cooldown otherwise.
        if (App.CHEATS_ENABLED && Input.GetKeyDown(KeyCode.R) && !Console.visible) {
            if (GenericPanel<MinigamePanel>.visible) {
                MinigamePanel.skipCooldown = 0;
            } else {
                m_hintCooldown = 0;
            }
        }
    }

    /// <summary>
    /// Drains the cooldown, toggles the button and sets the fill frame. gameType 0 drains at real
    /// time and the others at half speed, so there the 30 s cooldown lasts 60 s. Example: with 31
    /// fill frames and 15 s left, the frame is floor(30 * (30 - 15) / 30) = 15; at zero the last
    /// frame is shown.
    /// </summary>
    private void UpdateHintFill(float timeDelta) {
        bool cooldownWasHigherThanZero = false;
        if (m_hintCooldown > 0) {
            // easy is double
            if (Profiles.current.options.gameType == 0) { // easy
                m_hintCooldown -= timeDelta;
            } else {
                m_hintCooldown -= timeDelta * 0.5f;
            }
            cooldownWasHigherThanZero = true;
        }
        if (m_hintCooldown <= 0) {
            m_hintCooldown = 0;
            hintButton.Enable();
            m_hintFill.frame = m_hintFill.framesCount - 1;
            // The ready blink fires only on the call where the cooldown crosses to zero, not on
            // later calls that start at zero.
            if (cooldownWasHigherThanZero) {
                BlinkHintReady();
            }
        } else {
            hintButton.Disable();
            m_hintFill.Show();
            m_hintFill.frame = Mathf.FloorToInt((m_hintFill.framesCount - 1)*(s_HintCooldownTime - m_hintCooldown)/s_HintCooldownTime);
        }
        // Saved on every call so ValidateStartState can restore it after a reload.
        GameState.Set(s_hintCooldownState, m_hintCooldown);
    }

    /// <summary>
    /// Sets the fill from a progress value in 0..1, bypassing the cooldown. Example: 31 frames at
    /// 0.5 gives frame floor(30 * 0.5) = 15. The fill hides at progress 1 or more.
    /// </summary>
    public static void UpdateHintFillIdx(float progress) {
        if (s_instance != null) {
            s_instance.m_hintFill.frame = Mathf.FloorToInt((s_instance.m_hintFill.framesCount - 1) * progress);
            s_instance.m_hintFill.visible = (progress < 1);
        }
    }

    /// <summary>
    /// Hides the fill image; UpdateHintFill calls this when the cooldown ends.
    /// </summary>
    public static void BlinkHintReady() {
        if (s_instance != null) {
            s_instance.m_hintFill.Hide();
        }
    }

    public float hintCooldown {
        get {
            return m_hintCooldown;
        }

        set {
            m_hintCooldown = value;
        }
    }

    public Button helpButton {
        get { return m_helpButton; }
    }

    public Button buttonDiary {
        get { return m_buttonDiary; }
    }

    /// <summary>
    /// Passing zero refreshes the button from the current cooldown without draining it.
    /// </summary>
    public void HideHint() {
        m_hintCircle.Hide();
        UpdateHintFill(0);
    }

    /// <summary>
    /// Fades the circle out, then hides it 0.75 s later through a call to Invoke by name.
    /// </summary>
    public void HideHintDynamically() {
        m_hintCircle.FadeOut();
        Invoke("HideHint", 0.75f);
    }

    public void HideHintIfNeeded() {
        if (m_hintCircle.visible) {
            HideHintDynamically();
        }
    }

    private void OnMenuButton(MouseResponder btn) {
        if ((GenericPanel<InventoryPanel>.instance != null) && (GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true))) {
            return;
        }

        IngameMenuScreen.DoShow();
    }

    /// <summary>
    /// Opens the journal screen unless the click was spent dropping a held tool. It also clears the
    /// glow and its GameState key so ValidateStartState does not bring the glow back.
    /// </summary>
    private void OnDiaryClick(MouseResponder diaryButton) {
        if ((GenericPanel<InventoryPanel>.instance != null) && (GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true))) {
            return;
        }

        m_diaryGlow.StopAndHide();
        GameState.Remove("diary_record_glow");
        m_diaryOpening = true;
        if (!m_diaryOpen) {
        }
        if (m_diaryOpening) {
            m_diaryOpening = false;
        }
        App.LoadScreen("journal");
        // A Timer component added to this object resets m_diaryOpen after 3 s.
        gameObject.AddComponent<Timer>().Init(3, delegate(Timer a) {
            m_diaryOpen = false;
        });
    }

    /// <summary>
    /// Runs for both JournalAddPage and JournalAddGoal. It sorts the journal pages, starts the glow
    /// and stores it in GameState so it survives reloads, and records whether the entry was a story
    /// page. The sound plays only once Diary_found is set.
    /// </summary>
    private void OnDiaryRecord(Notification notify, bool isDiaryPage = true) {
        Profiles.current.journal.SortPages();
        m_diaryGlow.ShowAndPlay();
        GameState.Set("diary_page_added_is_story", isDiaryPage);
        GameState.Set("diary_record_glow", true);
        if (GameState.Has("Diary_found")) {
            AudioSystem.PlaySound("common/book_active", false);
        }
        
    }
    
    public static void HideDiaryParticles() {
        if (s_instance != null) {
        }

    }

    /// <summary>
    /// Only a Scene on top of the stack gets transition cues, and dropping a held tool ends the
    /// click first.
    /// </summary>
    private void OnTransitionButtonClick(MouseResponder m) {
        if ((GenericPanel<InventoryPanel>.instance != null) && (GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true))) {
            return;
        }

        Screen s = App.screenStack.Top();
        if (s is Scene) {
            Scene x = s as Scene;
            ActivateTransition(x);
        }
    }
    
    /// <summary>
    /// Disables the help button for 2.5 s to block repeated clicks, then shows a navigation cursor
    /// on each portal that takes the mouse and has a cursor set. Portals whose x lies outside
    /// 0..ScreenWidth are collected in transitions; on-screen ones are skipped by the continue.
    /// </summary>
    private void ActivateTransition(Scene currentScene) {
        helpButton.enabled = false;
        AddTimer(2.5f, delegate(Timer t) {
            helpButton.enabled = true;
        });

        List<ActiveZone> transitions = new List<ActiveZone>();
        // Uses the type's implicit bool test, which skips the loop when there is no scene.
        if (currentScene) {
            foreach (var kv in currentScene.portals) {
                if (!kv.Value.ignoreMouse && kv.Value.cursor != CursorType.None) {
                    TouchScreenHint.minLowBound = 230; //portal bottom edge
                    TouchScreenHint.ShowNavigationCursor(kv.Value);
                    if (!(kv.Value.transform.position.x < 0) && !(kv.Value.transform.position.x > App.ScreenWidth)) {
                        continue;
                    }
                    transitions.Add(kv.Value);
                }
            }
        }
    }

    /// <summary>
    /// Shows text in the tip banner. Words wrap to the view width minus 50, the text fades from
    /// half to full alpha over 0.25 s, and in collector's edition the strategy guide button moves
    /// to (255, 1250, 572).
    /// </summary>
    public static void ShowTip(string tip)
    {
        if (s_instance != null) {
            s_instance.m_tipText.text = tip;
            s_instance.m_tipText.AlignWords(UI.viewSize.x - TIP_BORDER_SIZE);
            // Кажется, потрачено слишком много кода и времени на такую проблему :|
            if ( App.COLLECTORS_EDITION ) s_instance.buttonStrategyGuide.gameObject.AddComponent<LocalPositionChanger>( ).Change( new Vector3( 255, 1250, 572 ), 0, 0.25f, ChangeType.StartToEnd );

            // fade in
            Color tempColor = s_instance.m_tipText.renderer.material.color;
            tempColor.a = 1f;

            Color tempColor2 = tempColor;
            tempColor2.a = .5f;
            s_instance.m_tipText.gameObject.AddComponent<ColorChanger>().Change(tempColor2, tempColor, 0f, .25f, ChangeType.StartToEnd);                 
            
            // The banner slides to y ScreenHeight - 35 only when no hide timer exists.
            // m_hintShowed turns on when the slide ends, which arms the click-to-close check in
            // DoUpdate.
            if (s_instance.m_hideTipTimer == null) {
                s_instance.m_tipBg.gameObject.AddComponent<LocalPositionChanger>().Change(
                    new Vector3(App.ScreenWidth / 2, App.ScreenHeight - 35, -100), 0, 0.25f, ChangeType.StartToEnd)
                    .onFinish += () => m_hintShowed = true;
            }
            else {

            }
        }
    }
    
    /// <summary>
    /// Changes when the pending hide timer fires; ignored when there is no instance or no timer.
    /// </summary>
    public static void SetHintShownTime(float time) {
        if ( s_instance && s_instance.m_hideTipTimer != null)
            s_instance.m_hideTipTimer.timeToFire = time;
    }
    
    /// <summary>
    /// Closes the tip and destroys the hide timer if one exists.
    /// </summary>
    public static void HideTip() {
        if (s_instance != null) {
            HideTip(s_instance.m_hideTipTimer != null);            
        }
    }
    
    /// <summary>
    /// Slides the banner out to y ScreenHeight + 46 and puts the strategy guide button back at
    /// (155, 910, 572). The timer is destroyed only when destroyTimer is true, and the Timer
    /// overload passes false. The field is cleared in every case.
    /// </summary>
    private static void HideTip(bool destroyTimer) {
        m_hintShowed = false;

        s_instance.m_tipBg.gameObject.AddComponent<LocalPositionChanger>().Change(
            new Vector3(App.ScreenWidth / 2, App.ScreenHeight + 46, -100), 0, 0.25f, ChangeType.StartToEnd);

        s_instance.buttonStrategyGuide.gameObject.AddComponent<LocalPositionChanger>().Change( new Vector3( 155, 910, 572 ), 0, 0.25f, ChangeType.StartToEnd );

        if (destroyTimer && s_instance.m_hideTipTimer != null ) {
            Destroy (s_instance.m_hideTipTimer);
        }
        s_instance.m_hideTipTimer = null;
    }

    /// <summary>
    /// Click-handler signature for the tip background.
    /// </summary>
    private static void HideTip(MouseResponder trigger) {
        HideTip(true);
    }

    private static void HideTip(Timer timer) {
        HideTip(false);
    }

    /// <summary>
    /// Hides the panel at once. It moves the panel to (-2000, -2000), disables the component, and
    /// closes the inventory and hidden-object panels while remembering which were open. It also
    /// makes the diary, guide and menu buttons ignore the mouse. Returns false when there is no
    /// instance or the panel is already hidden.
    /// </summary>
    public static bool Hide() {
        if (s_instance != null && s_instance.m_visible) {
            s_instance.enabled = false;
            s_instance.m_visible = false;
            Vector3 position = s_instance.transform.localPosition;
            position.y = -2000;
            position.x = -2000;
            s_instance.transform.localPosition = position;
            m_inventoryWasVisible = GenericPanel<InventoryPanel>.visible;
            if (m_inventoryWasVisible) {
                GenericPanel<InventoryPanel>.Hide();
            }

            m_hoPanelWasVisible = GenericPanel<HiddenObjectPanel>.visible;
            if (m_hoPanelWasVisible) {
                GenericPanel<HiddenObjectPanel>.Hide();
            }
            s_instance.buttonDiary.ignoreMouse = true;
            s_instance.buttonStrategyGuide.ignoreMouse = true;
            s_instance.menuButton.ignoreMouse = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reverses Hide: moves the panel back to (0, 0), enables the component, reopens the remembered
    /// panels and makes the buttons clickable again. Returns false when there is no instance or the
    /// panel is already visible.
    /// </summary>
    public static bool Show() {
        if (s_instance != null && !s_instance.m_visible) {
            s_instance.enabled = true;
            s_instance.m_visible = true;
            Vector3 position = s_instance.transform.localPosition;
            position.x = 0;
            position.y = 0;
            s_instance.transform.localPosition = position;
            if (m_inventoryWasVisible) {
                GenericPanel<InventoryPanel>.Show();
            }

            if (m_hoPanelWasVisible) {
                GenericPanel<HiddenObjectPanel>.Show();
            }
            s_instance.buttonDiary.ignoreMouse = false;
            s_instance.buttonStrategyGuide.ignoreMouse = false;
            s_instance.menuButton.ignoreMouse = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Animated hide: slides the left and right halves out over 0.25 s and moves the movie fade
    /// bars out, without moving the whole panel; the component stays enabled.
    /// </summary>
    public static bool HideDynamically() {
        if (s_instance != null && s_instance.m_visible) {
            AudioSystem.PlaySound("common/hide_inventory_panel", false);
            s_instance.m_panelLeft.AddComponent<LocalPositionChanger>().Change(new Vector3(-150, 115, -100), 0, 0.25f, ChangeType.StartToEnd);
            s_instance.m_panelRight.AddComponent<LocalPositionChanger>().Change(new Vector3(2200, 0, -100), 0, 0.25f, ChangeType.StartToEnd);
            m_inventoryWasVisible = GenericPanel<InventoryPanel>.visible;
            if (m_inventoryWasVisible) {
                GenericPanel<InventoryPanel>.Hide();
            }
            m_hoPanelWasVisible = GenericPanel<HiddenObjectPanel>.visible;
            if (m_hoPanelWasVisible) {
                GenericPanel<HiddenObjectPanel>.Hide();
            }

            s_instance.m_visible = false;

            MovieFadeOut();

            s_instance.buttonDiary.ignoreMouse = true;
            s_instance.buttonStrategyGuide.ignoreMouse = true;
            s_instance.menuButton.ignoreMouse = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Animated show: the root returns to (0, 0) and the two halves slide to positions worked out
    /// from the screen and view widths. Example: with ScreenWidth 1920 and a view width of 1920,
    /// left x = 0 + 960 = 960 and right x = 1920 - 148 = 1772.
    /// </summary>
    public static bool ShowDynamically() {
        if (s_instance != null && !s_instance.m_visible) {
            Vector3 position = s_instance.transform.localPosition;
            position.x = 0;
            position.y = 0;
            s_instance.transform.localPosition = position;

            float offsetLeft = (App.ScreenWidth / 2 - UI.viewSize.x / 2) - LEFT_PANEL_X_OFFSET;
            float offsetRight = (App.ScreenWidth / 2 + UI.viewSize.x / 2) - RIGHT_PANEL_X_OFFSET;
            s_instance.m_panelLeft.AddComponent<LocalPositionChanger>().Change(new Vector3(offsetLeft, 540, -672), 0, 0.25f, ChangeType.StartToEnd);
            s_instance.m_panelRight.AddComponent<LocalPositionChanger>().Change(new Vector3(offsetRight, 37.19f, -672), 0, 0.25f, ChangeType.StartToEnd);
            
            if (m_inventoryWasVisible) {
                GenericPanel<InventoryPanel>.Show();
            }

            if (m_hoPanelWasVisible) {
                GenericPanel<HiddenObjectPanel>.Show();
            }
            s_instance.enabled = true;
            s_instance.m_visible = true;

            
            s_instance.buttonDiary.ignoreMouse = false;
            s_instance.buttonStrategyGuide.ignoreMouse = false;
            s_instance.menuButton.ignoreMouse = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Slides the top and bottom fade bars to y 1035 and y 48.
    /// </summary>
    public static void MovieFadeIn() {
        if (s_instance != null) {            
            s_instance.m_topFade.gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(App.ScreenWidth / 2, 1035, -100), 0, 0.25f, ChangeType.StartToEnd);
            s_instance.m_bottomFade.gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(App.ScreenWidth / 2, 48, -100), 0, 0.25f, ChangeType.StartToEnd);
        }
    }

    /// <summary>
    /// Moves the bars to y 1131 and y -52, which is 96 and 100 beyond their MovieFadeIn positions.
    /// </summary>
    public static void MovieFadeOut() {        
        if (s_instance != null) {
            s_instance.m_topFade.gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(App.ScreenWidth / 2, 1035+96, -100), 0, 0.25f, ChangeType.StartToEnd);
            s_instance.m_bottomFade.gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(App.ScreenWidth / 2, 48-100, -100), 0, 0.25f, ChangeType.StartToEnd);
        }
    }

    /// <summary>
    /// Draws an editor outline of the screen rectangle from (0, 0) to (ScreenWidth, ScreenHeight).
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(Vector2.zero, new Vector3(App.ScreenWidth, 0));
        Gizmos.DrawLine(new Vector3(App.ScreenWidth, 0), new Vector3(App.ScreenWidth, App.ScreenHeight));
        Gizmos.DrawLine(new Vector3(App.ScreenWidth, App.ScreenHeight), new Vector3(0, App.ScreenHeight));
        Gizmos.DrawLine(new Vector3(0, App.ScreenHeight), Vector2.zero);
    }

    /// <summary>
    /// Losing application focus freezes the panel and its children; getting focus back unfreezes
    /// them.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
        if (!focus) {
            Freeze();
        } else {
            UnFreeze();
        }
    }

    public override void OnFreeze() {
        base.OnFreeze();
        // Passes the freeze to every MonoBehaviourEx under this object.
        MonoBehaviourEx[] components = GetComponentsInChildren<MonoBehaviourEx>();
        foreach (var component in components) {
            component.Freeze();
        }
    }

    public override void OnUnFreeze() {
        base.OnUnFreeze();
        MonoBehaviourEx[] components = GetComponentsInChildren<MonoBehaviourEx>();
        foreach (var component in components) {
            component.UnFreeze();
        }
    }
    
    /// <summary>
    /// Acts on the instance directly, so it must run after Awake.
    /// </summary>
    public static void SGButtonHide() {
        s_instance.buttonStrategyGuide.Hide();
    }
    
    /// <summary>
    /// Shows the guide button only in collector's edition.
    /// </summary>
    public static void SGButtonShow() {
        if (App.COLLECTORS_EDITION)
            s_instance.buttonStrategyGuide.Show();
    }
    
    /// <summary>
    /// The as cast returns null when the button is not a TextButton.
    /// </summary>
    public static TextButton SGButton {
        get { return s_instance.buttonStrategyGuide as TextButton; }
    }

    public Button buttonStrategyGuide {
        get { return m_buttonStrategyGuide; }
    }
}
