/*
 * A draggable key fragment that remembers its start position, records itself in the zone it is
 * dropped into, and triggers the zone's key reveal when all three slots agree.
 */
using UnityEngine;

public class num_mg28_key_part : Sprite
{
	[SerializeField]
	private int m_index = -1;
	[SerializeField]
	private int m_keyIndex = -1;
	[SerializeField]
	private Vector3[] m_poses;
	private Vector3 m_startPos = Vector3.zero;
	
	
	private num_mg28_input_zone m_zonePluget = null;
	public num_mg28_input_zone zonePluget { get { return m_zonePluget; }}
	
	public Vector3 startPos { get { return m_startPos; }}
	
	public int keyIndex{
		get{ return m_keyIndex; }	
	}
	public int index{
		get{ return m_index; }	
	}
	public Vector3[] winPoses{
		get{ return m_poses; }	
	}

	
	public override void Awake ()
	{
		base.Awake ();
	}
	
	public override void Start ()
	{
		base.Start ();
		
		m_startPos = transform.localPosition;
	}
	
	public void SetPosByZone(num_mg28_input_zone tZone){
		
		m_zonePluget = tZone;
		
		// Only x and y come from the zone's pose; z keeps the value the part started with.
		transform.localPosition = new Vector3(m_poses[tZone.index - 1].x, m_poses[tZone.index - 1].y,m_startPos.z);
		
		m_zonePluget.m_pluged_parts[m_index - 1] = m_keyIndex;
		
		// Slot m_index - 1 was just set to this key index, so all slots match slot 0 only when
		// every slot holds this key. Example: slots [2,2,-1], part 3 of key 2 drops in, slots
		// become [2,2,2] and key 2 is shown.
		for (int i = 0; i < 3; i++) {
			if(zonePluget.m_pluged_parts[i] != zonePluget.m_pluged_parts[0]){
				return;
			}
		}
		
		m_zonePluget.ShowAppropriateKey(zonePluget.m_pluged_parts[0]);

	}
	
	public void ResetPos(bool tChaingePos = true)
	{
		if(tChaingePos)
			transform.localPosition = startPos;
		
		
		if(m_zonePluget != null){
			
			// Frees the slot so another part can be dropped there.
			m_zonePluget.m_pluged_parts[m_index - 1] = -1;
			m_zonePluget = null;
		}else{
			UnityEngine.Debug.Log("m_zonePluget == NULL !!!!");	
		}
		
		
	}

	bool m_fadingOut = false;
	public override void FadeOut ()
	{
		// The flag stops a second fade from stacking while one runs: wait 0.6 s, fade 0.3 s, then
		// clear the flag.
		if(!m_fadingOut)
		{
		m_fadingOut = true;
		RunAction(Actions.Sequence.Create(
			Actions.Nop.Create(0.6f), 
			Actions.FadeOut.Create(0.3f),
			Actions.CallFunc.Create(()=>{ m_fadingOut = false; })
		));
			
			}
	}
	
}
