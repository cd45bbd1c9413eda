/*
 * Holds one assembly part's target data for the crane game: its index, solving level, target
 * position and angles. It also holds the resting and lifted depths the crane uses when carrying
 * and dropping the part.
 */
using UnityEngine;

public class mg12_parts : Sprite {

	[SerializeField] bool m_isSolved = false;
	[SerializeField] int m_index = -1;
	[SerializeField] int m_solvingLevel = -1;
	[SerializeField] Vector2 m_rightPos = Vector2.zero;
	[SerializeField] float[] m_winAngles;
	[SerializeField] mg12_trigger_container m_triggerContainer;

	public float picketZPos;
	public float zPosPart;

	public int index {
		get {
			return m_index;
		}
	}

	public int solvingLevel {
		get {
			return m_solvingLevel;
		}
	}

	public Vector2 rightPos {
		get {
			return m_rightPos;
		}
	}

	public bool isSolved {
		get {
			return m_isSolved;
		}
		private set {
			m_isSolved = value;
		}
	}

	public float[] winAngles {
		get {
			return m_winAngles;
		}
	}

	public bool isOtherTouch {
		get {
			return m_triggerContainer.isCollideOther;
		}
	}

	/// <summary>
	/// Marks the part solved at once, even when animating. The animated path moves the part and
	/// rotates it to winAngles[0] over 0.3 seconds, so it needs at least one angle.
	/// </summary>
	public void SetToWinPos(bool tAnim = false) {
		if (!tAnim) {
			transform.position = new Vector3 (m_rightPos.x, m_rightPos.y, transform.position.z);
		} else {
			float zPos = transform.position.z;
			RunAction(Actions.Spawn.Create(
				Actions.MoveTo.Create(0.3f, new Vector3(m_rightPos.x, m_rightPos.y, zPos)),
				Actions.RotateTo.Create(0.3f, m_winAngles[0])));
		}
		isSolved = true;
	}

	public override void Awake() {
		base.Awake();
	}

	public override void Start() {
		base.Start();
		// The lifted depth is 50 less than the start z, and zPosPart keeps the start z for drops.
		picketZPos = transform.position.z - 50;
		zPosPart = transform.position.z;
	}
}
