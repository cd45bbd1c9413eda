/*
 * Moves one sting between a pushed-in, a popped-out and a hidden local position. Start builds an
 * endless wait, out, wait, in cycle timed by a random interval of 2 to 5 s, which
 * StartRandomMoving runs. A click restarts the cycle from the pushed-in position and reports to
 * onStingMouseDown. Each method that changes the sting's course first destroys the ActionManager
 * component and then acts after a short timer.
 */
using System;
using UnityEngine;
using Actions;

public class num_mg103_sting : GameElement {
	[SerializeField]
	Vector3 m_pushInPos = Vector3.zero;
	[SerializeField]
	Vector3 m_popOutPos = Vector3.zero;
	[SerializeField]
	Vector3 m_hideOutPos = Vector3.zero;

	[SerializeField]
	ActiveRegion m_region;
	private const float m_minRndInterval = 2f;
	private const float m_maxRndInterval = 5f;
	private float m_randomInterval;
	SingleAction m_cyclicMoving;
	public Sprite selfSprite{get{ return GetComponent<Sprite> ();}}
	public ActiveRegion selfRegion{get{ return m_region;}}

	public Action<MouseResponder> onStingMouseDown;

	
	public override void Awake () {
		base.Awake ();
	}

	public void Start(){
		selfSprite.onMouseDown = (a) => {
			RestartRandomMoving();
            onStingMouseDown?.Invoke(GetComponent<MouseResponder>());
		};
		m_randomInterval = Randomizer.Float (m_minRndInterval, m_maxRndInterval);
		transform.localPosition = m_pushInPos;
		// Each of the four phases lasts the interval, so with 3 s a full cycle takes 12 s.
		m_cyclicMoving = Actions.Cyclic.Create(
			Actions.Sequence.Create(
				Actions.Nop.Create(m_randomInterval),
				Actions.LocalMoveTo.Create(m_randomInterval,m_popOutPos),
				Actions.Nop.Create(m_randomInterval),
				Actions.LocalMoveTo.Create(m_randomInterval,m_pushInPos),
				Actions.CallFunc.Create(()=>{
					m_randomInterval = Randomizer.Float(m_minRndInterval,m_maxRndInterval);
				})
			)
		);
	}

	public void StartRandomMoving(){
		RunAction (m_cyclicMoving);
	}
	public void RestartRandomMoving(){
		m_randomInterval = Randomizer.Float (m_minRndInterval, m_maxRndInterval);
		// Destroy takes effect at the end of the frame, so the 0.1 s timer lets the old actions go
		// before the 0.5 s slide back in and the restart of the cycle.
		Destroy (GetComponent<ActionManager>());
		AddTimer (0.1f, (t) => {
			RunAction(Actions.Sequence.Create(Actions.LocalMoveTo.Create(0.5f,m_pushInPos),Actions.CallFunc.Create(()=>{
				RunAction (m_cyclicMoving);
			})));
		});
	}

	public void HideOut(){
		transform.localPosition = m_hideOutPos;
	}
	public void PopOut(){
		Destroy (GetComponent<ActionManager>());
		AddTimer (0.2f, (t) => {
			RunAction(LocalMoveTo.Create(0.3f,m_popOutPos));
		});
	}
	public void PushIn(){
        Debug.Log("PushIn");
		Destroy (GetComponent<ActionManager>());
		AddTimer (0.2f, (t) => {
			RunAction(LocalMoveTo.Create(0.3f,m_pushInPos));
		});
	}
}
