using System.Collections.Generic;

// What the global hint has learned about the levels; kept with the profile (Profile.GlobalHintData), not saved.
public class GlobalHintData
{
    public Dictionary<string, LevelInfo> GameInfo = new Dictionary<string, LevelInfo>();
    public Dictionary<string, bool> MGReadyStatesInfo = new Dictionary<string, bool>();
    public Dictionary<string, List<MiniQuestsInfo>> MiniQuestsInfo = new Dictionary<string, List<MiniQuestsInfo>>();
    public List<string> VisitedCandidates = new List<string>();
}
