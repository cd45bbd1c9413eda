/*
 * Represents a clickable zone tied to one part, with its own group and a posIndex that picks where
 * a handle moves to reach it. The scene reads the group from the zone, not from the part.
 */
using UnityEngine;
using Actions;

public class num_mg103_zone : ActiveZone {
	
    [SerializeField]
    private num_mg103_parts m_part;


    // группа
    [SerializeField]
    private num_mg103_parts.orientation m_orientation = num_mg103_parts.orientation.none;
    public num_mg103_parts.orientation blockOrientation{get{return m_orientation;}}

    //позиция
	[SerializeField]
    private int m_posIndex = -1;
    public int posIndex{get{return m_posIndex;}}

    public num_mg103_parts part{get{return m_part;}}


	public override void Awake()
    {
        base.Awake();
    }

	protected override void Start()
    {
        base.Start();
        
    }
}
