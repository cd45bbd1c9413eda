/*
 * Draggable way cap for the rat race, carrying its grid index, the direction it gives the mouse
 * and its solution position.
 */
using UnityEngine;
using MG_Tools;

public class num_mg32_way_cap : Sprite 
{


	[SerializeField]
	int m_index ;

	[SerializeField]
	Direction m_direction = Direction.None;

	[SerializeField]
	Vector3 m_rightDropPos = Vector3.zero;

	public Vector3 rightDropPos
	{
		get
		{
			return m_rightDropPos;
		}
	}

	public Vector3 startPos
	{
		get; private set;
	}

	/// <summary>
	/// (-1,-1) means off the grid, which isOnMap checks.
	/// </summary>
	public Point posOnMap = new Point( -1, -1 );

	public bool isOnMap
	{
		get
		{
			return posOnMap.x != -1 && posOnMap.y != -1;
		}
	}

	public int index
	{
		get
		{
			return m_index;
		}
	}

	public Direction direction
	{
		get
		{
			return m_direction;
		}
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start () {
		base.Start();
		// Saved here so a rejected drop can send the cap back to where it began.
		startPos = transform.position;
	}

}
