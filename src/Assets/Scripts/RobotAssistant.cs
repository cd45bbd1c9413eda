/*
 * Keeps the global state of a robot helper: whether it is active, whether it is in interactive
 * mode with its own sprite and inventory, and whether it sits at its start position. Activate
 * switches to Active only when the scene has robot zones, meaning open animated tasks with a start
 * coroutine or usable portals tagged robot_portal. StartRobotInteractive and StopRobotInteractive
 * swap the normal inventory panel for the robot's panel and lend or take back a stored tool.
 * FlyToPosition sends the robot out and back, either by moving the sprite or by playing two
 * animations, and ignores new requests until it has returned.
 */
using System;
using Actions;
using Action = System.Action;

using UnityEngine;

public static class RobotAssistant
{
    private const string ROBOT_PORTAL_KEY       = "robot_portal";

    private static Sprite               m_layerOnScene;
    private static Vector3?             m_positionOnScene;
    private static State                m_state = State.Deactive;
    private static bool                 m_interactive = false;
    private static bool                 m_inStartPosition = true;
    private static Action               m_onActivated = null;
    private static Action               m_onDeactivated = null;
    
    public static bool interactive
    {
        get
        {
            return m_interactive;
        }
        // Entering interactive mode hides the robot button on the in-game panel and leaving it
        // shows the button again. The panel is skipped when no instance exists, but the flag is
        // stored either way.
        private set
        {
            if(IngamePanel.instance != null)
            {
                if(value)
                {
                    IngamePanel.instance.HideRobotAssistant();
                }
                else
                {
                    IngamePanel.instance.ShowRobotAssistant();
                }
            }
            m_interactive = value;
        }
    }

    public static bool inStartPosition
    {
        get
        {
            return m_inStartPosition;
        }
        set
        {
            m_inStartPosition = value;
        }
    }

    public static Vector3? positionOnScene
    {
        get
        {
            return m_positionOnScene;
        }
        set
        {
            m_positionOnScene = value;
        }
    }

    public static Sprite layerOnScene
    {
        get
        {
            return m_layerOnScene;
        }
        set
        {
            m_layerOnScene = value;
        }
    }

    public static Action onActivated
    {
        get
        {
            return m_onActivated;
        }
        set
        {
            m_onActivated = value;
        }
    }

    public static Action onDeactivated
    {
        get
        {
            return m_onDeactivated;
        }
        set
        {
            m_onDeactivated = value;
        }
    }

    public static void Activate(Scene currentScene)
    {
        if(SceneHaveRobotZones(currentScene))
        {
            if (onActivated != null)
                onActivated();
        
            SetState(State.Active);
        }
    }

    public static State state
    {
        get
        {
            return m_state;
        }
    }

    public static void SetState(State inState)
    {
        // While interactive, every state change hides the panel's robot button again.
        m_state = inState;
        
        if(interactive && IngamePanel.instance != null)
            IngamePanel.instance.HideRobotAssistant();
    }

    public static void StartRobotInteractive(Sprite robotSprite, Vector3 pos)
    {
        // The position is saved before the sprite is placed because sprite-based flights return to
        // it; robotSprite must not be null, since its pos is set at once.
        positionOnScene = pos;
        layerOnScene = robotSprite;

        layerOnScene.pos = positionOnScene.Value;
        
        interactive = true;
        
        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<RobotInventoryPanel>.Show();

        // The tool named under robot_inventory_tool is added while interactive and removed again
        // in StopRobotInteractive.
        if(GameState.Has("robot_inventory_tool"))
        {
            Tools.Add(GameState.Get("robot_inventory_tool") as string);
        }
        
        RobotInventoryPanel.Reload();

        Show();
    }

    public static void StopRobotInteractive()
    {
        Hide();
        
        interactive = false;
        
        // Runs after interactive is cleared, so it does not hide the robot button, which the next
        // lines then show.
        SetState(State.Deactive);

        if(IngamePanel.instance != null)
            IngamePanel.instance.ShowRobotAssistant();
            
        GenericPanel<RobotInventoryPanel>.Hide();
        
        if(GameState.Has("robot_inventory_tool"))
        {
            Tools.Remove(GameState.Get("robot_inventory_tool") as string);
        }
        
        InventoryPanel.Reload(true);
    }

    public static void Deactivate()
    {
        if (onDeactivated != null)
            onDeactivated();
    
        SetState(State.Deactive);
        
        // Refreshes the panel's robot indicator now that the robot is inactive.
        ShowBackLightIfNeeded(Scene.CurrentScene);
    }

    public static void Show()
    {
        if(interactive)
            layerOnScene.Show();
    }

    public static void Hide()
    {
        if(interactive)
            layerOnScene.Hide();
    }

    public static void FlyToPosition(Vector3 position, Action onComplete, Action onClick = null, Action onReturned = null)
    {
        // Does nothing unless the robot is parked. The sprite moves over 2 seconds to the target's
        // x and y at z -499, then onComplete runs. It then flies back over 2 seconds to
        // positionOnScene, which must be set, and is marked parked before onReturned runs and the
        // robot deactivates.
        if(inStartPosition)
        {
            if(onClick != null)
                onClick();
            
            inStartPosition = false;
            layerOnScene.RunAction(Sequence.Create(MoveTo.Create(2.0f, new Vector3(position.x, position.y, -499.0f)), CallFunc.Create(() => {

                if(onComplete != null)
                    onComplete();
                
                layerOnScene.RunAction(Sequence.Create(MoveTo.Create(2.0f, new Vector3(positionOnScene.Value.x, positionOnScene.Value.y, -499.0f)), CallFunc.Create(() => {
                    
                    inStartPosition = true;
                    if(onReturned != null)
                        onReturned();
                    Deactivate();
                })));
            })));
        }
    }

    public static void FlyToPosition(CompositionSequence animationForward, CompositionSequence animationBack, Action onComplete, Action onClick = null, Action onReturned = null)
    {
        // The sprite is hidden while animationForward plays, the back animation starts when it
        // finishes, and the sprite reappears at the end. Unlike the other overload, this one does
        // not call Deactivate.
        if(inStartPosition)
        {
            m_layerOnScene.Hide();
            inStartPosition = false;
            if(onClick != null)
                onClick();

            animationForward.ShowAndPlay();
            animationForward.onFinish = delegate(CompositionSequence finish) {
                if(onComplete != null)
                    onComplete();
                
                animationForward.StopAndHide();
                animationBack.ShowAndPlay();
                
                animationBack.onFinish = delegate(CompositionSequence back) {
                    m_layerOnScene.Show();
                    inStartPosition = true;
                    if(onReturned != null)
                        onReturned();
                    
                    animationBack.StopAndHide();
                };
                
            };
        }
    }
    
    /// <summary>
    /// An animated direct subtask counts when it has a start coroutine, is not complete, and has
    /// either no trigger or a trigger that accepts the mouse. A portal counts when its userInfo
    /// holds robot_portal and it is visible and accepts the mouse.
    /// </summary>
    public static bool SceneHaveRobotZones(Scene currentScene)
    {
        if(currentScene == null) return false;
        
        foreach(var v in currentScene.globalTask.subTasks)
        {
            var at = v as AnimatedTask;
            if(at != null && at.startCoroutine != null && !v.complete)
            {
                if(at.trigger == null || !at.trigger.ignoreMouse)
                {
                    return true;
                }
            }
        }
        
        foreach(var v in currentScene.portals.Values)
        {
            if(v.userInfo.ContainsKey(ROBOT_PORTAL_KEY) && v.visible && !v.ignoreMouse)
            {
                return true;
            }
        }
        
        return false;
    }
    
    public static void ShowBackLightIfNeeded(Scene currentScene)
    {
        if(IngamePanel.instance == null){ return; }

        var animationRobotEnable = IngamePanel.instance.m_animationRobotEnable;
        var animationRobotNotActive = IngamePanel.instance.m_animationRobotNotActive;
        
        // Acts only when the enable animation exists, the robot is not interactive, and one of the
        // two indicators is visible. With robot zones the enable animation plays and the inactive
        // image hides, otherwise the reverse.
        if(animationRobotEnable != null && !interactive)
        {
            if(animationRobotEnable.visible || animationRobotNotActive.visible)
            {
                if(SceneHaveRobotZones(currentScene))
                {
                    animationRobotEnable.ShowAndPlay();
                    animationRobotNotActive.Hide();
                }
                else
                {
                    animationRobotEnable.StopAndHide();
                    animationRobotNotActive.Show();
                }
            }
        }   
    }
    
    /// <summary>
    /// The code shown here only ever sets Deactive and Active.
    /// </summary>
    public enum State
    {
        Deactive,
        Deactivation,
        Active,
        Activation,
    }
}
