/*
 * Makes a task that completes when its trigger is clicked while the named inventory tool is
 * active. The state key comes from GameStateName. A click with the matching tool is passed to the
 * inherited handler, which checks the condition and runs the animated execution. Unless the task
 * is multiuse, that click then zeroes the tool's state and drops it. Any other active tool raises
 * onWrongTool.
 */
using UnityEngine;
using System;

public class AnimatedApplyToolTask : AnimatedTriggerTask
{
	private const int priority = 1000;
	private string m_toolName;
	private bool m_multiuse;

	public AnimatedApplyToolTask(string sceneName, string toolName, GameElement trigger, bool multiuse)
	: base (GameStateName(sceneName, toolName, trigger.name), trigger)
	{
		m_toolName = toolName;
		m_multiuse = multiuse;
	}

	public string toolName
	{
		get
		{
			return m_toolName;
		}
	}

	public static string GameStateName(string sceneName, string toolName, string triggerName)
	{
		// Example: scene "hall", tool "key" and trigger "door" give "apl(hall)(key)(door)".
		string result = "apl(" + sceneName + ")(" + toolName + ")(" + triggerName + ")";
		return result;
	}

	public Action<AnimatedApplyToolTask> onWrongTool;

	protected override void OnTriggerClick(MouseResponder trigger)
	{
		InventoryPanel ip = GenericPanel<InventoryPanel>.instance;
		if (ip != null)
		{
			Tool tool = ip.activeTool;
			// With no active tool, or with no inventory panel, a click does nothing at all.
			if(tool != null)
			{
				if (tool.name == m_toolName)
				{
					base.OnTriggerClick(trigger);
					if (!m_multiuse)
					{
						tool.state = 0;
						ip.DropActiveTool(false);
					}
				}
				else
				{
					if (onWrongTool != null)
						onWrongTool(this);
				}
			}
		}
	}

	protected override void Complete ()
	{
		// This replaces the parent's check for an active tool, so completion is recorded even
		// while the tool is still held.
		Scene.m_dontDropTool = true;
		complete = true;
		GameState.Set(name, true);
    }
	
	private void OnTriggerClick(GameEvent gameEvent)
	{
		Tool tool = GenericPanel<InventoryPanel>.instance.activeTool;
		if (tool.name == m_toolName)
		{
			gameEvent.processed = true;
			Scene.m_dontDropTool = true;
			GameState.Set(name, 1);
			complete = true;
			if (!m_multiuse)
			{
				tool.state = 0;
			}
			else
			{
				 gameEvent.shouldDropTool = false;
			}
		}
		else
		{
			if (onWrongTool != null)
				onWrongTool(this);
		}
	}
}
