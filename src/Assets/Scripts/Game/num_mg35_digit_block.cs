/*
 * A sprite for a block holding a digit, a color index and a map position, all -1 until set. The
 * swiched flag toggles an optional overlay sprite. Without that overlay, swiched reads false and
 * ignores writes. InitClick must run after onSwichedClick is assigned, because it only forwards
 * overlay clicks to a handler that already exists.
 */
using UnityEngine;
using System;

public class num_mg35_digit_block : Sprite
{
	#region FIELDS
	[SerializeField]
	private Sprite m_swiched;
	private bool m_isSwiched;
	public Action<MouseResponder> onSwichedClick;

	[SerializeField]
	private int m_digit = -1;
    [SerializeField]
    private int m_colorInd = -1;
	public Point posOnMap = new Point(-1, -1);

	#endregion
	
	#region INTERNALS
	public int digit
	{
		get
		{
			return m_digit;
		}
	}

	public int blockColor
	{
		get
		{
			return m_colorInd;
		}
	}

	/// <summary>
	/// The flag is stored only together with showing or hiding the overlay, so it always matches
	/// the overlay's visibility.
	/// </summary>
	public bool swiched
	{
		get 
		{ 
			if (m_swiched!=null)
				return m_isSwiched;
			return false;
		}

		set
		{
			if (m_swiched != null)
			{
				if (value)
					m_swiched.Show();
				else
					m_swiched.Hide();
				m_isSwiched = value;
			}
		}
	}

    public int colorInd
    {
        get
        {
            return m_colorInd;
        }
    }
	#endregion
	
	#region EVENTS
	public override void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	public override void Start ()
	{
		base.Start();
        // Start hides the overlay and clears the flag.
        swiched = false;
	}

	#endregion

	#region METHODS
	public void InitClick()
	{
		if (onSwichedClick != null && m_swiched != null)
		{
			m_swiched.onMouseClick = delegate(MouseResponder a)
			{
				// The handler receives this block, not the overlay that was clicked.
				onSwichedClick(this);
			};
		}
	}
	#endregion
}
