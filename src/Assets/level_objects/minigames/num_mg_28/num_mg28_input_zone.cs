/*
 * Receives dragged key parts into three slots, one per part index, each holding the key index of
 * the part plugged there or -1. When a part completes a matching set, ShowAppropriateKey places
 * that key, retires its parts and asks the scene to check for a win.
 */
using UnityEngine;

public class num_mg28_input_zone : ActiveZone
{
	[SerializeField]
	private int m_index = -1;
	
	
	public int index{
		get{ return m_index;}	
	}
	
	[SerializeField]
	private num_mg28_key[] m_keys;
	
	public int[] m_pluged_parts = new int[3];
	
	public System.Action onWinCheck;
	
	public System.Action onKeyGetOff;
	
	public minigame_num_28_keys mainScene;
	

	public override void Awake ()
	{
		base.Awake ();
		
	}
	
	public virtual void Start()
	{
		for (int i = 0; i < m_pluged_parts.Length; i++) {
			m_pluged_parts[i] = -1;	
		}
	}
	
	public void ShowAppropriateKey(int tKey){
		// Key indices start at 1, so key 1 is m_keys[0].
		m_keys[tKey - 1].ShowOnPos(m_index, true);
		if(mainScene != null){
			var parts = mainScene.FindeKeyParts(tKey);
			if(parts.Count < 1){
				UnityEngine.Debug.Log("DontFinded Parts!!!");
			}
			foreach (var part in parts) {
				part.ignoreMouse = true;
				part.FadeOut();
				if(onKeyGetOff != null) onKeyGetOff();
			}
		}else{
			UnityEngine.Debug.Log("Errore: MainScene == NULL!!!!");	
		}
		
		if(onWinCheck != null) onWinCheck();
	}
	
	
	
}
