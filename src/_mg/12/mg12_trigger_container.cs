/*
 * Reports whether any of a part's touch triggers overlaps another part, and cancels the parent's
 * scale so the triggers keep their size.
 */
using UnityEngine;

public class mg12_trigger_container : GameElement {

	[SerializeField] mg12_touch_trigger[] m_triggers;

	public bool isCollideOther {
		get {
			foreach (var trigger in m_triggers) {
				if(trigger.isBadTouching) {
					return true;
				}
			}
			return false;
		}
	}

	public override void DoUpdate(float timeDelta) {
		base.DoUpdate(timeDelta);
		var parentScale = transform.parent.localScale;
		// A parent scale of 0.5 gives a local scale of 2, which keeps the world size unchanged.
		transform.localScale = new Vector3 (1.0f / parentScale.x, 1.0f / parentScale.y, 1.0f / parentScale.z);
	}

}
