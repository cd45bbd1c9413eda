/*
 * Builds and queries a per-profile hint map of the game. For each scene it records which tool,
 * trigger, zoom and portal interactions are still open, along with minigame ready flags and
 * mini-quest conditions. Candidate then decides recursively whether a scene, or a scene reachable
 * from it, offers something the player can do now. RewriteGameInfo stores a snapshot of the
 * current scene while collection is on or data already exists, and GetLevelInfo and Candidate read
 * it back. VisitedCandidates is shared state that keeps one search from revisiting scenes, and
 * ReloadVisitedCandidate resets it to a single scene.
 */
using System.Collections.Generic;
using System;
using System.Linq;


public static class GlobalHint
{
	private static bool m_needCollectGameInfo = false;
	
	/// <summary>
	/// Runs the same two-level walk as CollectLevelInfo, but for the animated task types. Only the
	/// root's direct subtasks and their direct children are read. A task is registered as available
	/// while its trigger accepts the mouse and the task is not complete.
	/// </summary>
	static void AppendLevelInfo(Scene currentScene, LevelInfo sceneInfo)
	{
		Task rootTask = currentScene.globalTask;
		foreach (var task in rootTask.subTasks)
		{
			if(task is AnimatedApplyToolTask)
			{
				AnimatedApplyToolTask now = task as AnimatedApplyToolTask;
				sceneInfo.RegisterApplyToolTask(now.trigger.name, now.toolName,  !now.trigger.ignoreMouse && !now.complete );
			}
			if(task is AnimatedFindToolTask)
			{
				AnimatedFindToolTask now = task as AnimatedFindToolTask;
				if (now.trigger)
				{
					sceneInfo.RegisterToolTask(now.trigger.name, !now.trigger.ignoreMouse && !now.complete );
				}
			}
			if(task is AnimatedTriggerTask)
			{
				AnimatedTriggerTask now = task as AnimatedTriggerTask;
				sceneInfo.RegisterToolTask(now.trigger.name, !now.trigger.ignoreMouse && !now.complete );
			}
			if(task.subTasks.Count != 0)
			{
				foreach (var t in task.subTasks)
				{
					if(t is AnimatedApplyToolTask)
					{
						AnimatedApplyToolTask now = t as AnimatedApplyToolTask;
						sceneInfo.RegisterApplyToolTask(now.trigger.name, now.toolName,  !now.trigger.ignoreMouse && !now.complete );
					}
					if(t is AnimatedFindToolTask)
					{
						AnimatedFindToolTask now = t as AnimatedFindToolTask;
						if (now.trigger)
						{
							sceneInfo.RegisterToolTask(now.trigger.name, !now.trigger.ignoreMouse && !now.complete );
						}
					}
					if(t is AnimatedTriggerTask)
					{
						AnimatedTriggerTask now = t as AnimatedTriggerTask;
						sceneInfo.RegisterToolTask(now.trigger.name, !now.trigger.ignoreMouse && !now.complete );
					}
				}
			}
		}
	}
	
	
	public static GlobalHintData CurrentGHD
	{
		get
		{
			// A loaded profile always wins. The static fallback is used only when no profile
			// exists, and it is kept across calls so data gathered without a profile is not
			// dropped.
			if(Profiles.current != null)
			{
				return Profiles.current.GlobalHintData;
			}
			else if(s_currentGHD == null)
			{
				s_currentGHD = new GlobalHintData();
				return s_currentGHD;
			}
			else
			{
				return s_currentGHD;
			}
		}
	}
	
	public static bool NeedCollectGameInfo
	{
		get
		{
			return m_needCollectGameInfo;
		}
		set
		{
			m_needCollectGameInfo = value;
		}
	}
	
	private static GlobalHintData s_currentGHD = null;
	
	public static bool Available
	{
		get
		{	
			// True when collection is switched on or some level info is already stored; the
			// writers below do nothing otherwise.
			if(m_needCollectGameInfo)
			{
				return true;
			}
			return ((CurrentGHD.GameInfo.Count != 0));
		}
	}
	
	public static void ShowLogIfNeeded(string message)
	{
		if(m_needCollectGameInfo)
		{
			UnityEngine.Debug.Log(message);
		}
	}

	public static void RegisterMiniQuestInfo(string sceneName, string objectName, string readyStateName, bool readyStateValue = true)
	{
        
		if(Available)
		{
			ShowLogIfNeeded("+add miniquest info");
			MiniQuestsInfo m = new MiniQuestsInfo();
			m.objectName = objectName;
			m.readyStateName = readyStateName;
			m.readyStateValue = readyStateValue;
			
			// The first entry for a scene creates its list. Later entries are skipped when the
			// list already contains an equal item.
			if(!CurrentGHD.MiniQuestsInfo.ContainsKey(sceneName))
			{
				List<MiniQuestsInfo> l = new List<MiniQuestsInfo>();
				l.Add(m);
				CurrentGHD.MiniQuestsInfo.Add(sceneName, l);
				return;
			}
			else
			{
				if(!CurrentGHD.MiniQuestsInfo[sceneName].Contains(m))
				{
					CurrentGHD.MiniQuestsInfo[sceneName].Add(m);
				}
			}
		}
	}
	
	public static List<MiniQuestsInfo> GetMiniQuestsInfo(string sceneName)
	{
		if(CurrentGHD.MiniQuestsInfo.ContainsKey(sceneName))
		{
			return CurrentGHD.MiniQuestsInfo[sceneName];
		}
		return null;
	}
    
    public static void ReloadVisitedCandidate(string sceneName)
    {
        CurrentGHD.VisitedCandidates.Clear();
        CurrentGHD.VisitedCandidates.Add(sceneName);
    }
	
	/// <summary>
	/// Besides returning the info, this marks the level as visited, which lets Candidate stop on
	/// scenes that link back to each other. An unknown level is only logged and is not marked.
	/// </summary>
	public static LevelInfo GetLevelInfo(string levelName)
	{
		if(CurrentGHD.GameInfo.ContainsKey(levelName))
		{
			CurrentGHD.VisitedCandidates.Add(levelName);
			return CurrentGHD.GameInfo[levelName];
		}
		else
		{
			ShowLogIfNeeded("no info about " + levelName);
			
		}
		return null;
	}
	
	public static bool? GetMGReadyState(string mgName)
	{
		if(CurrentGHD.MGReadyStatesInfo.ContainsKey(mgName))
		{
			return CurrentGHD.MGReadyStatesInfo[mgName];
		}
		return null;
	}

	/// <summary>
	/// Checks in a fixed order and returns on the first hit: apply-tool tasks whose tool is alive
	/// and assembled, any open find or trigger task, any mini-quest whose game-state flag has the
	/// wanted value, open zooms checked recursively, then open portals. A scene already visited
	/// answers false at once.
	/// </summary>
	public static bool Candidate(string sceneName)
	{
		if(CurrentGHD.VisitedCandidates.Contains(sceneName))
		{
			return false;
		}
		bool candidate = false;
		LevelInfo info = GetLevelInfo(sceneName);
		
		if( info == null)
		{
			return candidate;
		}
        

		                    
		if(info.ApplyToolTasks.Count != 0)
		{
			foreach (var appTool in info.ApplyToolTasks)
			{
				if(appTool.available)
				{
					foreach (var tool in Tools.GetAllAlive())
					{
						if(appTool.toolName == tool.name)
						{
							// A tool is ready when it has at most one piece or all of its pieces
							// are found. For example, pieces 3 with piecesFound 2 is not ready,
							// while 3 of 3 is.
							if(tool.pieces <= 1 || tool.piecesFound >= tool.pieces)
							{
								candidate = true;
								break;
							}
						}
					}
				}
			}
			if(candidate)
			{
				return candidate;
			}
		}
		if(info.ToolTasks.Count != 0)
		{
			foreach (var tool in info.ToolTasks)
			{
				if(tool.available)
				{
					candidate = true;
					break;
				}
			}
			if(candidate)
			{
				return candidate;
			}
		}
		
		if(CurrentGHD.MiniQuestsInfo.ContainsKey(sceneName))
		{
			foreach (var mQuest in CurrentGHD.MiniQuestsInfo[sceneName])
			{
				// A missing flag reads as false, so a quest whose readyStateValue is false counts
				// as ready until the flag is set true.
				if((bool)GameState.Get(mQuest.readyStateName, false) == mQuest.readyStateValue)
				{
					candidate = true;
					break;
				}
			}
			if(candidate)
			{
				return candidate;
			}
		}
		
		if(info.Zooms.Count != 0)
		{
			foreach (var item in info.Zooms) 
			{
				if(item.available)
				{
					if(Candidate(item.zoomName))
					{                        
						candidate = true;
						break;
					}
				}
			}
			if(candidate)
			{
				return candidate;
			}
		}

		if(info.Portals.Count != 0)
		{
			foreach (var eachPortal in info.Portals)
			{
				if(eachPortal.available)
				{
					// Minigame portals, whose level names contain _mg_, are tried first by
					// recursion and then by the stored ready flag from RewriteGameInfo. If neither
					// hits, the same level is passed to Candidate again just below.
					if(eachPortal.levelName.Contains("_mg_"))
					{
						if(Candidate(eachPortal.levelName))
						{
							candidate = true;
							break;	
						}
						
						else if(GetMGReadyState(eachPortal.levelName).HasValue)
						{
							if(GetMGReadyState(eachPortal.levelName).Value)
							{
								candidate = true;
								break;	
							}
						}
					}
					if(Candidate(eachPortal.levelName))
					{
						candidate = true;
						break;	
					}
				}
			}
			if(candidate)
			{
                return candidate;
			}
		}

		return candidate;
	}
	
	/// <summary>
	/// Takes a snapshot of the current scene. Plain task types come from the two-level walk here
	/// and animated types come from AppendLevelInfo, both into the same LevelInfo. Every portal is
	/// then registered as a zoom when its key contains _zoom_, otherwise as a portal, and counts as
	/// available while it accepts the mouse.
	/// </summary>
	private static LevelInfo CollectLevelInfo(Scene currentScene)
	{
		LevelInfo sceneInfo = new LevelInfo();
		
		Task rootTask = currentScene.globalTask;
		
		
		foreach (var task in rootTask.subTasks)
		{
			if(task is ApplyToolTask)
			{
				ApplyToolTask now = task as ApplyToolTask;
				sceneInfo.RegisterApplyToolTask(now.trigger.name, now.toolName,  !now.trigger.ignoreMouse && !now.complete );
			}
			if(task is FindToolTask)
			{
				FindToolTask now = task as FindToolTask;
				if (now.trigger)
				{
					sceneInfo.RegisterToolTask(now.trigger.name, !now.trigger.ignoreMouse && !now.complete );
				}
			}
			if(task is TriggerTask)
			{
				TriggerTask now = task as TriggerTask;
				sceneInfo.RegisterToolTask(now.trigger.name, !now.trigger.ignoreMouse && !now.complete );
			}
			if(task.subTasks.Count != 0)
			{
				foreach (var t in task.subTasks)
				{
					if(t is ApplyToolTask)
					{
						ApplyToolTask now = t as ApplyToolTask;
						sceneInfo.RegisterApplyToolTask(now.trigger.name, now.toolName,  !now.trigger.ignoreMouse && !now.complete );
					}
					if(t is FindToolTask)
					{
						FindToolTask now = t as FindToolTask;
						if (now.trigger)
						{
							sceneInfo.RegisterToolTask(now.trigger.name, !now.trigger.ignoreMouse && !now.complete );
						}
					}
					if(t is TriggerTask)
					{
						TriggerTask now = t as TriggerTask;
						sceneInfo.RegisterToolTask(now.trigger.name, !now.trigger.ignoreMouse && !now.complete );
					}
				}
			}
		}
		
		AppendLevelInfo(currentScene, sceneInfo);
		
		var portals = currentScene.portals;
		foreach (var portal in portals)
		{
			if(portal.Key.Contains("_zoom_"))
			{
				sceneInfo.RegisterZoom(portal.Key, portal.Value.name,  !portal.Value.ignoreMouse);
			}
			else
			{
				sceneInfo.RegisterPortal(portal.Key, portal.Value.name,  !portal.Value.ignoreMouse);
			}
		}
		
		return sceneInfo;
	}
	
	
	
	/// <summary>
	/// Replaces any earlier snapshot of this scene, so the stored state reflects the moment of this
	/// call. Minigame scenes also store their readyToPlay flag for Candidate's _mg_ portal check.
	/// </summary>
	public static void RewriteGameInfo(Scene currentScene)
	{
		
		if(Available)
		{
			if(!CurrentGHD.GameInfo.ContainsKey(currentScene.name))
			{
				CurrentGHD.GameInfo.Add(currentScene.name, CollectLevelInfo(currentScene));
				ShowLogIfNeeded("+add levelinfo " + currentScene.name);
			}
			else
			{
				CurrentGHD.GameInfo[currentScene.name] = CollectLevelInfo(currentScene);
				ShowLogIfNeeded("*rewrite levelinfo " + currentScene.name);
			}
			
			if(currentScene is MinigameScene)
			{
				if(!CurrentGHD.MGReadyStatesInfo.ContainsKey(currentScene.name))
				{
					CurrentGHD.MGReadyStatesInfo.Add(currentScene.name, (currentScene as MinigameScene).readyToPlay);
					ShowLogIfNeeded("+add minigame ready state " + currentScene.name);
				}
				else
				{
					CurrentGHD.MGReadyStatesInfo[currentScene.name] = (currentScene as MinigameScene).readyToPlay;
					ShowLogIfNeeded("*rewrite minigame ready state " + currentScene.name);
				}
			}

		}
	}
    
}
