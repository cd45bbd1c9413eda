/*
 * Runs a casket puzzle scene: the player first applies the "03_part_of_puzzle" tool to the arrow
 * zone, which reveals the two arlekin figures and unlocks dragging of all four walkers. Each horse
 * whose box collision fires raises a counter, and at two the casket opens after a two-second
 * timer. OpenBox hides the puzzle pieces, shows the glasses zone and stores casket flags in
 * GameState, so a later Start reopens it at once. Finding the glasses completes the scene one
 * second later. Every walker's movement calls OnMoveWalkerSound, which uses m_isPlay so only one
 * move sound starts at a time.
 */
using UnityEngine;

public class minigame_namriel : MinigameScene
{	
	[SerializeField]
	private mg_02_gear m_gear;

	[SerializeField]
	private Sprite m_glasses;

	[SerializeField]
	private ActiveZone zone_FindeGlasses;
	
	[SerializeField]
	private ActiveZone zone_ArrowApply;

	[SerializeField]
	private ActiveZone zone_Tip;

	[SerializeField]
	private mg02_path_wolker  m_arlekin1;
	
	[SerializeField]
	private mg02_path_wolker  m_arlekin2;

	[SerializeField]
	private mg02_path_wolker  m_horseCyan;
	
	[SerializeField]
	private mg02_path_wolker  m_horseRed;

	[SerializeField]
	private Button m_reset_button;

	[SerializeField]
	private Sprite[] m_shadows;

	[SerializeField]
	CompositionSequence m_animation;

	private const float m_cyan_right = 1583.996f;
	private const float m_cyan_left = 580.0f;

	/// <summary>
	/// Guards against starting a new move sound while one is playing; OpenBox also sets it to block
	/// further move sounds.
	/// </summary>
	private	bool	m_isPlay;

	/// <summary>
	/// Set by Start when the casket was already opened, so OpenBox runs its body even though
	/// "01_casket_opened" is already stored.
	/// </summary>
	private	bool	m_needReopen;

	/// <summary>
	/// Number of horse collisions counted toward the win (arlekins never add to it); IsWin checks
	/// for 2 and ResetGame sets it back to 0.
	/// </summary>
	private int m_win_figure_counter;


	public	void OnMoveWalkerSound(){



		if (!m_isPlay) {

			m_isPlay = true;


			// The finish callback clears the guard, so the next walker movement can start the
			// sound again.
			PlaySound ("01/mg_namariel/move", false).onFinish = (d) => {

				m_isPlay = false;
			};
			

		}
		
	}

	public bool IsWin(){

		if (m_win_figure_counter >= 2) {



			Debug.Log ("WIN!!!");


			Debug.LogWarning("OpenBox");
				// The box opens two seconds after the win rather than immediately.
				AddTimer(2.0f, (timer) =>
				          {
								OpenBox();
							}
				                   
				         );

				return true;

			}

			return false;

	}


	public override void Awake (){

		base.Awake();
		
		
		m_returnLocationID =  "01_room";
		// Stays false until the puzzle piece is applied in the apply-tool task below.
		readyToPlay = false;


		
	}

	public override void Start (){


		base.Start();

		AudioSystem.PlayInternoise("01/internoise");


		// The casket animation waits until OpenBox plays it; its onFinish below then makes the
		// glasses zone clickable.
		m_animation.Stop ();




		// animation sequence


		m_animation.onFinish = (CompositionSequence a) => {

			zone_FindeGlasses.Show();
			zone_FindeGlasses.ignoreMouse = false;

		
		};


		m_arlekin1.onMoveUpdate = OnMoveWalkerSound;
		m_arlekin2.onMoveUpdate = OnMoveWalkerSound;
		m_horseCyan.onMoveUpdate = OnMoveWalkerSound;
		m_horseRed.onMoveUpdate = OnMoveWalkerSound;


		// Without the stored piece, the figures are hidden, all walkers are locked and the
		// inventory panel is shown so the tool can be applied; otherwise the puzzle starts
		// playable with the minigame panel.
		if (!GameState.Has ("03_part_of_puzzle")) {


			zone_Tip.Show();
			m_arlekin1.Hide();
			m_arlekin2.Hide();
			GenericPanel<MinigamePanel>.Hide();
			GenericPanel<InventoryPanel>.Show();
			m_arlekin1.ignoreMouse = true;
			m_arlekin2.ignoreMouse = true;
			m_horseCyan.ignoreMouse = true;
			m_horseRed.ignoreMouse = true;
		} else {


			GenericPanel<InventoryPanel>.Hide();
			GenericPanel<MinigamePanel>.Show();
			zone_ArrowApply.Hide();
			m_arlekin1.ignoreMouse = false;
			m_arlekin2.ignoreMouse = false;
			m_horseCyan.ignoreMouse = false;
			m_horseRed.ignoreMouse = false;

			
		}


		ShowTipOnClick(zone_Tip,"01_mg_casket");

		// A reset click is ignored while the gear is still spinning.
		m_reset_button.onMouseClick += (MouseResponder a) => {

			if(!m_gear.isSpin)   ResetGame();
		};



		zone_ArrowApply.onMouseClick += (MouseResponder responder) => {

			// Clicking the arrow zone with no tool selected only shows the hint.
			if(GenericPanel<InventoryPanel>.instance.activeTool == null)ShowTip("01_mg_casket");

		};



		AddApplyToolTask("03_part_of_puzzle", zone_ArrowApply, (Task task) => {

				zone_Tip.Hide();
				readyToPlay = true;
				zone_ArrowApply.Hide();
				m_arlekin1.Show();
				m_arlekin2.Show();
				m_arlekin1.ignoreMouse = false;
				m_arlekin2.ignoreMouse = false;
				m_horseCyan.ignoreMouse = false;
				m_horseRed.ignoreMouse = false;


				// The apply sound and the GameState flag happen only when the task is not already
				// complete; the figure and panel setup above and below runs either way.
				if(!task.complete){
						
						PlaySound("01/mg_namariel/apply_figures");

								
							GameState.Set("03_part_of_puzzle", true);
							
							}
						
						GenericPanel<MinigamePanel>.Show();
						GenericPanel<InventoryPanel>.Hide();
						
						      }
													
				                                         );
	



		// Finding the glasses switches back to the inventory panel; OnToolFoundFinish then
		// schedules completion.
		AddFindToolTask("01_glasses", m_glasses.gameObject, zone_FindeGlasses, (Task task) => {

			GenericPanel<MinigamePanel>.Hide();
			GenericPanel<InventoryPanel>.Show();
			zone_FindeGlasses.Hide();
			
		});








		// Arlekins stop with FinishingMoving(true) but stay draggable and never count toward the
		// win, unlike the horses below.
		m_arlekin1.OnBoxCollide += (mg02_path_wolker a) => {




			m_arlekin1.FinishingMoving(true);

		};

		m_arlekin2.OnBoxCollide += (mg02_path_wolker a) => {

			
	


			m_arlekin2.FinishingMoving(true);

		};


		m_horseCyan.OnBoxCollide += (mg02_path_wolker a) => {


	

		



					Debug.Log("CyanHorseWin!");

					// The horse is stopped, locked against further dragging and counted, then
					// IsWin checks whether both horses are done.
					m_horseCyan.FinishingMoving(false);

					m_horseCyan.ignoreMouse = true;

					m_win_figure_counter++;

					IsWin();

				
			

		
		
		};
		

		m_horseRed.OnBoxCollide += (mg02_path_wolker a) => {
			
		
		

			
					Debug.Log("RedHorseWin!");
				
					m_horseRed.FinishingMoving(false);

					m_horseRed.ignoreMouse = true;

					m_win_figure_counter++;
			
					IsWin();

						

			
			
		
		};

	

		// If the casket was opened on an earlier visit, the scene jumps straight to the opened
		// layout; m_needReopen lets OpenBox pass its guard.
		if(GameState.Has("01_casket_opened")){

			zone_FindeGlasses.Show();
			m_needReopen = true;
			OpenBox();

		}



	}


	public void OpenBox(){



		// The body runs on the first opening or on a forced reopen from Start.
		if (!GameState.Has ("01_casket_opened") || m_needReopen) {


			// The final sound and animation run only the first time; on later openings the
			// animation is hidden, so the opened state appears at once.
			if(!GameState.Has("01_casket_open_sound_played")){
					PlaySound("01/mg_namariel/final");

				GameState.Set("01_casket_open_sound_played",true);
		
					m_animation.Play();
				}else{


							m_animation.Hide();
							zone_FindeGlasses.Show();
				}
		
		
				zone_FindeGlasses.Show();
				zone_FindeGlasses.ignoreMouse = false;
		
				StopSound("01/mg_namariel/move");
		
		
				// Blocks new move sounds once the puzzle pieces are hidden.
				m_isPlay = true;
				m_gear.Hide();

				m_arlekin1.Hide();
				m_arlekin2.Hide();
				m_horseCyan.Hide();
				m_horseRed.Hide();
				m_reset_button.Hide();
		
				foreach (Sprite m_shadow in m_shadows){
		
		
					
					m_shadow.Hide();
		
				}
				
				if(!GameState.Has("01_casket_opened"))GameState.Set("01_casket_opened", true);
				
				GenericPanel<MinigamePanel>.Hide();
				GenericPanel<InventoryPanel>.Show();

			GameState.Set("01_casket_opened", true);




		}
		

	}

	public void ResetGame(){


		





		PlaySound ("01/mg_namariel/reset");


		



		Debug.Log ("ResetGame!!!");

		m_arlekin1.ResetFinishingMove ();
		m_arlekin2.ResetFinishingMove ();
		m_horseCyan.ResetFinishingMove (); 
		m_horseRed.ResetFinishingMove ();


		// Removes a Timer component from this object before the pieces are put back.
		Destroy (GetComponent<Timer> ());


		m_win_figure_counter = 0;
		// Restores the gear to the angle it recorded in its own Start.
		m_gear.angle = m_gear.m_startAngle;

		m_arlekin1.transform.position = m_arlekin1.m_start_pos;
		m_arlekin1.ignoreMouse = false;

		
		m_arlekin2.transform.position = m_arlekin2.m_start_pos;
		m_arlekin2.ignoreMouse = false;

		
		m_horseCyan.transform.position = m_horseCyan.m_start_pos;
		m_horseCyan.ignoreMouse = false;

		
		m_horseRed.transform.position = m_horseRed.m_start_pos;
		m_horseRed.ignoreMouse = false;

		

	}

	/// <summary>
	/// Inclusive tolerance check: with the default range 5, IsSame(103, 100) is true and
	/// IsSame(106, 100) is false.
	/// </summary>
	bool IsSame(float val1,float val2, float range = 5.0f){


		return val1 >= val2 - range && val1 <= val2 + range;
	}

	public override void DoUpdate (float timeDelta)
	{
		base.DoUpdate (timeDelta);

	}




	protected override void OnToolFoundFinish (Tool tool)
	{
		base.OnToolFoundFinish (tool);
		
		// The scene completes one second after the found-tool sequence finishes.
		AddTimer (1.0f, (Timer t) => {
			OnComplete ();
		});
	}


	public override	void OnSkip(){

		// Skipping goes directly to the opened-casket state.
		OpenBox();
	}



}
