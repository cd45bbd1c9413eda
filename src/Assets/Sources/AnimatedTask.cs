/*
 * Serves as the base for click-started tasks. A click checks the optional condition, then runs
 * StartExecution on App.instance, which awaits the start coroutine, calls Complete, then awaits
 * the end coroutine. A failed condition calls onNotCondition instead. Complete marks the task and
 * stores its name as true in GameState, and subclasses override it to add to or skip that step.
 */
using UnityEngine;
using System;
using System.Collections;

public class AnimatedTask : Task
{
	protected MouseResponder m_triggerResponder;
	
	protected IEnumerator m_startCoroutine;
	protected IEnumerator m_endCoroutine;
	private Func<bool> m_condition;
	private Action<Task> m_onNotCondition;
	
	public AnimatedTask(string name)
		: base(name)
	{
		
	}
	
	public MouseResponder trigger 
	{ 
		get 
		{
			return m_triggerResponder; 
		} 
	}
	
	public IEnumerator startCoroutine
	{
		get
		{
			return m_startCoroutine;
		}
		set
		{
			m_startCoroutine = value;
		}
	}
	public IEnumerator endCoroutine
	{
		get
		{
			return m_endCoroutine;
		}
		set
		{
			m_endCoroutine = value;
		}
	}
	
	public Func<bool> condition
	{
		get
		{
			return m_condition;
		}
		set
		{
			m_condition = value;
		}
	}
	
	public Action<Task> onNotCondition
	{
		get
		{
			return m_onNotCondition;
		}
		set
		{
			m_onNotCondition = value;
		}
	}
	
	/// <summary>
	/// A null condition counts as met.
	/// </summary>
	protected virtual void OnTriggerClick(MouseResponder trigger)
	{
		if(condition == null || condition())
		{
			App.instance.StartCoroutine(StartExecution());
		}
		else
		{
			if (onNotCondition != null)
				onNotCondition(this);
		}
	}
	
	protected virtual void Complete()
	{
        complete = true;
        GameState.Set(name, true);
    }
	
	protected virtual IEnumerator StartExecution()
	{
		if(m_startCoroutine != null)
			yield return App.instance.StartCoroutine(m_startCoroutine);
        
		// Complete runs between the two coroutines, so the state is saved before the end animation
		// plays.
		Complete();

		if(m_endCoroutine != null)
			yield return App.instance.StartCoroutine(m_endCoroutine);
	}
}
