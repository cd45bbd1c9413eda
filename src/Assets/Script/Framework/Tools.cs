using System.Collections.Generic;

// The registered tools and the player's inventory. The inventory is GameState "tools": the names of the tools
// found so far in the order found, separated by ','; each tool's state and pieces are in GameState too (see Tool).
public static class Tools
{
    private const string GS_TOOLS = "tools";

    private static Dictionary<string, Tool> s_registered = new Dictionary<string, Tool>();

    public static void RegisterTool(Tool tool)
    {
        s_registered[tool.name] = tool;
    }

    public static Dictionary<string, Tool> Registered()
    {
        return s_registered;
    }

    private static List<string> FoundNames()
    {
        string names = GameState.Get<string>(GS_TOOLS, string.Empty);
        return new List<string>(names.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
    }

    // puts a registered tool into the inventory (again); null for an unknown name
    public static Tool Add(string name)
    {
        Tool tool;
        if (name == null || !s_registered.TryGetValue(name, out tool))
        {
            return null;
        }
        List<string> names = FoundNames();
        if (!names.Contains(name))
        {
            names.Add(name);
            GameState.Set(GS_TOOLS, string.Join(",", names.ToArray()));
        }
        tool.state = Tool.State.Found;
        return tool;
    }

    public static void Remove(string name)
    {
        List<string> names = FoundNames();
        if (name != null && names.Remove(name))
        {
            GameState.Set(GS_TOOLS, string.Join(",", names.ToArray()));
            GameState.Remove("tool_state(" + name + ")");
            GameState.Remove("tool_pieces(" + name + ")");
        }
    }

    public static void Set(string name, int state)
    {
        Tool tool = Get(name) ?? Add(name);
        if (tool != null)
        {
            tool.state = state;
        }
    }

    // the tool once found (used up or not), else null
    public static Tool Get(string name)
    {
        Tool tool;
        if (name != null && s_registered.TryGetValue(name, out tool) && FoundNames().Contains(name))
        {
            return tool;
        }
        return null;
    }

    public static bool Have(string name)
    {
        return Get(name) != null;
    }

    public static bool HaveAlive(string name)
    {
        Tool tool = Get(name);
        return tool != null && tool.state != 0;
    }

    public static bool AlreadyBeenUsed(string name)
    {
        Tool tool = Get(name);
        return tool != null && tool.state == 0;
    }

    // in the inventory with all its pieces
    public static bool ReadyToUse(string name)
    {
        Tool tool = Get(name);
        return tool != null && tool.state != 0 && (tool.pieces <= 1 || tool.piecesFound >= tool.pieces);
    }

    // the tools in the inventory, in the order found (a new list)
    public static List<Tool> GetAllAlive()
    {
        List<Tool> tools = new List<Tool>();
        foreach (string name in FoundNames())
        {
            Tool tool;
            if (s_registered.TryGetValue(name, out tool) && tool.state != 0)
            {
                tools.Add(tool);
            }
        }
        return tools;
    }

    public static List<string> GetAllAliveNames()
    {
        List<string> names = new List<string>();
        foreach (Tool tool in GetAllAlive())
        {
            names.Add(tool.name);
        }
        return names;
    }
}
