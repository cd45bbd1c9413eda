using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Scene : Screen {
	[SerializeField]
	protected Camera m_camera = null;
    protected Sprite cpu = null;
    private const string ROBOT_PORTAL_KEY = "robot_portal";
    protected bool    m_scrolled = false;
    protected ActiveZone m_zoneScrolledLeft;
    protected ActiveZone m_zoneScrolledRight;
    private   bool	m_scrolledLeftEnd = false;
    private   bool	m_scrolledRightEnd= false;
    protected float	m_scrollLeftDistance = 0f;
    protected float	m_scrollRightDistance= 0f;
	private const float SCROLL_INERTIA_ACCELERATION = 1.5f;
	private const float SCROLL_INERTIA_FRICTION = 0.1f;
    private float	m_scrollRate = 0.3f;
	protected const float ZONE_SCROLLED_WIDTH = 100;
    private const float SCROLL_SPEED = 120;
	private Vector2 m_hintPos;
	private float m_sceneSeek;
    protected Sprite    m_layerIndicatorLeft = null;
    protected Sprite    m_layerIndicatorRight = null;
    public static Scene CurrentScene = null;
    protected bool    m_complete = false;
    protected string    m_returnLocationID	= String.Empty;
    protected string m_lastHintedName = String.Empty;
    public static  bool m_dontDropTool = false;
    protected ColorPlane m_fade = null;
	[SerializeField]
    private  List<GameObject> m_objectsForDestroy = null;
	public Action onToolFoundScreenFinish { get; set; }
    private Task	m_globalTask = null;
    private Dictionary<string, ActiveZone> m_portals = new Dictionary<string, ActiveZone>();
    private bool m_is_zoom_open = false;
	private int m_scrollDirection = 0;
	private float m_inertiaScrollDistance = 0;
	private bool m_inertiaSetuped = false;
    public class PostCard {
        public GameElement card;
        public Action onFinish;

        public void Close() {
        }


        public void Close(MouseResponder mrsp) {
            Close();
        }
    }

    PostCard m_currentPostCard;

    private void OnAwakeEx() {
        onBecameTop += delegate {
            IngamePanel.instance.ShowReturnButtonIfNeeded(this);
            RobotAssistant.ShowBackLightIfNeeded(this);
        };
    }

    /// <summary>
    /// This is static, so the wrong-tool tip sequence is shared and keeps advancing across all
    /// scenes.
    /// </summary>
    private static ShowTipInfo m_wrongTipInfo =
        new ShowTipInfo(new string[] { "wrong_tool_1", "wrong_tool_2", "wrong_tool_3" });

    private void OnStart() {
        if (GenericPanel<InventoryPanel>.instance != null) {
            if (GenericPanel<InventoryPanel>.instance.activeTool != null) {
                App.OverrideCursor(Cursor.Type.Hand);
            }

            GenericPanel<InventoryPanel>.instance.ResetToolsFlyingState();
        }
        IngamePanel.HideTip();
        IngamePanel.ShowDynamically();
        m_sceneSeek = x;

        if (IngamePanel.instance != null) {
            IngamePanel.instance.HideHintIfNeeded();
            m_hintPos = IngamePanel.instance.hintCircle.globalPos;
            IngamePanel.instance.showHint += HintScrollSeek;
            AddTimer(0.7f, delegate(Timer timer) {
                IngamePanel.instance.ShowReturnButtonIfNeeded(this);
                });
            RobotAssistant.SetState(RobotAssistant.State.Deactive);
            IngamePanel.instance.HideRobotAssistant();
            IngamePanel.instance.ShowRobotAssistant();
        }
        // The field starts true and is false from here on. After Start, ToolFoundScreen callbacks
        // therefore leave the tool flying and skip the inventory reload.
        m_isNeedToReloadInventoryOnToolBeginFly = false;
        if (!RobotAssistant.interactive) {
            RobotAssistant.ShowBackLightIfNeeded(this);
        }
    }

    public Scene GetParentScene() {
        // Returns the first QuestScene from FindObjectsOfType, whose order Unity does not define,
        // or null when there is none.
        UnityEngine.Object[] arr = UnityEngine.Object.FindObjectsOfType(typeof(QuestScene));
        return arr.Length > 0 ? (arr[0] as Scene) : null;
    }

    private void HintScrollSeek(object sender, EventArgs e) {
        m_hintPos = IngamePanel.instance.hintCircle.globalPos;
        m_sceneSeek = x;
    }

    private void OnLeaveEx() {
        if (IngamePanel.instance != null) {
            // OnStart subscribes with +=, so this removal keeps a re-entered scene from stacking
            // handlers.
            IngamePanel.instance.showHint -= HintScrollSeek;
        }

        if (m_scrolled) {
            if (m_zoneScrolledLeft != null) {
                UnityEngine.Object.DestroyImmediate(m_zoneScrolledLeft.gameObject);
            }

            if (m_zoneScrolledRight != null) {
                UnityEngine.Object.DestroyImmediate(m_zoneScrolledRight.gameObject);
            }
        }

        if (this is QuestScene && IngamePanel.instance != null) {
            App.instance.StopAllCoroutines();
        }
    }

    protected void ScrollTo(float posX, Action onFinish = null) {
        ScrollTo(posX, 1f, onFinish);
    }
    protected void ScrollTo(float posX, float duration, Action onFinish = null) {
        var from = x;
        var scrollFloat = Actions.FloatAction.Create("x", this, duration, from, posX);
        var endScroll = Actions.Sequence.Create(scrollFloat, Actions.CallFunc.Create(delegate {
            if (onFinish != null) {
                onFinish();
            }
        }));

        RunAction(endScroll);
    }

    private void SetupInertia() {
        // Inertia speed is seeded from the last hover rate and equals 1.5 times the hover speed at
        // release. A release at rate 0.3 gives 120 × 3.33 × 1.5 = 600 units/s. A release at rate 1
        // gives 180.
        m_inertiaScrollDistance = SCROLL_SPEED * (1 / m_scrollRate) * SCROLL_INERTIA_ACCELERATION;
        m_inertiaSetuped = true;
    }

    private void InertiaScroll(float dt) {

        if (m_scrollDirection != 0) {
            // Friction removes 10% on each call, not per second, so the glide length depends on
            // frame rate. For example, 600 becomes 540 on the first frame and about 209 after ten.
            // Only an end action clears m_scrollDirection; otherwise the speed just decays toward
            // zero.
            m_inertiaScrollDistance -= (m_inertiaScrollDistance * SCROLL_INERTIA_FRICTION);
            float inertiaDistance = m_inertiaScrollDistance * dt;
            // A positive direction means the last hovered zone was the right one, which moves x
            // toward -m_scrollRightDistance.
            if (m_scrollDirection > 0) {
                inertiaDistance = -inertiaDistance;

                if (x + inertiaDistance < -m_scrollRightDistance) {
                    ScrollRightEndAction();
                    inertiaDistance = 0;
                }
            } else if (m_scrollDirection < 0) {
                if (x + inertiaDistance > m_scrollLeftDistance) {
                    ScrollLeftEndAction();
                    inertiaDistance = 0;
                }
            }

            x += inertiaDistance;
        }
	}

    private void ScrollSceneLeft(float dt) {
        m_scrollDirection = -1;
        m_inertiaSetuped = false;
        m_scrolledLeftEnd = false;

        // Hover speed is SCROLL_SPEED divided by how far x already is toward m_scrollLeftDistance,
        // with that fraction floored at 0.3. Scrolling is therefore fastest away from the edge and
        // slowest at it. With a left distance of 200: x = 100 gives rate 0.5, or 240 units/s. x =
        // 20, or any negative x, gives 0.3, or 400 units/s. x = 200 gives rate 1, or 120 units/s.
        float rate = x / m_scrollLeftDistance;
        rate = rate > 0.3f ? rate : 0.3f;
        m_scrollRate = rate;

        float scrollD = x + (dt * SCROLL_SPEED * (1 / rate));

        if (scrollD > m_scrollLeftDistance) {
            ScrollLeftEndAction();
        } else {
            x = scrollD;
        }

        // Scrolling left leaves the right edge, so the zone that ScrollRightEndAction hid is shown
        // again.
        if (m_scrolledRightEnd) {
            m_zoneScrolledRight.Show();
        }
    }

    private void ScrollSceneRight(float dt) {
        m_scrollDirection = 1;
        m_inertiaSetuped = false;
        m_scrolledRightEnd = false;

        // This mirrors the left case. x is negative on this side, so dividing by
        // -m_scrollRightDistance gives a positive fraction. With a right distance of 300, x = -150
        // gives rate 0.5 (240 units/s) and x = -300 gives 1 (120 units/s).
        float rate = x / -m_scrollRightDistance;
        rate = rate > 0.3f ? rate : 0.3f;
        m_scrollRate = rate;

        float scrollD = x - (dt * SCROLL_SPEED * (1 / rate));

        if (scrollD < -m_scrollRightDistance) {
            ScrollRightEndAction();
        } else {
            x = scrollD;
        }

        if (m_scrolledLeftEnd) {
            m_zoneScrolledLeft.Show();
        }
    }

    protected virtual void ScrollLeftEndAction() {
        // This clamps x exactly to the edge and hides that edge's hover zone so the cursor stops
        // scrolling there. Clearing the direction also stops any inertia. The opposite scroll
        // shows the zone again, through m_scrolledLeftEnd.
        x = m_scrollLeftDistance;
        m_zoneScrolledLeft.Hide();
        m_scrolledLeftEnd = true;
        m_scrollDirection = 0;
    }

    protected virtual void ScrollRightEndAction() {
        x = -m_scrollRightDistance;
        m_zoneScrolledRight.Hide();
        m_scrolledRightEnd = true;
        m_scrollDirection = 0;
    }

    private void ScrollHint() {
        IngamePanel panel = IngamePanel.instance;
        if (panel != null && panel.hintCircle != null) {
            // The hint circle moves with the scene, by how far x has changed since m_hintPos and
            // m_sceneSeek were captured together. For a hint at 500 captured at x = 0, with the
            // scene now at x = -100, the circle's x is 500 - (0 - (-100)) = 400.
            panel.hintCircle.x = m_hintPos.x - (m_sceneSeek - x);
        }
    }

    private void ScrollSceneIfNeeded(float dt) {
        if (m_scrolled) {
            if (m_zoneScrolledLeft.mouseOver) {
                ScrollSceneLeft(dt);
            } else if (m_zoneScrolledRight.mouseOver) {
                ScrollSceneRight(dt);
            } else {
                // Inertia is seeded once per release. ScrollSceneLeft and ScrollSceneRight clear
                // m_inertiaSetuped on every hovered frame, so the first frame without hover seeds
                // from the last m_scrollRate.
                if (!m_inertiaSetuped) {
                    SetupInertia();
                }
				InertiaScroll(dt);
            }

            ScrollHint();
        }
    }

    private void DoShowTip(string tipID) {
        AudioSystem.PlaySound("common/show_tip", false);
        IngamePanel.ShowTip(Localization.GetString(tipID, "tips"));
    }

    private void DoAddAttractionStar(GameElement obj) {
        // An element gets at most one sparkle, stored under "sparkle" in userInfo. Null elements
        // and Expert mode get none.
        if (obj == null || obj.userInfo.ContainsKey("sparkle") || Profiles.current.options.gameType == GameType.Expert) {
            return;
        }
        
        GameObject sparkle = new GameObject("sparcle_" + obj.name);
        Sprite starBack    = sparkle.AddComponent<Sprite>();
        starBack.Init(Shader.Find("vexillum/Sprites/Normal"), WebPTexturesCache.GetTextureEx("particles/textures/particles4"));
        Vector2 oldHotSpot = starBack.hotSpot;
        Vector2 newHotSpot = new Vector2(starBack.width / 2, starBack.height / 2);
        starBack.hotSpot   = newHotSpot;

        starBack.transform.position += starBack.transform.TransformPoint(starBack.hotSpot)
            - starBack.transform.TransformPoint(oldHotSpot);
        starBack.Resize();
        Sparkle sp = sparkle.AddComponent<Sparkle>();
        sparkle.transform.parent = obj.transform;
        // The world position is copied after parenting, so the sparkle sits on the element's
        // origin.
        sparkle.transform.position = obj.transform.position;
        
        obj.userInfo.Add("sparkle", sparkle);
        // This subscription keeps the sparkle's active state equal to the element's visibility;
        // the check below covers an element that is already hidden.
        obj.onToggleVisible += ToggleSparkleVisible;

        if (!obj.visible) {
            sparkle.SetActive(false);
        }
        CorrectSparkle(sp);
    }

    /// <summary>
    /// The default only pulls local z to -1 relative to the element; scenes can override the
    /// placement.
    /// </summary>
    public virtual void CorrectSparkle(Sparkle sp) {
        Vector3 sparklePos = sp.transform.localPosition;
        sparklePos.z = -1;
        sp.transform.localPosition = sparklePos;
    }

    protected void ToggleSparkleVisible(GameElement element) {
        if (element != null && element.userInfo.ContainsKey("sparkle")) {
            GameObject sparkle = element.userInfo["sparkle"] as GameObject;
            sparkle.SetActive(element.visible);
        }
    }

    protected void HideSparkle(GameElement element) {
        if (element != null && element.userInfo.ContainsKey("sparkle")) {
            GameObject sparkle = element.userInfo["sparkle"] as GameObject;
            sparkle.SetActive(false);
        }
    }

    protected void ShowSparkle(GameElement element) {
        if (element != null && element.userInfo.ContainsKey("sparkle")) {
            GameObject sparkle = element.userInfo["sparkle"] as GameObject;
            sparkle.SetActive(true);
        }
    }

    protected void SetSparkleDelay(GameElement element, float delay) {
        if (element != null && element.userInfo.ContainsKey("sparkle")) {
            GameObject sparkle = element.userInfo["sparkle"] as GameObject;
            sparkle.GetComponent<Sparkle>().pause = delay;
        }
    }

    private void OnWrongToolEx(ApplyToolTask task) {
        ShowTip(m_wrongTipInfo.GetNext());
        AudioSystem.PlaySound("common/wrong_tool_apply", false);
    }

    private void OnUpdate(float timeDelta) {

        if (Input.GetKeyDown(KeyCode.Escape)) {
            // Escape opens the menu only when this scene is on top of the screen stack.
            if ((m_screenStack != null) && (m_screenStack.Top() == this)) {
                IngameMenuScreen.DoShow();
                if (GenericPanel<InventoryPanel>.instance != null) {
                    GenericPanel<InventoryPanel>.instance.DropActiveTool(true, false);
                }
            }
        }

        ScrollSceneIfNeeded(timeDelta);
    }

    protected void DragItem(GameElement item, Func<Vector2, bool> onDragFinish, Action<Vector2> onDragAbort = null) {
        // Only a rejected drop shows the sparkle again; onDragAbort is passed through unchanged.
        HideSparkle(item);
        App.DragItem(item,
                     delegate(Vector2 mp) {
                         bool result = onDragFinish(mp);
                         if (!result) {
                             ShowSparkle(item);
                         }
                         return result;
                     },
                     onDragAbort);
    }

    protected CharacterDialog CreateDialog(params object[] dialogData) {
        CharacterDialog dialog = CharacterDialog.Create(this, dialogData);

        List<DialogFrame> frames = dialog.frames;
        foreach (DialogFrame frame in frames) {
            // Each frame's voice is looked up as "dialogs/" plus its tag.
            frame.voice = audioHost.GetVoiceItem("dialogs/" + frame.tag);
        }

        return dialog;
    }

    protected CharacterDialog ShowDialog(Action onFinish, params object[] dialogData) {
        CharacterDialog dialog = CreateDialog(dialogData);

        dialog.onFinish += onFinish;

        dialog.Play();
        return dialog;
    }

    protected virtual void ShowPostCard(GameElement postcard, Action onFinish = null) {
        m_currentPostCard = new PostCard();
        m_currentPostCard.card = postcard;
        m_currentPostCard.onFinish = onFinish;
        PlaySound("common/open_note", false);
        postcard.FadeIn();
        postcard.gameObject.layer = 0; 
        postcard.Show();
        // Only a click closes the card: press and release handlers are cleared, and the dim plane
        // behind also closes it.
        postcard.onMouseClick = ClosePostCard;
        postcard.cursor = Cursor.Type.HandAnimated;
        postcard.onMouseDown = null;
        postcard.onMouseUp = null;
        m_fade.FadeIn(0.5f);
        m_fade.Show();
        m_fade.ignoreMouse = false;
        m_fade.onMouseClick = ClosePostCard;
    }

    public void ClosePostCard(MouseResponder mrsp = null) {
        if (m_currentPostCard != null) {

            // The mouse is turned off first, so nothing can call this again while the card and
            // plane fade out.
            m_fade.ignoreMouse = true;
            m_currentPostCard.card.ignoreMouse = true;
            m_currentPostCard.card.FadeOutAndHide();

            m_fade.FadeOutAndHide();

            if (m_currentPostCard.onFinish != null) {
                m_currentPostCard.onFinish();
            }

            m_currentPostCard = null;
        }
    }

    public AnimatedTriggerTask AddRobotTriggerTask(MouseResponder trigger,
                                                   Action<Task> callback = null,
                                                   CompositionSequence animationForward = null,
                                                   CompositionSequence animationBack = null,
                                                   Action onClick = null,
                                                   Action onReturned = null,
                                                   Vector2? scrollPosition = null) {
        // The explicit cast requires trigger to be null or a GameElement; any other MouseResponder
        // throws here, before the null check.
        RobotTaskData taskData = new RobotTaskData() {
            animationForward = animationForward,
            animationReturn = animationBack,
            onClick = onClick,
            onReturned = onReturned,
            trigger = (GameElement)trigger
        };

        if (trigger != null) {
            AnimatedTriggerTask task = new AnimatedTriggerTask(name + trigger.name + "_trg", trigger);

            task.onComplete += delegate(Task t) {
                GameState.Remove(trigger.name + "_trigger_active");
                RecalcTriggersFlag(true);
            };

            if (callback != null) {
                task.onComplete += callback;
            }

            m_globalTask.AddSubtask(task);

            if (!task.complete) {
                AddAttractionStar(trigger as GameElement);
                List<Task> taskList = null;
                if (m_activeTasks.ContainsKey(trigger.name)) {
                    taskList = m_activeTasks[trigger.name];
                } else {
                    taskList = new List<Task>();
                    m_activeTasks.Add(trigger.name, taskList);
                }

                taskList.Add(task);
            }

            // Robot tasks run only while the robot is at its start position and is Active,
            // Activation or interactive.
            task.condition = delegate() {
                return RobotAssistant.inStartPosition && (RobotAssistant.state == RobotAssistant.State.Active ||
                        RobotAssistant.state == RobotAssistant.State.Activation || RobotAssistant.interactive);
            };

            // Without both animations, the robot is instead moved by a 2 s MoveTo to the trigger
            // and back.
            if (animationForward != null && animationBack != null) {

                task.startCoroutine = PrefixCoroutine(taskData);
                task.endCoroutine = EndCoroutine(taskData);
            } else {
                task.startCoroutine = PrefixCoroutineTEMP(taskData);
                task.endCoroutine = EndCoroutineTEMP(taskData);
            }

            return task;
        }


        return null;
    }

    public AnimatedApplyToolTask AddRobotApplyToolTask(string toolName, GameElement trigger,
                                                       CompositionSequence animationForward,
                                                       CompositionSequence animationBack,
                                                       Action<Task> onComplete,
                                                       Action onClick,
                                                       Action onReturned,
                                                       Vector2? scrollPosition = null, bool multiuse = false) {
        if (trigger != null) {

            RobotTaskData taskData = new RobotTaskData() {
                animationForward = animationForward,
                animationReturn = animationBack,
                onClick = onClick,
                onReturned = onReturned,
                trigger = trigger
            };

            trigger.cursor = Cursor.Type.Zoom;

            AnimatedApplyToolTask task = new AnimatedApplyToolTask(name, toolName, trigger, multiuse);

            if (onComplete != null) {
                task.onComplete += onComplete;
            }

            m_globalTask.AddSubtask(task);

            if (!task.complete) {
                List<Task> taskList = null;

                if (m_activeTasks.ContainsKey(trigger.name)) {
                    taskList = m_activeTasks[trigger.name];
                } else {
                    taskList = new List<Task>();
                    m_activeTasks.Add(trigger.name, taskList);
                }
                taskList.Add(task);
                AddAttractionStar(trigger);
            }

            task.condition = delegate() {
                return RobotAssistant.inStartPosition && (RobotAssistant.state == RobotAssistant.State.Active ||
                        RobotAssistant.state == RobotAssistant.State.Activation || RobotAssistant.interactive);
            };

            task.startCoroutine = PrefixCoroutine(taskData);
            task.endCoroutine = EndCoroutine(taskData);
            return task;
        }
        return null;

    }

    protected AnimatedFindToolTask AddRobotFindToolTask(string toolName, GameObject refObject, GameElement trigger,
                                                        CompositionSequence animationForward,
                                                        CompositionSequence animationBack,
                                                        Action<Task> onComplete,
                                                        Action onClick,
                                                        Action onReturned,
                                                        Vector2? scrollPosition = null) {


        RobotTaskData taskData = new RobotTaskData() {
            animationForward = animationForward,
            animationReturn = animationBack,
            onClick = onClick,
            trigger = trigger,
            onReturned = onReturned
        };

        if (trigger == null) {
            if (refObject == null) {
                return null;
            }
            trigger = refObject.GetComponent<GameElement>();
            if (trigger == null) {
                return null;
            }
        }

        if (refObject == null) {
            refObject = trigger.gameObject;
        }
        taskData.trigger = trigger;
        trigger.cursor = Cursor.Type.HandAnimated;
        AnimatedFindToolTask task = new AnimatedFindToolTask(toolName, refObject, trigger);

        // Multicast handlers run in subscription order: the tool is granted first, then the flag
        // is reset, then the caller's onComplete runs.
        task.onComplete += OnAnimatedToolFound;

        task.onComplete += delegate(Task t) {
            GameState.Remove(trigger.name + "_trigger_active");
            RecalcFindToolsFlag(true);
        };

        if (onComplete != null) {
            task.onComplete += onComplete;
        }

        m_globalTask.AddSubtask(task);
        // Unlike the trigger and apply variants, this adds the star even when the task is already
        // complete.
        AddAttractionStar(trigger);
        if (!task.complete) {
            List<Task> taskList = null;
            if (m_activeTasks.ContainsKey(trigger.name)) {
                taskList = m_activeTasks[trigger.name];
            } else {
                taskList = new List<Task>();
                m_activeTasks.Add(trigger.name, taskList);
            }

            taskList.Add(task);
        }

        task.condition = delegate() {
            return RobotAssistant.inStartPosition && (RobotAssistant.state == RobotAssistant.State.Active ||
                    RobotAssistant.state == RobotAssistant.State.Activation || RobotAssistant.interactive);
        };


        if (animationForward != null && animationBack != null) {

            task.startCoroutine = PrefixCoroutine(taskData);
            task.endCoroutine = EndCoroutine(taskData);
        } else {
            task.startCoroutine = PrefixCoroutineTEMP(taskData);
            task.endCoroutine = EndCoroutineTEMP(taskData);
        }

        return task;
    }

    protected void CreateRobotZoomLink(ActiveZone portal, string levelID, CompositionSequence animationForward, CompositionSequence animationBack) {
        CreateZoomLink(portal, levelID);
        portal.userInfo.Add(ROBOT_PORTAL_KEY, ROBOT_PORTAL_KEY);
        // This assignment replaces the click handler rather than adding to it. The OpenZoom
        // handler that CreateZoomLink attached is dropped, so the zoom opens only when the forward
        // animation finishes. A click does nothing unless the robot is Active, Activation or
        // interactive.
        portal.onMouseClick = delegate(MouseResponder a) {
            if (RobotAssistant.state == RobotAssistant.State.Active ||
                RobotAssistant.state == RobotAssistant.State.Activation || RobotAssistant.interactive) {
                if (RobotAssistant.interactive) {
                    RobotAssistant.layerOnScene.Hide();
                }
                IngamePanel.instance.HideRobotAssistant();
                m_inputBlocker.Show();
                animationForward.ShowAndPlay();
                animationForward.onFinish = delegate(CompositionSequence finish) {
                    animationForward.Hide();
                    OpenZoom(levelID);
                    animationBack.ShowAndPlay();
                };

                animationBack.onFinish = delegate(CompositionSequence fsh) {
                    animationBack.Hide();
                    m_inputBlocker.Hide();
                    if (RobotAssistant.interactive) {
                        RobotAssistant.layerOnScene.Show();
                    }
                    RobotAssistant.Deactivate();
                };
            }
        };
    }

    protected void CreateRobotInteractivesLink(ActiveZone portal, string levelID, CompositionSequence animationFly, Cursor.Type? cursor = null, float actionPosition = float.MinValue) {
        CreateLevelLink(portal, levelID, cursor);
        portal.userInfo.Add(ROBOT_PORTAL_KEY, ROBOT_PORTAL_KEY);
        Action act = delegate() {
            App.OverrideCursor(Cursor.Type.None);
            IngamePanel.instance.HideRobotAssistant();
            RobotAssistant.Deactivate();
            // While this is false, every robot task condition in this class fails, since each one
            // requires RobotAssistant.inStartPosition.
            RobotAssistant.inStartPosition = false;
            m_inputBlocker.Show();
            animationFly.ShowAndPlay();

            animationFly.onFinish = delegate(CompositionSequence finish) {
                RobotAssistant.inStartPosition = true;
                m_inputBlocker.Hide();
                GoToLevel(portal);
                App.OverrideCursor(null);
            };
        };
        // This assignment drops the GoToLevel handler that CreateLevelLink attached. The level
        // loads from act only after the fly animation finishes.
        portal.onMouseClick = delegate(MouseResponder a) {
            if (RobotAssistant.state == RobotAssistant.State.Active ||
                RobotAssistant.state == RobotAssistant.State.Activation || RobotAssistant.interactive) {
                // The default float.MinValue means no pre-scroll. Any other value first scrolls
                // there over 1 s and runs act on arrival.
                if (actionPosition > float.MinValue) {
                    ScrollTo(actionPosition, delegate {
                        act();
                    });
                } else {
                    act();
                }
            }
        };
    }

    public virtual void OnAnimatedToolFound(Task task) {
        AnimatedFindToolTask aftt = task as AnimatedFindToolTask;

        // A task already complete only cleans up its trigger and reference; otherwise the tool is
        // also granted. Both branches destroy the reference, which OnToolFound does only in its
        // complete branch.
        if (aftt.complete) {

            if (aftt.trigger != null) {
                aftt.trigger.Hide();
            }

            if (aftt.reference != null) {
                GameObject.Destroy(aftt.reference);
                aftt.reference = null;
            }

        } else {
            if (aftt.reference != null) {
                GameObject.Destroy(aftt.reference);
                aftt.reference = null;
            }

            if (aftt.trigger != null) {
                aftt.trigger.Hide();
            }

            Tool newTool = null;

            if (!Tools.Have(aftt.toolName)) {
                newTool = Tools.Add(aftt.toolName);
            } else {
                newTool = Tools.Get(aftt.toolName);
            }

            // A multi-piece tool counts one piece per find and records the task tag; a
            // single-piece tool only gets ToolFoundScreen. With 3 pieces, successive finds move
            // piecesFound 0→1→2→3.
            if (newTool.pieces > 1) {
                newTool.piecesFound += 1;
                GameState.Set(aftt.tag, true);
            }

            ToolFoundScreen.Show(newTool, delegate (ToolFoundScreen scr) {
                OnToolFoundFinish(newTool);
                if (onToolFoundScreenFinish != null) {
                    onToolFoundScreenFinish();
                }
            });
        } 
	}
	protected float TimeToScroll() {
		// Returns seconds for PrefixCoroutine's scroll to the left edge. It takes half the margin
		// between screen and view width, plus the distance still to go, and scales it by 0.5 per
		// 480 units. Example: screen 1366, view 1024, left distance 200, x = -100 gives (171 +
		// 300) × 0.5 / 480 ≈ 0.49 s.
		return ((((App.ScreenWidth / 2) - (UI.viewSize.x / 2)) + (scrollLeftDistance - x)) * 0.5f) / 480f;
	}

    IEnumerator PrefixCoroutine(RobotTaskData m_taskData) {
        if (m_taskData.onClick != null) {
            m_taskData.onClick();
        }
        // Turning scrolling off destroys the hover zones and indicators through SetScrollActive,
        // so hovering cannot move the scene during the robot animation. EndCoroutine turns it back
        // on only when App.widescreen is false.
        scrolled = false;
        m_taskData.trigger.Hide();
        float timeToScroll = TimeToScroll();
        if (!RobotAssistant.interactive) {
            ScrollTo(scrollLeftDistance, timeToScroll, null);
            yield return new WaitForSeconds(timeToScroll);
        }

        if (!RobotAssistant.interactive) {
            IngamePanel.instance.HideRobotAssistant();
        } else {
            RobotAssistant.Hide();
        }
        m_taskData.animationForward.ShowAndPlay();
        // The wait ends 0.1 s before the animation finishes. SCROLL_INERTIA_FRICTION is used here
        // only for its value, so changing the friction constant also changes this timing.
        yield return new WaitForSeconds(m_taskData.animationForward.duration - SCROLL_INERTIA_FRICTION);

        if (m_taskData.animationForward == null || m_taskData.animationReturn == null) {
            yield break;
        }

        m_taskData.animationForward.StopAndHide();
        m_taskData.animationReturn.Rewind(false);
        m_taskData.animationReturn.Show();

        if (!RobotAssistant.interactive) {
            RobotAssistant.Deactivate();
        }
    }

    IEnumerator EndCoroutine(RobotTaskData m_taskData) {
        m_taskData.animationReturn.Play();

        // The same 0.1 s lead is taken from SCROLL_INERTIA_FRICTION.
        yield return new WaitForSeconds(m_taskData.animationReturn.duration - SCROLL_INERTIA_FRICTION);
        if (!App.widescreen) {
            scrolled = true;
        }
        if (m_taskData.onReturned != null) {
            m_taskData.onReturned();
        }

        if (m_taskData.animationReturn != null) {
            m_taskData.animationReturn.Hide();
        }

        if (!RobotAssistant.interactive) {
            IngamePanel.instance.ShowRobotAssistant();
            RobotAssistant.ShowBackLightIfNeeded(this);
        } else {
            RobotAssistant.Show();
        }
    }

    IEnumerator PrefixCoroutineTEMP(RobotTaskData m_taskData) {
        if (m_taskData.onClick != null) {
            m_taskData.onClick();
        }

        if (!RobotAssistant.interactive) {
            IngamePanel.instance.HideRobotAssistant();
            IngamePanel.instance.m_animationRobotActive.Show();
            RobotAssistant.positionOnScene = IngamePanel.instance.m_animationRobotActive.pos;
            IngamePanel.instance.m_animationRobotActive.RunAction(Actions.Sequence.Create(
                Actions.MoveTo.Create(2.0f, new Vector3(m_taskData.trigger.pos.x, m_taskData.trigger.pos.y, -3001))
            ));
        } else {
            RobotAssistant.layerOnScene.RunAction(Actions.Sequence.Create(
                Actions.MoveTo.Create(2.0f, new Vector3(m_taskData.trigger.pos.x, m_taskData.trigger.pos.y, -300))
            ));
        }

        yield return new WaitForSeconds(2.0f);

        if (!RobotAssistant.interactive) {
            RobotAssistant.Deactivate();
        }
    }

    IEnumerator EndCoroutineTEMP(RobotTaskData m_taskData) {
        if (!RobotAssistant.interactive) {
            IngamePanel.instance.m_animationRobotActive.RunAction(Actions.Sequence.Create(
                Actions.MoveTo.Create(2.0f, new Vector3(RobotAssistant.positionOnScene.Value.x, RobotAssistant.positionOnScene.Value.y, -3001))
                ));
        } else {
            RobotAssistant.layerOnScene.RunAction(Actions.Sequence.Create(
                Actions.MoveTo.Create(2.0f, new Vector3(RobotAssistant.positionOnScene.Value.x, RobotAssistant.positionOnScene.Value.y, -300))
                ));
        }

        yield return new WaitForSeconds(2.0f);

        if (m_taskData.onReturned != null) {
            m_taskData.onReturned();
        }

        if (!RobotAssistant.interactive) {
            IngamePanel.instance.ShowRobotAssistant();
            RobotAssistant.ShowBackLightIfNeeded(this);
        } else {
            RobotAssistant.Show();
        }
    }

    public ApplyToolTask AddApplyToolTask(string toolName, GameElement trigger, Action<Task> callback, string tip, bool multiuse = false) {
        // Each call adds another click handler. The tip shows only when no tool is held, and the
        // inventory panel instance must exist when clicked.
        trigger.onMouseClick += delegate (MouseResponder responder) {
            if (GenericPanel<InventoryPanel>.instance.activeTool == null) {
                ShowTip(tip);
            }
		};
        return AddApplyToolTask(toolName, trigger, callback, multiuse);
    }

    public void CreateLevelLink(ActiveZone portal, string id, Cursor.Type cursor, bool isBack) {
		if (isBack) {
			m_returnLocationID = id;
		}
		CreateLevelLink(portal, id, cursor);
    }

    private void OnDrawGizmos() {
    }

    private void OnAwakeScrollable() {
    
    }

    public new Camera camera {
		get { return m_camera; }
		set { m_camera = value; }
	}

    public float scrollLeftDistance {
        get { return m_scrollLeftDistance; }

        set {
            if (m_scrollLeftDistance != value) {
                m_scrollLeftDistance = value;
                if (scrolled) {
                    ValidateLeftScrollIndicator();
                }
            }
        }
    }

    public float scrollRightDistance {
        get { return m_scrollRightDistance; }

        set {
            if (m_scrollRightDistance != value) {
                m_scrollRightDistance = value;
                if (scrolled) {
                    ValidateRightScrollIndicator();
                }
            }
        }
    }

    public virtual bool scrolled {
        get { return m_scrolled; }

        // Only a change calls SetScrollActive. Calling SetScrollActive(true) while already active
        // would create a second pair of zones without destroying the first.
        set { if (m_scrolled != value) { SetScrollActive(value, false); } }
    }

    protected void SetScrollActive(bool active, bool scrollOnlyScale) {
        if (active) {
            // The left zone's centre is 45 units in from leftSide and the right zone's is 50 in
            // from rightSide. Both span ZONE_SCROLLED_WIDTH (100) by the view height, and the
            // Vector3 size given for the right zone drops its z as a Vector2.
            m_zoneScrolledLeft = CreateScrolledZone("zone_scrolled_left", new Vector2(UI.leftSide + 50.0f - 5.0f, App.ScreenHeight / 2), new Vector2(ZONE_SCROLLED_WIDTH, UI.viewSize.y));
            m_zoneScrolledRight = CreateScrolledZone("zone_scrolled_right", new Vector2(UI.rightSide - 50.0f, App.ScreenHeight / 2), new Vector3(ZONE_SCROLLED_WIDTH, UI.viewSize.y));
            m_zoneScrolledLeft.cursor = Cursor.Type.MoveLeft;
            m_zoneScrolledRight.cursor = Cursor.Type.MoveRight;
        } else if (m_scrolled) { 
            if (m_zoneScrolledLeft != null) {
                UnityEngine.Object.Destroy(m_zoneScrolledLeft.gameObject);
            }

            if (m_zoneScrolledRight != null) {
                UnityEngine.Object.Destroy(m_zoneScrolledRight.gameObject);
            }

            DestroyScrollIndicators();
        }

        m_scrolled = active;
    }

    private void OnPositionChange(GameElement ge) {
        ScrolledView sw = GetComponent<ScrolledView>();
        if (ge == this && sw != null) {
            // Within 0.001 of a ScrolledView frontier, the end action runs. It then sets x to
            // m_scrollLeftDistance or -m_scrollRightDistance, not to the frontier value.
            if (MathHelper.IsSame(x, sw.leftFrontier, 0.001f)) {
                ScrollLeftEndAction();
            } else if (MathHelper.IsSame(x, sw.rightFrontier, 0.001f)) {
                ScrollRightEndAction();
            }
        }
    }

    private ActiveZone CreateScrolledZone(string name, Vector2 zonePosition, Vector2 size) {
        GameObject obj = new GameObject(name);
        ActiveZone zone = obj.AddComponent<ActiveZone>();
        BoxCollider zoneCollider = obj.AddComponent<BoxCollider>();
        zoneCollider.size = size;
        obj.transform.localPosition = new Vector3(zonePosition.x, zonePosition.y, -910);
        return zone;
    }

    protected void BlinkScrollArrowsIfNeeded() {
        // Blinks only when GameState.SetIfNot reports setting the key, which is keyed to this
        // scene's name.
        if (GameState.SetIfNot(name + "indicators_blink", true)) {
            IlluminateScrollsIndicator();
        }
    }

    protected virtual void ValidateScrollIndicators() {
        ValidateLeftScrollIndicator();
        ValidateRightScrollIndicator();
    }

    private void ValidateLeftScrollIndicator() {
        // At or past the left limit there is nothing more to reveal on the left, so its indicator
        // hides.
        if (x >= scrollLeftDistance) {
            HideLeftScrollIndicator();
        } else {
            ShowLeftScrollIndicator();
        }
    }

    private void ValidateRightScrollIndicator() {
        if (x <= -scrollRightDistance) {
            HideRightScrollIndicator();
        } else {
            ShowRightScrollIndicator();
        }
    }

    private void OnPositionDidChange(GameElement scrollObject) {
        ValidateScrollIndicators();
    }

    /// <summary>
    /// needBlink is true when the left indicator already existed. Only the first creation starts
    /// the 5 s timer, which hides both indicators and sets "_hide_scrolls"; after that, the
    /// Show*ScrollIndicator methods never show them for this scene name.
    /// </summary>
    protected virtual void CreateScrollIndicators() {
        bool needBlink = (m_layerIndicatorLeft != null);

        if (m_layerIndicatorLeft == null) {
            m_layerIndicatorLeft = Sprite.Create("indicator_left", Shader.Find("vexillum/Sprites/NormalShiny"), WebPTexturesCache.GetTextureEx("gui/common/scene_skroll_indicator"), new Vector2(170.0f, 86.0f));
            m_layerIndicatorLeft.HotSpotToCenter();
            // 110/2 is the integer 55, so the left indicator sits at x = 105, 120 below
            // mid-height. The right one mirrors it at ScreenWidth - 105. The left indicator is
            // rotated 180° about z.
            m_layerIndicatorLeft.transform.localPosition = new Vector3(110/2, -120, 0f) + new Vector3(50f, App.ScreenHeight/2, -5500);
            m_layerIndicatorLeft.transform.eulerAngles = new Vector3(0, 0, 180);
            m_layerIndicatorLeft.ignoreMouse = true;
        }

        if (m_layerIndicatorRight == null) {
            m_layerIndicatorRight = Sprite.Create("indicator_right", Shader.Find("vexillum/Sprites/NormalShiny"), WebPTexturesCache.GetTextureEx("gui/common/scene_skroll_indicator"), new Vector2(170.0f, 86.0f));
            m_layerIndicatorRight.HotSpotToCenter();
            m_layerIndicatorRight.transform.localPosition = new Vector3(-110/2, -120, 0f) + new Vector3(App.ScreenWidth - 50f, App.ScreenHeight / 2, -5500);
            m_layerIndicatorRight.ignoreMouse = true;
        }

        if (!needBlink) {
            AddTimer(5.0f, delegate(Timer t) {
                GameState.Set(name + "_hide_scrolls", true);
                HideScrollIndicators();
			});
        }
    }

    public void DestroyScrollIndicators() {
        if (m_layerIndicatorLeft != null) {
            GameObject.DestroyImmediate(m_layerIndicatorLeft.gameObject);
            m_layerIndicatorLeft = null;
        }

        if (m_layerIndicatorRight != null) {
            GameObject.DestroyImmediate(m_layerIndicatorRight.gameObject);
            m_layerIndicatorRight = null;
        }
    }

    private void IlluminateScrollsIndicator() {
        if (m_layerIndicatorLeft != null && m_layerIndicatorRight != null) {
            float duration = 0.2f;
            var showAction = Actions.IlluminateTo.Create(duration, 1.0f);
            var hideAction = Actions.IlluminateTo.Create(duration, 0.0f);
            var seqAction  = Actions.Sequence.Create(showAction, hideAction);
            // This gives three blinks of 0.2 s up and 0.2 s down, 1.2 s in all. The right
            // indicator runs a clone rather than the same action instance.
            var rptAction  = Actions.Repeat.Create(seqAction, 3);

            m_layerIndicatorLeft.RunAction(rptAction);
            m_layerIndicatorRight.RunAction(rptAction.Clone());
        }
    }

    private void HideLeftScrollIndicator() {
        if (m_layerIndicatorLeft != null) {
            m_layerIndicatorLeft.Hide();
        }
    }

    private void HideRightScrollIndicator() {
        if (m_layerIndicatorRight != null) {
            m_layerIndicatorRight.Hide();
        }
    }

    protected void HideScrollIndicators() {
        HideLeftScrollIndicator();
        HideRightScrollIndicator();
    }

    private void ShowLeftScrollIndicator() {
        if (!(bool)GameState.Get(name + "_hide_scrolls", false)) {
            if (m_layerIndicatorLeft != null) {
                m_layerIndicatorLeft.Show();
                m_layerIndicatorLeft.ignoreMouse = true;
            }
        }
    }

    private void ShowRightScrollIndicator() {
        if (!(bool)GameState.Get(name + "_hide_scrolls", false)) {
            if (m_layerIndicatorRight != null) {
                m_layerIndicatorRight.Show();
                m_layerIndicatorRight.ignoreMouse = true;
            }
        }
    }

    private void ShowScrollIndicators() {
        ShowLeftScrollIndicator();
        ShowRightScrollIndicator();
    }

    public override void OnBecameTop() {
        base.OnBecameTop();
    }

    public override void OnResignTop() {
        base.OnResignTop();
    }

    public void CorrectPos() {
        ScrolledView scrolledView = GetComponent<ScrolledView>();
        if (scrolledView != null) {
            scrolledView.CorrectPos();
        }
    }

    public string ReturnLocationID {
        get { return m_returnLocationID; }
    }

	private Dictionary<string, List<Task>> m_activeTasks = new Dictionary<string, List<Task>>();

    protected string lastHintedName {
        get {
            // The name is kept in GameState under the scene name, so the last hint survives
            // leaving and re-entering the scene.
            return (string)GameState.Get(name + "_lastHintedName", string.Empty);
        }
        set {
            GameState.Set(name + "_lastHintedName", value);
        }
    }

	public Dictionary<string, List<Task>> activeTasks {
		get { return m_activeTasks; }
	}

    public bool complete {
        get { return m_complete; }
        // Any assignment, even false, sets the flag, so it cannot be cleared through this
        // property.
        set { m_complete = true; }
    }

    public Dictionary<string, ActiveZone> portals {
        get { return m_portals; }
    }

    public override void Awake() {
        // Every Add*Task method calls AddSubtask on m_globalTask, so this must stay ahead of
        // anything in Awake that could register a task.
        m_globalTask = new Task(name + "_global");

        base.Awake();
        OnAwakeScrollable();
        OnAwakeEx();

        NotificationCenter.AddObserver("ScreenStarted", ScreenStarted);

        GameObject fadeGO = new GameObject("__fade");
        m_fade = fadeGO.AddComponent<ColorPlane>();
        m_fade.hotSpot = new Vector2(UI.viewSize.x / 2, UI.viewSize.y / 2);
        m_fade.Init(new Vector2(UI.viewSize.x, UI.viewSize.y));
        fadeGO.transform.parent = gameObject.transform;
        // Subtracting the scene's own localPosition puts the plane at screen centre even when the
        // scene is offset. A 1024×768 screen with the scene at (100, 0, 0) gives local (412, 384,
        // -700).
        fadeGO.transform.localPosition = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, -700) - gameObject.transform.localPosition;
        fadeGO.renderer.material.color = Color.black;
        m_fade.opacity = 0.5f;
        m_fade.Hide();
        DestroyObjectsIfNeeded();
        // Entering a scene clears its own "_is_needed_visit" entry. IsSceneNeededVisit reads that
        // entry with Has, not by value.
        isNeededVisit = false;
    }

    public override void Start() {
        base.Start();

        CurrentScene = this;
        
        MouseResponder[] children = GetComponentsInChildren<MouseResponder>();
        foreach (MouseResponder child in children) {
                // This is an assignment, so it overwrites any right-click handler set before
                // Start; right-click on any child then drops the held tool.
                child.onRightMouseDown = DropActiveTool;
        }

        OnStart();
        // From the first Start on, IsHaveFindTools and IsHaveTriggers stop treating this scene as
        // unvisited and read the flags that RecalcTasksFlag writes on leave.
        GameState.SetIfNot(name + "_visited", true);
    }

    public override void OnLeave() {
        RecalcTasksFlag();
        OnLeaveEx();
        GlobalHint.RewriteGameInfo(this);
        base.OnLeave();
    }

    public override void OnDestroy() {
        base.OnDestroy();
        NotificationCenter.RemoveObserver(ScreenStarted);
    }

    private void DestroyObjectsIfNeeded() { 
        if (UI.needOptimizeGraphics) {
            // The serialized list must be assigned whenever UI.needOptimizeGraphics is true, or
            // foreach fails on null.
            foreach (GameObject go in m_objectsForDestroy) {
                GameObject.Destroy(go);
            }
        }
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        OnUpdate(timeDelta);
    }

    public Task globalTask
    {
        get { return m_globalTask; }
    }

	protected void AddAttractionStar(GameElement obj) {
        DoAddAttractionStar(obj);
	}


    public void ZoomOut() {
        ZoomedScreen zs = gameObject.GetComponent<ZoomedScreen>();
        if (zs != null) {
            zs.ZoomToMinScale();
        }
    }

    public void ZoomOut(float waitToUnlock) {
        ZoomedScreen zs = gameObject.GetComponent<ZoomedScreen>();
        if (zs != null) {
            zs.ZoomToMinScale(waitToUnlock);
        }
    }

    public void CreateLevelLink(ActiveZone portal, string levelID, Cursor.Type? cursor = null) {
        if (portal != null) {
            portal.onMouseClick += GoToLevel;
            portal.userInfo.Add("levelID", levelID);
            portal.cursor = cursor.HasValue ? cursor.Value : Cursor.Type.MoveUp;
            // Each portal and level can be linked only once: userInfo.Add and m_portals.Add throw
            // on a repeated levelID, and onMouseClick uses +=. The cursor defaults to MoveUp.
            m_portals.Add(levelID, portal);
        }
    }

    public void CreateLevelLink(string activeZoneName, string levelID,  Cursor.Type? cursor = null) {
        CreateLevelLink(GetObject<ActiveZone>(activeZoneName, false), levelID, cursor);
    }
            
    private void SetupLoadingAnimationPos(MouseResponder portal) {
        Vector2 portalPos = portal.transform.position;
        // The loading animation is placed at the portal, but never below
        // TouchScreenHint.minLowBound.
        if (portalPos.y < TouchScreenHint.minLowBound) {
            portalPos.y = TouchScreenHint.minLowBound;
        }
        LoadingAnimation.animationPos = portalPos;
    }

    protected void GoToLevel(MouseResponder portal) {
        // A click that drops the held tool is consumed and does not navigate. The click navigates
        // directly when m_dontDropTool is set or when the tool was taken by click. m_dontDropTool
        // is static: OpenZoom sets it and OnWrongTool clears it, for all scenes.
        if (GenericPanel<InventoryPanel>.instance != null && !m_dontDropTool && !GenericPanel<InventoryPanel>.instance.toolTakedByClick && GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true)) {
            return;
        }

        m_inputBlocker.Show();
        App.LoadLevel(portal.userInfo["levelID"] as string);
        // Turning the portal's mouse off after the load request keeps a second click from
        // requesting the load again.
        portal.ignoreMouse = true;
    }

    public void CreateHOLink(ActiveZone portal, string levelID)
    {
        CreateLevelLink(portal, levelID, Cursor.Type.Zoom);

        if (portal != null)
        {
            m_hiddenObjects.Add(portal);
        }
    }

    public void CreateHOLink(string activeZoneName, string levelID) {
        CreateHOLink(GetObject<ActiveZone>(activeZoneName, false), levelID);
    }

    public void CreateMGLink(ActiveZone portal, string levelID, Cursor.Type? cursor = null) {
        CreateLevelLink(portal, levelID, cursor);

        if (portal != null) {
            m_miniGames.Add(portal);
        }
    }

    public void CreateMGLink(string activeZoneName, string levelID, Cursor.Type? cursor = null) {
        CreateMGLink(GetObject<ActiveZone>(activeZoneName, false), levelID, cursor);
    }

    public void CreateFSZoomLink(ActiveZone portal, string levelID, Cursor.Type? cursor = null) {
        CreateLevelLink(portal, levelID, cursor);

        if ( portal != null ) {
            m_zooms.Add( portal );
            GameState.Set( levelID + "_is_fs_zoom", true );
            // && binds tighter than ||, so a star is added when no cursor is given or the cursor
            // is Zoom.
            if ( !cursor.HasValue || cursor.GetValueOrDefault() == Cursor.Type.Zoom && cursor.HasValue) {
                AddAttractionStar( portal );
            }
        }
    }

    public void CreateFSZoomLink(string activeZoneName, string levelID, Cursor.Type? cursor = null) {
        CreateFSZoomLink(GetObject<ActiveZone>(activeZoneName, false), levelID, cursor);
    }

    public void CreateZoomLink(ActiveZone portal, string levelID) {
        if (portal != null) {

            // A disabled zoom's portal is hidden but still registered in m_zooms and m_portals.
            if (!GameState.Has(levelID + "_disabled")) {
                portal.onMouseClick += OpenZoom;
                portal.userInfo.Add("levelID", levelID);
                portal.userInfo.Add("zoomPortal", true);
                portal.cursor = Cursor.Type.Zoom;
                AddAttractionStar(portal);
            } else {
                portal.Hide();
            }
            m_zooms.Add(portal);
            m_portals.Add(levelID, portal);
        }
    }

    public void CreateZoomLink(string activeZoneName, string levelID) {
        CreateZoomLink(GetObject<ActiveZone>(activeZoneName, false), levelID);
    }

    protected virtual void OnZoomOpen(ZoomScene zoom) {
		
    }

    protected void OpenZoom(MouseResponder portal) {
        string zoomLevelID = portal.userInfo["levelID"] as string;

        OpenZoom(zoomLevelID);
    }

    protected void OpenZoomByReleaseTool(MouseResponder portal) {
        SetupLoadingAnimationPos(portal);
        TouchScreenHint.DestroyAllNavigationCursor(this);
        OpenZoom(portal.userInfo["levelID"] as string);
        m_is_zoom_open = true;
    }

    protected void OpenZoom(string zoomLevelID) {
        App.LoadScreen(zoomLevelID);
        m_requestedZooms.Add(zoomLevelID);
        // This static flag means that once any zoom has been opened, GoToLevel in every scene
        // stops dropping the held tool first, until OnWrongTool clears it.
        m_dontDropTool = true;
    }

    
    private void OpenZoomOnTouchScreen(MouseResponder portal) {
        if (m_is_zoom_open) {
            return;
        }
        object hasCursor;
        // The zoom opens when the portal's "cursorShowed" entry is true, or at once when a tool is
        // held; otherwise this tap only shows the navigation cursor. m_is_zoom_open makes further
        // taps do nothing until OnZoomClose resets it.
        if ((portal.userInfo.TryGetValue("cursorShowed", out hasCursor) && ((bool)hasCursor ))
               || GenericPanel<InventoryPanel>.instance.activeTool != null) {
            SetupLoadingAnimationPos(portal);
            TouchScreenHint.DestroyAllNavigationCursor(this);
            OpenZoom(portal.userInfo["levelID"] as string);
            m_is_zoom_open = true;
        } else {
            TouchScreenHint.ShowNavigationCursor(portal);
        }
    }
    
    private void OpenZoom(GameEvent gameEvent) {
        gameEvent.processed = true;
        string zoomLevelID = gameEvent.author.userInfo["levelID"] as string;

        App.LoadScreen(zoomLevelID);
        m_requestedZooms.Add(zoomLevelID);

        m_dontDropTool = true;
    }

    public virtual void OnZoomClose(ZoomScene zoom) {
        // This relies on m_portals being keyed by a levelID equal to the zoom screen's name. A
        // zoom that closes while disabled hides its portal.
        if (!zoom.enabled && m_portals.ContainsKey(zoom.name)) {
            ActiveZone portal = m_portals[zoom.name];
            portal.Hide();
        }

        m_is_zoom_open = false;
    }

    void ScreenStarted(Notification notify) {
        Screen senderScreen = notify.sender as Screen;

        foreach (string levelName in m_requestedZooms) {
            if (levelName == senderScreen.name) {
                ZoomScene zs = senderScreen as ZoomScene;
                OnZoomOpen(zs);
                zs.onClose += OnZoomClose;
                // Removing from m_requestedZooms inside its own foreach works only because the
                // loop breaks right after; continuing would make the enumerator throw. Only the
                // first matching entry is removed, so a level requested twice stays queued once.
                m_requestedZooms.Remove(levelName);
                break;
            }
        }
    }

	protected List<string> m_hintIgnoredTasks = new List<string>();

    /// <summary>
    /// Passing true, as every onComplete handler here does, skips the scan and always writes false;
    /// the full scan runs from RecalcTasksFlag on leave. A find tool counts while its trigger is
    /// mouse-active or its "_trigger_active" state is true.
    /// </summary>
    protected void RecalcFindToolsFlag(bool taskComplete = false) {
        foreach (var pair in activeTasks) {
            foreach (Task task in pair.Value) {
                FindToolTask findToolTask = task as FindToolTask;
                if (!taskComplete && findToolTask != null) {
                    if (findToolTask.reference != null && !findToolTask.complete) {
						if (!findToolTask.trigger.ignoreMouse || (bool)GameState.Get(findToolTask.trigger.name + "_trigger_active", false)) {
	                        GameState.Set(name + "_is_has_find_tools", true);
	                        return;
	                    }
                    }
                }
            }
        }

        GameState.Set(name + "_is_has_find_tools", false);
    }

    /// <summary>
    /// Same rule as RecalcFindToolsFlag: passing true always writes false, and the full scan runs
    /// only with false.
    /// </summary>
    protected void RecalcTriggersFlag(bool taskComplete = false) {
        foreach (var pair in activeTasks) {
            foreach (Task task in pair.Value) {
                TriggerTask triggerTask = task as TriggerTask;
                if (!taskComplete && triggerTask != null) {
                    if (!triggerTask.complete) {
						if (!triggerTask.trigger.ignoreMouse || (bool)GameState.Get(triggerTask.trigger.name + "_trigger_active", false)) {
	                        GameState.Set(name + "_is_has_triggers", true);
	                        return;
	                    }
                    }
                }
            }
        }

        GameState.Set(name + "_is_has_triggers", false);
    }

    public void RecalcTasksFlag() {
        RecalcFindToolsFlag(false);
        RecalcTriggersFlag(false);
    }

    public FindToolTask AddFindToolTask(string toolName, GameElement trigger, Action<Task> callback = null) {
        return AddFindToolTask(toolName, null, trigger, callback);
    }

    public FindToolTask AddFindToolTask(string toolName, string refObjectName, Action<Task> callback = null) {
        return AddFindToolTask(toolName, refObjectName, null, callback);
    }

    public FindToolTask AddFindToolTask(string toolName, string refObjectName, ActiveZone proxy, Action<Task> callback = null) {
        return AddFindToolTask(toolName, GetChild(refObjectName, false), proxy, callback);
    }

    public FindToolTask AddFindToolTask(string toolName, GameObject refObject, ActiveZone proxy, Action<Task> callback = null) {
        return AddFindToolTask(toolName, refObject, proxy as GameElement, callback);
    }

    FindToolTask AddFindToolTask(string toolName, GameObject refObject, GameElement trigger, Action<Task> callback) {
        if (trigger == null) {
            if (refObject == null) {
                return null;
            }
            trigger = refObject.GetComponent<GameElement>();
            if (trigger == null) {
                return null;
            }
        }

        if (refObject == null) {
            refObject = trigger.gameObject;
        }
        trigger.cursor = Cursor.Type.HandAnimated;
        FindToolTask task = new FindToolTask(toolName, refObject, trigger);

        // Handlers run in subscription order: OnToolFound first, then the flag reset, then the
        // caller's callback.
        task.onComplete += OnToolFound;

        task.onComplete += delegate(Task t) {
            GameState.Remove(trigger.name + "_trigger_active");
            RecalcFindToolsFlag(true);
        };
        
        if (callback != null) {
            task.onComplete += callback;
        }

        m_globalTask.AddSubtask(task);
        AddAttractionStar(trigger);
        if (!task.complete) {
            List<Task> taskList = null;
            if (m_activeTasks.ContainsKey(trigger.name)) {
                taskList = m_activeTasks[trigger.name];
            } else {
                taskList = new List<Task>();
                m_activeTasks.Add(trigger.name, taskList);
            }

            taskList.Add(task);
        }

        return task;
    }

	private bool m_isNeedToReloadInventoryOnToolBeginFly = true;
	
    public virtual void OnToolFound(Task task) {
        FindToolTask ftt = task as FindToolTask;

        if (ftt.complete) {

            if (ftt.trigger != null) {
                ftt.trigger.Hide();
            }

            if (ftt.reference != null) {
                GameObject.Destroy(ftt.reference);
                ftt.reference = null;
            }
        } else {
            if (ftt.trigger != null) {
                ftt.trigger.Hide();
            }

            Tool newTool = null;

            if (!Tools.Have(ftt.toolName)) {
                newTool = Tools.Add(ftt.toolName);
            } else {
                newTool = Tools.Get(ftt.toolName);
            }

            if (newTool.pieces > 1) {
                newTool.piecesFound += 1;
                GameState.Set(ftt.tag, true);
            }

            // The tool is marked flying until ToolFoundScreen finishes. The flag is cleared there
            // only while m_isNeedToReloadInventoryOnToolBeginFly is true.
            newTool.flying = true;
            
            ToolFoundScreen.Show(ftt, delegate (ToolFoundScreen scr) {
				if (m_isNeedToReloadInventoryOnToolBeginFly) {
					newTool.flying = false;
                    InventoryPanel.Reload(false);
				}
                OnToolFoundFinish(newTool);
            });
        }
    }

    protected virtual void OnToolFoundFinish(Tool tool) { 
    }

	public ApplyToolTask AddApplyToolTask(string toolName, GameElement trigger, Action<Task> callback, Cursor.Type cursor, bool multiuse = false) {
        if (trigger != null) {
            trigger.cursor = cursor;
            ApplyToolTask task = new ApplyToolTask(name, toolName, trigger, multiuse);
            if (callback != null) {
                task.onComplete += callback;
            }
            task.onWrongTool += OnWrongTool;
            m_globalTask.AddSubtask(task);
            if (!task.complete) {
                List<Task> taskList = null;
                if (m_activeTasks.ContainsKey(trigger.name)) {
                    taskList = m_activeTasks[trigger.name];
                } else {
                    taskList = new List<Task>();
                    m_activeTasks.Add(trigger.name, taskList);
                }
                taskList.Add(task);
                AddAttractionStar(trigger);
            }
            return task;
        }
        return null;
	}

    public ApplyToolTask AddApplyToolTask(string toolName, string triggerName, Action<Task> callback, bool multiuse = false) {
		Cursor.Type cursorType = Cursor.Type.Zoom;
		return AddApplyToolTask(toolName, GetObject<GameElement>(triggerName, true), callback, cursorType, multiuse);
	}

	public ApplyToolTask AddApplyToolTask(string toolName, GameElement trigger, Action<Task> callback, bool multiuse = false) {
		return AddApplyToolTask(toolName, trigger, callback, Cursor.Type.Zoom, multiuse);
	}

	public virtual void OnWrongTool(ApplyToolTask task) {
		m_dontDropTool = false;
		OnWrongToolEx(task);
	}

    private void DropActiveTool(MouseResponder obj) {
        if (GenericPanel<InventoryPanel>.instance != null) {
            GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
        }
    }

    public void AddTrigger(MouseResponder trigger, Action<MouseResponder> callback) {
        if (trigger == null || callback == null) {
            return;
        }

        // The callback runs only when no inventory panel exists or DropActiveTool returns false,
        // so a click that drops the held tool goes no further.
        trigger.onMouseClick += delegate(MouseResponder mrsp) {
            if (GenericPanel<InventoryPanel>.instance == null ||
                !GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true)) {
                callback(trigger);
            }
        };
    }

    public TriggerTask AddTriggerTask(MouseResponder trigger, Action<Task> callback = null, Cursor.Type? cursor = null) {
        if (trigger != null) {

            TriggerTask task = new TriggerTask(name + trigger.name + "_trg", trigger);

            task.onComplete += delegate(Task t) {
                GameState.Remove(trigger.name + "_trigger_active");
                RecalcTriggersFlag(true);
            };

            if (callback != null) {
                task.onComplete += callback;
            }

            m_globalTask.AddSubtask(task);

            if (!task.complete) {
                AddAttractionStar(trigger as GameElement);
                List<Task> taskList = null;
                if (m_activeTasks.ContainsKey(trigger.name)) {
                    taskList = m_activeTasks[trigger.name];
                } else {
                    taskList = new List<Task>();
                    m_activeTasks.Add(trigger.name, taskList);
                }

                taskList.Add(task);
            }

            if (cursor.HasValue) {
                trigger.cursor = cursor.Value;
            }
            return task;
        }

        return null;
    }

    public Task MakeCompositeTask(string task_name, params Task[] tasks) {
        // An empty tasks array returns null. Otherwise the tasks move out of m_globalTask into the
        // new composite, which is then added back to m_globalTask.
        if (tasks.Length < 1) {
            return null;
        }

        Task task = new Task(task_name);

        foreach (var t in tasks) {
            m_globalTask.RemoveSubtask(t);
            task.AddSubtask(t);
        }

        m_globalTask.AddSubtask(task);

        return task;
    }

	private Dictionary<MouseResponder, List<string>> m_closesApplyTools = new Dictionary<MouseResponder, List<string>>();

	protected void RegisterClosesApplyTool(string toolName, MouseResponder zone) {
		// Each zone keeps a duplicate-free list of tool names; HintCandidate hints the zone when
		// any listed tool is whole.
		if (zone == null) {
			return;
		}
		List<string> list;
		if (!m_closesApplyTools.ContainsKey(zone)) {
			m_closesApplyTools.Add(zone, new List<string> { toolName });
		} else {
			list = m_closesApplyTools[zone];
			if (!list.Contains(toolName)) {
				list.Add(toolName);
			}
		}
	}

	protected void RegisterClosesApplyTool(string toolName, string zoneName) {
		RegisterClosesApplyTool(toolName, GetObject<MouseResponder>(zoneName, true));
	}

	protected void RemoveClosesApplyTool(string toolName, MouseResponder zone) {
		if (zone == null) {
			return;
		}
		List<string> list = null;
		if (m_closesApplyTools.TryGetValue(zone, out list)) {
			// An emptied list stays in the map and simply matches no tool.
			list.Remove(toolName);
		}
	}

	protected void RemoveClosesApplyTool(string toolName, string zoneName) {
		RemoveClosesApplyTool(toolName, GetObject<MouseResponder>(zoneName, true));
	}

	private List<MouseResponder> m_zonesForHint = new List<MouseResponder>();

	protected void RegisterZoneForHint(MouseResponder zone) {
		if (zone == null) {
			return;
		}
		// Registered zones are hinted whenever they are mouse-active, at apply-tool priority.
		if (!m_zonesForHint.Contains(zone)) {
			m_zonesForHint.Add(zone);
		}
	}

	protected void RemoveZoneForHint(MouseResponder zone) {
		if (zone == null) {
			return;
		}
		m_zonesForHint.Remove(zone);
	}

    protected List<ActiveZone> m_zooms = new List<ActiveZone>();

    /// <summary>
    /// Setting false removes the key rather than storing false, because readers test it with Has.
    /// </summary>
    protected bool isNeededVisit { set { if (value) GameState.Set(name + "_is_needed_visit", true); else GameState.Remove(name + "_is_needed_visit"); } }
    public void SetNeedToVisitScene(string sceneName) {
        GameState.Set(sceneName + "_is_needed_visit");
    }
    public bool IsSceneNeededVisit(string sceneName) {
        return GameState.Has(sceneName + "_is_needed_visit");
    }

    List<ActiveZone> m_hiddenObjects = new List<ActiveZone>();
    List<ActiveZone> m_miniGames = new List<ActiveZone>();

    private void FindActiveTasks(Task rootTask) {
        // This walks depth-first over incomplete tasks only, so subtasks of a completed task are
        // never visited. Results go into the four active* lists, which GlobalHintCandidate
        // recreates before each call.
        bool compSubTasks = rootTask.subTasks.Count == 0;

        if (!compSubTasks) {
            foreach (Task task in rootTask.subTasks) {
                if (!task.complete) {
                    if (task is ApplyToolTask && !((task as ApplyToolTask).trigger.ignoreMouse)) {
                        ApplyToolTask ottt = task as ApplyToolTask;

                        foreach (Tool t in Tools.GetAllAlive()) {
                            if (ottt.toolName == t.name) {
                                // An apply-tool task counts only while a living tool of that name
                                // is whole, meaning pieces is 1 or piecesFound has reached pieces.
                                // For example, 3 of 3 counts but 2 of 3 does not.
                                if (t.pieces <= 1 || t.piecesFound >= t.pieces) {
                                    // Zones and tool names are appended together so that an index
                                    // into one list matches the other; GlobalHintCandidate relies
                                    // on this.
                                    activeApplyToolTaskZones.Add(ottt.trigger);
                                    activeApplyToolTaskToolNames.Add(ottt.toolName);
                                    break;
                                }
                            }
                        }
                    }
                    if (task is FindToolTask && !((task as FindToolTask).trigger.ignoreMouse)) {
                        FindToolTask ftt = task as FindToolTask;
                        activeFindToolTaskZones.Add(ftt.trigger);
                    }
                    if (task is TriggerTask && !(task as TriggerTask).trigger.ignoreMouse) {
                        TriggerTask ottt = task as TriggerTask;
                        activeTriggerTaskZones.Add(ottt.trigger);
                    }
                    FindActiveTasks(task);
                }
            }
        }
    }

    List<MouseResponder> activeFindToolTaskZones;
    List<MouseResponder> activeApplyToolTaskZones;
    List<string> activeApplyToolTaskToolNames;
    List<MouseResponder> activeTriggerTaskZones;
    
    public bool ZOOMS_HINTED { get { bool retval = false; return retval; } }
    Vector2 GetRandomPosition(List<MouseResponder> activeTaskZones) {
        if (activeTaskZones.Count == 1) {
            lastHintedName = activeTaskZones[0].name;
            return activeTaskZones[0].transform.position;
        } else {
            // If every zone shares one name, the filter below could reject them all when that name
            // was hinted last, so the first zone is returned directly. An empty list also reaches
            // this path and indexes [0], so callers must pass at least one zone.
            bool sameNamesOfAll = true;
            for (int i = 1; i < activeTaskZones.Count; i++) {
                if (activeTaskZones[i].name != activeTaskZones[0].name) {
                    sameNamesOfAll = false;
                    break;
                }
            }

            if (sameNamesOfAll) {
                lastHintedName = activeTaskZones[0].name;
                return activeTaskZones[0].transform.position;
            }


            var selected = Randomizer.Select(activeTaskZones, zone => zone.name != lastHintedName);
            lastHintedName = selected.name;
            return selected.transform.position;
        }
    }

    Vector2 GetRandomPosition(List<ActiveZone> activeTaskZones) {
        if (activeTaskZones.Count == 1) {
            lastHintedName = activeTaskZones[0].name;
            return activeTaskZones[0].transform.position;
        } else {
            bool sameNamesOfAll = true;
            for (int i = 1; i < activeTaskZones.Count; i++) {
                if (activeTaskZones[i].name != activeTaskZones[0].name) {
                    sameNamesOfAll = false;
                    break;
                }
            }

            if (sameNamesOfAll) {
                lastHintedName = activeTaskZones[0].name;
                return activeTaskZones[0].transform.position;
            }


            var selected = Randomizer.Select(activeTaskZones, zone => zone.name != lastHintedName);
            lastHintedName = selected.name;
            return selected.transform.position;
        }
    }

    /// <summary>
    /// Picks a hint position in priority order: find-tool zones, whole-tool apply zones, trigger
    /// zones, ready miniquests, ready minigames, then, on touch screens only, zooms still to visit
    /// and then transitions. Returns null when nothing qualifies.
    /// </summary>
    public virtual Vector2? GlobalHintCandidate() {

        Task tasks = globalTask;

        activeFindToolTaskZones = new List<MouseResponder>();
        activeApplyToolTaskZones = new List<MouseResponder>();
        activeApplyToolTaskToolNames = new List<string>();
        activeTriggerTaskZones = new List<MouseResponder>();

        FindActiveTasks(tasks);

        if (activeFindToolTaskZones.Count != 0) {
            return GetRandomPosition(activeFindToolTaskZones);
        } else if (activeApplyToolTaskZones.Count != 0) {
            Vector2 pos = GetRandomPosition(activeApplyToolTaskZones);
            if (Profiles.current.options.gameType == GameType.TouchScreen) {
                // GetObject returns the first object with the hinted name, and its index selects
                // the parallel tool name; duplicate names therefore map to the first matching
                // entry.
                MouseResponder mresp = GetObject<MouseResponder>(lastHintedName);
                int respIndex = activeApplyToolTaskZones.IndexOf(mresp);
                GameState.Set("is_applytooltask_hinted", activeApplyToolTaskToolNames[respIndex]);
            }
            return pos;
        } else if (activeTriggerTaskZones.Count != 0) {
            return GetRandomPosition(activeTriggerTaskZones);
        } else {
            // The flag is set before the fallback search and cleared at the end only when nothing
            // is found. It therefore stays true exactly when a miniquest, minigame, zoom or
            // transition is returned, and the first three branches leave it unchanged.
            GameState.Set("is_transition_hinted", true);
            var miniquests = GlobalHint.GetMiniQuestsInfo(name);
            if (miniquests != null) {
                List<MouseResponder> possibleMiniQuestZones = new List<MouseResponder>();

                foreach (var miniquest in miniquests) {
                    var mquestZone = GetObject<MouseResponder>(miniquest.objectName);

                    if (mquestZone != null && !mquestZone.ignoreMouse) {
                        // A miniquest qualifies when its ready state, read as false if absent,
                        // equals the expected value.
                        if ((bool)GameState.Get(miniquest.readyStateName, false) == miniquest.readyStateValue) { 
                            possibleMiniQuestZones.Add(mquestZone);
                        }
                    }
                }

                if (possibleMiniQuestZones.Count != 0) {
                    return GetRandomPosition(possibleMiniQuestZones);
                }

            }

            List<ActiveZone> readyMiniGameZones = new List<ActiveZone>();

            foreach (var mg in m_miniGames) {
                if (!mg.ignoreMouse) {
                    object levelID = string.Empty;
                    if (mg.userInfo.TryGetValue("levelID", out levelID)) {
                        string levelIDstr = levelID as string;
                        GlobalHint.ReloadVisitedCandidate(name);
                        if (GlobalHint.Candidate(levelIDstr) || 
                            IsSceneNeededVisit(levelIDstr)) {
                            readyMiniGameZones.Add(mg);
                        } else if (GlobalHint.GetMGReadyState(levelIDstr).HasValue) {
                            if (GlobalHint.GetMGReadyState(levelIDstr).Value) {
                                readyMiniGameZones.Add(mg);
                            }
                        }
                    }
                }
            }

            if (readyMiniGameZones.Count != 0) {
                return GetRandomPosition(readyMiniGameZones);
            }


			if (Profiles.current.options.gameType == GameType.TouchScreen)
			{
				var portals = this.portals; //portals - collection of zooms and transitions, ActiveZone containers

				Dictionary<string, MouseResponder> zooms = new Dictionary<string, MouseResponder>();
				Dictionary<string, MouseResponder> transitions = new Dictionary<string, MouseResponder>();

                List<string> flyingZones = new List<string>();

				foreach (var item in portals) {
                    if (!item.Value.ignoreMouse) {
                        // Portal keys containing "_zoom_" count as zooms and the rest as
                        // transitions. Both maps are keyed by zone name, and Add throws if two
                        // mouse-active portals share one.
                        if (item.Key.Contains("_zoom_")) {
                            zooms.Add(item.Value.name, item.Value);
                            // A full-screen zoom whose cursor is not Zoom counts as flying. Only
                            // flying zooms set "is_portal_hinted", since ZOOMS_HINTED always
                            // returns false.
                            if (GameState.Has(item.Key + "_is_fs_zoom") && item.Value.cursor != Cursor.Type.Zoom) {
                                flyingZones.Add(item.Value.name);
                            }
                        } else {
                            transitions.Add(item.Value.name, item.Value);
                        }
                    }
				}

                LevelInfo levelInfo = GlobalHint.GetLevelInfo(name);

                if (levelInfo != null) {
                    List<MouseResponder> candidateZooms = new List<MouseResponder>();

                    foreach (var zoom in levelInfo.Zooms) {
                        if (zooms.ContainsKey(zoom.zoneName) && !zooms[zoom.zoneName].ignoreMouse) {
                            if (GlobalHint.Candidate(zoom.zoomName) || IsSceneNeededVisit(zoom.zoomName)) {
                                candidateZooms.Add(zooms[zoom.zoneName]);
                            }
                        }
                    }
                    GlobalHint.ReloadVisitedCandidate(name);

                    if (candidateZooms.Count != 0) {
                        Vector2 pos = GetRandomPosition(candidateZooms);
                        if (ZOOMS_HINTED || flyingZones.Contains(lastHintedName)) {
                            GameState.Set("is_portal_hinted", lastHintedName);
                        }
                        return pos;
                    } else {

                        List<MouseResponder> candidatePortals = new List<MouseResponder>();

                        foreach (var portal in levelInfo.Portals) {
                            if (transitions.ContainsKey(portal.zoneName) && !transitions[portal.zoneName].ignoreMouse) {
                                if (GlobalHint.Candidate(portal.levelName) || IsSceneNeededVisit(portal.levelName)) {
                                    candidatePortals.Add(transitions[portal.zoneName]);
                                }
                            }
                        }
                        GlobalHint.ReloadVisitedCandidate(name);
                        if (candidatePortals.Count != 0) {
                            Vector2 pos = GetRandomPosition(candidatePortals);
                            GameState.Set("is_portal_hinted", lastHintedName);
                            return pos;
                        }
                    }
                }
			}
        }
        GameState.Set("is_transition_hinted", false);
        return null;
    }

    bool m_isAllZoomsVisited = true;
    public bool isAllZoomsVisited { get { return m_isAllZoomsVisited; } }

    public static bool IsHaveFindTools(string zoomName) {
        // A scene that has never started has no flags yet, so it counts as still having work.
        if (!GameState.Has(zoomName + "_visited")) {
            return true;
        }
        // A missing flag is read as false.
        var isHasFindFools = GameState.Get(zoomName + "_is_has_find_tools");
        return isHasFindFools == null ? false : (bool)isHasFindFools;
    }

    public static bool IsHaveTriggers(string zoomName) {
        if (!GameState.Has(zoomName + "_visited")) {
            return true;
        }
        var isHasFindFools = GameState.Get(zoomName + "_is_has_triggers");
        return isHasFindFools == null ? false : (bool)isHasFindFools;
    }

    public void AddTaskToHintIgnore(string triggerTaskName) {
        m_hintIgnoredTasks.Add(triggerTaskName);
    }

    /// <summary>
    /// Priority order: first, apply zones whose tool is whole, including registered closes-apply
    /// zones and hint zones. Next come find or trigger zones. Then null while any unvisited,
    /// mouse-active zoom or minigame portal remains, with m_isAllZoomsVisited set to false. After
    /// that come hidden-object portals and ready minigames, and last, zooms whose level still has
    /// work. Tasks named in m_hintIgnoredTasks are skipped.
    /// </summary>
    public virtual Vector2? HintCandidate() {
        m_isAllZoomsVisited = true;
        List<MouseResponder> allZones = GetObjects<MouseResponder>();

		// find ApplyTools on zones
        List<MouseResponder> confineApply = new List<MouseResponder>();
        foreach (MouseResponder zone in allZones) {
            List<Task> tasks;
            if (!zone.ignoreMouse && m_activeTasks.TryGetValue(zone.name, out tasks)) {
                foreach (Task task in tasks) {
                    if (!m_hintIgnoredTasks.Contains(task.name)) {
                        if (!task.complete && task is ApplyToolTask && !(task as ApplyToolTask).trigger.ignoreMouse) {
                            foreach (Tool t in Tools.GetAllAlive()) {
                                if ((task as ApplyToolTask).toolName == t.name) {
                                    if (t.pieces <= 1 || t.piecesFound >= t.pieces) {
                                        confineApply.Add(zone);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

		// find ApplyTools on registered zones
		foreach (var item in m_closesApplyTools) {
			foreach (Tool t in Tools.GetAllAlive()) {
				if (item.Value.Contains(t.name)) {
					if (t.pieces <= 1 || t.piecesFound >= t.pieces) {
                        if (!confineApply.Contains(item.Key) && !item.Key.ignoreMouse) {
							confineApply.Add(item.Key);
						}
					}
				}
			}
		}

		foreach (var zone in m_zonesForHint) {
            if (!zone.ignoreMouse) {
                confineApply.Add(zone);
            }
		}

        if (confineApply.Count != 0) {
            if (confineApply.Count == 1) {
                lastHintedName = confineApply[0].name;
                return confineApply[0].transform.position;
            }
            // Filtering out the last hinted name makes repeated hints rotate; the single-zone case
            // above never reaches the filter.
            var selected = Randomizer.Select(confineApply, (zone) => zone.name != lastHintedName);
            lastHintedName = selected.name;
            return selected.transform.position;
        }

        List<MouseResponder> confineFind = new List<MouseResponder>();
        foreach (MouseResponder zone in allZones) {
            List<Task> tasks;
            if (!zone.ignoreMouse && m_activeTasks.TryGetValue(zone.name, out tasks)) {
                foreach (Task task in tasks) {
                    if (!m_hintIgnoredTasks.Contains(task.name)) {
                        if ((!task.complete && task is FindToolTask) || (task is TriggerTask)) {
                            confineFind.Add(zone);
                            break;
                        }
                    }
                }
            }
        }

        if (confineFind.Count != 0) {
            if (confineFind.Count == 1) {
                lastHintedName = confineFind[0].name;
                return confineFind[0].transform.position;
            }
            var selected = Randomizer.Select(confineFind, (zone) => zone.name != lastHintedName);
            lastHintedName = selected.name;
            return selected.transform.position;
        }
        
        foreach (KeyValuePair<string, ActiveZone> entry in m_portals) {

            // Keys of m_portals are level IDs, which matches the prefix each scene's Start writes
            // with "_visited".
            if (!GameState.Has(entry.Key + "_visited"))
            {
				if (m_zooms.Contains(entry.Value) || m_miniGames.Contains(entry.Value)) {
					if (!entry.Value.ignoreMouse) { 
                        m_isAllZoomsVisited = false; 
                        return null;
                    }
                }
            }        
        }

        List<ActiveZone> confineHO = new List<ActiveZone>();
        foreach(ActiveZone zone in m_hiddenObjects)
        {
            if (!zone.ignoreMouse) { 
                confineHO.Add(zone);
            }
        }
        foreach (ActiveZone zone in m_miniGames)
        {
            if (!zone.ignoreMouse) {
                object level = string.Empty;
                if (zone.userInfo.TryGetValue("levelID", out level)) {
                    string levelstr = level as string;
                    if (MinigameScene.GetReadyToPlayState(levelstr))
                        confineHO.Add(zone);
                }
            }
        }
        
        if (confineHO.Count != 0) {
            if (confineHO.Count == 1) {
                lastHintedName = confineHO[0].name;
                return confineHO[0].transform.position;
            }
            var selected = Randomizer.Select(confineHO, (zone) => zone.name != lastHintedName);
            lastHintedName = selected.name;
            return selected.transform.position;
        }

        List<ActiveZone> confineZoomFindTools = new List<ActiveZone>();
        List<ActiveZone> tmpList = new List<ActiveZone>(m_zooms);
        tmpList.AddRange(m_miniGames);
        foreach (ActiveZone zone in tmpList) {
            object level = string.Empty;

            if (zone == null)
            {
                DebugUtils.Log("your manul management with m_zooms are not correctly.");
                continue;
            }

            if (zone.userInfo.TryGetValue("levelID", out level) && !zone.ignoreMouse) {
                if (IsHaveFindTools(level as string) || IsHaveTriggers(level as string)) {
                    confineZoomFindTools.Add(zone);
                }
            }
        }

        if (confineZoomFindTools.Count != 0) {
            if (confineZoomFindTools.Count == 1) {
                lastHintedName = confineZoomFindTools[0].name;
                return confineZoomFindTools[0].transform.position;
            }
            var selected = Randomizer.Select(confineZoomFindTools, (zone) => zone.name != lastHintedName);
            lastHintedName = selected.name;
            return selected.transform.position;
        }
        
        return null;
    }

	protected void HideItemForTask(GameElement item, Task task) {
		// An incomplete task's item fades out and stops taking the mouse; a completed one is
		// hidden at once.
		if (!task.complete) {
			item.FadeOut();
			item.ignoreMouse = true;
		} else {
			item.Hide();
		}
	}

	protected void ShowItemForTask(GameElement item, Task task) {
		item.Show();
		if (!task.complete) {
			item.FadeIn();
		}
	}

	public void ShowTipOnClick(GameElement trigger, params string[] tips) {
        // At least one tip is required. A repeated call replaces the ShowTipInfo, so the sequence
        // starts over.
        if (tips.Length < 1) {
            throw new ArgumentException();
        }

		if (trigger != null) {
			trigger.cursor = Cursor.Type.Zoom;

			if (trigger.userInfo.ContainsKey("tip_info")) {
				trigger.userInfo["tip_info"] = new ShowTipInfo(tips);
			} else {
				trigger.userInfo.Add("tip_info", new ShowTipInfo(tips));
			}

			trigger.onMouseClick += ShowTip;
		}
	}

	public void OverrideTip(GameElement trigger, params string[] tips) {
        if (tips.Length < 1) {
            throw new ArgumentException();
        }

		if (trigger != null && trigger.userInfo.ContainsKey("tip_info")) {
			trigger.userInfo["tip_info"] = new ShowTipInfo(tips);
		}
	}

	public void RemoveTip(GameElement trigger) {
		if (trigger != null && trigger.userInfo.ContainsKey("tip_info")) {
			trigger.onMouseClick -= ShowTip;
			trigger.userInfo.Remove("tip_info");
		}
	}

	public void ShowTipOnClick(string triggerName, params string[] tips) {
		ShowTipOnClick(GetObject<GameElement>(triggerName, true), tips);
	}

	public void OverrideTip(string triggerName, params string[] tips) {
		OverrideTip(GetObject<GameElement>(triggerName, true), tips);
	}

	public void RemoveTip(string triggerName) {
		RemoveTip(GetObject<GameElement>(triggerName, true));
	}

    void ShowTip(GameEvent gameEvent) {
        ShowTipInfo tipInfo = gameEvent.author.userInfo["tip_info"] as ShowTipInfo;
        ShowTip(tipInfo.GetNext());
    }

	void ShowTip(MouseResponder responder) {
        if (GenericPanel<InventoryPanel>.instance.activeTool != null) {
            return;
        }

		ShowTipInfo tipInfo = responder.userInfo["tip_info"] as ShowTipInfo;
		ShowTip(tipInfo.GetNext());
	}

	public void ShowTip(string tipID) {
		DoShowTip(tipID);
	}

    public virtual void OnSkip() { 
    }

	private List<string> m_requestedZooms = new List<string>();
}
