/*
 * Plays Jim in the maze: records his start and the starting depth of each animated part, turns him
 * left or right, and sends him back to the start on deadly contact. A spitter counts only while
 * its split flag is on, and a walker only while its atack flag is on. A collider named "key"
 * raises onWin, and every reset raises onReset. Each update, the shadow follows the animated
 * object in x and y and copies Jim's rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class num_mg23_jim : Sprite
{

	[SerializeField]
	private Sprite[] m_animsParts = null;
	[SerializeField]
	private GameObject m_animObject;
	[SerializeField]
	private Sprite m_jimShadow;
    public System.Action onWin;
    public System.Action onReset;
    private Vector3 m_startPos = Vector3.zero;
	/// <summary>
	/// Holds each animated part's starting position, in the same order as m_animsParts; only its z
	/// is read later.
	/// </summary>
	private List<Vector3> m_partPos = new List<Vector3>();


	public override void Awake(){
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		
		m_startPos = transform.position;
		for (int i = 0; i < m_animsParts.Length; i++)
		{
			m_partPos.Add(m_animsParts[i].transform.position);
		}
	}

    /// <summary>
    /// Called for both kinds of hazard; it only moves the transform, so any velocity the body
    /// already has is left as it is.
    /// </summary>
    public void Reset()
	{
		transform.position = m_startPos;
        if(onReset != null){
            onReset();
        }
	}

	public void LookRight()
	{
		// Turning the body about Y changes the world z of child parts, so afterwards each part is
		// put back to the z it had at Start.
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, 0f, transform.eulerAngles.z);
		for (int i = 0; i < m_animsParts.Length; i++)
		{
			m_animsParts[i].transform.position = new Vector3(m_animsParts[i].transform.position.x, m_animsParts[i].transform.position.y, m_partPos[i].z);
		}
	}

    public void LookLeft()
    {
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, 180f, transform.eulerAngles.z);
        for (int i = 0; i < m_animsParts.Length; i++)
        {
            m_animsParts[i].transform.position = new Vector3(m_animsParts[i].transform.position.x, m_animsParts[i].transform.position.y, m_partPos[i].z);
        }
    }

	/// <summary>
	/// The win check is only here, so the key has to be touched freshly; the hazard checks repeat
	/// in OnTriggerStay.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if(other.GetComponent<num_mg23_spiter>()){
			if (other.GetComponent<num_mg23_spiter>().split)
			{
				print ("Jim Melted Down!!! " + other.name);
				Reset();
			}
		}
		else if(other.GetComponent<num_mg23_walker>()){
			if (other.GetComponent<num_mg23_walker>().atack)
			{
				print ("Jim Die!!! " + other.name);
				Reset();
			}
		}
		else if(other.name == "key"){
			print ("WIN!!!");
            if(onWin != null){
                onWin();
            }
		}
	}
	
	/// <summary>
	/// Needed for hazards that turn deadly while Jim is already inside them, such as a jet that
	/// starts while he is resting in it.
	/// </summary>
	private void OnTriggerStay(Collider other)
	{
		if(other.GetComponent<num_mg23_spiter>()){
			if (other.GetComponent<num_mg23_spiter>().split)
			{
				print ("Jim Melted Down!!! " + other.name);
				Reset();
			}
		}
		else if(other.GetComponent<num_mg23_walker>()){
			if (other.GetComponent<num_mg23_walker>().atack)
			{
				print ("Jim Die!!! " + other.name);
				Reset();
			}
		}
	}
	
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		
		// Keeps the shadow's own z so it stays on its depth layer while tracking the animation.
		m_jimShadow.transform.position = new Vector3(m_animObject.transform.position.x, m_animObject.transform.position.y, m_jimShadow.transform.position.z);
		m_jimShadow.transform.eulerAngles = transform.eulerAngles;
	}

}
