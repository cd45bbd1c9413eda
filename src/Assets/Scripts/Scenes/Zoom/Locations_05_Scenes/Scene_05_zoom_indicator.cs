/*
 * Holds an ordered row of sprites and exposes it as an array, an indexer and a count. The lights
 * minigame lights the first few entries as a progress bar.
 */
using UnityEngine;
using GarveNor;

//zoom_indicator
public class mg05_indicator : GameElement 
{
    [SerializeField] Sprite[] m_parts;

    public Sprite[] parts
    {
        get{ return m_parts; }
        set{m_parts = value;}
    }

    public int Length
    {
        get { return m_parts.Length; }
    }

    public Sprite this[int i]
    {   
        get { return m_parts[i];}
        set { m_parts[i] = value;}
    }

	public override void Awake () 
    {
	    base.Awake();
	}
	
}
