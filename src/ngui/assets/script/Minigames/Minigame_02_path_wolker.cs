/*
 * Lets the player drag a sprite along one axis of a ChangePath curve while its other coordinate
 * follows the nearest curve point. Start hooks mouse-down and schedules ReinitTimer, which caches
 * the curve's min and max corners. DoUpdate moves the sprite through MoveSprite while the left
 * button is held. It sends the sprite back to its start when the gear or bounds refuse the move,
 * and it fires OnBoxCollide when the sprite enters the first central bound. FinishingMoving picks
 * a direction relative to that bound, and DoUpdate then steps the sprite toward the path end until
 * ResetFlegs clears the state.
 */
using UnityEngine;
using System;

public class mg02_path_wolker : Sprite
{

	[SerializeField] private ChangePath m_path;
	/// <summary>
	/// Boxes tested by IsColideWithBounds; element 0 also gates OnBoxCollide and decides the
	/// FinishingMoving direction.
	/// </summary>
	[SerializeField] private GameObject[] m_central_bounds;
	[SerializeField] private bool m_use_central_bounds;
	[SerializeField] private bool m_move_horizontal = true;
	/// <summary>
	/// False marks an arlekin walker: it may start dragging only while the gear holds no figure,
	/// and ResetFlegs gives it mouse input back.
	/// </summary>
	[SerializeField] private bool m_is_not_arlekin = true;
	[SerializeField] private Sprite m_shadow;
	[SerializeField] private mg_02_gear m_gear;
	/// <summary>
	/// Degrees passed to RotateGear, negated for a backward finish, and compared with the gear's z
	/// angle in DoUpdate.
	/// </summary>
	[SerializeField] private float m_rotate_gear_by;
	private enum FinishingMove
	{
		forvard =0,
		back = 1,
		none =2
	}	
	/// <summary>
	/// Last cursor position used for drag deltas; Vector3.zero means not yet seeded.
	/// </summary>
	private Vector3 m_prevPos= Vector3.zero;
	/// <summary>
	/// Curve extents cached by ReinitTimer; they stay zero for the first 0.2 s after Start.
	/// </summary>
	private Vector2 MaxPos = Vector2.zero;
	private Vector2 MinPos = Vector2.zero;
	private bool isDrag =  false;
	private FinishingMove m_finishing_move = FinishingMove.none;
	/// <summary>
	/// Keeps OnBoxCollide from firing every frame; ResetFlegs and ResetFinishingMove clear it.
	/// </summary>
	private bool m_runing_action = false;
	
	public Action<mg02_path_wolker> OnBoxCollide;
	public Action onMoveUpdate;

    public Vector3 m_start_pos = Vector3.zero;

	public bool use_bounds
	{
		get{return m_use_central_bounds;}
		set{m_use_central_bounds = value;}
	}

	public void ResetFinishingMove()
	{
		m_prevPos = Vector3.zero;
		m_finishing_move = FinishingMove.none;
		m_runing_action = false;
		isDrag = false;
	}

	/// <summary>
	/// X and Y maxima are found independently, so the result can be a corner that no point lies on:
	/// points (0,10) and (5,2) give (5,10). Needs at least one curve point.
	/// </summary>
	public Vector2 FindeMaxPathPos()
	{
		int maxXIndex = 0;
		int maxYIndex = 0;
		for (int i = 1; i < m_path.mCurvePoints.Count; i++)
		{
			if(m_path.mCurvePoints[maxXIndex].x < m_path.mCurvePoints[i].x)
				maxXIndex = i;
			if(m_path.mCurvePoints[maxYIndex].y < m_path.mCurvePoints[i].y)
				maxYIndex = i;
		}

		return new Vector2(m_path.mCurvePoints[maxXIndex].x, m_path.mCurvePoints[maxYIndex].y);
	}

	/// <summary>
	/// The same scan for minima; points (0,10) and (5,2) give (0,2).
	/// </summary>
	public Vector2 FindeMinPathPos()
	{
		int minXIndex = 0;
		int minYIndex = 0;
		for (int i = 1; i < m_path.mCurvePoints.Count; i++)
		{
			if(m_path.mCurvePoints[minXIndex].x > m_path.mCurvePoints[i].x)
				minXIndex = i;
			if(m_path.mCurvePoints[minYIndex].y > m_path.mCurvePoints[i].y)
				minYIndex = i;
		}
		
		return new Vector2(m_path.mCurvePoints[minXIndex].x, m_path.mCurvePoints[minYIndex].y);
	}
	
	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start ();

		onMouseDown = (responder) => 
		{
			// Dragging starts only while the gear is not spinning; an arlekin walker also needs
			// figur_in_gear to be false.
			if(!m_gear.isSpin)
				if(!m_gear.figur_in_gear && !m_is_not_arlekin || m_is_not_arlekin)
				{
		    		m_prevPos = App.mousePosition;
					isDrag = true;
				}
		};

		// Extents are read after a 0.2 s delay; they are cached, so they change only when
		// ReinitTimer runs again.
		ReinitTimer ();
		// Adds to any existing handlers rather than replacing them, so the flag is set alongside
		// subscriber callbacks.
		OnBoxCollide += (x) => { m_runing_action = true;};
		// The position restored when DoUpdate refuses a drag.
		m_start_pos = transform.position;
	}

	public void ReinitTimer()
	{
		AddTimer (0.2f, (x) => {
			MaxPos = FindeMaxPathPos();
			MinPos = FindeMinPathPos();
		});
	}

	/// <summary>
	/// Returns the curve point closest to the sprite in the XY plane; if no point is nearer than
	/// 1500, point 0 is returned.
	/// </summary>
	public Vector3 FindeNear()
	{
		int index = 0;
		float shortDist = 1500.0f;

		for (int i = 0; i < m_path.mCurvePoints.Count; i++)
		{
			Vector2 curent = new Vector2(transform.position.x, transform.position.y);
			Vector2 path = new Vector2(m_path.mCurvePoints[i].x, m_path.mCurvePoints[i].y);
			float newShort = (curent-path).magnitude;
			
			if (newShort < shortDist) 
			{
				shortDist = newShort;
				index = i;
			}
		}

		return m_path.mCurvePoints[index];
	}

	/// <summary>
	/// Compares only the chosen axis: for horizontal movement, the point with the closest x wins,
	/// and MoveSprite uses its y. Falls back to point 0 when every point is 1000 or more away.
	/// </summary>
	public Vector3 NearByAxis(bool is_horisontal, Vector3 pos)
	{
		int index = 0;
		float shortDist = 1000.0f;
		
		for (int i = 0; i < m_path.mCurvePoints.Count; i++)
		{
			if(is_horisontal)
			{
				
				if (Mathf.Abs(m_path.mCurvePoints [i].x - pos.x) < shortDist) 
				{
					index = i;
					shortDist = Mathf.Abs(m_path.mCurvePoints[i].x - pos.x);
				}
			}
			else
			{
				
				if (Mathf.Abs(m_path.mCurvePoints [i].y - pos.y) < shortDist) 
				{
					index = i;
					shortDist = Mathf.Abs(m_path.mCurvePoints[i].y - pos.y);
				}
			}
		}
		
		return m_path.mCurvePoints[index];
	}

	/// <summary>
	/// Returns the 1-based index of the first bound whose box strictly contains the sprite's x and
	/// y, or 0 when none does; a sprite inside only element 2 gives 3.
	/// </summary>
	public int IsColideWithBounds()
	{
		for (int i = 0; i<m_central_bounds.Length; i++) 
		{
			if(transform.position.x < m_central_bounds[i].collider.bounds.max.x)
				if(transform.position.x > m_central_bounds[i].collider.bounds.min.x)
					if(transform.position.y < m_central_bounds[i].collider.bounds.max.y)
						if(transform.position.y > m_central_bounds[i].collider.bounds.min.y)
						{
							return i+1;
						}
		}

		return 0;
	}

	/// <summary>
	/// Turns off mouse input and chooses forward when the sprite lies before the centre of bound 0
	/// on its axis, otherwise back; DoUpdate then performs the move. The gear turns only if a gear
	/// is set and t_rotate_wheel is true.
	/// </summary>
	public  void FinishingMoving(bool t_rotate_wheel)
	{
		Debug.LogWarning("MoveSprite");
        ignoreMouse = true;
		if (m_move_horizontal) 
		{
			if (m_central_bounds[0].collider.bounds.center.x> transform.position.x)
			{
				m_finishing_move = FinishingMove.forvard;
				if(m_gear && t_rotate_wheel)
                    m_gear.RotateGear (m_rotate_gear_by);
			}
			else
			{
				m_finishing_move = FinishingMove.back;
				if(m_gear && t_rotate_wheel)
                    m_gear.RotateGear (-m_rotate_gear_by);
			}
		}
		else
		{
			if (m_central_bounds[0].collider.bounds.center.y> transform.position.y)
			{
				m_finishing_move = FinishingMove.forvard;
				if(m_gear && t_rotate_wheel)
                    m_gear.RotateGear(m_rotate_gear_by);
			}
			else
			{
				m_finishing_move = FinishingMove.back;
				if(m_gear && t_rotate_wheel)
                    m_gear.RotateGear(-m_rotate_gear_by);
			}
		}
	}

	public void  MoveSprite(bool horizontal,Vector3 current_pos)
	{
		// A zero m_prevPos is seeded from current_pos. After any real move, m_prevPos is taken
		// from the live mouse rather than from current_pos. With the mouse still, this makes each
		// finishing-move frame a delta of the 4 units DoUpdate adds.
		if (m_prevPos == Vector3.zero)
			m_prevPos = current_pos;

		///protivere old curs pos and new if there are same nomording
		if (m_prevPos != current_pos) 
		{
			///check obzacet curr pos using genereted bounds
			///increase and decrease some parametre to find max and min borders
			if (horizontal) 
			{
				// A move toward the min is allowed only while the sprite is at or above MinPos,
				// and a move toward the max only while it is at or below MaxPos.
				if (m_prevPos.x > current_pos.x && transform.position.x >= MinPos.x
				    || m_prevPos.x < current_pos.x && transform.position.x <= MaxPos.x) 
				{
					if(onMoveUpdate != null)
						onMoveUpdate();

					// The step is clamped to ±20 and applied only if it keeps the sprite inside
					// MinPos..MaxPos. For example, a 35 px move right from x=100 with MaxPos.x=110
					// clamps to 20, gives 120 and is dropped.
					float difference = current_pos.x - m_prevPos.x;
					if(difference < -20.0f)
						difference = -20.0f;
					else if(difference >20.0f)
						difference = 20.0f;

					if(transform.position.x + difference >= MinPos.x)
					{
						if(transform.position.x + difference <= MaxPos.x)
						{   
							Vector3 nextPoint = new Vector3 (transform.position.x + difference, transform.position.y, transform.position.z);
							transform.position = new Vector3(transform.position.x + difference, NearByAxis(horizontal,nextPoint).y, transform.position.z);
						}
					}

				}
			} 
			else 
			{
				if (m_prevPos.y > current_pos.y && transform.position.y >= MinPos.y
				    || m_prevPos.y < current_pos.y && transform.position.y <= MaxPos.y) 
				{
					if(onMoveUpdate != null)
						onMoveUpdate();

					float difference = current_pos.y - m_prevPos.y;
					if(difference < -20.0f)
						difference = -20.0f;
					else if(difference >20.0f)
						difference = 20.0f;

					if(transform.position.y + difference >= MinPos.y)
					{
						if(transform.position.y + difference <= MaxPos.y)
						{
							Vector3 nextPoint = new Vector3 (transform.position.x, transform.position.y + difference, transform.position.z);
							transform.position = new Vector3(NearByAxis(horizontal, nextPoint).x, transform.position.y + difference, transform.position.z);
						}
					}
				}
			}

			///refresh cursor position
			m_prevPos = App.mousePosition;
		}
	}

	public override void DoUpdate (float timeDelta)
	{
		base.DoUpdate (timeDelta);

        if (Input.GetMouseButton(0) && isDrag)
		{
			Vector3 currentPos = App.mousePosition;

			// && binds tighter than ||. The move runs when the bounds are unused or not hit and
			// the gear exists and is idle. For a non-arlekin walker it also runs when the gear's z
			// is within 10 degrees of m_rotate_gear_by, of that plus 360, or of its opposite;
			// m_rotate_gear_by 90 with z 270 matches through 270-180.
			if( ((IsColideWithBounds() == 0 && m_use_central_bounds) || !m_use_central_bounds) &&
                (m_gear != null && !m_gear.isSpin) ||
                (IsSame(m_rotate_gear_by, m_gear.transform.eulerAngles.z, 10.0f) ||
                 IsSame(m_rotate_gear_by, m_gear.transform.eulerAngles.z - 360, 10.0f) ||
                 IsSame(m_rotate_gear_by, m_gear.transform.eulerAngles.z > 180
                        ? m_gear.transform.eulerAngles.z - 180
                        : m_gear.transform.eulerAngles.z + 180, 10.0f)) &&
				m_is_not_arlekin)		//if out sprites in central bounds 
		    {
				MoveSprite(m_move_horizontal, currentPos);
            }
			else//reset position
			{
                Debug.Log("MoveSprite");
                transform.position = m_start_pos;
	    		isDrag = false;
			}

		}

		if (Input.GetMouseButtonUp (0))
		{
			isDrag =  false;
		}

		// Only bound element 0 triggers OnBoxCollide, and only once until m_runing_action is
		// cleared.
		if(IsColideWithBounds() == 1 && !m_runing_action)
		{
			if ((m_gear != null && !m_gear.isSpin) || m_is_not_arlekin)
            {
                m_runing_action = true;

                if (OnBoxCollide != null) 
				    OnBoxCollide(this);
			}
		}

		// Each frame feeds MoveSprite a cursor moved 4 units along the axis. This stops when the
		// sprite is within 5 units of the cached max (forward) or min (back), and ResetFlegs then
		// ends the move.
		if(m_finishing_move != FinishingMove.none)
		{
			if(!m_move_horizontal)
			{
			if (m_finishing_move == FinishingMove.forvard) 
			{
				if (MaxPos.y-5.0f > transform.position.y)
				{
					isDrag = false;
						MoveSprite (m_move_horizontal, new Vector3 (m_prevPos.x, m_prevPos.y + 4.0f, m_prevPos.z));
				}
				else
					ResetFlegs ();
			}
			else if (m_finishing_move == FinishingMove.back) 
			{
				if (MinPos.y+5.0f < transform.position.y)
				{
					isDrag = false;
						MoveSprite (m_move_horizontal, new Vector3 (m_prevPos.x, m_prevPos.y - 4.0f, m_prevPos.z));
				}
				else
					ResetFlegs ();
			}
			}
			else
			{
				if (m_finishing_move == FinishingMove.forvard) 
				{
					if (MaxPos.x-5.0f > transform.position.x)
					{
						isDrag = false;
						MoveSprite (m_move_horizontal, new Vector3 (m_prevPos.x + 4.0f, m_prevPos.y, m_prevPos.z));
					}
					else
						ResetFlegs ();
				}
				else if (m_finishing_move == FinishingMove.back) 
				{
					if (MinPos.x+5.0f < transform.position.x)
					{
						isDrag = false;
						MoveSprite (m_move_horizontal, new Vector3 (m_prevPos.x -4.0f, m_prevPos.y, m_prevPos.z));
					}
					else
						ResetFlegs ();
	            }
			}
		}
	}

	/// <summary>
	/// Ends a drag or finishing move; only an arlekin walker gets mouse input back here.
	/// </summary>
	public void ResetFlegs()
	{
		m_runing_action = false;
		if(!m_is_not_arlekin)
			ignoreMouse = false;
		isDrag = false;
		m_finishing_move = FinishingMove.none;
	}
	
	// Determine whether raycast from camera hit the specified 2D image

	private bool AlphaCast(Sprite castSprite, float alphaFactor = 0.1f)
	{
		// Casts at the cursor from z=-10000 along +z, with length 11000, against the sprite's
		// MeshCollider, then alpha-tests the texture point hit; returns false with no collider or
		// no hit.
		MeshCollider meshCollider = castSprite.GetComponent<MeshCollider>();
		if (meshCollider != null)
		{
			RaycastHit raycastHit;
			Ray ray = new Ray(new Vector3(App.mousePosition.x, App.mousePosition.y, -10000), new Vector3(0, 0, 1));
			if (meshCollider.Raycast(ray, out raycastHit, 11000)) 
			{
				return castSprite.AlphaTest(raycastHit.textureCoord, 0.1f);
			}
		}
		
		return false;
	}

	/// <summary>
	/// Inclusive tolerance: IsSame(90, 95, 10) is true and IsSame(90, 101, 10) is false.
	/// </summary>
	private bool IsSame(float val1, float val2, float range = 5)
	{
		return val1 >= val2 - range && val1 <= val2 + range;
	}

	/// <summary>
	/// Show and Hide keep the shadow's visibility in step with the sprite.
	/// </summary>
	public void Hide()
	{
		base.Hide ();
		m_shadow.Hide ();
	}

	public void Show()
	{
		base.Show ();
		m_shadow.Show ();
	}
}
