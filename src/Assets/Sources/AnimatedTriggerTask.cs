/*
 * Binds a task to a MouseResponder. The first constructor completes at once when GameState already
 * has the name, and otherwise listens for clicks. The second copies name, completion, callback and
 * trigger from a TriggerTask without subscribing. Complete is skipped while an inventory tool is
 * active.
 */
using UnityEngine;

public class AnimatedTriggerTask : AnimatedTask
{
	public AnimatedTriggerTask(string name, MouseResponder trigger)
	: base(name)
	{
		m_triggerResponder = trigger;
		if(GameState.Has(name))
		{
			complete = true;
		}
		else if(m_triggerResponder != null)
		{
			trigger.onMouseClick += OnTriggerClick;
		}
	}
	public AnimatedTriggerTask(TriggerTask task)
	: base (task.name)
	{
		complete = task.complete;
		m_onComplete = task.onComplete;
        m_triggerResponder = task.trigger;
	}
	
	protected override void Complete ()
	{
		if(GenericPanel<InventoryPanel>.instance != null && GenericPanel<InventoryPanel>.instance.activeTool != null)
		{
			return;
		}
		base.Complete();
	}
}
