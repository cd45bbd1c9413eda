/*
 * Flags contact between trigger colliders that belong to different parts, and ignores triggers
 * with the same part index.
 */
using UnityEngine;

public class mg12_touch_trigger : GameElement {

	[SerializeField] int m_partIndex = -1;
	public bool badTouch;

	public int partIndex {
		get {
			return m_partIndex;
		}
	}

	public bool isBadTouching {
		get; private set;
	}

	public override void Awake() {
		base.Awake();
	}

	public void Start() {
		// Adds a kinematic Rigidbody so that Unity raises trigger events for this collider without
		// physics moving it.
		gameObject.AddComponent<Rigidbody> ().isKinematic = true;
		isBadTouching = false;
	}

	public void OnTriggerEnter(Collider tOther) {
		mg12_touch_trigger otherTrigger = tOther.GetComponent<mg12_touch_trigger> ();
		if (otherTrigger != null && otherTrigger.partIndex != partIndex) {
			isBadTouching = true;
			badTouch = true;
		}
	}

	public void OnTriggerStay(Collider tOther) {
		mg12_touch_trigger otherTrigger = tOther.GetComponent<mg12_touch_trigger> ();
		if (otherTrigger != null && otherTrigger.partIndex != partIndex) {
			isBadTouching = true;
			badTouch = true;
		}
	}

	/// <summary>
	/// Exit clears the flags even if another part's trigger still overlaps this one; the next
	/// OnTriggerStay sets them again.
	/// </summary>
	public void OnTriggerExit(Collider tOther) {
		mg12_touch_trigger otherTrigger = tOther.GetComponent<mg12_touch_trigger> ();
		if (otherTrigger != null && otherTrigger.partIndex != partIndex) {
			isBadTouching = false;
			badTouch = false;
		}
	}

}
