/*
 * Shows a "tool found" popup with the tool's icon and then flies that icon into the inventory
 * panel. The static Show overloads put the tool, the callback and an optional delay in static
 * fields and ask App to load the screen; Start on the new instance reads and clears them. Close
 * pops the screen, runs onFinish, then animates the icon along a spline into an inventory slot
 * with a particle trail and reloads the inventory. The static FlyToPanel methods work on any
 * GameElement, and Escape opens the in-game menu while this screen is on top.
 */
using UnityEngine;

public class ToolFoundScreen : Screen
{
    [SerializeField] private ActiveZone m_zoneTouch;
    [SerializeField] private ActiveZone m_zoneClose;

    /// <summary>
    /// Set in Init; Close reads the tool id through it rather than through this instance.
    /// </summary>
    static ToolFoundScreen s_instatce = null;

    public System.Action<ToolFoundScreen> onFinish;
    public ColorPlane m_fade;
    public TextMesh m_title;
    public TextMesh m_yhvf;
    public TextMesh m_toolNameTitle;

    public Button m_closeButton; 
    private Sprite m_toolImage;
    private Tool m_tool;
    private string m_toolId = string.Empty;

    /// <summary>
    /// Links a static Show call to the instance created later by App.LoadScreen. A second Show
    /// before that Start runs overwrites the first tool and callback.
    /// </summary>
    private static Tool m_pendingTool;
    private static System.Action<ToolFoundScreen> m_pendingCallback;

    /// <summary>
    /// -1 means no delay; DoShow uses a positive value for one load and then resets it.
    /// </summary>
    private static float m_showDelay = -1f;

    public override void Start()
    {
        base.Start();

        // Without a pending tool, Init is skipped and m_toolImage stays null.
        if (m_pendingTool != null)
        {
            Init(m_pendingTool);
            m_pendingTool = null;
        }

        m_zoneClose.onMouseClick += Close;
        m_closeButton.onMouseClick += Close;
        m_zoneTouch.onMouseClick += Close;

        if (m_pendingCallback != null)
        {
            onFinish += m_pendingCallback;
            m_pendingCallback = null;
        }

        PlaySound("common/tfs_opening");
    }

    private static void DoShow(Tool tool, System.Action<ToolFoundScreen> onFinishCallback)
    {
        IngamePanel.instance.HideReturnButton();
        
        RobotAssistant.ShowBackLightIfNeeded(Scene.CurrentScene);

        // Stored before LoadScreen so the new instance can pick them up in its Start.
        m_pendingTool = tool;
        m_pendingCallback = onFinishCallback;
        
        if (m_showDelay > 0f)
        {
            App.LoadScreen("tool_found_screen", m_showDelay);
            m_showDelay = -1f;
        }
        else
        {
            App.LoadScreen("tool_found_screen");
        }
    }

    private void Init(Tool tool)
    {
        m_tool = tool;
        s_instatce = this;
		m_toolId = tool.name;

        m_toolNameTitle.text = tool.localizedName;
        // Stays true until the finish callback of the flight in Close clears it.
        m_tool.flying = true;

        var go = new GameObject("toolIcon");
        go.transform.parent = transform;
        m_toolImage = go.AddComponent<Sprite>();
        m_toolImage.Init(null, tool.image);
        // The icon is 350x350, centred at (960, 540) and 150 units in front of the screen.
        m_toolImage.size = new Vector2(350, 350);
        m_toolImage.Resize();
        m_toolImage.HotSpotToCenter();
        m_toolImage.transform.position = new Vector3(960f, 540f, transform.position.z - 150f);
        m_toolImage.Show();

        m_yhvf.text = Localization.GetString("found_tool");
    }

    public void Close(MouseResponder closeZone)
    {
        m_toolImage.Detach(); // чтобы забрать позицию от спрайтов и положить в текущее трансформ.
        // The position is set again after Detach, so the flight always starts from screen centre.
        m_toolImage.transform.position = new Vector3(960f, 540f, transform.position.z - 150f);

        m_fade.ignoreMouse = true;

        m_closeButton.Disable();

        // The pop and onFinish run before the flight begins, so callers see the screen closed
        // while the icon is still moving.
        if (m_screenStack != null)
        {
            m_screenStack.Pop(this);
        }

        if (onFinish != null)
        {
            onFinish(this);
        }

        FlyToPanel(m_toolImage, s_instatce.m_toolId, finish =>
        {
            if (m_tool != null)
            {
                m_tool.flying = false;
                m_tool = null;
            }
            InventoryPanel.Reload(false);

            // GameObject.Find returns the first object named "toolIcon" in the scene.
            Destroy(GameObject.Find("toolIcon"));
        });
    }

    public override bool freezesStackOnPush
    {
        get { return false; }
    }

    public override void OnResignTop()
    {
        FadeOut();
        base.OnResignTop();
    }

    public override void OnBecameTop()
    {
        FadeIn();
        base.OnBecameTop();
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The in-game menu opens only when this screen is the top of its stack.
            var stack = m_screenStack;
            if (stack != null && stack.Top() == this)
            {
                IngameMenuScreen.DoShow();
            }
        }
    }

    #region FlyToPanel methods
    /// <summary>
    /// Moves obj and all its children to the Default layer. Over time it follows a 200-point spline
    /// from its start through (1680,1080) and (240,1080) at the target z, while shrinking to 0.2
    /// scale. At the end it hides any Sprite, calls the callback with null, and destroys obj unless
    /// told not to.
    /// </summary>
    public static void FlyToPanel(GameElement obj, float time, Vector3 targetPos, System.Action<ToolFoundScreen> onFinishCallback = null, bool destroyObject = true)
    {
        obj.Detach();
        SetChildLayer(obj.transform);

        var z = targetPos.z;
        obj.z = z;

        Transform from;
        if (obj is CompositionSequence)
        {
            var compList = obj.GetObjects<CompositionElement>(false);
            // A composition sequence starts its flight and trail from its first element, or from
            // itself when it has no elements.
            from = compList.Count > 0 ? compList[0].transform : obj.transform;
        }
        else
            from = obj.transform;

        var points = BezierSpline.MakeSimpleSpline(from.position, new Vector3(1680f, 1080f, z), targetPos, new Vector3(240f, 1080f, z), 200);

        obj.gameObject.AddComponent<PositionChanger>().Change(points, 0f, time, ChangeType.StartToEnd);

        obj.gameObject.AddComponent<ScaleChanger>().Change(new Vector3(0.2f, 0.2f, 1f), 0f, time, ChangeType.StartToEnd);
        obj.AddTimer(time, timer =>
        {
            var spriteComponent = obj.gameObject.GetComponent<Sprite>();
            if (spriteComponent != null)
            {
                spriteComponent.Hide();
                spriteComponent.ignoreMouse = true;
            }

            if (onFinishCallback != null)
            {
                onFinishCallback(null);
            }

            if (destroyObject)
            {
                Destroy(obj.gameObject);
            }
        });

        // The trail is parented to the start transform at local z 1 and is removed by its own
        // Timer after the same duration as the flight.
        var go = (GameObject)Instantiate(Resources.Load("particles/ho_trail"), from.position, Quaternion.identity);
        go.transform.parent = from;
        go.transform.localPosition = new Vector3(0f, 0f, 1f);
        go.transform.localScale = new Vector3(1f, 1f, 1f);

        go.AddComponent<Timer>().Init(time, t => Destroy(t.gameObject));
    }

    public static void FlyToPanel(GameElement obj, string toolName, System.Action<ToolFoundScreen> onFinishCallback)
    {
        // Fallback target, used only when no inventory panel exists.
        var endPos = new Vector3(512f, 25f, -5750f);
        var time = 1f;
        if (InventoryPanel.instance != null)
        {
            if (!InventoryPanel.instance.opened)
            {
                InventoryPanel.DoOpen();
            }
            // The scroll animation plays only when more than one tool is alive and no existing
            // slot was found for this one.
            if (GetPosForTool(toolName, out endPos))
                InventoryPanel.instance.PlayScrollingAnimation();

            // When the panel is not locked, the target is raised 200 units, for example slot y 25
            // becomes 225.
            endPos.y += InventoryPanel.instance.Locked ? 0f : 200f;
        }
        AudioSystem.PlaySound("common/item_fly_to_panel_" + Randomizer.Int(1, 3));

        FlyToPanel(obj, time, endPos, onFinishCallback);
        if (InventoryPanel.instance != null)
        {
            // The panel closes 0.25 s after the one-second flight ends.
            InventoryPanel.instance.AddTimer(time + 0.25f, _ =>
            {
                InventoryPanel.DoClose();
            });
        }
    }

    /// <summary>
    /// With more than one alive tool, returns false and the tool's own slot when it is owned and
    /// has a slot. Otherwise it returns true and the first slot. With one tool or none, it gives
    /// the first slot and false.
    /// </summary>
    private static bool GetPosForTool(string toolName, out Vector3 targetPos)
    {
        // если в инвентаре есть какие-либо вещи
        if (Tools.GetAllAlive().Count > 1)
            if (Tools.Have(toolName) && InventoryPanel.instance.getSlotForTool(toolName, out targetPos))
            {
                return false;
            }
            else
            {
                targetPos = InventoryPanel.instance.getFirstSlot();
                return true;
            }
        else
            targetPos = InventoryPanel.instance.getFirstSlot();
        return false;
    }
    #endregion

    private static void DoShow(FindToolTask task, System.Action<ToolFoundScreen> onFinishCallback)
    {
        // The scene object the task points to is destroyed before the popup loads.
        Destroy(task.reference.gameObject);
        DoShow(Tools.Get(task.toolName), onFinishCallback);
    }

    static void SetChildLayer(Transform tr)
    {
        // Recursion covers the whole hierarchy, so every descendant ends up on the Default layer.
        tr.gameObject.layer = LayerMask.NameToLayer("Default");
        foreach (Transform child in tr)
        {
            SetChildLayer(child);
        }
    }

    #region Public methods
    public static void Show(Tool tool, System.Action<ToolFoundScreen> onFinishCallback = null)
    {
        DoShow(tool, onFinishCallback);
    }

    public static void Show(Tool tool, System.Action<ToolFoundScreen> onFinishCallback, float delay)
    {
        // Read by DoShow for this single load only.
        m_showDelay = delay;
        DoShow(tool, onFinishCallback);
    }

    public static void Show(FindToolTask task, System.Action<ToolFoundScreen> onFinishCallback)
    {
        DoShow(task, onFinishCallback);
    }

    public static void Show(FindToolTask task, System.Action<ToolFoundScreen> onFinishCallback, float delay)
    {
        m_showDelay = delay;
        DoShow(task, onFinishCallback);
    }
    #endregion
}
