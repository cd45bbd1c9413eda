/*
 * Implements one rotatable disk: a drag turns it about its center, a short click selects it, and a
 * click on the opposite sphere zone swaps it with the same-sized disk on that side. The static
 * swichedDisk and appropriateDisk fields are shared by all disks, so only one disk is selected at
 * a time. The minigame wires the zones, findeDisk and onUpdate.
 */
using UnityEngine;
using System;

public class num_mg33_disk : Sprite {

	public enum diskOrientation {
		left,
		right,
		none,
	}

	/// <summary>
	/// Holds the disk selected for a swap. While it is set, no disk begins a drag.
	/// </summary>
	static public num_mg33_disk swichedDisk = null;

	[SerializeField]
	private ActiveRegion m_diskRegion;

	[SerializeField]
	private int m_diskSize = -1;

	[SerializeField]
	private diskOrientation m_winOritentation = diskOrientation.none;

	[SerializeField]
	private float m_winAngle;


	public ActiveZone m_zoneInputBlocker;
	public ActiveZone m_zoneLeftSphere;
	public ActiveZone m_zoneRightSphere;
	private Vector2 dragPos, axis;
	private float oldAngle, ang;
	private bool isDrag;
	public diskOrientation currOrientation = diskOrientation.none;
	private bool m_isSwiched;

	private AudioItem m_sound;

	private float m_movingDistance;
	/// <summary>
	/// Holds the disk pressed in the current click. It becomes swichedDisk on release if the
	/// pointer moved less than 10 in total.
	/// </summary>
	static public num_mg33_disk appropriateDisk;

	public Func<diskOrientation, int, num_mg33_disk> findeDisk;

	/// <summary>
	/// Declares a nested delegate, so inside this class Func refers to it rather than to
	/// System.Func.
	/// </summary>
	public delegate TResult Func<in T1, in T2, out TResult>(T1 arg1, T2 arg2);

	private Vector3 m_mouseDownPos = Vector3.zero;

	public Action<num_mg33_disk> onUpdate;

	public diskOrientation winOrientation {
		get {
			return m_winOritentation;
		}
	}

	public int diskSize {
		get {
			return m_diskSize;
		}
	}

	/// <summary>
	/// Highlights the selection by setting the material's _Shininess to 1, or to 0 when it is
	/// cleared.
	/// </summary>
	public bool isSwich {
		set {
			if(value) {
				renderer.material.SetFloat("_Shininess", 1);
			} else {
				renderer.material.SetFloat("_Shininess", 0);
			}
			m_isSwiched = value;
		}

		get {
			return m_isSwiched;
		}
	}

	public float winAngle {
		get {
			return m_winAngle;
		}
	}

	public override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// Swaps the two disks' sides at once, then slides each disk to the other's position over 0.3
	/// s. The input blocker hides when tDisk1's move ends.
	/// </summary>
	public void SwapRings(num_mg33_disk tDisk1, num_mg33_disk tDisk2) {
		m_zoneInputBlocker.Show();

		m_sound = AudioSystem.PlaySound("33/mg_ball/chainge_part");
		var tempOrientation = tDisk2.currOrientation;
		tDisk2.currOrientation = tDisk1.currOrientation;
		tDisk1.currOrientation = tempOrientation;
		var tempPosL = tDisk2.transform.position;
		var tempPosR = tDisk1.transform.position;
		m_zoneInputBlocker.Show();
		tDisk1.RunAction(Actions.Sequence.Create(Actions.MoveTo.Create(0.3f, tempPosL),
		                                         Actions.CallFunc.Create(() => {
		                                             m_zoneInputBlocker.Hide();
		                                         })));

		tDisk2.RunAction(Actions.Sequence.Create(Actions.MoveTo.Create(0.3f, tempPosR)));
	}

	public override void Start() {
		base.Start();

		m_diskRegion.onMouseDown = a => {
			if(swichedDisk == null) {
				m_mouseDownPos = App.mousePosition2D;
				appropriateDisk = this;
				dragPos = transform.position;
				axis = new Vector2(App.mousePosition.x, App.mousePosition.y) - dragPos;
				// Vector2.Angle is unsigned (0 to 180), so the sign comes from which side of the
				// center the pointer is on. Overall, oldAngle becomes the signed pointer angle
				// minus the current z.
				oldAngle = Vector2.Angle(axis, new Vector2(0, 1));
				if(App.mousePosition.x > dragPos.x) {
					oldAngle += transform.eulerAngles.z;
				} else {
					oldAngle += transform.eulerAngles.z * -1;
				}

				if(App.mousePosition.x > dragPos.x) {
					oldAngle *= -1;
				}
				if(oldAngle > 360) {
					oldAngle = oldAngle - 360;
				}

				isDrag = true;
			}
		};

	}

	public override void DoUpdate(float timeDelta) {
		base.DoUpdate(timeDelta);

		if(Input.GetMouseButton(0) && isDrag) {
			m_movingDistance += Vector2.Distance(m_mouseDownPos, App.mousePosition2D);
			m_mouseDownPos = App.mousePosition2D;
			dragPos = transform.position;
			axis = new Vector2(App.mousePosition.x, App.mousePosition.y) - dragPos;
			ang = Vector2.Angle(axis, new Vector2(0, 1));
			if(App.mousePosition.x > dragPos.x) {
				ang *= -1;
			}
			// The result is the z at press plus the angle swept since. Example: a disk at z 30
			// pressed with the pointer to its right (-90) gives oldAngle -120, and moving the
			// pointer straight up (0) gives 120.
			ang = ang - oldAngle;

			// onUpdate fires before the new angle is applied, so the win check sees the previous
			// rotation.
			if(transform.eulerAngles.z != ang && onUpdate != null) {
				onUpdate(this);
			}
			transform.eulerAngles = new Vector3(0, 0, ang);

			if(m_sound == null) {
				m_sound = AudioSystem.PlaySound("33/mg_ball/rotate");
				m_sound.onFinish += item => {
					m_sound = null;
				};
			}
		}

		if(Input.GetMouseButtonUp(0)) {
			if(appropriateDisk == this) {
				// Travel under 10 counts as a click and selects this disk; anything longer counts
				// as a drag and only clears the press.
				if(m_movingDistance < 10) {
					Debug.Log("cool");
					if(appropriateDisk != null) {
						swichedDisk = appropriateDisk;
						swichedDisk.isSwich = true;
						appropriateDisk = null;
					}
				} else {
					appropriateDisk = null;
					Debug.Log("BAD " + m_movingDistance);
				}
			}
			m_movingDistance = 0;
			isDrag = false;
		}

		if(Input.GetMouseButtonDown(0) && swichedDisk == this) {
			// A left disk swaps with its partner when the right sphere is clicked and is simply
			// deselected when its own sphere is clicked; a right disk mirrors this.
			if(currOrientation == diskOrientation.left) {
				if(MG_Tools.MG_Tool_Functions.MeshCast(m_zoneRightSphere.collider, App.mousePosition)) {
					SwapRings(findeDisk(diskOrientation.right, diskSize), swichedDisk);
					swichedDisk.isSwich = false;
					swichedDisk = null;
				} else if(MG_Tools.MG_Tool_Functions.MeshCast(m_zoneLeftSphere.collider, App.mousePosition)) {
					swichedDisk.isSwich = false;
					swichedDisk = null;
				}
			} else if(currOrientation == diskOrientation.right) {
				if(MG_Tools.MG_Tool_Functions.MeshCast(m_zoneRightSphere.collider, App.mousePosition)) {
					swichedDisk.isSwich = false;
					swichedDisk = null;
				} else if(MG_Tools.MG_Tool_Functions.MeshCast(m_zoneLeftSphere.collider, App.mousePosition)) {
					SwapRings(findeDisk(diskOrientation.left, diskSize), swichedDisk);
					swichedDisk.isSwich = false;
					swichedDisk = null;
				}
			}
		}
	}

	public void StopRot() {
		isDrag = false;
		m_diskRegion.ignoreMouse = true;
		transform.eulerAngles = Vector3.zero;
	}

	public void Aligne() {
		AddTimer(0.2f, timer => {
			transform.eulerAngles = Vector3.zero;
		});
	}

	public void AligneAnim() {
		RunAction(Actions.RotateTo.Create(0.3f, 0f));
	}

	public void HideZone() {
		m_diskRegion.Hide();
	}
}
