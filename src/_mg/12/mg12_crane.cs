/*
 * Drives the crane in the helicopter assembly game: a hook that steps across a grid field, turns
 * in quarter turns, and picks up and drops part objects. Picking and dropping use the same
 * animation pattern: a shrink, then the pick or drop itself, then a grow back. The m_animated flag
 * guards this pattern, so requests made while it runs are ignored. Drop placement reads static
 * flags on minigame_12_helicopter. Other code follows the crane through the onHookDownUp,
 * onPickPart and onDropPart callbacks.
 */
using UnityEngine;
using System;

public class mg12_crane : Sprite {

	[SerializeField] Sprite m_hook;
	[SerializeField] Sprite m_chain;
	[SerializeField] GameObject m_chainBarier1;
	[SerializeField] GameObject m_chainBarier2;
	[SerializeField] MG_Tools.Field_component m_fieldMoving;

	public System.Action onHookDownUp;
	public System.Action onPickPart;
	public System.Action onDropPart;

	GameObject m_pickedObject;
	/// <summary>
	/// True while a pick or drop sequence is running. PickAnim and DropDownAnim do nothing while it
	/// is set.
	/// </summary>
	bool m_animated;

	public bool isRotation {
		get; private set;
	}

	public bool isMoving {
		get; private set;
	}

	public bool isPartPicked {
		get; private set;
	}

	/// <summary>
	/// Valid only while a part is held, because m_pickedObject is null otherwise.
	/// </summary>
	public mg12_parts partPicked {
		get {
			return m_pickedObject.GetComponent<mg12_parts>();
		}
	}

	public Vector3 hookPos {
		get {
			return m_hook.transform.position;
		}
		// Setting the hook also re-lays the chain. The chain is centred between the two barrier
		// objects, and its x scale is their 2D distance minus 10, divided by the chain's width.
		// Example: barriers 210 apart with a chain width of 100 give an x scale of 2.
		set {
			m_hook.transform.position = value;
			m_chain.transform.position = NewChainPos ();
			m_chain.transform.localScale = new Vector3 (
				(((Vector2)m_chainBarier1.transform.position - (Vector2)m_chainBarier2.transform.position).magnitude - 10.0f) / m_chain.width,
				m_chain.transform.localScale.y,
				m_chain.transform.localScale.z
			);
		}
	}

	/// <summary>
	/// Passes half the barrier distance to CalculateContainedPoint to get the chain's centre, and
	/// keeps the chain's current z.
	/// </summary>
	public Vector3 NewChainPos() {
		Vector2 middlePoint = MG_Tools.MG_Tool_Functions.CalculateContainedPoint (m_chainBarier1.transform.position, m_chainBarier2.transform.position, (
			(Vector2)m_chainBarier1.transform.position - (Vector2)m_chainBarier2.transform.position).magnitude / 2.0f);
		return new Vector3 (
			middlePoint.x,
			middlePoint.y,
			m_chain.transform.position.z
		);
	}

	public Vector3 hookScale {
		get {
			return m_hook.transform.localScale;
		}
		set {
			m_hook.transform.localScale = value;
		}
	}

	public override void Awake() {
		base.Awake();
	}

	public override void Start() {
		base.Start();
	}

	/// <summary>
	/// The hookPos tween starts and ends at the same point, so the visible dip comes from scaling
	/// the hook to half size and back, over 0.3 seconds each way. onHookDownUp fires at the start
	/// of both halves.
	/// </summary>
	public void PickAnim(GameObject tObject) {
		if (!m_animated) {
			m_animated = true;
			var startPosition = hookPos;
			RunAction (Actions.Sequence.Create (
					Actions.Spawn.Create(
						Actions.Vector3Action.Create("hookPos", this, 0.3f, startPosition, new Vector3(startPosition.x, startPosition.y, startPosition.z)),
						Actions.CallFunc.Create(() => {
							if(onHookDownUp != null) {onHookDownUp();}
						}),
						Actions.Vector3Action.Create("hookScale", this, 0.3f, new Vector3(1.0f, 1.0f, 1.0f), new Vector3(0.5f, 0.5f, 0.5f))
					),
					Actions.CallFunc.Create(() => {
						PickUpPart (tObject);
					}),
					Actions.Spawn.Create(
						Actions.Vector3Action.Create("hookPos", this, 0.3f, new Vector3(startPosition.x, startPosition.y, startPosition.z), startPosition),
						Actions.CallFunc.Create(() => {
							if(onHookDownUp != null) {onHookDownUp();}
						}),
						Actions.Vector3Action.Create("hookScale", this, 0.3f, new Vector3(0.5f, 0.5f, 0.5f), new Vector3(1.0f, 1.0f, 1.0f))
					),
					Actions.CallFunc.Create (() => {
						m_animated = false;
					})));
		}
	}

	/// <summary>
	/// Returns the object held at the moment of the call. The sequence detaches that object later
	/// through DropDownPart, so the result is the part about to be dropped.
	/// </summary>
	public GameObject DropDownAnim() {
		Debug.Log ("DropAnim11111!!!");
		if (!m_animated) {
			m_animated = true;
			var startPosition = hookPos;
			RunAction (Actions.Sequence.Create (
					Actions.Spawn.Create(
					Actions.Vector3Action.Create("hookPos", this, 0.3f, startPosition, new Vector3(startPosition.x, startPosition.y, startPosition.z)),
					Actions.CallFunc.Create(() => {
						if(onHookDownUp != null) {onHookDownUp();}
					}),
					Actions.Vector3Action.Create("hookScale", this, 0.3f, new Vector3(1.0f, 1.0f, 1.0f), new Vector3(0.5f, 0.5f, 0.5f))
					),
					Actions.CallFunc.Create(() => {
						DropDownPart ();
					}),
					Actions.Spawn.Create(
					Actions.Vector3Action.Create("hookPos", this, 0.3f, new Vector3(startPosition.x, startPosition.y, startPosition.z), startPosition),
					Actions.CallFunc.Create(() => {
						if(onHookDownUp != null) {onHookDownUp();}
					}),
					Actions.Vector3Action.Create("hookScale", this, 0.3f, new Vector3(0.5f, 0.5f, 0.5f), new Vector3(1.0f, 1.0f, 1.0f))
					),
					Actions.CallFunc.Create (() => {
						m_animated = false;
					})));
		}
		return m_pickedObject;
	}

	/// <summary>
	/// A null object is ignored. The part is parented to the hook and centred on it with its local
	/// z kept, and then moved to its picketZPos depth.
	/// </summary>
	public void PickUpPart(GameObject tObject) {
		if(tObject != null) {
			m_pickedObject = tObject;
			tObject.transform.parent = m_hook.transform;
			tObject.transform.localPosition = new Vector3(0,0, tObject.transform.localPosition.z);
			if(onPickPart != null) {onPickPart();}
			isPartPicked = true;
			m_pickedObject.transform.position = new Vector3(m_pickedObject.transform.position.x,m_pickedObject.transform.position.y, m_pickedObject.GetComponent<mg12_parts>().picketZPos);
		}
	}

	/// <summary>
	/// Needs a held part and has three outcomes. When the right-position flag is set, the part
	/// snaps to rightPos and onDropPart fires. Otherwise it keeps its x and y and returns to its
	/// resting z, unless s_cantDropPart is set, in which case it stays at the picked depth. In all
	/// three cases it is reparented to the crane's parent and released.
	/// </summary>
	public GameObject DropDownPart() {
		Debug.Log ("DropAnim22222!!!");
		var partPickedTemp = m_pickedObject;
		Vector2 rightPos = partPickedTemp.GetComponent<mg12_parts>().rightPos;
		if (minigame_12_helicopter.s_partDropingInRightPos) {
			Debug.Log ("Condition 111");
			if(onDropPart != null) {onDropPart();}
			m_pickedObject.transform.position = new Vector3(rightPos.x, rightPos.y, partPickedTemp.GetComponent<mg12_parts>().zPosPart);
		} else {
			Debug.Log ("Condition 222");
			if (!minigame_12_helicopter.s_cantDropPart) {
				m_pickedObject.transform.position = new Vector3(m_pickedObject.transform.position.x,m_pickedObject.transform.position.y, partPickedTemp.GetComponent<mg12_parts>().zPosPart);
			} else {
				m_pickedObject.transform.position = new Vector3(m_pickedObject.transform.position.x,m_pickedObject.transform.position.y, m_pickedObject.transform.position.z);
			}
		}
		m_pickedObject.transform.parent = transform.parent;
		m_pickedObject = null;
		isPartPicked = false;
		return partPickedTemp;
	}

	/// <summary>
	/// Turns only the hook, by +90 degrees for true or -90 for false, over 0.3 seconds. isRotation
	/// stays true until the turn ends, so callers can poll it.
	/// </summary>
	public void RotateRight(bool right) {
		if (right) {
			isRotation = true;
			m_hook.RunAction(Actions.Sequence.Create(Actions.RotateBy.Create(0.3f, 90.0f),
				Actions.CallFunc.Create(()=>{
					isRotation = false;
				})));
		} else {
			isRotation = true;
			m_hook.RunAction(Actions.Sequence.Create(Actions.RotateBy.Create(0.3f, -90.0f),
				Actions.CallFunc.Create(()=>{
					isRotation = false;
				})));
		}
	}

	/// <summary>
	/// Moves one grid cell per call and checks x before y, so a diagonal vector moves only
	/// horizontally. A positive y lowers the row index: from cell (2,3), the vector (0,1) goes to
	/// (2,2). At a field edge the cell stays the same, and the move still snaps the hook to that
	/// cell's position.
	/// </summary>
	public void MoveCraneBy(Vector2 moveVector) {
		if (!isMoving) {
			var currentPointSim = m_fieldMoving.GetCoordByCenter(m_hook.transform.position);
			Point nextPoint = new Point(currentPointSim.x, currentPointSim.y);
			isMoving = true;
			if (moveVector.x > 0) {
				if (currentPointSim.x < m_fieldMoving.width - 1) {
					nextPoint.x = currentPointSim.x + 1;
				}
			} else if (moveVector.x < 0) {
				if (currentPointSim.x > 0) {
					nextPoint.x = currentPointSim.x - 1;
				}
			} else if (moveVector.y < 0) {
				if (currentPointSim.y < m_fieldMoving.height - 1) {
					nextPoint.y = currentPointSim.y + 1;
				}
			} else if (moveVector.y > 0) {
				if (currentPointSim.y > 0) {
					nextPoint.y = currentPointSim.y - 1;
				}
			}
			// The offset is measured from the hook but applied to the crane object.
			Vector3 finalPos = m_fieldMoving.GetNearestPos (nextPoint);
			finalPos = finalPos - m_hook.transform.position;
			RunAction (Actions.Sequence.Create (
				Actions.MoveBy.Create(
					0.3f,
					finalPos),
				Actions.CallFunc.Create (() => {
			    	isMoving = false;
				})
			));
		}
	}
}
