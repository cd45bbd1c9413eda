/*
 * A clickable switch whose bubble sprite sits at one of several stacked rows. A click advances the
 * row, animates the bubble and briefly flips the switch sprite, while mg08_submarine reads
 * currentPos and SwichPos to steer past it. Clicks are ignored during a switch animation, for
 * switches marked m_ignore, and while any submarine is moving.
 */
using UnityEngine;
using MG_Tools;

public class mg08_swich : GameElement
{
	private const int m_maxBobblesHight = 6;
	private const float m_maxYpos = -100f;
	private const float m_minYpos = -775f;
	private const float m_timeToAction = 0.6f;
	private const float m_bobblesSpriteHeight = 800f;
	
	public System.Action onSwichClick;
	
	[SerializeField]
	private Sprite[] m_swichSprite;

	[SerializeField]
	private Sprite m_bubles;

	[SerializeField]
	private bool m_ignore;

	public int currentPos
	{ 
		get; 
		private set; 
	}
	
	public bool on
	{
		get; 
		private set; 
	}

	bool m_isSwiching = false;

	/// <summary>
	/// Only positions below 5 are accepted; any other value is logged and leaves the switch
	/// unchanged.
	/// </summary>
	public void SetCurrentPos(int newPos)
	{
		if(newPos < 5)
		{
			currentPos = newPos;
			MoveBobblesToPos(currentPos);
		}
		else
		{
			Debug.Log("Errore: Wrong pos!!!");
		}
	}

	/// <summary>
	/// Gives this switch's x with a fixed y of m_minYpos and a fixed z of m_maxYpos; the submarine
	/// uses only the x.
	/// </summary>
	public Vector3 SwichPos
	{
		get
		{
			return new Vector3(transform.localPosition.x,
			                   m_minYpos,
			                   m_maxYpos);
		}
	}

	/// <summary>
	/// The bubble's y is 25 + 112.5 * n, so n = 2 gives 250; a smooth move animates over 0.6 s,
	/// otherwise the bubble jumps there.
	/// </summary>
	public void MoveBobblesToPos(int newPos, bool smoothly = true)
	{
		if(smoothly)
		{
			m_bubles.RunAction(Actions.LocalMoveTo.Create(m_timeToAction,
			   new Vector3(m_bubles.transform.localPosition.x,
			   25f + 112.5f * newPos,
			   m_bubles.transform.localPosition.z)));	
		}
		else
		{
			m_bubles.transform.localPosition = new Vector3(m_bubles.transform.localPosition.x,
			   25 + 112.5f * newPos,
			   m_bubles.transform.localPosition.z);
		}
	}

	/// <summary>
	/// Sets on to the opposite of isOn and shows the matching sprite.
	/// </summary>
	public void SwichOn(bool isOn)
	{
		if(isOn)
		{
			on = false;
			m_swichSprite[0].Show();
			m_swichSprite[1].Hide();
		}
		else
		{
			on = true;
			m_swichSprite[1].Show();
			m_swichSprite[0].Hide();
		}
	}
	
	/// <summary>
	/// Cycles the position from 0 up to 5, then back to 0. SwichOn(on) runs twice: starting from on
	/// = false it shows sprite 1 and sets on, and 0.6 s later it flips back to sprite 0 and ends
	/// the switching state.
	/// </summary>
	public void Swiching()
	{
		m_isSwiching = true;
		if(currentPos < 5)
		{
			currentPos++; 
		}
		else 
		{ 
			currentPos = 0; 
		}

		RunAction(Actions.Sequence.Create(
				Actions.CallFunc.Create(()=>
				{
					SwichOn(on);
					MoveBobblesToPos(currentPos);
}),
			Actions.Nop.Create(m_timeToAction),
				Actions.CallFunc.Create(()=>
				{
					SwichOn(on);
					m_isSwiching = false;
				})
				));
		
	}

	public override void Awake()
	{
		base.Awake();
		
		currentPos = 0;
		m_swichSprite[1].Hide();
		on = false;
		MoveBobblesToPos(currentPos, false);
	}

	public void Start()
	{
		currentPos = 0;
		if( name == "Swich24")
		{
			currentPos = 0;
		}
		m_swichSprite[1].Hide();
		on = false;
		MoveBobblesToPos(currentPos, false);
		
	}
	
	public override void DoUpdate (float timeDelta)
	{
		base.DoUpdate (timeDelta);
		if(Input.GetKeyDown(KeyCode.Mouse0) 
		    && !m_isSwiching 
		    && collider.MeshCast(App.mousePosition)
		   	&& !m_ignore
		   	&& !mg08_submarine.isSubmarineMoving)
		{
			Swiching();
			if(onSwichClick != null)
			{
				onSwichClick();
			}
		}
	}
}
