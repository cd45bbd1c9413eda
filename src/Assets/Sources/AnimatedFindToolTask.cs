/*
 * Runs a task for picking up a tool, or one numbered piece of it, by clicking a trigger. The
 * constructor splits a "name#piece" tool name. It marks the task complete at once when Tools.Get
 * already finds the tool and, for a piece, the piece's tag is already in GameState; otherwise it
 * waits for the trigger's click.
 */
using UnityEngine;
using System;
using System.Collections;

public class AnimatedFindToolTask : AnimatedTask
{
	private GameObject m_refObject;
	private string m_toolName = string.Empty;
	private int m_pieceID = -1;
	private string m_tag;
	
	private GameElement m_trigger;

	public AnimatedFindToolTask(string toolName, GameObject refObject, GameElement aTrigger)
	: base(toolName + "_fnd")
	{
		m_trigger = aTrigger;

		m_toolName = toolName;
		if(m_toolName.Contains("#"))
		{
			// Example: "map#2" gives m_toolName "map" and m_pieceID 2; a non-numeric piece makes
			// int.Parse throw.
			string[] pieceSplit = m_toolName.Split(new char[]{'#'});
			m_toolName = pieceSplit[0];
			m_pieceID = int.Parse(pieceSplit[1]);
		}

		m_refObject = refObject;
		if(Tools.Get(m_toolName) != null && (m_pieceID == -1 || GameState.Has(tag)))
		{
			complete = true;
		}
		else
		{
			aTrigger.onMouseClick += OnTriggerClick;
		}
	}

	public GameObject reference
	{
		get
		{
			return m_refObject;
		}
		set
		{
			m_refObject = value;
		}
	}

	public GameElement trigger
	{
		get
		{
			return m_trigger;
		}
	}

	public string toolName
	{
		get
		{
			return m_toolName;
		}
	}

	public string tag
	{
		get
		{
			if(m_tag == null)
			{
				// Only piece numbers above 0 get a piece tag, such as "map#_p2_fnd". Piece 0, or
				// no piece, uses the task name, which keeps the unsplit input, such as
				// "map#0_fnd".
				if(m_pieceID > 0)
				{
					m_tag = PieceFoundTag(m_toolName, m_pieceID);
				}
				else
				{
					m_tag = name;
				}
			}
			return m_tag;
		}
	}

	public static string PieceFoundTag(string toolName, int pieceID)
	{
		return toolName + "#_p" + pieceID + "_fnd";
	}

	protected override void Complete ()
	{
		// The base completion runs only when there is no inventory panel or when
		// DropActiveTool(true) returns false.
		if (!GenericPanel<InventoryPanel>.instance || !(GenericPanel<InventoryPanel>.instance.DropActiveTool(true)))
		{
			base.Complete();
		}
    }
	
	protected override IEnumerator StartExecution()
	{
		if(m_startCoroutine != null)
			yield return App.instance.StartCoroutine(m_startCoroutine);

		Complete();
		// When the top screen is a Scene, the end coroutine is deferred until that scene's
		// tool-found screen finishes. Otherwise it starts right away. In both cases it is started
		// but not awaited.
		Scene currentScene = App.screenStack.Top() as Scene;
		if(currentScene)
		{
			currentScene.onToolFoundScreenFinish += () =>
			{
				if(m_endCoroutine != null)
					App.instance.StartCoroutine(m_endCoroutine);
			};

		}
		else
		{
			if(m_endCoroutine != null)
				App.instance.StartCoroutine(m_endCoroutine);
		}
	}
}
