/*
 * Drop puzzle: parts are dragged with the mouse and released over a field, where they fall cell by
 * cell and are recorded in an integer grid of 0 for empty and 1 for filled. All parts ignore the
 * mouse, and two are hidden, until the "12_tetris_element" tool is applied to a zone. That reveals
 * them, swaps the panels and enables input. After each landing, OnWinCheck lights the lamp pair of
 * every full row from index 2 on and schedules OnComplete once all those rows are full. An input
 * blocker stays visible while a part falls, so no other part can be picked up.
 */
using UnityEngine;
using MG_Tools;

public class minigame_num_12_pentamino : MinigameScene {
		
	#region Nested type: PenField
		/// <summary>
		/// Grid that keeps a working copy of the base map and sends both indexers to it. An (x, y)
		/// access reads or writes m_workinField[y, x].
		/// </summary>
		public class PentField : Field_matrix  
		{
			public int[,] m_workinField;
			
			public PentField(){}
			
			/// <summary>
			/// Must run after InitByOtherField, because both indexers read m_workinField, which is
			/// null until this copy is made.
			/// </summary>
			public void InitWorkinField(){
				m_workinField = new int[HEIGHT,WIDTH];
				for(int i=0;i<HEIGHT;i++){
					for(int j=0;j<WIDTH;j++){
						m_workinField[i,j] = m_map[i,j];
					}
				}
			}
			public override int this[Point pos]{
				get{return m_workinField[pos.y,pos.x];}
				set{m_workinField[pos.y,pos.x] = value;}
			}
			
			public override int this[int x,int y]{
				get{return m_workinField[y,x];}
				set{m_workinField[y,x] = value;}
			}
			
			/// <summary>
			/// Marks the anchor cell and each offset from FindeRelativeUsedPoses. An offset that
			/// lands outside the grid throws IndexOutOfRangeException.
			/// </summary>
			public void SetFigureOnMap(num_mg12_part part,Point pos){
				m_workinField[pos.y,pos.x] = 1;
				foreach(var i in part.FindeRelativeUsedPoses()){
					m_workinField[pos.y+i.y,pos.x+i.x] = 1;
				}
			}
			public void TakeOffFigureOnMap(num_mg12_part part,Point pos){
				m_workinField[pos.y,pos.x] = 0;
				foreach(var i in part.FindeRelativeUsedPoses()){
					m_workinField[pos.y+i.y,pos.x+i.x] = 0;
				}
			}
			/// <summary>
			/// Zeroes only the working grid and leaves m_map untouched.
			/// </summary>
			public void ClearMap(){
				for(int i=0;i<height;i++){
					for(int j=0;j < width;j++){
						m_workinField[i,j] = 0;
					}
				}
			}
			
			/// <summary>
			/// Logs one line per row, starting at row index 0. It is triggered by the Space key in
			/// DoUpdate.
			/// </summary>
			public void ShowMap(){
				for(int i=0;i<HEIGHT;i++){
					string sA = string.Empty;
					for(int j=0;j<WIDTH;j++){
						sA+= m_workinField[i,j] + " ";
					}
					Debug.Log(sA);
				}
			}
		}
	#endregion

	/// <summary>
	/// Lamp i drives row i + 2. Start also reads m_lampsR at every index of m_lampsL.
	/// </summary>
	[SerializeField]
	private num_mg12_lamps[] m_lampsR;
	[SerializeField]
	private num_mg12_lamps[] m_lampsL;
	[SerializeField]
	private num_mg12_part[] m_parts;
	[SerializeField]
	private Field_component m_field;
	[SerializeField]
	private PentField m_usedField;	
	[SerializeField]
	private ActiveZone m_zoneApplyParts;
	[SerializeField]
	private Button m_button;
	
	[SerializeField]
	private ActiveZone m_zoneInputBlocker;

	private bool m_isSkiped;
	

	private const string TIP_PENTAMINO_TOOL = "12_mg_pentamino";

	
	
	
	/// <summary>
	/// Rows 0 and 1 are not checked. m_usedField[j, i] means column j of row i.
	/// </summary>
	public bool IsWin(){
		for(int i=2;i < m_usedField.height;i++){
			for(int j=0;j<m_usedField.width;j++){
				if(m_usedField[j,i] == 0){
					return false;
				}
			}
		}
		return true;
	}
	
	public override void Awake(){
		base.Awake ();
		m_returnLocationID = "12_hangar";
	}
	
	/// <summary>
	/// Each SetForm call passes width then height. For example, mass3 has 2 rows of 3 cells, so it
	/// gets 3, 2.
	/// </summary>
	public void InitParts(){
		var mass1 = new int[,]{{0,1,0},{1,1,1},{0,9,0}};
		m_parts[0].SetForm(mass1,3,3);
		var mass2 = new int[,]{{9,1},{1,1}};
		m_parts[1].SetForm(mass2,2,2);
		var mass3 = new int[,]{{0,0,1},{1,9,1}};
		m_parts[2].SetForm(mass3,3,2);
		var mass4 = new int[,]{{0,1,1},{1,9,0}};
		m_parts[3].SetForm(mass4,3,2);
		var mass5 = new int[,]{{9,1}};
		m_parts[4].SetForm(mass5,2,1);
		var mass6 = new int[,]{{1},{9}};
		m_parts[5].SetForm(mass6,1,2);
		var mass7 = new int[,]{{1,9,1},{0,1,0}};
		m_parts[6].SetForm(mass7,3,2);
		var mass8 = new int[,]{{1,9,1},{1,0,1}};
		m_parts[7].SetForm(mass8,3,2);
	}
	/// <summary>
	/// Example: if every cell of row 2 is nonzero, lamp pair 0 turns on. The switch sound plays for
	/// every full row on each call, not only for rows that just filled.
	/// </summary>
	public void LampSwich(){
		for(int i = 2; i < m_usedField.height;i++){
			bool t = true;
			
			for(int j = 0;j < m_usedField.width;j++){
				if(m_usedField[j,i] == 0){
					t = false;
					break;
				}
			}
			if(t){
				m_lampsL[i-2].isSwichOn = true;
				m_lampsR[i-2].isSwichOn = true;
				PlaySound("12/12_mg_pentamino/swich_lamp");
			}else{
				m_lampsL[i-2].isSwichOn = false;
				m_lampsR[i-2].isSwichOn = false;	
			}
		}
	}
	
	
	/// <summary>
	/// Lets each resting part on the map that is not being dragged fall by one cell when the cell
	/// below is free. The part is lifted off the grid first so that its own cells don't block the
	/// test. The row check keeps a part already on the last row from moving further.
	/// </summary>
	public void RefreshOthers(){
		foreach(var i in m_parts){
			if(i.isOnMap){
				if(!i.m_isDrag){
					i.GetOffFromMap(m_usedField);
					if(i.CanGoDown(m_usedField,new Vector3(i.transform.position.x,i.transform.position.y - m_usedField.cellHeight,i.transform.position.z))){
						var pos = m_usedField.GetCoordByCenter(i.transform.position);
						if(pos.y < m_usedField.height-1){
							i.GetOffFromMap(m_usedField);
							i.DownOnCell(m_usedField);
						}else{
							i.SetToMap(m_usedField);
						}
					}else{
						i.SetToMap(m_usedField);
					}
				}
			}
		}
	}

	/// <summary>
	/// The field is reinitialised before the working grid is copied from it, and all lamps start
	/// off.
	/// </summary>
	public override void Start(){
		base.Start ();
		Debug.Log("Hid Blocker!!!");
		m_zoneInputBlocker.Hide();
		if(m_field.needReInit){
			m_field.ReInit();
		}
			m_usedField = new PentField();
			
			m_usedField.InitByOtherField(m_field);
			m_usedField.InitWorkinField();
						
			for(int i=0;i<m_lampsL.Length;i++){
				m_lampsL[i].isSwichOn = false;
				m_lampsR[i].isSwichOn = false;
			}
			
			m_parts[1].Hide();
			m_parts[3].Hide();
			
		GenericPanel<InventoryPanel>.Show();
		GenericPanel<MinigamePanel>.Hide();
		// Input stays locked until the tool task below runs.
		readyToPlay = false;
		foreach(var neiObject in m_parts){
			num_mg12_part part = neiObject;
			part.ignoreMouse = true;
			part.RefreshOthers = RefreshOthers;
			part.OnDrop = ()=>{
					PlaySound("12/12_mg_pentamino/part_foling");
			};
			
			part.onNeedHideBlocker = ()=>{
				m_zoneInputBlocker.Hide();	
			};
			// When a part stops falling, the other parts settle, the blocker is lifted, and the
			// falling sound gives way to the landing sound.
			part.onStopFalling = ()=>{
				part.RefreshOthers();
				m_zoneInputBlocker.Hide();
				StopSound("12/12_mg_pentamino/part_foling");
				PlaySound("12/12_mg_pentamino/drop_part_onfield");
			};
		}
		
		m_button.onMouseDown = (a)=>{
			Reset();
		};
		
		AddApplyToolTask (
			"12_tetris_element",
			m_zoneApplyParts,
			task=>{
			m_parts[1].Show();
			m_parts[3].Show();
			GenericPanel<InventoryPanel>.Hide();
			GenericPanel<MinigamePanel>.Show();
			readyToPlay = true;
			m_zoneApplyParts.Hide();
			foreach(var tm in m_parts){
				tm.ignoreMouse = false;
			}
		},TIP_PENTAMINO_TOOL,false
		);
		
		foreach(var nItem in m_parts){
			nItem.RefreshPartOnMap = RefreshPartOnMap;
			nItem.OnWinCheck = ()=>{
				if(IsWin()){
					Debug.Log("Win!!!");
					Invoke("OnComplete",0.6f);
				}
				LampSwich();
			};
			// Clicks are ignored while the blocker is visible, which is the case while a part is
			// falling.
			nItem.onMouseDown += (MouseResponder mr)=>{
				if(!m_zoneInputBlocker.visible){
					var pickedPart = mr.GetComponent<num_mg12_part>();
					PlaySound("12/12_mg_pentamino/input_part");
					if(!pickedPart.isOnMap){					
						// (-1, -1) marks a part with no cells recorded in the grid.
						if(pickedPart.currPosOnField != new Point(-1,-1)){
							m_usedField.TakeOffFigureOnMap(pickedPart,pickedPart.currPosOnField); // удалить часть
							pickedPart.currPosOnField = new Point(-1,-1);
						}
						pickedPart.m_isDrag = true;				
						App.TrackMouse((vec1)=>{
							// While dragging, the part follows the mouse 600 units in front of its
							// start depth.
							pickedPart.transform.position = new Vector3(App.mousePosition.x,App.mousePosition.y,pickedPart.startPos.z - 600);}
							,(vec2)=>{
								m_zoneInputBlocker.Show();
									pickedPart.m_isDrag = false;
									// Only a release with x strictly between 350 and 850 drops the
									// part onto the field. Any other release sends it back to its
									// start position.
									if(vec2.x>350 && vec2.x < 850){
										pickedPart.DropdownPart(m_usedField,vec2);
										
										Debug.Log("Show Blocker");
									}
									else{
										Debug.Log("Hid Blocker!!!");
										m_zoneInputBlocker.Hide();
										pickedPart.ResetPos();
									}
							});
					}else{
						// Clicking a part that is already on the map returns it to its start
						// position and lets the rest settle.
						pickedPart.GetOffFromMap(m_usedField);
						pickedPart.ResetPos();
						RefreshOthers();
					}
				}				

			};
		}
		
		InitParts();
	}
	
	/// <summary>
	/// Rebuilds the grid from scratch using the position of each sub-element of every part. The
	/// excepted part, moving parts and dragged parts are skipped, and so are out-of-bounds cells.
	/// </summary>
	public void RefreshPartOnMap(num_mg12_part except = null){
		//активные части
		m_usedField.ClearMap();
		foreach(var n_part in m_parts){
			if(n_part == except)continue;
			if(n_part.isMoving)continue;
			if(!n_part.m_isDrag){
				foreach(var i in n_part.parts){ // Нашли частицу
					if(m_usedField.IsInBounds(m_usedField.GetCoordByCenter(i.transform.position))){
						var pos = m_usedField.GetCoordByCenter(i.transform.position); // детали кординаты
						m_usedField[pos] = 1;
					}
				}
			}
		}
	}
	
	public override void DoUpdate(float timeDelta){
		base.DoUpdate(timeDelta);
		if(Input.GetKeyDown(KeyCode.Space)){
			m_usedField.ShowMap();
		}
	}
	
	// Если покидаем мини-игру обязательно надо вызвать это
	public override void OnLeave (){
		// The return flag is set after the base leave logic has run.
		base.OnLeave ();
		GameState.Set("12_return_from_mg_tetris",true);
	}
	public void Reset(){
		foreach(var i in m_parts){
				// Removing the ActionManager stops any action still running on the part, such as a
				// fall. Mouse input is then enabled even if the tool was never applied.
				Destroy(i.GetComponent<Actions.ActionManager>());
				i.ResetPos();
				i.ignoreMouse = false;
			}
			m_usedField.ClearMap();
			foreach(var i in m_lampsR){
				i.isSwichOn = false;
			}
			foreach(var i in m_lampsL){
				i.isSwichOn = false;
			}
	}
	/// <summary>
	/// m_isSkiped makes the skip run only once. The parts snap first, every lamp lights after 0.4
	/// seconds, and base.OnSkip runs 1 second after that, 1.4 seconds in total.
	/// </summary>
	public override void OnSkip ()
	{
		if (!m_isSkiped) {
			GameState.SetIfNot(name +"_complete",true);
			SkipAnim ();
			AddTimer(0.4f, timer=>{
				foreach(var i in m_lampsL){
					i.isSwichOn = true;
				}
				foreach(var i in m_lampsR){
					i.isSwichOn = true;
				}
				AddTimer(1, timer1=>{
					base.OnSkip();
				});
			});
			m_isSkiped = true;
		}
	}
	
	public void SkipAnim(){
		// The blocker stays up during the skip so no part can be grabbed.
		m_zoneInputBlocker.Show();
		foreach(var part in m_parts){
			part.SkipAnim();
		}
		
	}
	
}
