/*
 * Hole button for the rat race whose index marks grid cells; setting swiched hides the light part
 * and shows the hole door, and clearing it does the reverse.
 */
using UnityEngine;

public class num_mg32_hole_button : Sprite
{
	[SerializeField]
	Sprite m_lightPart;

	[SerializeField]
	Sprite 	m_holeDoor;

	[SerializeField]
	int m_index;

	bool m_swiched;

	public bool swiched
	{
		get
		{
			return m_swiched;
		}
		set
		{
			if( value == true)
			{
				m_lightPart.Hide();
				m_holeDoor.Show();
			}
			else
			{
				m_lightPart.Show();
				m_holeDoor.Hide();
			}
			m_swiched = value;
		}
	}

	/// <summary>
	/// Door sprite position, from which the minigame finds this hole's grid cell.
	/// </summary>
	public Vector3 holePos
	{
		get
		{
			return m_holeDoor.transform.position;
		}

	}

	public int index
	{
		get
		{
			return m_index;
		}
	}

	public override void Awake()
	{
		base.Awake();
	}


	public override void Start()
	{
		base.Start();
		m_lightPart.Show();
		m_holeDoor.Hide();


	}
}
