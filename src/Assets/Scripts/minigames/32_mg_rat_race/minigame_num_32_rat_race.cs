/*
 * Puzzle where the player drags way caps onto a grid so a mouse walks from cell (8,1) to cell
 * (0,7). Start builds a Field_rat grid in which each hole button writes its index at its own cell
 * and ten times its index at its hole-door cell; dropped caps write their own index. Clicking the
 * mouse locks the caps and starts moveNext, which acts on the current cell, moves one cell over
 * 0.3 s and calls itself again. A blocked cell, an unswitched hole or the grid edge resets the
 * mouse and unlocks the caps; reaching the goal with its button switched wins.
 */
using UnityEngine;
using Actions;
using System;
using MG_Tools;

public class minigame_num_32_rat_race : MinigameScene
{
	[SerializeField]
	num_mg32_way_cap[] m_wayCaps;

	[SerializeField]
	num_mg32_hole_button[] m_holeButtons;

	[SerializeField]
	Field_component	m_fieldComp;

	[SerializeField]
	Sprite				m_mouse;

	[SerializeField]
	Sprite				m_shadow;

	[SerializeField]
	Sprite			m_radio;

	/// <summary>
	/// Cell (x 8, y 1) where every run starts and where ResetMouse puts the mouse back; DropWayCap
	/// refuses caps here.
	/// </summary>
	Point m_startPos
	{
		get
		{
			return new Point( 8, 1 );
		}
	}

	/// <summary>
	/// Goal cell; the win test also needs the button found from this cell's value to be switched.
	/// </summary>
	Point m_endPoint
	{
		get
		{
			return new Point( 0, 7 );
		}
	}

	/// <summary>
	/// Direction of the next step; a way cap cell replaces it, and ResetMouse sets it back to Left.
	/// </summary>
	Direction m_mouseDirection;


	Point m_mouseMapPos;

	bool m_isSkiped;


	public num_mg32_way_cap FindeWayCapByIndex( int tIndex )
	{
		for( int i = 0; i < m_wayCaps.Length; i++ )
		{
			if( m_wayCaps[i].index == tIndex )
			{
				return m_wayCaps[i];
			}
		}
		return null;
	}

	public num_mg32_hole_button FindeButtonByIndex( int tIndex )

	{
		// Hole cells hold ten times the button index, so values of 10 or more are divided back,
		// e.g. a hole cell holding 30 finds button 3.
		if( tIndex >= 10)
			tIndex /= 10;
		for( int i = 0; i < m_holeButtons.Length; i++ )
		{
			if( m_holeButtons[i].index == tIndex )
			{
				return m_holeButtons[i];
			}
		}
		return null;
	}

	 /// <summary>
	 /// Awake this instance.
	 /// </summary>
	public override void Awake()
	{
		base.Awake();
		m_returnLocationID = "32_bedroom";
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		base.Start();
		m_fieldComp.ReInit();
		m_field = new Field_rat();
		m_field.InitByOther( m_fieldComp );

		foreach(num_mg32_hole_button i in m_holeButtons)
		{
			Point iPos = m_field.GetCoordByCenter( i.transform.position );
			Point holePos = m_field.GetCoordByCenter( i.holePos );

			if( m_field.IsInBounds( iPos))
			{
				// E.g. button 3 marks its own cell 3 and the cell under its hole door 30; neither
				// is written when the button's own cell is out of bounds.
				m_field[ iPos ] = i.index;
				m_field[ holePos ] = i.index * 10;
			}
		}
		m_mouseMapPos = m_startPos;
		InitWayCaps();

		m_mouse.onMouseClick += a =>
		{
			MouseStartMove();
		};

	}

	/// <summary>
	/// Locks the caps, starts the looping sound and blocks further clicks, then centres the mouse
	/// on its current cell before the first moveNext.
	/// </summary>
	public void MouseStartMove()
	{
		WayCapIgnoreMouse( true );
		PlaySound( "32/32_mg_rat_race/mouse_loop", false).cyclic = true;
		m_mouse.ignoreMouse = true;
		Vector3 pos = m_field.GetNearestPos( m_mouseMapPos );
		m_mouse.RunAction( Sequence.Create(
		                   MoveTo.Create( 0.3f, new Vector3( pos.x, pos.y, -260 ) ),
		                   CallFunc.Create( () =>
		                                   {
												moveNext();
			                   
		                                   } )));
	}


	public void DropWayCap ( num_mg32_way_cap wayCap, Vector2 vec2 )
	{
		Debug.Log( wayCap.name + " " + vec2 );

		PlaySound("32/32_mg_rat_race/drop_caps");

		Point dropPos = m_field.GetCoordByCenter( vec2 );
		if( wayCap.isOnMap )
		{
			// Free the cap's old cell first, so the cap can move to another cell or be dropped
			// back on the same one.
			m_field[ wayCap.posOnMap] = 0;
		}
		// Only an in-bounds empty cell (value 0) other than the start is accepted, so corners
		// marked -1, button and hole cells and cells holding other caps all reject the drop.
		if( m_field.IsInBounds( dropPos ) && m_field [ dropPos] == 0 && dropPos != m_startPos)
		{
			Vector3 trueDropPos = m_field.GetNearestPos( dropPos );
			wayCap.transform.position = new Vector3( trueDropPos.x, trueDropPos.y, -250 );
			m_field [ dropPos ] = wayCap.index;
			wayCap.posOnMap = dropPos;
			Debug.Log( "GooD" );
		}
		else
		{
			Debug.Log( "BaD " + m_field.IsInBounds( dropPos ) + " " +( m_field [ dropPos ] == 0) +" " + ( dropPos != m_startPos));
			wayCap.transform.position = wayCap.startPos;
		}
	}

	public void InitWayCaps()
	{
		foreach(num_mg32_way_cap i in m_wayCaps)
		{
			i.onMouseDown += mr =>
			{
				PlaySound("32/32_mg_rat_race/take_cap");

				num_mg32_way_cap wayCap = mr.GetComponent<num_mg32_way_cap>();
				// While the pointer is held the cap follows it at z -600, in front of placed caps
				// at -250; on release DropWayCap decides where it lands.
				App.TrackMouse( vec1 =>
				{
					wayCap.transform.position = new Vector3( vec1.x, vec1.y, -600);
				}, vec2 =>
				{
					DropWayCap( wayCap, vec2 );
				});
			};
		}
	}

	public void ResetMouse()
	{
		StopSound("32/32_mg_rat_race/mouse_loop");
		Vector3 pos = m_field.GetNearestPos( m_startPos );
		m_mouse.transform.position = new Vector3( pos.x, pos.y, -250 );
		UnityEngine.Object.Destroy( m_mouse.GetComponent<ActionManager>() );
		m_mouse.ignoreMouse = false;
		m_mouseDirection = Direction.Left;
		m_mouseMapPos = m_startPos;
		m_mouse.transform.eulerAngles = new Vector3( 0, 0, 0 );
		foreach( num_mg32_hole_button i in m_holeButtons)
			i.swiched = false;
	}


	/// <summary>
	/// One step of the walk, run after each 0.3 s move. The cell value decides the action: above
	/// 100 a cap sets the direction, 1 to 8 switches that button, 10 to 99 is a hole that resets
	/// the run if its button is found unswitched, and 9 resets the run. Other values, such as 0 or
	/// a corner's -1, let the mouse continue. The next cell is then taken from the mouse's actual
	/// position and direction.
	/// </summary>
	public void moveNext()
	{
		// The win test runs before the cell is read, so arriving on the goal with its button
		// switched ends the run at once.
		if( m_mouseMapPos == m_endPoint && FindeButtonByIndex( m_field[ m_endPoint] ).swiched )
		{
			Debug.Log( "WIN!!!" + m_field[m_mouseMapPos] );
			// Parenting the radio to the mouse carries it along as the mouse runs 1000 units left;
			// then both tools are shown in turn before OnComplete.
			m_radio.transform.parent = m_mouse.transform;
			m_mouse.RunAction( Sequence.Create(
			                   Nop.Create(0.5f),
			                   MoveBy.Create( 1f, new Vector3( -1000, 0, 0) ),
			                   CallFunc.Create(() =>
			              	{
									Debug.Log ( "dfdfd");
									GenericPanel<MinigamePanel>.Hide();
									GenericPanel<InventoryPanel>.Show();
									ToolFoundScreen.Show( Tools.Add( "32_mechanical_rat") , fnd =>
									{
										ToolFoundScreen.Show( Tools.Add( "32_remote_control") , sd =>
										{
											OnComplete();
										});
									});
						      	})));
			return;
		}
		if( m_field.IsInBounds( m_mouseMapPos ) )
		{
			if( m_field[ m_mouseMapPos ] > 100 )
			{
				num_mg32_way_cap way = FindeWayCapByIndex( m_field[ m_mouseMapPos ] );
				if( way != null)
				{
					m_mouseDirection = way.direction;
				}
			}
			else if( m_field[ m_mouseMapPos ] > 0 && m_field[ m_mouseMapPos ] < 9 )
			{
				num_mg32_hole_button but = FindeButtonByIndex( m_field[ m_mouseMapPos ] );
				if( but != null )
				{
					but.swiched = true ;
				}
			}
			else if( m_field[ m_mouseMapPos ] > 9 && m_field[ m_mouseMapPos ] < 100 )
			{
				num_mg32_hole_button but = FindeButtonByIndex( m_field[ m_mouseMapPos ] );
				if( but != null)
				{
					if( but.swiched == true)
					{
						Debug.Log( "good!!!");
					}
					else
					{
						Debug.Log( "Bad!!!");
						ResetMouse();	
						WayCapIgnoreMouse( false );
						return;
					}
				}
			}
			else if( m_field[ m_mouseMapPos ] == 9 )
			{
				Debug.Log( "WaryBad");
				ResetMouse();
				WayCapIgnoreMouse( false );
				return;
			}
			// E.g. from (8,1) heading Left the next cell is (7,1); Up lowers y and Down raises it.
			m_mouseMapPos = m_field.GetCoordByDir( m_mouse.transform.position, m_mouseDirection );
			Vector3 vec = m_field.GetNearestPos( m_mouseMapPos );
			// The sprite faces left at zero rotation; Right mirrors it around y, while Down and Up
			// turn it around z.
			switch( m_mouseDirection)
			{
			case Direction.Down:
				m_mouse.transform.eulerAngles = new Vector3( 0, 0, 90);
				break;
			case Direction.Left:
				m_mouse.transform.eulerAngles = new Vector3( 0, 0, 0);
				break;
			case Direction.Right:
				m_mouse.transform.eulerAngles = new Vector3( 0, 180, 0);
				break;
			case Direction.Up:
				m_mouse.transform.eulerAngles = new Vector3( 0, 180, 270);
				break;
			}
			m_mouse.RunAction(Sequence.Create(
			                   MoveTo.Create( 0.3f, new Vector3(vec.x, vec.y, -260)),
			                   CallFunc.Create( () =>
			                                   {
												moveNext();
			                   
		                                   } )));

		}
		else
		{
			ResetMouse();
			WayCapIgnoreMouse( false );
			return;
		}
	}

	public override void DoUpdate (float timeDelta)
	{
		base.DoUpdate (timeDelta);
		if( Input.GetKeyDown( KeyCode.Space) == true)
		{
			m_field.ShowMap();
		}
		// Keeps the shadow's x and y but pins its depth to a fixed z every frame.
		m_shadow.transform.position = new Vector3( m_shadow.transform.position.x, m_shadow.transform.position.y, -175.4277f);
	}

	/// <summary>
	/// Hides the skip button. On the first skip it resets the mouse and clears every placed cap to
	/// (-1,-1), then after 0.5 s drops each cap on its rightDropPos and starts the mouse.
	/// </summary>
	public override void OnSkip()
	{
		GenericPanel<MinigamePanel>.instance.m_skipButton.Hide();
		if( m_isSkiped == false )
		{
			ResetMouse();
			foreach( num_mg32_way_cap i in m_wayCaps )
			{
				if( i.isOnMap == true)
				{
					m_field[ i.posOnMap ] = 0;
					i.posOnMap.x = -1;
					i.posOnMap.y = -1;
				}
			}
			AddTimer( 0.5f, timer =>
                 {
						SkipAnim();
						MouseStartMove();
						m_isSkiped = true;
				 });
		}
	}

	public void SkipAnim ()
	{
		foreach( num_mg32_way_cap i in m_wayCaps )
		{
			i.ignoreMouse = true;
			DropWayCap( i, i.rightDropPos );
		}
	}

	public void WayCapIgnoreMouse ( bool tStatus )
	{
		foreach ( num_mg32_way_cap i in m_wayCaps )
		{
			i.ignoreMouse = tStatus;
		}
	}

	public override void OnLeave ()
	{
		base.OnLeave ();
		GenericPanel<MinigamePanel>.instance.m_skipButton.Show();
	}

	public Field_rat m_field;

	public class Field_rat : Field_matrix
	{

		public Field_rat() : base() 
		{
		}

		public void InitByOther( IField tOther )
		{
			InitByOtherField( tOther );
			Debug.Log( tOther.width + " " + tOther.height );
			Debug.Log( width + " " + height );
			// Setting the four corner cells to -1 makes them non-empty, so caps can never be
			// dropped there.
			m_map[0,0] = -1;
			m_map[height - 1,0] = -1;
			m_map[0, width - 1] = -1;
			m_map[ height - 1, width - 1] = -1;
		}

		public Point CoordByDir( Point mPos,Direction dir)
		{
			switch(dir)
			{
			case Direction.Up:
				return new Point( mPos.x, mPos.y - 1);
			case Direction.Down:
				return new Point( mPos.x, mPos.y + 1);
			case Direction.Left:
				return new Point( mPos.x - 1, mPos.y);
			case Direction.Right:
				return new Point( mPos.x + 1, mPos.y);
			}
			Debug.Log( "ERRORE!!!: WRONG DIRECTION!!!");
			return new Point( -1, -1 );
		}
		public Point GetCoordByDir( Vector3 tPos, Direction dir )
		{
			return CoordByDir( GetCoordByCenter( tPos ), dir);
		}
		public override int this[int t_y, int t_x] {
			get
			{
				if( IsInBounds( new Point( t_x, t_y)))
				{
					return map[t_y,t_x];
				}
				Debug.Log( "ERRORE!!!: Out Of Bounds!!!");
				// An out-of-bounds read logs and returns -10 rather than throwing; an
				// out-of-bounds write is logged and ignored.
				return -10;
			}
			set
			{
				if( IsInBounds( new Point( t_x, t_y)))
				{
					map[t_y,t_x] = value;
				}
				else
				{
					Debug.Log( "ERRORE!!!: Out Of Bounds!!!");

				}

			}
		}
		public override int this [Point t_point] {
			get {
				return this[ t_point.y,t_point.x];
			}
			set {
				this[ t_point.y, t_point.x] = value;			
			}
		}
	}
}
