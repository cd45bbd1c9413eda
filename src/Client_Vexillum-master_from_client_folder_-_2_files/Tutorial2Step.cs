using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A step finishes once every object in availableObjects is marked used. Used marks are also kept
/// in GameState, so progress survives a restart of the step.
/// </summary>
public class Tutorial2Step
{
	#region Public members

	public enum StepAction
	{
		None,
		/// <summary>
		/// Complete step
		/// </summary>
		Complete,

		/// <summary>
		/// Buttons all actived
		/// </summary>
		AcivateAllResponders
	}

	public enum DisplayAction
	{
		None,
		Show,
		Hide,
		ShowAllArrows,
		HideAllArrows
	}


	public delegate void TutorialObjectHandler(Tutorial2Step step, TutorialActionObject element);
	public delegate void TutorialStepEventHandler(Tutorial2Step step);


	public class TutorialActionObject
	{
		/// <summary>
		/// Responder for listen action
		/// </summary>
		public MouseResponder element { get; set; }
		/// <summary>
		/// Action with visualization
		/// </summary>
		public DisplayAction displayAction { get; set; }
		/// <summary>
		/// Action with step
		/// </summary>
		public StepAction stepAction { get; set; }
		/// <summary>
		/// True if element already used
		/// </summary>
		public bool alredyUsed { get; set; }
		/// <summary>
		/// Name of action element
		/// </summary>
		public string elementName { get; set; }
	};


	/// <summary>
	/// Invokes when step recive element interaction
	/// </summary>
	public event TutorialObjectHandler onTutorialObjectAction;

	/// <summary>
	/// Invokes when tutorial step starts
	/// </summary>
	public event TutorialStepEventHandler onStart;

	/// <summary>
	/// Invokes when tutorial steps complete
	/// </summary>
	public event TutorialStepEventHandler onFinish;

	/// <summary>
	/// Show text on this step
	/// </summary>
	public string text { get { return m_text; } set { m_text = value; } }

	/// <summary>
	/// Text on action button
	/// </summary>
	public string actionText { get { return m_actionText; } set { m_actionText = value; } }

	/// <summary>
	/// Collcekt of in-game position where should show arrows
	/// </summary>
	public List<Vector2> arrows { get { return m_arrows; } set { m_arrows = value; } }

	/// <summary>
	/// Collect of objects, which responsible to step
	/// </summary>
	public HashSet<TutorialActionObject> availableObjects { get { return m_availableObjects; } set { m_availableObjects = value; } }

	/// <summary>
	/// Where in game window should be shown
	/// </summary>
	public Vector3 position { get { return m_position; } set { m_position = value; } }

	/// <summary>
	/// What scene is allow for this step
	/// </summary>
	public Scene scene { get { return m_scene; } set { m_scene = value; } }

	/// <summary>
	/// If is more then zero, step finish by timer, not by inter action
	/// </summary>
	public float timeToFinish { get { return m_timeToFinish; } set { m_timeToFinish = value; } }

	/// <summary>
	/// Should be shown in game
	/// </summary>
	public bool visible { get { return m_visible; } set { m_visible = value; } }


	/// <summary>
	/// Invokes when step starts
	/// </summary>
	public void Start()
	{
		// Used marks are restored from GameState before the completeness check. A step whose
		// objects were all used earlier, or one with no objects, raises onFinish at once, before
		// onStart and with no timer.
		ValidateElementsState();
		if(IsComplete())
		{
			if(onFinish != null)
				onFinish(this);
		}

		if(onStart != null)
			onStart(this);
	}

	private void ValidateElementsState()
	{
		foreach(var el in m_availableObjects)
		{
			if(GameState.Has(GetGameStateName(el)))
			{
				el.alredyUsed = true;
			}
		}
	}

	private void Complete()
	{
		if(onFinish != null)
		{
			// A positive timeToFinish delays onFinish through the scene timer. Without a scene it
			// fires immediately.
			if(m_timeToFinish > 0 && scene != null)
				scene.AddTimer(m_timeToFinish, (timer) => onFinish(this));
			else
				onFinish(this);
		}
	}

	public void OnElementAction(MouseResponder element)
	{
		// Actions are ignored while the step is hidden or has no scene. GetGameStateName reads
		// m_scene.name.
		if(!visible || scene == null)
			return;

		foreach(var el in m_availableObjects)
		{
			// There is no break, so every unused entry bound to the same responder is marked and
			// run on one call.
			if(el.element == element && !el.alredyUsed)
			{
				el.alredyUsed = true;
				GameState.SetIfNot(GetGameStateName(el), true);
				// Complete entries skip the check because RunAction completes them itself, which
				// avoids a second onFinish. For other entries, onFinish fires before
				// onTutorialObjectAction.
				if(el.stepAction != StepAction.Complete)
					CheckCompleteness();

				RunAction(el);
			}
		}
	}

	/// <summary>
	/// Function using for elements without MouseResponder
	/// </summary>
	public void OnElementAction(string elementName)
	{
		if(!visible || scene == null)
			return;

		foreach(var el in m_availableObjects)
		{
			if(el.elementName == elementName && !el.alredyUsed)
			{
				el.alredyUsed = true;
				GameState.SetIfNot(GetGameStateName(el), true);
				if(el.stepAction != StepAction.Complete)
					CheckCompleteness();

				RunAction(el);
			}
		}
	}

	/// <summary>
	/// With scene "map", text "t1" and element "btn" the key is "tutorial_map_t1_btn_complete". The
	/// responder name wins over elementName. Changing text or names orphans saved progress.
	/// </summary>
	private string GetGameStateName(TutorialActionObject element)
	{
		return string.Format("tutorial_{0}_{1}_{2}_complete",
			m_scene.name, text, element.element != null ? element.element.name : element.elementName);
	}

	private void RunAction(TutorialActionObject element)
	{
		if(onTutorialObjectAction != null)
			onTutorialObjectAction(this, element);

		switch(element.stepAction)
		{
			case StepAction.Complete:
				Complete();
				break;
			case StepAction.AcivateAllResponders:
				App.SetTargetResponder(null);
				break;
		}
	}

	private void CheckCompleteness()
	{
		if(IsComplete())
			Complete();
	}

	/// <summary>
	/// An empty set counts as complete.
	/// </summary>
	private bool IsComplete()
	{
		bool res = true;
		foreach(var el in m_availableObjects)
		{
			if(!el.alredyUsed)
			{
				res = false;
				break;
			}
		}

		return res;
	}

	/// <summary>
	/// Revert step to initial stae
	/// </summary>
	public void Revert()
	{
		// The GameState key is cleared too, or the next Start would mark the object used again.
		foreach(var el in m_availableObjects)
		{
			el.alredyUsed = false;
			GameState.Remove(GetGameStateName(el));
		}
	}

	/// <summary>
	/// Returns the first match, or null when no entry matches.
	/// </summary>
	public TutorialActionObject GetTutorialObject(MouseResponder responder)
	{
		foreach(var el in availableObjects)
		{
			if(el.element == responder)
				return el;
		}

		return null;
	}

	public TutorialActionObject GetTutorialObject(string elementName)
	{
		foreach(var el in availableObjects)
		{
			if(el.elementName == elementName)
				return el;
		}

		return null;
	}

	#endregion


	#region Private members
	Scene m_scene;
	string m_text;
	string m_actionText;
	List<Vector2> m_arrows = new List<Vector2>();
	HashSet<TutorialActionObject> m_availableObjects = new HashSet<TutorialActionObject>();
	Action m_onFinish;
	Action m_onStart;
	Vector3 m_position;
	float m_timeToFinish;
	bool m_visible;
	#endregion
}
