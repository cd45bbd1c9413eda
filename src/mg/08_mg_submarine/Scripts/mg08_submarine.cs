/*
 * Moves a submarine through a grid minigame one step at a time: MakePath starts a run, and
 * NextAction queues one move as an action sequence whose last action usually calls NextAction
 * again. Each step compares m_currentPosOnField with the switch row in the current column and with
 * the stage cell from CheckPath. It then moves vertically toward that row or on to the next
 * switch, or crashes, handles a pin or key, or finishes on certain cells. Forward moves are
 * recorded so a backward run can replay them in reverse, and currentStage persists in GameState.
 */
using UnityEngine;
using System.Collections.Generic;
using MG_Tools;

public class mg08_submarine : Sprite
{
	private const int m_maxBobblesHight = 6;
	/// <summary>
	/// Top of the row range: row 6 from GetNewPosInRow gives -235 + 135.33333 × 6 ≈ 577, so rows 0
	/// to 6 span m_minYpos to this value.
	/// </summary>
	private const float m_maxYpos = 577f;
	private const float m_minYpos = -235f;
	private const float m_startXpos = -185f;
	private const float m_colWidth = 160f;

	private const float m_submarineHight = 0f;
	private const float m_bobblesHight = 0f;
	/// <summary>
	/// Duration in seconds of each LocalMoveTo step built by NextAction.
	/// </summary>
	private const float m_timeToAction = 0.6f;

	[SerializeField]
	private Sprite m_key;
	[SerializeField]
	private Sprite m_vint;
	[SerializeField]
	private Sprite m_light;
	[SerializeField]
	private Sprite m_explosion;
	[SerializeField]
	private Sprite m_slot;
	[SerializeField]
	private Sprite m_slotKey;

	[SerializeField]
	private ActiveZone m_zoneShowTipOnKey;

	public System.Action onFinish;
	public System.Action onCrash;
	public System.Action<int> OnChangeStage;
	public System.Action onNextStage;
	public System.Action onTakeKey;
	public System.Action onTakePin;
	public System.Action onSetPin;
	
	/// <summary>
	/// Static, so every submarine instance shares the flag; OnDestroy clears it so a destroyed
	/// submarine does not leave it set.
	/// </summary>
	static bool m_isMoving = false;
	public static bool isSubmarineMoving
	{
		get {
			return m_isMoving;
		}
		set {
			m_isMoving = value;
		}
	}

	int m_current_stage;
	public int currentStage
	{
		get { 
			return m_current_stage;
		}
		// Stores the stage in GameState as a float, which Start reads back, then notifies
		// OnChangeStage.
		set {
			m_current_stage = value;
			GameState.Set("08_mg_submarine_stage", (float)m_current_stage);
			if (OnChangeStage != null)
				OnChangeStage(m_current_stage);
		}
	}

	public bool isHasAKey = false;

	public Vector3 m_oldPos = Vector3.zero;
	/// <summary>
	/// x is the column, -1 before the first switch; y is one above the row index passed to
	/// GetNewPosInRow, so y 6 lies on row 5.
	/// </summary>
	public Point m_currentPosOnField = new Point(-1, 6);
	/// <summary>
	/// Field cell captured when a run starts; Crash restores it with x set to 0.
	/// </summary>
	Point m_startStageWith = new Point(-1, 6);

	/// <summary>
	/// Local position at run start, where Crash puts the submarine back.
	/// </summary>
	Vector3 m_OnStageStartPos = Vector3.zero;
	/// <summary>
	/// Targets of the latest horizontal and vertical moves; each new move takes its other
	/// coordinate from these, so MakePath seeds both from the current position.
	/// </summary>
	Vector3 newPosByCol = Vector3.zero;
	Vector3 newPosByRow = Vector3.zero;

	/// <summary>
	/// Read by the continuation actions when they run, so a turn-around set earlier in the same
	/// queued sequence takes effect on the next step.
	/// </summary>
	bool m_forwardMoving = false;

	/// <summary>
	/// Index into m_backWayPoints of the next point a backward run moves to; counts down to -1.
	/// </summary>
	int m_back_counter = 0;

	/// <summary>
	/// One-shot flag: when true, the next continuation decision skips queuing NextAction and clears
	/// it, ending the chain.
	/// </summary>
	bool m_finish_sequence = false;

	/// <summary>
	/// Created by MakePath on a forward run and read in reverse on a backward run.
	/// </summary>
	List<Vector3> m_backWayPoints;

	/// <summary>
	/// Stops the run, notifies onCrash, removes this object's Actions.ActionManager and plays the
	/// explosion through m_explosion's own actions. The explosion starts at once, while in parallel
	/// the submarine, m_vint and the light hide after 0.3 s and reappear 0.8 s later.
	/// </summary>
	public void Crash()
	{
		isSubmarineMoving = false;
		Debug.Log("Crash!!!" + m_currentPosOnField);
		if (onCrash != null)
			onCrash();

		Destroy(GetComponent<Actions.ActionManager>());

		m_explosion.RunAction(Actions.Spawn.Create
		(
			Actions.CallFunc.Create(()=>
			{
				m_explosion.Show();
				m_explosion.PlayAnimation(ChangeType.StartToEnd);
			}),
			Actions.Sequence.Create
			(
				Actions.Nop.Create(0.3f),
				Actions.CallFunc.Create(()=>
				{
					this.Hide();
					m_vint.Hide();
					m_light.Hide();
				}),
				Actions.Nop.Create(0.8f),
				Actions.CallFunc.Create(()=>
				{
					// Back at the position and cell captured by MakePath, column reset to 0, with
					// mouse input re-enabled.
					transform.localPosition = m_OnStageStartPos;
					m_currentPosOnField = m_startStageWith;
					m_currentPosOnField.x = 0;
					ignoreMouse = false;

					this.Show();
					m_vint.Show();
					m_vint.PlayAnimation(ChangeType.StartToEndCycled);
					m_vint.ignoreMouse = true;

					m_explosion.Hide();
					m_light.Show();
					m_light.ignoreMouse = true;
				})
			)
		));
	}

	/// <summary>
	/// getPin and setPin mark a pickup or placement during the current trip and are cleared when a
	/// backward run ends; hasPin stays set once the pin is taken.
	/// </summary>
	public bool getPin = false;
	public bool setPin = false;
	public bool hasPin = false;
	/// <summary>
	/// Reads row 6 - y, so y 6 reads row 0, and column x, except that x of 8 or more reads column x
	/// - 1 (x 8 reads column 7). NextAction treats 9 as a crash, 2 and 3 as pin or key cells, and 1
	/// or 2 as allowing a finish.
	/// </summary>
	public int CheckPath()
	{
	    if(m_currentPosOnField.x < 8)
	    	return minigame_08_submarine.AquaField.stages[currentStage][6 - m_currentPosOnField.y , m_currentPosOnField.x];
        else
	       return minigame_08_submarine.AquaField.stages[currentStage][6 - m_currentPosOnField.y , m_currentPosOnField.x - 1];
	}

	/// <summary>
	/// Rows are spaced 135.33333 apart from m_minYpos, e.g. row 3 gives -235 + 406 = 171; x and z
	/// are kept.
	/// </summary>
	public Vector3 GetNewPosInRow(int newPos)
	{
		return new Vector3(transform.localPosition.x,
		                  m_minYpos + 135.33333f * newPos,
		                  transform.localPosition.z);
	}

	public Vector3 GetNewPosInCol(int newPos)
	{
		return new Vector3(m_startXpos + m_colWidth * newPos,
		                   transform.localPosition.y,
		                   transform.localPosition.z);
	}

	public float y_angle
	{
		get
		{
			return transform.eulerAngles.y;
		}
		set
		{
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, value, transform.eulerAngles.z);
		}
	}

	/// <summary>
	/// Animates y_angle over 0.3 s; the string names that property, so it must change if the
	/// property is renamed.
	/// </summary>
	public void RotateByY(float t_newAngle)
	{
		float startAngle = y_angle;
		RunAction(Actions.FloatAction.Create("y_angle", this, 0.3f, startAngle, t_newAngle));
	}

	/// <summary>
	/// Builds one step as a list of actions and runs it as a sequence. In most branches the last
	/// action calls NextAction again, so each step starts only after the previous move has ended.
	/// </summary>
	private void NextAction(List<mg08_swich> bobblePoses, bool moveForvard)
	{
		List<Actions.SingleAction> actions = new List<Actions.SingleAction>();

		m_forwardMoving = moveForvard;

		if (onNextStage != null){
	   		onNextStage();
		}

	if(m_forwardMoving){
	    if(m_currentPosOnField.x >= 0)
    	{
			if(m_currentPosOnField.x < bobblePoses.Count - 1)
			{
				// The switch row equals y - 1 when aligned; otherwise the step moves one row
				// toward it.
				if(m_currentPosOnField.y - 1 != bobblePoses[m_currentPosOnField.x].currentPos)
				{
					// A pin cell (3 to place, 2 to pick up) acts only while no pin has been placed
					// this trip.
					if(CheckPath() == 3 && !setPin || CheckPath() == 2 && !setPin)
					{
						// Placing the pin turns the submarine round. The current position becomes
						// the last waypoint, the column resets to 0, y rises by one, and the
						// counter points at that waypoint.
						if((CheckPath() == 3 && !setPin) && hasPin)
						{
							Debug.Log("Set_Pin1!!!");
							actions.Add(Actions.CallFunc.Create(()=>
							{
								setPin = true;

								m_backWayPoints.Add(transform.localPosition);
								RotateByY(180f);
								m_currentPosOnField.x = 0;
								m_currentPosOnField.y++;
								Debug.Log(m_backWayPoints.Count);
								m_back_counter = m_backWayPoints.Count - 1;
								// Changing the parameter does not reach the next step; the
								// continuation reads m_forwardMoving.
								moveForvard = false;
								m_forwardMoving = false;
								if(onSetPin != null)
									onSetPin();
							}));
						}
						else if(CheckPath() == 3)
						{
							// Example: y 4 is row 3; a switch at row 5 gives newPosY 4 and y
							// becomes 5, while a switch at row 1 gives newPosY 2 and y becomes 3.
							int newPosY = 0;
		  					if(bobblePoses[m_currentPosOnField.x].currentPos > m_currentPosOnField.y - 1)
		  					{
		    					newPosY = m_currentPosOnField.y;
		  					}
		  					else
		  					{
		    					newPosY = m_currentPosOnField.y - 2;
		  					}
							newPosByRow = new Vector3(newPosByCol.x,
							                  GetNewPosInRow(newPosY).y,
							                  transform.localPosition.z);
							Actions.SingleAction newAct = Actions.Sequence.Create(
								Actions.LocalMoveTo.Create(m_timeToAction, newPosByRow),
								Actions.CallFunc.Create(()=>
								{
									// Direction is read when the move ends, after any turn-around
									// queued before it.
									if(m_forwardMoving)
									{
								  		m_currentPosOnField.y = (newPosY + 1);
									}
									else
									{
								  		m_currentPosOnField.y = (newPosY - 1);
									}
							
									if(CheckPath() == 9)
									{
										Crash();
									}
							  	})
							);
	                		// The target is recorded for the backward run when the step is built,
	                		// before the move runs.
	                		m_backWayPoints.Add(newPosByRow);
							actions.Add(newAct);
						}

						// Works like placing, and also sets hasPin so a later cell 3 can take the
						// pin.
						if(CheckPath() == 2 && !getPin)
						{
							Debug.Log("Get_Pin1!!!");
							actions.Add(Actions.CallFunc.Create(()=>
							{
								getPin = true;

								m_backWayPoints.Add(transform.localPosition);
								RotateByY(180f);
								m_currentPosOnField.x = 0;
								m_currentPosOnField.y++;
								hasPin = true;
								Debug.Log(m_backWayPoints.Count);
								m_back_counter = m_backWayPoints.Count - 1;
								moveForvard = false;
								m_forwardMoving = false;
								if(onTakePin != null)
								{
									onTakePin();
								}
							}));
						}
					}
					else
					{
						int newPosY = 0;
						if(bobblePoses[m_currentPosOnField.x].currentPos > m_currentPosOnField.y - 1)
						{
							newPosY = m_currentPosOnField.y;
						}
						else
						{
							newPosY = m_currentPosOnField.y - 2;
						}
						newPosByRow = new Vector3(newPosByCol.x,
						                  GetNewPosInRow(newPosY).y,
						                  transform.localPosition.z);
						Actions.SingleAction newAct = Actions.Sequence.Create(
							Actions.LocalMoveTo.Create(m_timeToAction, newPosByRow),
							Actions.CallFunc.Create(()=>
							{
								if(m_forwardMoving)
								{
								  m_currentPosOnField.y = (newPosY + 1);
								}
								else
								{
								  m_currentPosOnField.y = (newPosY - 1);
								}
							
								if(CheckPath() == 9)
								{
									Crash();
								}
							  })
						);
	                	m_backWayPoints.Add(newPosByRow);
						actions.Add(newAct);
					}
				}
				else
				{
					// On the switch row, a pin cell is handled before the submarine may leave the
					// column.
					if(CheckPath() == 3 && !setPin || CheckPath() == 2 && !setPin)
					{
						if((CheckPath() == 3 && !setPin) && hasPin)
						{
							Debug.Log("Set_Pin2!!!");
							actions.Add(Actions.CallFunc.Create(()=>
							{
								setPin = true;

								m_backWayPoints.Add(transform.localPosition);
								RotateByY(180f);
								m_currentPosOnField.x = 0;
								m_currentPosOnField.y++;
								Debug.Log(m_backWayPoints.Count);
								m_back_counter = m_backWayPoints.Count - 1;
								moveForvard = false;
								m_forwardMoving = false;
								if(onSetPin != null)
									onSetPin();
							}));
						}
						else 
						{
							// Without the pin, cell 3 crashes and returns before RunAction, so
							// none of this step's actions run and the chain ends.
							if(CheckPath() == 3)
							{
								Crash();
								return;
							}
							else if(CheckPath() == 3 && !setPin && !hasPin)
							{
								Crash();
								return;
							}
						}

						if(CheckPath() == 2 && !getPin)
						{
							Debug.Log("Get_Pin2!!!");
							actions.Add(Actions.CallFunc.Create(()=>
							{
								getPin = true;

								m_backWayPoints.Add(transform.localPosition);
								RotateByY(180f);
								m_currentPosOnField.x = 0;
								m_currentPosOnField.y++;
								hasPin = true;
								Debug.Log(m_backWayPoints.Count);
								m_back_counter = m_backWayPoints.Count - 1;
								moveForvard = false;
								m_forwardMoving = false;
								if(onTakePin != null)
								{
									onTakePin();
								}
							}));
						}
					}
					else
					{
						// Moves to the next switch's x at the height reached by the last vertical
						// move.
						newPosByCol = new Vector3(bobblePoses[m_currentPosOnField.x + 1].SwichPos.x
						                          , newPosByRow.y,
						                          transform.localPosition.z);
						
						Actions.SingleAction newAct = Actions.Sequence.Create
						(	
							Actions.LocalMoveTo.Create(m_timeToAction, newPosByCol),
							Actions.CallFunc.Create(()=>
							{
								if(m_forwardMoving)
								{
									m_currentPosOnField.x++;
								}
								else
								{
									m_currentPosOnField.x--;
								}

								if(CheckPath() == 9)
								{
									Crash();
								}
							})
						);
	                	m_backWayPoints.Add(newPosByCol);
						actions.Add(newAct);
					 }
				   }

				// Queues the next step unless the one-shot finish flag is set, in which case it is
				// cleared instead.
				if(m_finish_sequence == false)
				{
					actions.Add(Actions.CallFunc.Create(()=>
					{
						NextAction(bobblePoses, m_forwardMoving);
					}));
				}
				else
				{
					m_finish_sequence = false;
				}
			}
			else
			{
				// Last column: move to the switch row, then check the cell for the key.
				if(m_currentPosOnField.y - 1 != bobblePoses[m_currentPosOnField.x].currentPos)
				{
					int newPosY = 0;
					if(bobblePoses[m_currentPosOnField.x].currentPos > m_currentPosOnField.y - 1)
					{
				    	newPosY = m_currentPosOnField.y;
					}
					else
					{
				    	newPosY = m_currentPosOnField.y - 2;
					}

					newPosByRow = new Vector3(newPosByCol.x,
					   GetNewPosInRow(newPosY).y,
					   transform.localPosition.z);
					
					actions.Add(Actions.Sequence.Create
					(	
						Actions.LocalMoveTo.Create(m_timeToAction, newPosByRow),
						Actions.CallFunc.Create(()=>
						{
							Debug.Log("ddddddd176");
							m_currentPosOnField.y = (newPosY + 1);
							m_backWayPoints.Add(transform.localPosition);
							if(CheckPath() == 9)
							{
							    Crash();
							}
							// Cell 2 without the key takes it: the key hides, the slot and slot
							// key fade in, and the submarine turns round to replay its waypoints.
							// Reaching cell 2 again with the key crashes.
							if(CheckPath() == 2 && !isHasAKey)
							{
							    if(onTakeKey != null)
							  	  onTakeKey();
								m_zoneShowTipOnKey.Hide();
								  Debug.Log("CHECK!!!!!!");
							    isHasAKey = true;
							    m_key.Hide();
							    m_slot.Show();
							    m_slot.FadeIn();
							    m_slotKey.Show();
							    m_slotKey.FadeIn();

							    RotateByY(180f);
							    m_back_counter = m_backWayPoints.Count - 1;
							    moveForvard = false;
							    m_forwardMoving = false;
							}
							else if(CheckPath() == 2)
							{
							    Crash();
								return;
							}
						})
					));
					
					if(m_finish_sequence == false)
					{
						actions.Add(Actions.CallFunc.Create(()=>
						{
							NextAction(bobblePoses, m_forwardMoving);
						}));
					}
					else
					{
						m_finish_sequence = false;
					}
				}
				else
				{
					// Aligned in the last column: a cell of 0 crashes, yet the finish action below
					// is still queued.
					if(minigame_08_submarine.AquaField.stages[currentStage][6 - m_currentPosOnField.y, m_currentPosOnField.x] == 0)
						Crash();

					//finish
					actions.Add(Actions.CallFunc.Create(()=>
					{
						// No continuation follows, so the chain stops here; the stage advances
						// only when onFinish is assigned and the cell is 1 or 2.
						ignoreMouse = false;
						if(onFinish != null)
							if(CheckPath() == 1 || CheckPath() == 2)
							{
								onFinish();
								currentStage++;
							}
					  
						m_currentPosOnField.x = 0;
					}));
				}
			}
		}
		else
		{
			// x of -1: the first step moves onto column 0's switch; x is incremented now, not when
			// the move ends.
			newPosByCol = new Vector3(bobblePoses[0].SwichPos.x
			                          , newPosByRow.y,
			                          transform.localPosition.z);
			m_currentPosOnField.x++;
			Debug.Log("moving 228");
			actions.Add(Actions.Sequence.Create
			(
				Actions.LocalMoveTo.Create(m_timeToAction, newPosByCol)
			));
			
			if(m_finish_sequence == false)
			{
				actions.Add(Actions.CallFunc.Create(()=>
				{
					Debug.Log("next");
					NextAction(bobblePoses, m_forwardMoving);
				}));
			}
			else
			{
				m_finish_sequence = false;
			}
		}
	   }
	   else
	   {
		// Each backward step moves to the waypoint at m_back_counter and counts down.
		if(m_back_counter >= 0)
		{
			m_backWayPoints.Add(newPosByRow);
			actions.Add(Actions.Sequence.Create(Actions.LocalMoveTo.Create(m_timeToAction, m_backWayPoints[m_back_counter])));
			m_back_counter--;
			m_forwardMoving = false;
			// Once the waypoint at index 0 is queued, the run ends: the pin flags clear, heading
			// returns to 0, and input and the moving flag are released. On stage 2 y is set to 2.
			if(m_back_counter < 0f)
			{
				if(getPin){
					getPin = false;
				}
				if(setPin){
					setPin = false;
				}
				RotateByY(0f);
				m_finish_sequence = true;
				isSubmarineMoving = false;
				ignoreMouse = false;
				m_currentPosOnField.x = 0;
				if(currentStage==2)
				{
					m_currentPosOnField.y = 2;
				}
			}
		}
		else
		{
			// Entered with the counter already below 0: resets to forward and returns without
			// running actions, leaving m_finish_sequence set.
			RotateByY(0f);
			moveForvard = true;
			m_forwardMoving = true;
			m_finish_sequence = true;
			ignoreMouse = false;
			m_currentPosOnField.x = 0;
			m_currentPosOnField.y = m_currentPosOnField.y - 1;
			return;
		}
		if(m_finish_sequence == false)
		{
			actions.Add(Actions.CallFunc.Create(()=>
			{
				NextAction(bobblePoses, m_forwardMoving);
			}));
		}
		else
		{
			m_finish_sequence = false;
		}
	   }
		RunAction(Actions.Sequence.Create(actions));
	}

	/// <summary>
	/// Forward runs start a new waypoint list seeded with the start position; backward runs need
	/// the list from an earlier forward run and start at its last point. Mouse input is blocked,
	/// and the start cell and position are stored for Crash before the first step.
	/// </summary>
	public void MakePath(List<mg08_swich> bobblePoses, bool moveForvard)
	{
		m_forwardMoving = moveForvard;
		newPosByCol = transform.localPosition;
		newPosByRow = transform.localPosition;

		// -1 makes the first forward step take the branch that moves onto column 0.
		m_currentPosOnField.x = -1;

		if(moveForvard)
		{
			m_backWayPoints = new List<Vector3>();
			m_backWayPoints.Add(transform.localPosition);
		}
		else
		{
			m_back_counter = m_backWayPoints.Count - 1;
		}
		ignoreMouse = true;
		m_finish_sequence = false;
		m_startStageWith = m_currentPosOnField;

		m_OnStageStartPos = transform.localPosition;

		isSubmarineMoving = true;

		NextAction(bobblePoses, moveForvard);
	}

	/// <summary>
	/// Makes Crash restore the current cell instead of the one captured by MakePath.
	/// </summary>
	public void ResetStartStagePos()
	{
		m_startStageWith = m_currentPosOnField;
	}

	public override void Awake ()
	{
		base.Awake ();
	}

	public override void Start ()
	{
		base.Start ();
		m_explosion.StopAnimation();
		m_explosion.Hide();

		// On non-widescreen displays the slot shifts by half the width difference and moves under
		// IngamePanel, so it is no longer a child of the submarine.
		if (!App.widescreen) {
			m_slot.x += App.ScreenWidth/2 - UI.viewSize.x/2;
			m_slot.transform.parent = IngamePanel.instance.transform;
		}

		// Restores the saved stage; the setter writes it back and fires OnChangeStage.
		if(GameState.Has("08_mg_submarine_stage"))
			currentStage = (int)(float)GameState.Get("08_mg_submarine_stage");
		else
			currentStage = 0;

		foreach(Sprite spr in m_slot.GetObjects<Sprite>(false))
			spr.Hide();

		if(GameObject.Find("portal_back"))
			GameObject.Find("portal_back").GetComponent<ActiveZone>().Hide();
	}

	protected override void OnDestroy()
	{
		// m_slot may have been moved under IngamePanel in Start, so it is reparented and destroyed
		// here rather than left behind.
		if(m_slot && m_slot.gameObject)
		{
			m_slot.transform.parent = this.transform;
			Destroy(m_slot.gameObject);
		}

		isSubmarineMoving = false;
		base.OnDestroy ();
	}
}
