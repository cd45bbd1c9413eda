/*
 * Moves the minigame gear along a path of points in fixed steps and sends it back when it touches
 * a sting region. StartMoving begins the forward motion in DoUpdate. A trigger hit calls GetBack,
 * which stops the gear and runs a timed action sequence back through the passed points. Callbacks
 * report reaching the end, each step, and the start and end of the return trip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Actions;
using Action = System.Action;


public class num_mg103_gear : GameElement {

	#region OnGearMethods
	[SerializeField]
	MG_Tools.PathVector3 m_path;
	int m_currMovingDotIndex = 0;
	float m_counter = 0;

	public System.Action<num_mg103_gear> OnMoveFinish;
	public Action onStartMoveBack;
	public Action onStopMoveBack;
    
    public Action onGearMoving;
    public Action onGearStopMoving;

    Vector3 m_startPos = Vector3.zero;
	#endregion
	public Sprite selfSprite{
		get{ return GetComponent<Sprite> ();}
	}

    public Vector3 movingVector {get; private set; }

    public bool isStop {get; private set; }

    public bool isBackMoving {get; private set; }

    public int colusionCounter {get; private set; }

    public override void Awake () {
		base.Awake ();
	}

	public void Start(){
		// The gear is aimed at the first point only when the path has at least two points;
		// StartMoving recomputes this anyway.
		if (m_path.path != null && m_path.path.Count > m_currMovingDotIndex + 1) {
			SetUpMovingVector (m_path [m_currMovingDotIndex]);
		}
		isStop = true;
		colusionCounter = 0;
		m_startPos = transform.position;

	}
	public void StartMoving(){
		m_currMovingDotIndex = 0;
		transform.position = m_startPos;
		isStop = false;
		isBackMoving = false;
		SetUpMovingVector (m_path [0]);
		colusionCounter = 0;
		Debug.Log ("StartMoving");
	}
	public Vector3 SetUpMovingVector(Vector3 tDot){
		Vector3 tMovingVector = Vector3.zero;
		tMovingVector = tDot - transform.position;
		tMovingVector.z = 0;
		tMovingVector.Normalize ();
		movingVector = tMovingVector;
		return tMovingVector;
	}
	public void OnTriggerEnter(Collider tOther){
	    // Only colliders that carry an ActiveRegion count; a hit during the return trip is counted
	    // but does not restart it.
	    if (!tOther.GetComponent<ActiveRegion>()) return;

	    colusionCounter++;
	    Debug.Log(tOther.name);
	    if (!isBackMoving)
	    {
	        GetBack();
	    }
	}

	public override void DoUpdate (float timeDelta) {
		base.DoUpdate (timeDelta);
		// There is at most one 4-unit step per tick of at least 0.01 s, not scaled by time. At 60
		// fps (about 0.0167 s a frame) one frame only adds time and the next one steps and resets,
		// so the gear steps every other frame.
		if (m_counter >= 0.01 && !isStop) {
			m_counter = 0;
			// The snap radius of 3 is smaller than the step of 4: from any distance between 3 and
			// 7 the next step leaves at most 3, so the point is caught and the gear is then placed
			// exactly on it.
			if (Vector2.Distance (transform.position, m_path [m_currMovingDotIndex]) > 3 && movingVector != Vector3.zero) {
				transform.position += movingVector * (float)4;
			    onGearMoving?.Invoke();
			} else {
				transform.position = new Vector3(m_path[m_currMovingDotIndex].x,m_path[m_currMovingDotIndex].y,transform.position.z);
                if (m_currMovingDotIndex < m_path.path.Count - 1) {
					m_currMovingDotIndex ++;
					SetUpMovingVector (m_path[m_currMovingDotIndex]);
				} else {
					isStop = true;
					if (OnMoveFinish != null) {
						OnMoveFinish (this);
						onGearStopMoving?.Invoke();

					}


				}
			}
		} else {
			m_counter += timeDelta;
		}

	}
	public void GetBack(){

	    if (onGearStopMoving != null) {
	        onGearStopMoving();
	        Debug.Log("StopMoving");
	    }
        List<SingleAction> tGetbackActs = new List<SingleAction>();
		// isStop stays true after the return trip, so the gear waits for another StartMoving.
		isStop = true;
		m_counter = 0;
		isBackMoving = true;
		if (m_currMovingDotIndex > 0) {
			// The gear walks back through the points already passed: at index 3 it moves to points
			// 2, 1 and 0 at 0.3 s each, 0.9 s in all.
			for (int i = m_currMovingDotIndex - 1; i >= 0; i--) {
				tGetbackActs.Add (MoveTo.Create (0.3f, m_path [i]));
			}
		} else {
			tGetbackActs.Add (MoveTo.Create (0.3f, m_path [0]));
		}

		tGetbackActs.Add (CallFunc.Create(()=>{ 
			m_currMovingDotIndex = 0;
			isBackMoving = false;

			SetUpMovingVector (m_path [m_currMovingDotIndex]);
			colusionCounter = 0;
		}));
		var pedestrianAct = Sequence.Create(Actions.CallFunc.Create (()=>{ 
			if(onStartMoveBack!= null){
				onStartMoveBack();
			}
		}), Sequence.Create (tGetbackActs),
		Actions.CallFunc.Create (()=>{ 
			if(onStopMoveBack!= null){
				onStopMoveBack();
			}
		}));
		RunAction (pedestrianAct);
	}
}
