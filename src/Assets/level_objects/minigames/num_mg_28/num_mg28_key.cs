/*
 * A finished key sprite that stays hidden until a zone places it; being placed marks it completed,
 * which the scene's win check reads.
 */
using UnityEngine;

public class num_mg28_key : Sprite
{
	[SerializeField]
	private int m_index = -1;
	[SerializeField]
	private Vector3[] m_poses;
	
	private int m_posIndex = -1;
	
	[SerializeField]
	private Sprite[] m_keySprites;

	public bool comleted { get; private set; }
	public int posIndex{
		get{ return m_posIndex; }	
	}	
	
	public override void Awake ()
	{
		base.Awake ();
	}
	
	public override void Start ()
	{
		base.Start ();
		
		comleted = false;
	}
	
	public void ShowOnPos(int tPosIndex, bool tAll = true){	
		comleted = true;
		if(tAll){
			Show();
			foreach (var key in m_keySprites) {
				key.Show();
			}
		}else{
			Show();
			foreach (var key in m_keySprites) {
				key.Hide();
			}		
		}
		
		// Zone indices start at 1, so zone 2 uses m_poses[1].
		transform.localPosition = m_poses[ tPosIndex- 1] ;
		Show();
		UnityEngine.Debug.Log("Show Key: " + m_index);
	}
	
	public void Hide()
	{
		base.Hide ();
		foreach (var key in m_keySprites) {
			key.Hide();
		}
	}
	
}
