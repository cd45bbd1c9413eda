/*
 * Collects one scene's records in four public lists, each filled by its own Register method in
 * call order. Entries are never merged or removed, so registering the same zone twice gives two
 * entries.
 */
using System.Collections.Generic;

// What GlobalHint learned of a scene when it was left: its tasks, zooms and portals and whether each was available.
public class LevelInfo
{
    public class TaskInfo
    {
        public string zoneName;
        public string toolName;
        public bool available;
    }

    public class ZoomInfo
    {
        public string zoomName;
        public string zoneName;
        public bool available;
    }

    public class PortalInfo
    {
        public string levelName;
        public string zoneName;
        public bool available;
    }

    /// <summary>
    /// Apply-tool tasks record which tool a zone takes; readers iterate these lists directly.
    /// </summary>
    public List<TaskInfo> ApplyToolTasks = new List<TaskInfo>();
    public List<TaskInfo> ToolTasks = new List<TaskInfo>();
    public List<ZoomInfo> Zooms = new List<ZoomInfo>();
    public List<PortalInfo> Portals = new List<PortalInfo>();

    public void RegisterApplyToolTask(string zoneName, string toolName, bool available)
    {
        ApplyToolTasks.Add(new TaskInfo { zoneName = zoneName, toolName = toolName, available = available });
    }

    public void RegisterToolTask(string zoneName, bool available)
    {
        // These tasks carry no tool, so toolName stays null in their entries.
        ToolTasks.Add(new TaskInfo { zoneName = zoneName, available = available });
    }

    public void RegisterZoom(string zoomName, string zoneName, bool available)
    {
        Zooms.Add(new ZoomInfo { zoomName = zoomName, zoneName = zoneName, available = available });
    }

    public void RegisterPortal(string levelName, string zoneName, bool available)
    {
        Portals.Add(new PortalInfo { levelName = levelName, zoneName = zoneName, available = available });
    }
}
