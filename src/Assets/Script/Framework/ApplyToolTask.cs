using System;

// Completes when the tool in hand (InventoryPanel.activeTool) is released on its trigger and is the right one;
// a wrong tool calls onWrongTool. Done when GameState has GameStateName(scene, tool, trigger).
public class ApplyToolTask : Task
{
    private string m_toolName;
    private GameElement m_trigger;
    private bool m_multiuse;

    public Action<ApplyToolTask> onWrongTool;

    public ApplyToolTask(string sceneName, string toolName, GameElement trigger, bool multiuse)
        : base(GameStateName(sceneName, toolName, trigger.name))
    {
        m_toolName = toolName;
        m_trigger = trigger;
        m_multiuse = multiuse;
        if (GameState.Has(name))
        {
            complete = true;
        }
        else
        {
            trigger.onMouseClick += OnTriggerClick;
        }
    }

    public static string GameStateName(string sceneName, string toolName, string triggerName)
    {
        return "apl(" + sceneName + ")(" + toolName + ")(" + triggerName + ")";
    }

    public string toolName
    {
        get { return m_toolName; }
    }

    public GameElement trigger
    {
        get { return m_trigger; }
    }

    public bool multiuse
    {
        get { return m_multiuse; }
    }

    private void OnTriggerClick(MouseResponder responder)
    {
        InventoryPanel panel = GenericPanel<InventoryPanel>.instance;
        Tool tool = panel != null ? panel.activeTool : null;
        if (tool == null || complete)
        {
            return;
        }
        if (tool.name != m_toolName)
        {
            if (onWrongTool != null)
            {
                onWrongTool(this);
            }
            return;
        }
        // keeps App from dropping the tool back to its slot after this click
        Scene.m_dontDropTool = true;
        if (!m_multiuse)
        {
            tool.state = 0;
            panel.DropActiveTool(false);
        }
        GameState.Set(name, true);
        complete = true;
    }
}
