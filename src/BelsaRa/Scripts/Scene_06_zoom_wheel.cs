/*
 * Runs a wheel zoom in which an acorn and the plates are applied in either order as two parts of
 * one composite task. When both are in place, the dreamscope region is hidden, a nine-second
 * running movie plays, a journal page is added and the code flags are set. The scene closes when
 * the movie finishes. Clicks on the empty places with no active tool only show tips, and the tip
 * chosen depends on which item is already applied.
 */
using UnityEngine;

public class Scene_06_zoom_wheel : ZoomSceneWide
{
	const string GS_CODE_SHOWS 		= "06_code_shows";
	const string GS_PLATES_APPLAYED = "06_plates_applayed";
	
	const string T_ACORN 	= "06_acorn";	
	const string T_PLATE	= "06_plate";

	const string TIP_ACORN 		= "06_acorn_tip";
	const string TIP_ACORN2 	= "06_acorn_tip2";
	const string TIP_PLATE		= "06_plate_tip";
	const string TIP_WATCH_PLATE= "06_watch_plates";

	const string CT_NAME = "06_wheel_ct_name";

	const string S_RUNNING		= "06/squirael_running";
	const string M_RUNNING	 	= "06_belka_runing";
	const float MT_RUNNING		= 9f;

	[SerializeField]
	ActiveZone m_zoneAcornPlace;

	[SerializeField]
	ActiveZone m_zonePlatesPlace;	
	
	[SerializeField]
	DreamscopeRegion m_dreamRegion;

	[SerializeField]
	Sprite m_layerEight	  ;
	
	[SerializeField]
	Sprite m_layerZero	  ;

	[SerializeField]
	Sprite m_layerAcorn	  ;
	
	bool m_firstTip = true;

	public override void Awake()
	{
		base.Awake();

		m_layerEight.Hide();
		m_layerZero .Hide();
		m_layerAcorn.Hide();
	}

	public override void Start()
	{
		base.Start();

		m_zoneAcornPlace.onMouseClick += (responder) => {

			if (GenericPanel<InventoryPanel>.instance.activeTool == null) {

				// Worked example: on the first click m_firstTip is true, so TIP_ACORN2 is shown
				// and the flag flips to false. The second click then shows TIP_ACORN, and the two
				// tips keep alternating.
				ShowTip(!m_firstTip ? TIP_ACORN : TIP_ACORN2);
				m_firstTip = !m_firstTip;
			}
		};

		m_zonePlatesPlace.onMouseClick += (responder) => {

			if (GenericPanel<InventoryPanel>.instance.activeTool == null) {
			
				ShowTip(TIP_PLATE);
			}
		};

		m_zonePlatesPlace.onMouseClick += (responder) => {

			if (GenericPanel<InventoryPanel>.instance.activeTool == null) {

				// Once the acorn has been applied this shows 06_zoom_wheel_3; before that it shows
				// 06_zoom_wheel_1.
				ShowTip(GameState.Has("06_acorn_applayed") && true ? "06_zoom_wheel_3" : "06_zoom_wheel_1");				
			}
		};

		m_zoneAcornPlace.onMouseClick += (responder) => {

			if (GenericPanel<InventoryPanel>.instance.activeTool == null) {
				
				// Once the plates have been applied this shows 06_zoom_wheel_2; before that it
				// shows 06_zoom_wheel_1.
				ShowTip(GameState.Has(GS_PLATES_APPLAYED) && true ? "06_zoom_wheel_2" : "06_zoom_wheel_1");				
			}
		};

		// The acorn and plate apply tasks are grouped under CT_NAME, and onComplete below is
		// attached to that composite task.
		MakeCompositeTask(CT_NAME, 
			AddApplyToolTask(T_ACORN, m_zoneAcornPlace, (task) => { 
				
				m_zoneAcornPlace.Hide();
				
				m_layerAcorn	.Show();
				
				if (!task.complete) {
					
					GameState.Set("06_acorn_applayed", true);
				}
				
			}, false),
			
			AddApplyToolTask(T_PLATE, m_zonePlatesPlace, (task) => {
				
				// Both digit layers appear together when the plates are applied, whether freshly
				// or on restore.
				m_layerEight.Show();
				m_layerZero .Show();
				
				m_zonePlatesPlace.Hide();
				
				if (!task.complete) {
					
					PlaySound("06/apply_plates");
					
					GameState.Set(GS_PLATES_APPLAYED, true);				
				}
				
			}, false)
			
			).onComplete = (task) => { 
				
				m_dreamRegion.Hide();

				// The running sound is played with the extra true argument, while the movie is
				// given MT_RUNNING, that is nine seconds.
				PlaySound(S_RUNNING, true);

				Movie movie = PlayMovie(M_RUNNING, MT_RUNNING);
				// Only the tip and the closing wait for the movie to finish; the journal page and
				// flags below are written straight away.
				movie.onFinish+= () => {

					ShowTip(TIP_WATCH_PLATE);
					CloseAt(0f);
				};

				Profiles.current.journal.AddPage("Chapter_02/Story_02_07");
				
				GameState.Set(GS_CODE_SHOWS, true);
				
				if (!GameState.Has("06_code_ready_to_enter")) {
					
					GameState.Set("06_code_ready_to_enter", true);	
				}
			};
	}
}
