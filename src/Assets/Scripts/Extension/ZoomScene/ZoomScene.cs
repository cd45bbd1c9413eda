/*
 * A modal zoom overlay scene. Awake puts a full-screen, half-transparent black close zone behind
 * the content, and OnAwake then creates a close button; clicks on either go to Close. Close
 * ignores input while the scene is disabling, closing or fading, and also ignores close-zone
 * clicks that land inside the zoom area. DoClose then runs once: it fires onClose and pops the
 * scene. The fades raise m_fading for 0.5 s, and showing a postcard keeps the scene faded until
 * the postcard finishes. HintCandidate picks a responder to point at: apply-tool tasks come first,
 * then find-tool and trigger tasks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class ZoomScene : Scene
{
    /// <summary>
    /// Shared by every instance, so the texture is fetched only for the first zoom scene.
    /// </summary>
    private static Texture s_closeButtonTexture = null;

    private bool m_enabled = true;
    /// <summary>
    /// While true, OnBecameTop skips the fade-in. It is set during a postcard and cleared by
    /// FadeBackFromNowhere.
    /// </summary>
    protected bool m_stayFadedOut = false;
    /// <summary>
    /// Subclasses assign this before calling base.Awake, because ZoomSceneSquare.Awake reads it to
    /// shift the scene.
    /// </summary>
    protected Vector2 offset { get; set; }
    protected Sprite m_border = null;
    protected Sprite m_glow = null;
    /// <summary>
    /// Set by DisableAt so that Close does nothing during the delay before Disable runs.
    /// </summary>
    private bool m_disabling = false;
    /// <summary>
    /// True for 0.5 s after FadeIn or FadeOut, which is the fade length. Close is ignored during
    /// that time.
    /// </summary>
    private bool m_fading = false;

    protected ColorPlane m_closeZone = null;
    protected Button m_closeButton = null;

    /// <summary>
    /// Guards DoClose so its teardown and onClose run only once.
    /// </summary>
    private bool m_closing = false;

    public Action<ZoomScene> onClose;

    /// <summary>
    /// Runs at the end of Awake, after the close zone exists.
    /// </summary>
    private void OnAwake()
    {
        if (s_closeButtonTexture == null)
        {
            s_closeButtonTexture = WebPTexturesCache.GetTextureEx("gui/zoom/button_close");
        }

        m_closeButton = Button.Create("close_button", null, s_closeButtonTexture, new Vector2(98, 98));
        m_closeButton.onMouseClick = Close;
        // Once the zoom closes, the parent scene decides whether its return button should show.
        onClose += (zoomScene) => IngamePanel.instance.ShowReturnButtonIfNeeded(GetParentScene());

        PlaySound("common/zoom_open", false);
    }
    
    /// <summary>
    /// Wraps the virtual test so that Close gets the answer through a ref flag.
    /// </summary>
    private void IsPointInside(Vector2 point, ref bool res)
    {
        res = isPointInside(point);
    }

    /// <summary>
    /// The base class has no zoom area, so every click on the close zone closes the scene.
    /// ZoomSceneSquare overrides this with its rectangle.
    /// </summary>
    protected virtual bool isPointInside(Vector2 point)
    {
        return false;
    }

    public override void FadeIn(float to)
    {
        m_fading = true;
        if (m_closeZone != null)
        {
            // The dim layer is capped at 0.5 opacity to match Awake. For example, FadeIn(1) gives
            // 0.5 and FadeIn(0.3) gives 0.3.
            m_closeZone.gameObject.AddComponent<OpacityChanger>().Change(0.0f, Mathf.Min(0.5f, to), 0.0f, 0.5f, ChangeType.StartToEnd);
        }
        if (m_closeButton != null)
        {
            m_closeButton.gameObject.AddComponent<OpacityChanger>().Change(0.0f, to, 0.0f, 0.5f, ChangeType.StartToEnd);
        }
        if (m_border != null)
        {
            m_border.gameObject.AddComponent<OpacityChanger>().Change(0.0f, to, 0.0f, 0.5f, ChangeType.StartToEnd);
        }
        Invoke("DropFadingFlag", 0.5f);
    }

    public override void FadeOut()
    {
        m_fading = true;
        m_closeZone.FadeOut();

        if (m_closeButton != null)
            m_closeButton.FadeOut();

        if (m_border != null)
        {
            m_border.hitTestBoundsOnly = true;
            m_border.FadeOut();
        }

        Invoke("DropFadingFlag", 0.5f);
    }

    private void DropFadingFlag()
    {
        m_fading = false;
    }

    public override void CorrectSparkle(Sparkle sp)
    {
        base.CorrectSparkle(sp);

        // Layer 20 is the only layer the zoom cameras in ZoomSceneRound and ZoomSceneSquare render
        // (cullingMask 1 << 20). Sparkles placed on it therefore appear in the zoomed image.
        sp.gameObject.layer = 20;
    }

    public override void OnResignTop()
    {
        FadeOut();
        // The child sequence named window_animation fades along with the overlay. The same pairing
        // happens in OnBecameTop.
        GetChild("window_animation", false).GetComponent<CompositionSequence>().FadeOut();
        base.OnResignTop();
    }

    public override void OnBecameTop()
    {
        if (m_stayFadedOut == false)
            FadeIn();

        GetChild("window_animation", false).GetComponent<CompositionSequence>().FadeIn();

        base.OnBecameTop();
        IngamePanel.instance.ShowReturnButtonIfNeeded(this);
    }

    private void OpenInventory()
    {
    }

    protected override void ShowPostCard(GameElement postcard, Action onFinish = null)
    {
        // Input is blocked for 1 s while the transition plays.
        m_inputBlocker.Show();
        AddTimer(1.0f, (Timer timer) => m_inputBlocker.Hide());

        FadeOutAndStayThere();
        // The fade plane's depth is moved while the postcard shows. FadeBackFromNowhere restores
        // it to -700.
        m_fade.z = -995.0f;

        // The fade-back is appended to the caller's callback, so the scene returns after the
        // postcard whether or not a callback was given.
        if (onFinish != null)
            onFinish += FadeBackFromNowhere;
        else
            onFinish = FadeBackFromNowhere;

        base.ShowPostCard(postcard, onFinish);
    }

    private void FadeOutAndStayThere()
    {
        FadeOut();
        m_stayFadedOut = true;
    }

    private void FadeBackFromNowhere()
    {
        m_inputBlocker.Show();
        AddTimer(1.0f, (Timer timer) => m_inputBlocker.Hide());

        m_fade.z = -700.0f;

        // If Disable ran during the postcard, the blocker and fade depth are still restored, but
        // the scene stays faded out.
        if (m_enabled == false)
            return;

        m_stayFadedOut = false;
        FadeIn();
    }


    public override void Awake()
    {
        base.Awake();

        GameObject closeZone = new GameObject("close_zone");
        closeZone.transform.parent = transform;
        m_closeZone = closeZone.AddComponent<ColorPlane>();
        m_closeZone.transform.position = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, 1.0f);

        // Takes the larger of screen and view size on each axis. For example, a 1024x768 screen
        // with a 1366x768 view gives a 1366x768 plane.
        Vector2 size2D = new Vector2(Mathf.Max(App.ScreenWidth, UI.viewSize.x), Mathf.Max(App.ScreenHeight, UI.viewSize.y));

        // With the hot spot at half the size, the plane centres on the screen-centre position set
        // above.
        m_closeZone.hotSpot = size2D / 2.0f;
        m_closeZone.Init(size2D);
        m_closeZone.transform.parent = transform;
        m_closeZone.renderer.sharedMaterial.color = Color.black;
        m_closeZone.opacity = 0.5f;
        m_closeZone.onMouseClick = Close;

        OnAwake();
    }

    public override void Start()
    {
        base.Start();
    }

    public bool enabled
    {
        get { return m_enabled; }
    }

    /// <summary>
    /// m_dontDropTool is set after DoClose on every path that reaches it, including close-button
    /// clicks.
    /// </summary>
    public void Close(MouseResponder closeZone)
    {
        if (m_disabling || m_closing || m_fading)
            return;

        // Only close-zone clicks are tested against the zoom area. The close button always closes.
        if (m_closeZone == closeZone)
        {
            bool res = false;
            // The test uses the current mouse position, not a position carried by the responder.
            Vector2 hitPoint = (Vector2)App.mousePosition;
            IsPointInside(hitPoint, ref res);
            if (res)
                return;
        }
        DoClose();
        m_dontDropTool = true;
    }

    public void Close(GameEvent gameEvent)
    {
        Close((MouseResponder)gameEvent.author);
        // The event counts as processed only if a close actually started. It stays unprocessed if
        // Close bailed out or the click hit the zoom area.
        gameEvent.processed = m_closing;
    }

    /// <summary>
    /// Bypasses Close's disabling and fading checks. Only DoClose's m_closing guard still applies
    /// when it fires after time seconds.
    /// </summary>
    public void CloseAt(float time = 0)
    {
        Invoke("DoClose", time);
    }

    private void DoClose()
    {
        if (m_closing == true)
            return;
        m_closing = true;

        // Mouse input to the close controls stops at once, so no second click lands while the
        // scene is popped.
        if (m_closeZone != null)
            m_closeZone.ignoreMouse = true;
        if (m_closeButton != null)
            m_closeButton.Disable();

        if (onClose != null)
            onClose(this);

        // Without a screen stack, closing only fires onClose.
        if (m_screenStack != null)
            m_screenStack.Pop(this);
    }

    /// <summary>
    /// Records the name + "_disabled" = 1 entry in GameState and then closes. With m_enabled false,
    /// a pending FadeBackFromNowhere will not fade the scene back in.
    /// </summary>
    public void Disable()
    {
        m_enabled = false;

        GameState.Set(name + "_disabled", 1f);
        DoClose();
    }

    /// <summary>
    /// The close button is disabled at once, and m_disabling keeps Close inert until Disable fires
    /// after time seconds.
    /// </summary>
    public void DisableAt(float time)
    {
        if (m_closeButton != null)
            m_closeButton.Disable();

        m_disabling = true;
        Invoke("Disable", time);
    }

    /// <summary>
    /// Linear search that returns the first responder with a matching name, or null. With no
    /// container it scans every MouseResponder found by GetObjects(true).
    /// </summary>
    MouseResponder GetResponderByName(string name, List<MouseResponder> searchContainer = null)
    {
        List<MouseResponder> responders;
        if (searchContainer != null)
            responders = searchContainer;
        else
            responders = this.GetObjects<MouseResponder>(true);

        foreach (MouseResponder resp in responders)
        {
            if (resp.name == name)
            {
                return resp;
            }
        }
        return null;
    }

    /// <summary>
    /// Keys of activeTasks are used as responder names. The first pass collects responders for
    /// unfinished apply-tool tasks whose trigger takes mouse input and whose tool is among
    /// Tools.GetAllAliveNames.
    /// </summary>
    public override Vector2? HintCandidate()
    {

        List<MouseResponder> reallyHintableResponders = new List<MouseResponder>();

        foreach (var task in activeTasks)
        {
            foreach (var subTask in task.Value)
            {
                if (!m_hintIgnoredTasks.Contains(subTask.name))
                    if (subTask is ApplyToolTask)
                    {
                        if (!subTask.complete)
                            if ((subTask as ApplyToolTask).trigger.ignoreMouse == false)
                            {
                                if (Tools.GetAllAliveNames().Contains((subTask as ApplyToolTask).toolName))
                                {
                                    MouseResponder toolResp = GetResponderByName(task.Key);
                                    if (toolResp != null)
                                    {
                                        reallyHintableResponders.Add( toolResp );
                                        break; // if we have at least one apply tool task, this scene will be the one indicated
                                    }
                                }
                            }
                    }
            }
        }

        // A single candidate is returned directly. With several, Randomizer.Select receives a
        // predicate rejecting the responder hinted last time, and the pick is stored in
        // lastHintedName.
        if (reallyHintableResponders.Count != 0)
        {
            if (reallyHintableResponders.Count == 1)
            {
                OpenInventory();

                lastHintedName = reallyHintableResponders[0].name;
                return reallyHintableResponders[0].transform.position;
            }
            OpenInventory();

            MouseResponder resp = Randomizer.Select<MouseResponder>(reallyHintableResponders, zone =>
            {
                return zone.name != lastHintedName;
            });

            lastHintedName = resp.name;
            return resp.transform.position;
        }


        // The second pass runs only when no apply-tool candidate exists. It collects unfinished
        // find-tool or trigger tasks whose responder accepts mouse input.
        List<MouseResponder> questionTaskResponders = new List<MouseResponder>();

        foreach (var task in activeTasks)
        {
            foreach (var subTask in task.Value)
            {
                if ( (!m_hintIgnoredTasks.Contains(subTask.name)) && (!subTask.complete) )
                {
                    if ( ( (subTask is FindToolTask) || (subTask is TriggerTask) ) )
                    {
                        MouseResponder resp = GetResponderByName(task.Key);
                        if ((resp != null) && (resp.ignoreMouse == false))
                        {
                            questionTaskResponders.Add(resp);
                            break;
                        }
                    }
                }
            }
        }

        if (questionTaskResponders.Count != 0)
        {
            if (questionTaskResponders.Count == 1)
            {
                lastHintedName = questionTaskResponders[0].name;
                return questionTaskResponders[0].transform.position;
            }

            MouseResponder resp = Randomizer.Select<MouseResponder>(questionTaskResponders, zone =>
            {
                return zone.name != lastHintedName;
            });
           
            lastHintedName = resp.name;
            return resp.transform.position;
        }


        // Null means this scene has nothing to hint.
        return null;
    }
}
