/*
 * Runs the key-casting minigame in two phases chosen from saved game state. Before the boat flag
 * exists, the player applies clay and key pieces, then drags parts into three input zones, which
 * call back into FindeKeyParts and WinCheck; completing every key grants the key forms. Once the
 * flag exists, the same zones become click targets that play extrusion animations, and
 * CompletedCheck grants the three keys once three are taken. Saved flags and the stored tip
 * variant let each visit resume where the last one stopped.
 */
using UnityEngine;
using System.Collections.Generic;

public class minigame_num_28_keys : MinigameScene
{
	[SerializeField]
	private num_mg28_key[] m_keys;
	[SerializeField] 
	private num_mg28_key_part[] m_parts;
	[SerializeField] 
	private num_mg28_input_zone[] m_zone_keyPartInput;
	[SerializeField] 
	private ActiveZone m_zone_applyClay;
	[SerializeField] 
	private ActiveZone m_zone_applyKeyPieses;
	
	[SerializeField] 
	private GameContainer m_clay_parts;
	
	
	[SerializeField] 
	private GameContainer m_litice;
	
	
	[SerializeField] 
	private CompositionSequence m_animation_coldDownKeys1;
	[SerializeField] 
	private CompositionSequence m_animation_coldDownKeys2;
	[SerializeField] 
	private CompositionSequence m_animation_glueDrop;
	[SerializeField] 
	private CompositionSequence m_animation_keyExtruding1;
	[SerializeField] 
	private CompositionSequence m_animation_keyExtruding2;
	[SerializeField] 
	private CompositionSequence m_animation_keyExtruding3;
	[SerializeField] 
	private CompositionSequence m_animation_water;
	[SerializeField]
	private GameObject m_needDeactive;
	[SerializeField]
	private ActiveZone m_zoneTakeClayKeys;
	[SerializeField]
	private Sprite[] m_keyInGlue;
	/// <summary>
	/// Counts keys taken in the extraction phase, both restored from saved flags and newly clicked;
	/// three or more completes the scene.
	/// </summary>
	private int m_keyTaked = 0;
	/// <summary>
	/// Keeps CompletedCheck from starting the reward timer twice, since three animations call it.
	/// </summary>
	private bool m_completedStarted = false;

	private const string S_IN_WATER =  "28/mg_keys_in_water";
	private const string S_APPLY_KEY = "28/mg_keys_apply_clay";
	public const string GS_TIP_ON_VISIT = "28_mg_keys_tip_on_visit";
	private const string TIP_ON_GET_TOOL_FORMS = "28_mg_keys_on_get_tool_forms_with_keys";
	/// <summary>
	/// Index 0 and 1 are shown once and then cleared in Start; index 2 marks the forms as made and
	/// is checked again at the end of Start; index 3 is stored when the water animation flag is
	/// absent.
	/// </summary>
	public static string[] TipVariants { get { return new[] { "28_mg_keys_on_visit_if_metal_go_out", "28_mg_keys_on_visit_if_forms_not_ready", "28_mg_keys_on_visit_forms_created", "28_mg_keys_on_visit_if_hot_keys" }; } }

	public override void Awake()
	{
		base.Awake();

		m_returnLocationID = "28_smithy";

	}
	
	/// <summary>
	/// Every key must have been placed by its zone; an empty key array also counts as a win.
	/// </summary>
	public bool IsWin(){
		foreach (var key in m_keys) {
			if(!key.comleted){

				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Each zone calls this after a key reveal; on a win the tip switches to variant 2 and
	/// OnComplete runs after 1 s, invoked by name.
	/// </summary>
	public void WinCheck(){
		if(IsWin ()){
			UnityEngine.Debug.Log("Win!!!");
			GameState.Set(minigame_num_28_keys.GS_TIP_ON_VISIT,minigame_num_28_keys.TipVariants[2] );
			var tool = Tools.Add ("28_three_forms_of_keys");
			tool.state = 0;

			Invoke("OnComplete", 1);
		}
	}
	
	public num_mg28_key_part FindeKeyPart(int tKeyIndex, int tPartIndex){	
		foreach (var part in m_parts) {
			if(part.index == tPartIndex && part.keyIndex == tKeyIndex){
				return part;	
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns a new list of every part with this key index, empty when none match.
	/// </summary>
	public List<num_mg28_key_part> FindeKeyParts(int tKeyIndex){	
		List<num_mg28_key_part> res = new List<num_mg28_key_part>();
		foreach (var part in m_parts) {
			if(part.keyIndex == tKeyIndex){
				res.Add(part);
			}
		}
		return res;
	}
	
	/// <summary>
	/// Part index starts at 1, so part 2 checks slot 1. A free slot takes the part; an occupied one
	/// sends it back to its start position.
	/// </summary>
	public void DropPart(num_mg28_key_part tKeyPart, num_mg28_input_zone tZone){
		if(tZone.m_pluged_parts[tKeyPart.index - 1] == -1){
			tKeyPart.SetPosByZone(tZone);
		}else{
			tKeyPart.ResetPos();	
		}
	}

	public bool IsCompleted(){
		return m_keyTaked >= 3;
	}

	public void CompletedCheck(){
		if(IsCompleted() && !m_completedStarted){
			m_completedStarted = true;
			UnityEngine.Debug.Log("Comleted!!!");

			// After 1.5 s the found screen for 28_three_keys appears, and the scene completes when
			// it closes.
			AddTimer(1.5f, (timer)=>{
				ToolFoundScreen.Show(Tools.Add("28_three_keys"),(sd)=>{
					OnComplete();
				});
				GameState.Set("28_apply_keys_ready_to_hint", true); 
			});
		}
	}
	public override void Start()
	{

		base.Start();


		// A stored tip is shown on each visit; variants 0 and 1 are then cleared, while the others
		// stay stored.
		if((string)GameState.Get(GS_TIP_ON_VISIT, string.Empty) != string.Empty ){
			ShowTip((string)GameState.Get(GS_TIP_ON_VISIT, string.Empty) );
			if((string)GameState.Get(GS_TIP_ON_VISIT, string.Empty) == minigame_num_28_keys.TipVariants[0] || (string)GameState.Get(GS_TIP_ON_VISIT, string.Empty) == minigame_num_28_keys.TipVariants[1]  )
				GameState.Set(GS_TIP_ON_VISIT, string.Empty);
		}



		m_animation_water.StopAndHide();

		m_animation_coldDownKeys1.StopAndHide();
		m_animation_coldDownKeys2.StopAndHide();
		
		m_animation_glueDrop.StopAndHide();
		
		m_animation_keyExtruding1.StopAndHide();
		m_animation_keyExtruding2.StopAndHide();
		m_animation_keyExtruding3.StopAndHide();

		m_zoneTakeClayKeys.Hide();

		// On the animated clay path, the game is enabled only when this animation ends.
		m_animation_glueDrop.onFinish = (a)=>{
			ActivateGame();	
		}; 

		foreach (var key in m_keys) {
			key.Hide();
		}
		
		foreach (var zone in m_zone_keyPartInput) {
			// A zone calls this once per part it retires, so the sound plays once per part.
			zone.onKeyGetOff = ()=>{
				PlaySound("28/28_mg_keys/key_getoff");
			};	
		}
		
		foreach (var zone in m_zone_keyPartInput) {
			zone.mainScene = this;	
			zone.onWinCheck = WinCheck;
		}
		
		foreach (var key_part in m_parts) {
			key_part.onMouseDown = (MouseResponder mr)=>{
				var key_partTemp = mr as num_mg28_key_part;

				// The first callback moves the part to the pointer in x and y, keeping its own z;
				// the second runs on release.
				App.TrackMouse((vec1)=>{
					key_partTemp.transform.position = new Vector3(vec1.x, vec1.y, key_partTemp.z);
				}, (vec2)=>{	
				    PlaySound("28/28_mg_keys/drop_key_to_forms");

					// The first zone whose collider bounds strictly contain the part takes it;
					// ResetPos(false) frees the slot the part held without moving it, so the part
					// can go back into the slot it just left.
					foreach (var zone in m_zone_keyPartInput) {
						if(mr.transform.position.x > zone.collider.bounds.min.x){
							if(mr.transform.position.x < zone.collider.bounds.max.x){
								if(mr.transform.position.y > zone.collider.bounds.min.y){
									if(mr.transform.position.y < zone.collider.bounds.max.y){
										key_partTemp.ResetPos(false);
										DropPart(key_partTemp, zone);
										return;
									}	
								}			
							}		
						}		
					}
		            // Dropped outside every zone: clear its slot and return to the start position.
		            key_partTemp.ResetPos();
				});	
			};	
			
		}
		
		m_clay_parts.Hide();
		
		
		AddFindToolTask("28_three_forms_with_keys", m_zoneTakeClayKeys, (task)=>{

			ShowTip(minigame_num_28_keys.TIP_ON_GET_TOOL_FORMS);

			GenericPanel<MinigamePanel>.Hide ();
			GenericPanel<InventoryPanel>.Show();

		});
		
		// Forming phase: parts stay hidden and input blocked until both tools are applied, in
		// either order.
		if(!GameState.Has("28_boat_complete")) {

			if(GameState.Has("28_metal_wrong_applying")) {
				ShowTip("28_mg_keys_undestending_liquid_metal");	
			}
			
			foreach (var key_part in m_parts) {
				key_part.Hide();
			}	
			
			
			readyToPlay = false;

			GenericPanel<InventoryPanel>.Show();
			GenericPanel<MinigamePanel>.Hide();
			
			// Clay hides its zone and sets its flag; when task.complete is false the glue drop
			// plays and its finish calls ActivateGame, otherwise only the clay parts are shown.
			AddApplyToolTask("26_clay", m_zone_applyClay, (task)=>{

                PlaySound("28/28_mg_keys/apply_forms");
				m_zone_applyClay.Hide();
				GameState.Set("28_clay_droped", true);
				if(!task.complete)
				{
					PlaySound(minigame_num_28_keys.S_APPLY_KEY);
					m_animation_glueDrop.ShowAndPlay();

				}else{
					m_clay_parts.Show();
				}
			}, "28_mg_keys_empty_tub");
			
			// Pieces become visible but not draggable; ActivateGame enables them only if the clay
			// flag is already set.
			AddApplyToolTask("27_pieces_of_key", m_zone_applyKeyPieses, (task)=>{
                PlaySound("28/28_mg_keys/apply_key");
				m_zone_applyKeyPieses.Hide();
				foreach (var key_part in m_parts) {
					key_part.Show();	
					key_part.ignoreMouse = true;
				}
				GameState.Set("28_keys_parts_droped", true);
				ActivateGame();
			}, "28_mg_keys_empty_tub");


		} else {	
			// Extraction phase: keys already taken are restored from saved flags with their zones
			// disabled, and the remaining zones play an extrusion animation when clicked.
			m_litice.Hide();
			
			foreach (var key in m_keys) {
				key.Hide();	
			}
			foreach (var key_part in m_parts) {
				key_part.Hide();	
			}
			
			m_animation_keyExtruding1.StopAndHide();
			m_animation_keyExtruding2.StopAndHide();
			m_animation_keyExtruding3.StopAndHide();


			// Each extrusion finish re-checks completion; m_completedStarted keeps the reward from
			// firing twice.
			m_animation_keyExtruding1.onFinish = (a) => {
				CompletedCheck();
			};

			m_animation_keyExtruding2.onFinish = (a) => {
				CompletedCheck();
			};


			m_animation_keyExtruding3.onFinish = (a) => {
				CompletedCheck();
			};

			m_zone_applyClay.Hide();

			
			// Example: flags for key1 and key2 saved gives m_keyTaked = 2 and disables zones 0 and
			// 1.
			if(GameState.Has("28_mg_get_key1"))
			{	
				m_keyTaked++;
				m_zone_keyPartInput[0].gameObject.SetActive(false);
			}
			if(GameState.Has("28_mg_get_key2"))
			{	
				m_keyTaked++;
				m_zone_keyPartInput[1].gameObject.SetActive(false);
			}
			if(GameState.Has("28_mg_get_key3"))
			{
				m_keyTaked++;
				m_zone_keyPartInput[2].gameObject.SetActive(false);
				CompletedCheck();
			}


			
			
			// Zone 0 plays extrusion animation 3 and zone 2 plays animation 1; the saved flag
			// blocks taking the same key twice.
			m_zone_keyPartInput[0].onMouseClick = (a) => {
				if(!GameState.Has("28_mg_get_key1"))
				{
					PlaySound("28/28_mg_keys/take_key");
					m_keyTaked++;
					m_animation_keyExtruding3.ShowAndPlay();
					GameState.Set("28_mg_get_key1" ,true);
				}
			};
			m_zone_keyPartInput[1].onMouseClick = (a) => {
				if(!GameState.Has("28_mg_get_key2"))
				{
					PlaySound("28/28_mg_keys/take_key");
					m_keyTaked++;
					m_animation_keyExtruding2.ShowAndPlay();
					GameState.Set("28_mg_get_key2" ,true);
				}
			};
			m_zone_keyPartInput[2].onMouseClick = (a) => {
				if(!GameState.Has("28_mg_get_key3"))
				{
					PlaySound("28/28_mg_keys/take_key");
					m_keyTaked++;
					m_animation_keyExtruding1.ShowAndPlay();
					GameState.Set("28_mg_get_key3" ,true);
				}
			};
			
			// The zone for taking the cast forms appears only after the first cooling animation
			// ends.
			m_animation_coldDownKeys1.onFinish = (a) => {
				m_zoneTakeClayKeys.Show();
			};
			
			
			m_animation_coldDownKeys1.Show();
			m_animation_coldDownKeys1.Stop();
			
			m_animation_coldDownKeys2.Stop();
			
			// With the water flag set, the water animation plays and both cooling animations start
			// after 0.1 s timers; without it, tip variant 3 is stored and m_needDeactive is turned
			// off.
			if(GameState.Has("28_anim_water_played")){
				GenericPanel<MinigamePanel>.Hide();
				GenericPanel<InventoryPanel>.Show();

				m_animation_water.ShowAndPlay();
				m_needDeactive.SetActive(true);
				m_animation_coldDownKeys2.Show();
				AddTimer(0.1f, (timer)=>{
					m_animation_coldDownKeys1.Play();
				});
				AddTimer(0.1f, (timer)=>{
					PlaySound(minigame_num_28_keys.S_IN_WATER);
					m_animation_coldDownKeys2.Play();
				});

			}else{
				GameState.Set(minigame_num_28_keys.GS_TIP_ON_VISIT, minigame_num_28_keys.TipVariants[3]);
				m_needDeactive.SetActive(false);
                GenericPanel<MinigamePanel>.Hide();
                GenericPanel<InventoryPanel>.Show();
			}
		}
		
		// Returning after the forms were made but before the boat flag: show the keys set in glue
		// instead of loose parts.
		if(GameState.Has(GS_TIP_ON_VISIT) && (string)GameState.Get(GS_TIP_ON_VISIT) == TipVariants[2] && !GameState.Has("28_boat_complete")){
			
			foreach (var sprite in m_keyInGlue) {
				sprite.Show();
			}
			foreach (var key_part in m_parts) {
				key_part.Hide();	
			}



			
			GenericPanel<MinigamePanel>.Hide();
			GenericPanel<InventoryPanel>.Show();
		}

	}
	
	/// <summary>
	/// Dragging is enabled only once both the clay and key pieces flags are saved; readyToPlay is
	/// set only if this scene's own _complete flag exists.
	/// </summary>
	public void ActivateGame(){
		
		if(GameState.Has("28_clay_droped") && GameState.Has("28_keys_parts_droped")){
			foreach (var key_part in m_parts) {
					key_part.Show();	
					key_part.ignoreMouse = false;
				}

				if(GameState.Has(this.name + "_complete")){
					readyToPlay = true;
				}

				GenericPanel<InventoryPanel>.Hide ();
                GenericPanel<MinigamePanel>.Show();
		}
	}


	 /// <summary>
	 /// Moves every part to winPoses at its key index minus 1, so key 2's parts go to the second
	 /// pose, then fades it out; only part 0 also shows and fades in all keys partway through, so
	 /// the keys appear once.
	 /// </summary>
	 public void FirstSkipAnim()
	{
			for(int i = 0; i < m_parts.Length; i++){
				m_parts[i].ignoreMouse = true;
				if(i!=0){
					m_parts[i].RunAction(Actions.Sequence.Create(
						                      Actions.LocalMoveTo.Create(0.3f, m_parts[i].winPoses[m_parts[i].keyIndex - 1] ),
						                      Actions.Nop.Create(0.3f), 
						                      Actions.FadeOut.Create(0.3f)
						                      ));
				}else{
				m_parts[i].RunAction(Actions.Sequence.Create(
				                      Actions.LocalMoveTo.Create(0.3f, m_parts[i].winPoses[m_parts[i].keyIndex - 1] ),
					Actions.CallFunc.Create(()=>{

								foreach (var key in m_keys) {
									key.Show();
									key.FadeIn();
								}

							}),
				                      Actions.Nop.Create(0.3f), 
				                      Actions.FadeOut.Create(0.3f)
				                      ));
				}
			}
	}



	public override void OnSkip()
	{

        // Before the metal fill flag, skipping grants the forms as WinCheck does but plays the
        // solution instead of completing; afterwards it grants the three keys at once as
        // CompletedCheck does, without its delay.
        if (!GameState.Has("28_metal_fill"))
        {
			readyToPlay = false;

            GenericPanel<MinigamePanel>.Hide ();
			GenericPanel<InventoryPanel>.Show();

			Debug.Log("Win!!!");
			GameState.Set(minigame_num_28_keys.GS_TIP_ON_VISIT ,minigame_num_28_keys.TipVariants[2] );

			var tool = Tools.Add ("28_three_forms_of_keys");
			tool.state = 0;
			FirstSkipAnim();

		}else
		{
			readyToPlay = false;

			GenericPanel<MinigamePanel>.Hide ();
			GenericPanel<InventoryPanel>.Show();

			ToolFoundScreen.Show(Tools.Add("28_three_keys"),(sd)=>{
					
					OnComplete();
			});
			GameState.Set("28_apply_keys_ready_to_hint", true); 
		}
		
	}
	

	
	/// <summary>
	/// Blocks input, then completes the scene through the base class and sets the hint flag.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		readyToPlay = false;
		base.OnToolFoundFinish(tool);

		

		base.OnComplete();
		GameState.Set("28_apply_keys_ready_to_hint", true); 
		
		
	}
	
}
