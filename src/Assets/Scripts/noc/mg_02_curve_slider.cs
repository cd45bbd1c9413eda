/*
 * Implements a draggable knob whose Value runs from 0 to 1 along a straight line or a curved arc,
 * horizontally or vertically. Pressing the knob starts App.TrackMouse; each tracked mouse position
 * is mapped to Value from this object's position and range, gated by CanGo and a 140-unit reach.
 * The Value setter clamps the value, then UpdateKnobPosition moves and tilts the knob and records
 * the drag direction, and RecalcProgressScale resizes the optional bar. CompliteMove tweens Value
 * to one end, and m_isAnimMoved and is_playedAnim block drag input until the tween ends and the
 * mouse is released.
 */
using System;
using UnityEngine;



public class mg_02_curve_slider : MonoBehaviourEx
{
	public enum SliderPos{

		start,
		center,
		end

	};
	/// <summary>
	/// Sets the starting Value in Start (0, 0.5 or 1), the target of Reset, and which direction
	/// counts as forward in IsMoveForward.
	/// </summary>
	[SerializeField]
	private SliderPos m_sliderPos;
	[SerializeField]
	private bool m_gorizontall = true;
	public bool useBorders;
	[SerializeField]
	private bool m_isCurve = true;

	public System.Action onMoveUpdate;

	/// <summary>
	/// x is the lower and y the upper bound of the knob coordinate on the slider axis, used by
	/// InBorders and, when useBorders is set, by CanGo.
	/// </summary>
	[SerializeField]
	private UnityEngine.Vector2 m_borders = UnityEngine.Vector2.zero;
	/// <summary>
	/// True while a CompliteMove tween runs; UpdateTracking ignores the mouse until the tween's
	/// final CallFunc clears it.
	/// </summary>
	private bool m_isAnimMoved  = false;
	/// <summary>
	/// Knob position captured in Start; Value 0.5 maps to this point and the other values are
	/// offsets from it.
	/// </summary>
	private UnityEngine.Vector3 m_startPos;
	/// <summary>
	/// Distance in scene units covered by Value going from 0 to 1, used both for mapping the mouse
	/// and for placing the knob.
	/// </summary>
	public float range = 200.0f;

	private bool m_isLineMove = false;
	/// <summary>
	/// Previous Value, compared in IsMoveForward and then overwritten in UpdateKnobPosition.
	/// </summary>
	private float m_oldValue;

	/// <summary>
	/// Direction of the last change as set by UpdateKnobPosition; CompliteMove uses it to choose
	/// which end to tween to.
	/// </summary>
	public bool moveForvar = false;
	private bool m_isEnabled = true;
	private float m_value = 1.0f;
	public Sprite slider;
	public Sprite progressScale;
	public bool mDown = false;
	public bool is_playedAnim;
	private float m_progressScaleStartX;
	private float m_prevValue;
	public float m_startAngle = 0;
	public Action<ScrollBar> onChange;


	public float Value{

		set{

			// Clamps to 0..1, e.g. 1.3 becomes 1, and skips the knob and bar update when the
			// clamped value is unchanged.
			float t = Mathf.Clamp01(value);

			if (m_value != t) {
				
				m_value = t;
				UpdateKnobPosition();
				RecalcProgressScale();
			}
		}

		get{
			return m_value;
		}

	}



	public void Start(){
		// An unlisted value keeps the field initializer of 1.
		switch (m_sliderPos) {

		case SliderPos.center :

					m_value = 0.5f;
					break;

		case SliderPos.end :

					m_value = 1.0f;
					break;
		case SliderPos.start :

					m_value = 0.0f;
					break;

		default:
					break;

		}

		if (progressScale != null) {
			m_progressScaleStartX = progressScale.transform.localPosition.x;
		}

		

		slider.onMouseDown += (responder) => {


				// The press is recorded before the enabled check, so a disabled slider still sets
				// mDown but starts no tracking.
				mDown = true;


			if(m_isEnabled == false ){
					
					return;
				}


				App.OverrideCursor(Cursor.Type.Hand);

				App.TrackMouse(UpdateTracking,FinishTracking);
				
				

			
		};
		
		// The start position must be captured before UpdateKnobPosition, since every knob
		// placement is an offset from it.
		m_startPos = slider.transform.localPosition;
		UpdateKnobPosition();
		// In curve mode the resting tilt is forced to 10 degrees (horizontal) or 7 degrees
		// (vertical), replacing the tilt just set by UpdateKnobPosition, and is saved as
		// m_startAngle for Reset.
		if (m_isCurve && m_gorizontall) {
			slider.transform.eulerAngles = new Vector3(0.0f,0.0f,10.0f);
		}
		else if(m_isCurve && !m_gorizontall){
			slider.transform.eulerAngles = new Vector3(0.0f,0.0f,7.0f);
		}
		m_startAngle = slider.transform.eulerAngles.z;
		m_oldValue = Value;
	}

	/// <summary>
	/// Finishes a move in the direction it was heading: a start slider goes to 1 if moving forward
	/// and to 0 if not, and an end slider goes to 0 if moving forward and to 1 if not, over 0.5
	/// seconds through the Value setter.
	/// </summary>
	public void CompliteMove(bool isCurv = true){

		m_isAnimMoved = true;

		is_playedAnim = true;

		

		if (m_sliderPos == SliderPos.start) {

			if (moveForvar) {
				
				
				RunAction(Actions.Sequence.Create(

					Actions.FloatAction.Create("Value", this, 0.5f, Value, 1.0f),
					Actions.CallFunc.Create(()=>m_isAnimMoved=false)
					));
			}

			if (!moveForvar) {
				
				
				
				RunAction(Actions.Sequence.Create(

					Actions.FloatAction.Create("Value", this, 0.5f, Value, 0.0f),
					Actions.CallFunc.Create(()=>m_isAnimMoved=false)
					));

			}
			
	
		}
		else if (m_sliderPos == SliderPos.end){

			if (moveForvar) {


				RunAction(Actions.Sequence.Create(

					Actions.FloatAction.Create("Value", this, 0.5f, Value, 0.0f),
					Actions.CallFunc.Create(()=>m_isAnimMoved=false)
					));
			}

			if (!moveForvar) {
				
				
				
				RunAction(Actions.Sequence.Create(

					Actions.FloatAction.Create("Value", this, 0.5f, Value, 1.0f),
					Actions.CallFunc.Create(()=>m_isAnimMoved=false)
					));

			}
			
		}


	}

	/// <summary>
	/// Strict comparisons, so a knob exactly on a border counts as outside; the axis follows
	/// m_gorizontall.
	/// </summary>
	public bool InBorders(){

		if (m_gorizontall) {

			if ((slider.x > m_borders.x) && (slider.x < m_borders.y)) {
			
				return true;
			}

			return false;

		} else {
				
			if ((slider.y > m_borders.x) && (slider.y < m_borders.y)) {
				
				return true;
				
			}
			
			return false;

		}
	}

	/// <summary>
	/// Without useBorders any move is allowed. With it, the move is allowed only when the knob is
	/// at or past a border and the mouse lies beyond it by a margin, e.g. curved horizontal with
	/// borders.y 500 and knob x 510: mouse x 540 passes (507 &gt; 500) but 530 fails (497); a knob
	/// well inside the borders gets false.
	/// </summary>
	public bool CanGo(UnityEngine.Vector2 nextPos){
		
		if (useBorders) {

			if (m_isCurve) {

				if (m_gorizontall) {

					if ((slider.x >= m_borders.y) && ((nextPos.x - 33) > m_borders.y) ) {
						
						return true;
					}
					
					if ((slider.x - 33) <= m_borders.x && ((nextPos.x + 33) < m_borders.x)) {
						
						return true;
					}

				} else {

					if ((slider.y > m_borders.y) && ((nextPos.y - 100) > m_borders.y) ) {
						
						return true;
					}
					
					
					if (((slider.y + 33) <= m_borders.x) && ((nextPos.y + 33) < m_borders.x)) {
						
						return true;
					}

				}

			


			

			return false;
		
		} else {

				if (m_gorizontall) {
					
					if ((slider.x >= m_borders.y) && ((nextPos.x - 30) > m_borders.y) ) {
						
						return true;
					}
					
					
					if (((slider.x - 10) <= m_borders.x) && ((nextPos.x - 0) < m_borders.x)) {
						
						return true;
					}
					
				} else {
					
					if ((slider.y >= m_borders.y) && ((nextPos.y - 33) > m_borders.y) ) {
						
						return true;
					}
					
					
					
					if ((slider.y <= m_borders.x) && ((nextPos.y + 33) < m_borders.x)) {
						
						return true;
					}			
				}					
				
				
					return false;
				
			}

	
		}

		return true;
	}

	/// <summary>
	/// Forward means away from the starting end: rising for a start slider, falling for an end
	/// slider. An unchanged value counts as backward for start and forward for end, and a center
	/// slider always returns false.
	/// </summary>
	public bool IsMoveForward(){

		if (m_sliderPos == SliderPos.start) {

			if (Value > m_oldValue) {
					
				return true;
			}
				
			return false;

		}

		else if (m_sliderPos == SliderPos.end) {

			if (Value > m_oldValue) {
					
				
				return false;
			}
				
			return true;

		}

		return false;
	}

	private void UpdateTracking(Vector2 mp){


		// Fires on every tracked mouse update, before any of the checks that may leave the knob
		// still.
		if (onMoveUpdate != null) {

			onMoveUpdate();
		}
		
		// Mouse positions more than 140 units from the knob are ignored, so the drag stops if the
		// pointer slips away.
		Vector2 dir = new Vector2(slider.x - mp.x, slider.y - mp.y);



		if (!m_isAnimMoved) {

			// Input is refused only when the button is held and an animated move has already
			// played; DoUpdate clears both flags on mouse-up.
			if (!mDown || !is_playedAnim) {

				if (CanGo(mp) && (dir.magnitude < 140.0f)) {
					
					
					
					if (m_isCurve) {



						if (m_gorizontall) {

							// Maps the mouse offset from this object's position to Value around
							// 0.5, e.g. position x 1000 and range 200: mouse x 980 gives 0.5 and
							// 1080 gives 1.0; each mode uses its own fixed offset (20, 0, 100,
							// 30).
							Value = Mathf.Clamp01((mp.x - (transform.position.x - 20.0f)) / range + 0.5f);

						} else {

							Value = Mathf.Clamp01((mp.y - transform.position.y) / range + 0.5f);
						}



					} else {

						if (m_gorizontall) {
							
							Value = Mathf.Clamp01((mp.x - (transform.position.x- 100.0f)) / range + 0.5f);
							
						} else {
							
							Value = Mathf.Clamp01((mp.y - (transform.position.y - 30.0f)) / range + 0.5f);
						}


					}


				}

			}

			
		
		}

			return;
		
		
	}

	

	private void FinishTracking(Vector2 mp){

		// Ends the drag by restoring the cursor overridden on mouse down.
		App.OverrideCursor(null);
	}

	/// <summary>
	/// Restores the resting tilt and the starting Value; a center slider is left as it is.
	/// </summary>
	public void Reset(){
		
		

		
		if (m_sliderPos == SliderPos.end) {
			
			slider.transform.eulerAngles = new Vector3(0.0f,0.0f, m_startAngle);
			Value = 1.0f;
			return;
		}
		
		
		
		if (m_sliderPos == SliderPos.start) {
			
			slider.transform.eulerAngles = new Vector3(0.0f,0.0f, m_startAngle);
			
			Value = 0.0f;
		}
	}

	protected virtual void RecalcProgressScale()
	{
		if ( progressScale == null )
			return;
		
		// Bar scale is proportional to Value, e.g. range 200, bar width 100 and Value 0.5 give
		// scale 1 with the bar shifted 2 units from its start X.
		float s = range / ((float)progressScale.width) * Value;

		progressScale.transform.localScale = new UnityEngine.Vector3(s,1f,1f);
		
		UnityEngine.Vector3 pos = progressScale.transform.localPosition;

		progressScale.transform.localPosition = new UnityEngine.Vector3(
				m_progressScaleStartX + (s * 2),
				pos.y,
				pos.z
		);
	}

	public void Enable(){

		m_isEnabled = true;
	}

	public void Disable(){

		m_isEnabled = false;
	}
	
	protected virtual void UpdateKnobPosition()
	{

		// Direction must be computed before m_oldValue is overwritten with the new value.
		moveForvar = IsMoveForward();

		m_oldValue = Value;



		if (m_isCurve) {


			// _s runs from -0.5 to 0.5, and _t from -π/2 to π/2 radians for the arc.
			float _s = Value - 0.5f;

			float _t = _s * Mathf.PI;


			if (m_gorizontall) {




				slider.x = _s * range + m_startPos.x;

				// Left of x 1111 the knob follows a cosine arc 80 units high and tilts by -_s·1.8
				// radians (about -52 degrees at Value 1); from 1111 on it moves straight with a 10
				// degree tilt.
				if (slider.x < 1111) {

					slider.transform.eulerAngles = new UnityEngine.Vector3(slider.transform.eulerAngles.x,slider.transform.eulerAngles.y, (float)(-_s* 1.8f*180.0f/Math.PI));

					slider.y = 80 * Mathf.Cos(_t + 15 * Mathf.PI/180) + m_startPos.y - (slider.height*1.5f);

					m_isLineMove = false;
				} else {



					if (!m_isLineMove) {
						slider.y = 660.0f;
					}
				


					if (slider.transform.eulerAngles.z != 0) {

						slider.transform.eulerAngles = new UnityEngine.Vector3(0.0f,0.0f, 10.0f);
					}

				}





			} else {

				
				slider.y = _s * range + m_startPos.y;
		
				// Above y 413 the knob follows a 70-unit cosine arc and tilts by _s·1.8 radians;
				// at or below it, it tilts 7 degrees and slides along x, e.g. Value 0.6 gives x =
				// 1130 - 0.4·50 = 1110.
				if (slider.y > 413) {

			

					slider.transform.eulerAngles = new UnityEngine.Vector3(slider.transform.eulerAngles.x,slider.transform.eulerAngles.y, (float)(_s*1.8f*(180.0f/Math.PI)));
				
					slider.x = 70 * Mathf.Cos(_t - 25.0f * Mathf.PI/180) + m_startPos.x - slider.width;

					m_isLineMove = false;
				} else {

					if (slider.transform.eulerAngles.z != 0) {

						slider.transform.eulerAngles = new UnityEngine.Vector3(0.0f,0.0f, 7.0f);
					}

					slider.x = 1130.0f - ((1.0f-Value) * 50.0f);
			
				
				}
				
				
				

			}



		} else {



			if (m_gorizontall) {

				// Straight mode places the knob linearly, offset by its full width or height.
				slider.x = (m_value - 0.5f) * range + m_startPos.x +slider.width;
			
			} else {

				slider.y = (m_value - 0.5f) * range + m_startPos.y + slider.height;


			}

		}

		
	}
	
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);


		// Releasing the mouse re-enables drag input after an animated move.
		if (Input.GetMouseButtonUp(0)) {
			mDown = false;
			is_playedAnim = false;
		}



	
	}
	
	
	
}
