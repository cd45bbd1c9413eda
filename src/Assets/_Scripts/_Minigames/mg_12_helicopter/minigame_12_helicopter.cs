/*
 * Crane minigame: the directional buttons move the crane, the two blue buttons rotate it, and the
 * yellow button either picks up the unsolved part under the hook or drops the part it carries. On
 * a drop, the part is tested for being within 100 units of its right position and within 5 degrees
 * of one of its win angles. If it passes, it snaps to its win pose and the solve counter rises,
 * and the fourth such drop sets the completion flag and schedules OnComplete. A dropped part that
 * touches another is picked up again. Clicking a zone shows a large solution sprite, and the next
 * mouse press hides it.
 */
using UnityEngine;

using MG_Tools;

using Actions;



public class minigame_12_helicopter : MinigameScene {
	private const float m_takingLength = 100;
	private const string GS_ORNOTHOPTER_COMPLETE = "12_mg_crane_complete";
	[SerializeField]
	private Button m_yellowButton;
	[SerializeField]
	private Button m_blueButton1;
	[SerializeField]
	private Button m_blueButton2;
	[SerializeField]
	private mg12_crane m_crane;
	[SerializeField]
	private mg12_parts[] m_parts;
	[SerializeField]
	private Sprite m_solutionBig;
	[SerializeField]
	private ActiveZone m_zoneUseSolution;
	[SerializeField]
	private num_mg26_button m_buttonLeft;
	[SerializeField]
	private num_mg26_button m_buttonRight;
	[SerializeField]
	private num_mg26_button m_buttonUp;
	[SerializeField]
	private num_mg26_button m_buttonDown;
	public Vector3 winPos {get{return m_parts[2].transform.position;}}

	
	private int m_solvingLevel;
	/// <summary>
	/// The counter is never lowered, so once four parts are solved this stays true.
	/// </summary>
	public bool isWin(){
		return m_solvingLevel >= 4;
	}

	bool m_isSkip;
	/// <summary>
	/// Indices 0 to 2 are set by the yellow and blue buttons, and indices 3 to 6 make DoUpdate move
	/// the crane every frame while the mouse is held. All of them are cleared on mouse release.
	/// </summary>
	bool[] m_buttonsPushed = new bool[7];
	/// <summary>
	/// True only when the latest drop snapped a part into its win pose. It is reset in Start and
	/// before each drop check.
	/// </summary>
	public static bool s_partDropingInRightPos{get;private set;}

	/// <summary>
	/// Set when the carried part touches another part at the moment the yellow button is pressed.
	/// </summary>
	public static bool s_cantDropPart = false;
	
	
	
	public override void Awake(){
		base.Awake ();
		m_returnLocationID = "12_hangar";
	}
	/// <summary>
	/// Returns the first win angle whose open range of plus or minus 5 degrees holds the part's z
	/// rotation, or -1. Example: with z = 93 and winAngles {0, 90}, 0 fails because 93 &lt; 5 is
	/// false, and 90 passes because 85 &lt; 93 &lt; 95.
	/// </summary>
	public float WinAngle(mg12_parts m_part){
		foreach(var i in m_part.winAngles){
			if (m_part.transform.eulerAngles.z > i - 5)
				if(m_part.transform.eulerAngles.z < i + 5)
					return i;
		}
		
		return -1; // no win Pos;
	}
	public override void Start(){
		base.Start ();
		s_partDropingInRightPos = false;
		// The solution view also raises the input blocker, if one exists in the scene, so clicks
		// don't reach the game until DoUpdate hides it again.
		m_zoneUseSolution.onMouseClick = (a)=>{
			if(GameObject.Find("zone_input_blocker")){
				GameObject.Find("zone_input_blocker").GetComponent<ActiveZone>().Show();
			}
			m_solutionBig.Show();
			PlaySound("12/12_mg_helicopter/look_solution");
		};
		
		m_yellowButton.onMouseDown = (a)=>{
			m_buttonsPushed[0] = true;
			if(!m_crane.isPartPicked){
				var temp = FindeApropreatePart(m_crane.hookPos);
				if(temp != null){
					m_crane.PickAnim (temp.gameObject);
				}else{
					// The pick animation still runs when nothing is under the hook, with null as
					// its target.
					m_crane.PickAnim(null);
					Debug.Log("NULL!!!!");
				}
			}else{
				// Touching is tested before the drop animation starts, so the flag reflects where
				// the part is being released.
				if(m_crane.partPicked.isOtherTouch){
					Debug.LogWarning("BadPos!!!");
					s_cantDropPart = true;
				}else{
					s_cantDropPart = false;
				}

				// The dropped object may lack an mg12_parts component, which makes temp null.
				var temp = m_crane.DropDownAnim().GetComponent<mg12_parts>();
				s_partDropingInRightPos = false;
				if(temp != null){
					float currWinAngle = WinAngle(temp);
					if(MG_Tool_Functions.IsNear((Vector2)temp.transform.position,temp.rightPos,100)){
						// The angle test accepts either a matched win angle or a rotation within 5
						// of 360, since eulerAngles report small negative turns as values near
						// 360.
						if(currWinAngle != -1 || temp.transform.eulerAngles.z.IsSame(360,5)){
							s_partDropingInRightPos = true;
							temp.transform.eulerAngles = new Vector3(0,0,currWinAngle);
							Debug.Log("Part Solved");
							temp.SetToWinPos();
							m_solvingLevel++;
							if(isWin()){
								GameState.Set(GS_ORNOTHOPTER_COMPLETE, true);
								// OnComplete is called by name one second later.
								Invoke("OnComplete",1);
								Debug.Log("WIN!!!");
							}
							// Returning here skips the re-pick logic below for a solved part.
							return;
						}
					}
					// A part that lands touching another is lifted again after a 0.6 second pause.
					if(temp.isOtherTouch){
						s_partDropingInRightPos = false;
						RunAction(Sequence.Create (
							Nop.Create(0.6f),
							CallFunc.Create(()=>{
								m_crane.PickAnim(temp.gameObject);
								Debug.Log("TryToPickUp!!");
							})
						));
						
					}else{
						Debug.Log("PartColusion Need PickUp!!!");
					}
				}else{
					Debug.Log("BADD: IS NULL!!!");
				}
			}
		};
		m_blueButton1.onMouseDown = (a)=>{
			m_buttonsPushed[1] = true;
			// A new rotation is ignored while one is still running, but the sound plays anyway.
			if(!m_crane.isRotation){
				m_crane.RotateRight(false);
			}
			PlaySound("12/12_mg_helicopter/rotation");
		};
		m_blueButton2.onMouseDown = (a)=>{
			m_buttonsPushed[2] = true;
			if(!m_crane.isRotation){
				m_crane.RotateRight(true);
			}
			PlaySound("12/12_mg_helicopter/rotation");
		};
		// onMouseButtonPress moves the crane one unit per call while held, and onMouseDown only
		// plays the click sound.
		m_buttonDown.onMouseButtonPress = delegate {
			m_crane.MoveCraneBy(new Vector2(0,-1));
		};
		m_buttonDown.onMouseDown = delegate {
			PlaySound("12/12_mg_helicopter/click_on_red_buttons");
		};
		m_buttonLeft.onMouseButtonPress = delegate {
			m_crane.MoveCraneBy(new Vector2(-1,0));
		};
		m_buttonLeft.onMouseDown = delegate {
			PlaySound("12/12_mg_helicopter/click_on_red_buttons");
		};
		m_buttonRight.onMouseButtonPress = delegate {
			m_crane.MoveCraneBy(new Vector2(1,0));
		};	
		m_buttonRight.onMouseDown = delegate {
			PlaySound("12/12_mg_helicopter/click_on_red_buttons");
		};
		m_buttonUp.onMouseButtonPress = delegate {
			m_crane.MoveCraneBy(new Vector2(0,1));
		};		
		m_buttonUp.onMouseDown = delegate {
			PlaySound("12/12_mg_helicopter/click_on_red_buttons");
		};
		m_crane.onHookDownUp = delegate {
			PlaySound("12/12_mg_helicopter/movUp_Down");
		};		
		m_crane.onPickPart = delegate {
			PlaySound("12/12_mg_helicopter/take_part");
		};		
		m_crane.onDropPart = delegate {
			PlaySound("12/12_mg_helicopter/input_part");
		};
	}
	/// <summary>
	/// True if any other part's position lies within 100 units of tPart.
	/// </summary>
	public bool PartsColussion(mg12_parts tPart){
		foreach(var i in m_parts){
			if(tPart!= i){
				if(MG_Tool_Functions.IsNear((Vector2)tPart.transform.position,(Vector2)i.transform.position,100)){
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first unsolved part, in m_parts order, whose collider contains the crane's hook
	/// position according to MeshCast, or null if there is none.
	/// </summary>
	public mg12_parts FindeApropreatePart(Vector2 t_pos){
		foreach(var i in m_parts){
			if(!i.isSolved){
				if(MG_Tool_Functions.MeshCast(i.collider,m_crane.hookPos)){
					return i;
				}
			}
		}
		
		return null;
	}

	public override void DoUpdate(float timeDelta){
		base.DoUpdate(timeDelta);
		// Any left click closes the solution view and its blocker.
		if(Input.GetMouseButtonDown(0)){
			if(GameObject.Find("zone_input_blocker")){
				GameObject.Find("zone_input_blocker").GetComponent<ActiveZone>().Hide();
			}
			m_solutionBig.Hide();
		}
		if(Input.GetMouseButton(0)){
			if(m_buttonsPushed[3]){
				m_crane.MoveCraneBy(new Vector2(0,1));
			}
			if(m_buttonsPushed[4]){
				m_crane.MoveCraneBy(new Vector2(0,-1));
			}
			if(m_buttonsPushed[5]){
				m_crane.MoveCraneBy(new Vector2(-1,0));
			}
			if(m_buttonsPushed[6]){
				m_crane.MoveCraneBy(new Vector2(1,0));
			}
		}
		
		if(Input.GetMouseButtonUp(0)){
			for(int i=0;i<m_buttonsPushed.Length;i++){
				m_buttonsPushed[i] = false;
			}
		}
	}
	
	/// <summary>
	/// m_isSkip makes the skip run only once. The parts snap at once, and base.OnSkip follows one
	/// second later.
	/// </summary>
	public override void OnSkip ()
	{
		if (!m_isSkip) {
			GameState.Set (GS_ORNOTHOPTER_COMPLETE, true);
			SkipAnim ();
			
			AddTimer(1, timer=>{
				base.OnSkip();
			});
			m_isSkip = true;
		}
	}
	
	public void SkipAnim(){
		foreach (var item in m_parts) {
			// The part named "part3" is left out of the skip snap.
			if(item.name!="part3")
				item.SetToWinPos(true);
		}
	}
}
