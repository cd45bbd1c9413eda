/*
 * Runs the uncle's room: the rat tool topples the dog, its head can then be taken, and the uncle
 * and a squirrel react once the chain is broken. Awake sets the starting visibility of zones and
 * animations. Start wires the click handlers and tool tasks, then calls ValidatLayers, which
 * matches the layers to GameState flags and the inventory. The chain, ship and table zooms set
 * several of those flags, so OnZoomClose reruns ValidatLayers to show their effects here.
 */
using System;
using UnityEngine;

public class Scene_34_uncle_room : QuestScene 
{
	/// <summary>
	/// GS_CHAIN_BROKEN, GS_ACORN_BROKEN, GS_ZOOM_SHIP_COMPLETE and GS_TABLE_COMPLETE are only read
	/// here; the zoom scenes set them, so each string must match its zoom's copy exactly.
	/// </summary>
	private const string GS_SECOND_TALK_WIHT_UNCLE = "34_secon_talk_with_uncle_complete";
	private const string GS_ZOOM_SHIP_COMPLETE 		= "34_zoom_ship_complete";
	private const string GS_TABLE_COMPLETE 			= "34_zoom_table_complate";
	private const string GS_CHAIN_BROKEN 			= "34_chain_broken";
	private const string GS_SQUIRREL_GET_OUT 		= "34_squirrel_get_out";
	private const string GS_ACORN_BROKEN 			= "34_zoom_table_acorn_broken";

	private const string T_HEAD 		= "34_bulldog_head";
	private const string T_RAT 			= "32_mechanical_rat";
	private const string T_VALVE 		= "34_valve";
	private const string T_BRUSH 		= "34_brush_for_rust";
	private const string T_CRYSTAL		= "34_crystal";
	private const string T_SHIP 		= "34_ship";

	private const string LVL_33_HALL 		= "33_hall";
	private const string LVL_Z_CHAIN 		= "34_zoom_chain";
	private const string LVL_Z_SHIP 		= "34_zoom_ship";
	private const string LVL_Z_TABLE		= "34_zoom_table";

	private const string TIP_DOG = "34_click_on_dog";

	private const string S_DOG_ACTION 	= "34/dog_action";
	private const string S_DOG_SAYS 	= "34/dog_says";
	private const string S_INTERNOISE 	= "34/idle";

	private const string D_AFTER = "34_davinchino_after";
	private const float DT_AFTER = 13.0f;
	private const string DV_AFTER = "34/34_davinchino_after_voice";

	private const string D_BEFORE = "34_davinchino_before";
	private const float DT_BEFORE = 7.0f;
	private const string DV_BEFORE = "34/34_davinchino_before_voice";

	private const string D_FREE = "34_davinchino_free";
	private const float DT_FREE = 4.0f;
	private const string DV_FREE = "34/34_davinchino_free_voice";
	
	private const string S_DIALOG_SFX = "34/dialog_sfx";
	
	[SerializeField] private ActiveZone m_portalBack;
	
	[SerializeField] private ActiveZone m_zoneZoomShip;
	[SerializeField] private ActiveZone m_zoneZoomChain;
	[SerializeField] private ActiveZone m_zoneZoomTable;
	
	[SerializeField] private ActiveZone m_zoneApplyRat;
	[SerializeField] private ActiveZone m_zoneTakeHead;
	[SerializeField] private ActiveZone m_zoneTakeSpring;
	
	//Дядя
    [SerializeField] private ActiveZone m_zoneTalkWithUncle;
    [SerializeField] private ActiveZone m_zoneSecondTolkWithUncle;

    //Свобода
    [SerializeField] private ActiveZone m_zoneDialogFree;
    
    //Белька
    [SerializeField] private ActiveZone m_zonePushSquirrel;
    
	[SerializeField] private DreamscopeRegion m_dreamscopeDogDied;
	[SerializeField] private DreamscopeRegion m_dreamscopeDogLive;

    //Tools
	[SerializeField] private Sprite m_layerHead;

	
	[SerializeField] private GameContainer m_layerChainClose; 
	[SerializeField] private GameContainer m_layerChainOpen;
	
	[SerializeField] private Sprite m_layerBrush;
	[SerializeField] private Sprite m_layerValve;
	
	[SerializeField] private Sprite m_laeyrCrystal;
	
	[SerializeField] private Sprite m_layerAcornClose;
	[SerializeField] private Sprite m_layerAcornOpen;
	
	[SerializeField] private Sprite m_layerShip;
	
	[SerializeField] private CompositionSequence m_animationDogIdle;
	
	[SerializeField] private CompositionSequence m_animationDogDie;
    
    [SerializeField] private CompositionSequence m_animationDavinchinoStandIdle;
    [SerializeField] private CompositionSequence m_animationDavinchinoSitIdle;
    
    [SerializeField] private CompositionSequence m_animationMouse;
    [SerializeField] private CompositionSequence m_animSquirrelIdleInWindow;
    [SerializeField] private CompositionSequence m_animSquirrelThrowNut;

	[SerializeField] private CompositionSequence m_animDogHead;
	
	/// <summary>
	/// True while the dog's speech sound plays, so repeated clicks don't restart the head animation
	/// or stack the sound; the sound's onFinish clears it.
	/// </summary>
	private bool m_flagDogSayNow;

	/// <summary>
	/// Only sets starting visibility; ValidatLayers, at the end of Start, may override the
	/// state-dependent layers set here.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		
		CreateLevelLink(m_portalBack, LVL_33_HALL, Cursor.Type.MoveDown, true);
		
		CreateZoomLink(m_zoneZoomChain, LVL_Z_CHAIN);
		CreateZoomLink(m_zoneZoomShip, LVL_Z_SHIP);
		CreateZoomLink(m_zoneZoomTable, LVL_Z_TABLE);
		
		m_zoneZoomShip.Hide();
		m_zoneZoomChain.Hide();
		m_zoneZoomTable.Hide();
		
		m_zoneTakeHead.Hide();
		m_zoneTakeSpring.Hide();
		
		m_zonePushSquirrel.Hide();
		
		m_animationDogIdle.ShowAndPlay();
		
		m_animationDogDie.StopAndHide();
		
		m_zoneDialogFree.Hide();
		
		m_animationMouse.StopAndHide();
		
		m_zoneSecondTolkWithUncle.Hide();
		m_layerChainOpen.Hide();
		
		m_animationDavinchinoStandIdle.StopAndHide();
		
		m_animSquirrelIdleInWindow.Play();
		m_animSquirrelThrowNut.StopAndHide();
		
		m_animDogHead.Stop();
		
		m_laeyrCrystal.Hide();
		m_layerAcornClose.Hide();
		m_layerAcornOpen.Hide();
		
	}

	public override void Start()
	{
		base.Start();

		Profiles.current.journal.AddPage("Chapter_04/Story_04_09");

		AudioSystem.PlayInternoise(S_INTERNOISE);
		AudioSystem.PlayMusic("episode_4");		

		m_zoneApplyRat.onMouseClick += (MouseResponder responder) =>
		{
			if(!m_flagDogSayNow)
			{
				m_animDogHead.Play();
				
				PlaySound(S_DOG_SAYS).onFinish += (s) => 
					{ 
						m_flagDogSayNow = false;
					};
				
				m_flagDogSayNow = true;
			}
		};

		// Each run of Start picks one of two hint keys at random. With task.complete false the
		// full dog-die sequence plays; with it true the end state is set at once, without
		// animation.
		AddApplyToolTask(
			T_RAT, 
			m_zoneApplyRat, 
			(task)=>{
				m_animDogHead.Hide();
				
				m_zoneApplyRat.Hide();
				m_animationDogIdle.StopAndHide();
				
				m_zoneTalkWithUncle.Hide();
				StopSound(S_DOG_SAYS);
				
				if(!task.complete)
				{
					m_animationMouse.ShowAndPlay();
					
					PlaySound(S_DOG_ACTION);
					
					m_animationDogDie.ShowAndPlay();
					// Assigned with = rather than +=, so it replaces any earlier handler. The take
					// and zoom zones become clickable only after the animation ends, and the
					// dreamscope switches from the live dog to the dead one.
					m_animationDogDie.onFinish = (CompositionSequence sequence) =>
					{
						ShowTip("34_dog_brokened");
	                    
	                    m_zoneTakeHead.Show();
	                    m_zoneTakeSpring.Show();
	                    m_zoneDialogFree.Show();
	
	                    m_zoneZoomShip.Show();
	                    m_zoneZoomChain.Show();
	                    m_zoneTakeHead.Show();
	
	                    m_dreamscopeDogLive.Hide();
	                    m_dreamscopeDogDied.Show();
					};
				} else {
					m_animationDogDie.Show();
					m_animationDogDie.Rewind(true);
					
                    m_zoneTakeHead.Show();
                    m_zoneTakeSpring.Show();
                    m_zoneDialogFree.Show();

                    m_zoneZoomShip.Show();
                    m_zoneZoomChain.Show();
                    m_zoneTakeHead.Show();
				}
			}, 
			Randomizer.Bool() ? TIP_DOG : "34_click_on_dog_2");

		m_zoneTalkWithUncle.onMouseClick += (MouseResponder responder) =>
		{
			CreateDialogInScene(
				D_BEFORE, 
				D_BEFORE, 
				DV_BEFORE, 
				DT_BEFORE, 
				null);
		};

	    m_zoneTalkWithUncle.cursor = Cursor.Type.Zoom;

	    // ValidatLayers shows this zone only after the chain breaks and before the second talk.
	    // The first completion adds a journal page and sets GS_SECOND_TALK_WIHT_UNCLE, which keeps
	    // the zone hidden from then on. Either branch unlocks the squirrel zone.
	    AddTriggerTask(
	        m_zoneSecondTolkWithUncle, 
	        task =>
	        {
	            m_zoneSecondTolkWithUncle.Hide();
	            m_zonePushSquirrel.Show();

	            if (!task.complete)
	            {
	                Profiles.current.journal.AddPage("Chapter_04/Story_04_10");
	                
	                GameState.Set(GS_SECOND_TALK_WIHT_UNCLE, true);
	                
					CreateDialogInScene(
						D_AFTER, 
						D_AFTER, 
						DV_AFTER, 
						DT_AFTER, 
						() => 
						{
							m_animationDavinchinoStandIdle.StopAndHide();
						});
	            }
	            else
	            {
	                m_animationDavinchinoStandIdle.StopAndHide();
	            }
	        },
	        Cursor.Type.Zoom);
	    
		// Called whether or not the task is already complete; SquirrelAction tells the two cases
		// apart through its own GameState flag.
		AddTriggerTask(
			m_zonePushSquirrel, 
			task =>
			{
				 SquirrelAction();
			},
			Cursor.Type.HandAnimated);

	    // Available only from the dog's fall until the chain breaks: the rat task shows it, and
	    // ValidatLayers hides it once GS_CHAIN_BROKEN is set.
	    m_zoneDialogFree.onMouseClick += (MouseResponder responder) =>
	    {
	        CreateDialogInScene(D_FREE, D_FREE, DV_FREE, DT_FREE, null);
	    };

		base.AddFindToolTask(T_HEAD, m_layerHead.gameObject, m_zoneTakeHead);

		ValidatLayers();
	}

	/// <summary>
	/// Zoom scenes change GameState and the inventory, so the room's layers are recomputed each
	/// time one closes.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose (zoom);
		ValidatLayers();
	}

	private void ValidatLayers ()
	{
		// The code treats a true result from SetIfNot as the flag being newly set. The tip
		// therefore shows once, even though this method also runs on every zoom close.
		if(GameState.SetIfNot("34_first_visit", true))
		{
			ShowTip("34_first_visit");
		}
		
		// Dreamscope regions follow tool use: before the rat only DogLive shows; after the rat and
		// before the head only DogDied shows; after both, neither shows.
		m_dreamscopeDogLive.visible = !Tools.AlreadyBeenUsed(T_RAT);
		m_dreamscopeDogDied.visible = !Tools.AlreadyBeenUsed(T_HEAD) && Tools.AlreadyBeenUsed(T_RAT);

		if(Tools.Have(T_BRUSH))
		{
			m_layerBrush.Hide();
		} 

		
		if(Tools.Have(T_VALVE))
		{
			m_layerValve.Hide();
		}
		
		// The acorn exists only after the squirrel throws it. Once the table zoom breaks it, the
		// open acorn shows, and the crystal stays visible until it is in the inventory.
		if(GameState.Has(GS_SQUIRREL_GET_OUT))
		{
		    if (GameState.Has(GS_ACORN_BROKEN))
		    {
		        m_layerAcornClose.Hide();
		        m_layerAcornOpen.Show();
		        
				if(Tools.Have(T_CRYSTAL))
				{
					m_laeyrCrystal.Hide();
				} else {
					m_laeyrCrystal.Show();
				}
		    }
		    else
		    {
                m_layerAcornClose.Show();
		    }
		}
		
		// A broken chain unlocks the rest of the room. The chain layers swap, the standing uncle
		// replaces the sitting one until the second talk, and the ship zoom is offered until
		// GS_ZOOM_SHIP_COMPLETE is set.
		if(GameState.Has(GS_CHAIN_BROKEN))
		{
			m_zoneDialogFree.Hide();
			
			m_layerChainClose.Hide();
			m_layerChainOpen.Show();
			
			if(!GameState.Has(GS_ZOOM_SHIP_COMPLETE))
			{
				m_zoneZoomShip.Show();
			}
			
			if(!GameState.Has(GS_SECOND_TALK_WIHT_UNCLE))
			{
				m_zoneSecondTolkWithUncle.Show();
	            m_animationDavinchinoStandIdle.ShowAndPlay();
			} else {
				m_zoneSecondTolkWithUncle.Hide();
				m_animationDavinchinoStandIdle.StopAndHide();
			}
			
            m_animationDavinchinoSitIdle.StopAndHide();
            
		} else {
			m_layerChainClose.Show();
			m_layerChainOpen.Hide();
		}
		
		if(Tools.Have(T_SHIP))
		{
			Debug.Log("123");
			m_layerShip.Hide();
		}
	}
	
	/// <summary>
	/// Each call here passes the same key as movieName and dialogName; dialogName plus ".srt" names
	/// the subtitle file. The voice and dialog sound are stopped after onFinish runs, so the
	/// callback still sees them playing.
	/// </summary>
	private void CreateDialogInScene(string movieName, string dialogName, string voice, float duration, Action onFinish )
    {
        PlaySound(S_DIALOG_SFX);
        PlayVoice(voice);

        Movie movie = PlayMovie(movieName, duration, dialogName + ".srt");
        movie.onFinish += () =>
        {
            if (onFinish != null)
            {
            	onFinish();
			}
            
            StopVoice(voice);
            StopSound(S_DIALOG_SFX);
        };
    }
    
	private void SquirrelAction()
	{
		// A false result means the flag was already set. The animations are skipped, the end state
		// is applied directly, and the table zoom is offered unless GS_TABLE_COMPLETE is set.
		if(!GameState.SetIfNot(GS_SQUIRREL_GET_OUT, true))
		{
			m_zonePushSquirrel.Hide();
			
			m_animSquirrelIdleInWindow.StopAndHide();
			m_animSquirrelThrowNut.StopAndHide();
			
			m_layerAcornClose.Show();
			
			if(!GameState.Has(GS_TABLE_COMPLETE))
			{
				m_zoneZoomTable.Show();
			}
		} else {
			
			m_zonePushSquirrel.Hide();
			
			// With looping off, the idle animation ends after its current cycle, and its onFinish
			// starts the nut throw. The acorn and the table zoom appear only when the throw ends.
			m_animSquirrelIdleInWindow.cyclic = false;
			
			m_animSquirrelIdleInWindow.onFinish += (CompositionSequence a) => 
				{
					m_animSquirrelIdleInWindow.Hide();
					
					m_animSquirrelThrowNut.onFinish += (CompositionSequence anim) =>
					{
						m_animSquirrelThrowNut.StopAndHide();
						
						m_layerAcornClose.Show();
						m_zoneZoomTable.Show();
					};
					m_animSquirrelThrowNut.ShowAndPlay();
				};
			
		}
	}
}
