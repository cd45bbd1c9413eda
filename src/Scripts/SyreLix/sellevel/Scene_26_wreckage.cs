/*
 * Hub scene for the wreckage, wiring level, zoom and minigame links, a grate opened and closed by
 * a valve, a squirrel to push away, the halberd that fixes the grate, and a dialog with Tom. Awake
 * hides most layers. Start attaches handlers, registers tasks and calls ValidateLayers.
 * ValidateLayers runs again whenever a zoom closes, rebuilding visibility from GameState so
 * results reached inside zooms or the abatis minigame show up here. A state flag limits the
 * first-visit movie to a single showing.
 */
using System;
using UnityEngine;

public class Scene_26_wreckage : QuestScene
{
	private const string LVL_Z_AIRSHIP 			= "26_zoom_airship";
	private const string LVL_Z_AIRSHIP_LOCKED 	= "26_zoom_airship_locked";
	private const string LVL_Z_ELECTROMAGNET 		= "26_zoom_electromagnet";
	private const string LVL_Z_SNAKES_LOCKS 		= "26_zoom_snakes_locks";
	private const string LVL_Z_TROUGH 				= "26_zoom_trough";
	private const string LVL_MG_ABATIS 			= "26_mg_abatis";
	private const string LVL_27_SPIDER_CARS 		= "27_spider_cars";
	private const string LVL_28_SMITHY 			= "28_smithy";

	private const string T_HALBERD 				= "27_halberd";
	private const string T_CRYSTAL 				= "26_crystal";
	private const string T_BROKEN_KEYS 			= "27_pieces_of_key";

	private const string GS_GRATES_OPENED 		= "26_grates_opened";
	private const string GS_TOM_TALK_DONE 		= "26_tom_talk_done";
	private const string GS_MAGNETE_UP 			= "26_magnete_up";
	private const string GS_MOVIE_SHOWED 			= "26_movie_showed";
	private const string GS_SQUIRREL_GET_OUT 		= "26_squirrel_get_out";

	private const string M_SHIP 					= "25_load26";
	private const float MT_SHIP 					= 36;
	private const string MV_SHIP 					= "25/25_load26_voice";

	private const string D_TOM 					= "26_tom";
	private const float DT_TOM 					= 9f;
	private const string DV_TOM 					= "26/26_tom_voice";

	private const string TIP_ABATIS 				= "26_abatis";
	private const string TIP_GRID_DOWN 			= "26_grid_down";

	private const string S_SFX 					= "25/sfx";
	private const string S_OPEN_GRID 				= "26/open_grid";

	[SerializeField] private ActiveZone m_portalBridgeToWatch;
	[SerializeField] private ActiveZone m_portalSmithy;
	[SerializeField] private ActiveZone m_zoneTriggerValve;
	[SerializeField] private ActiveZone m_zoneZoomAirship;
	[SerializeField] private ActiveZone m_zoneZoomElectromagnet;
	[SerializeField] private ActiveZone m_zoneZoomSnakesLocks;
	[SerializeField] private ActiveZone m_zoneZoomTrough;
	[SerializeField] private ActiveZone m_zoneTom;
	[SerializeField] private ActiveZone m_zoneMoveLeft;
	[SerializeField] private ActiveZone m_zoneTipAbatis;
	[SerializeField] private ActiveZone m_zonePushSquirrel;
	[SerializeField] private ActiveZone m_zoneMgAbatis;
	[SerializeField] private DreamscopeRegion m_dreamscopeLift;

	[SerializeField] private Sprite m_layerHelbert;
	[SerializeField] private Sprite m_layerMagneUp;
	[SerializeField] private Sprite m_layerMagnetDown;
	[SerializeField] private Sprite m_layerAbatis;
	[SerializeField] private Sprite m_layerBlueLight;
	[SerializeField] private Sprite m_layerDarkFocus;
	[SerializeField] private Sprite m_layerCable;
	[SerializeField] private Sprite m_layerChain;

	[SerializeField] private CompositionSequence m_animTomIdle;
	[SerializeField] private CompositionSequence m_animationSmoke1;
	[SerializeField] private CompositionSequence m_animationSmoke2;
	[SerializeField] private CompositionSequence m_animationDoor;
	[SerializeField] private CompositionSequence m_animSquirelActivity;
	[SerializeField] private CompositionElement m_animSquirrelIdle;
	[SerializeField] private CompositionSequence m_animSquirrelJump;
	[SerializeField] private CompositionSequence m_airshipFallDown;
	public override void Awake()
	{
		base.Awake();

		// Each smoke animation replays forever, with a random 5 to 7 wait between runs.
		PlayAnimationRandom(m_animationSmoke1, 5, 7);
		PlayAnimationRandom(m_animationSmoke2, 5, 7);

		CreateLevelLink(m_portalBridgeToWatch, LVL_27_SPIDER_CARS, Cursor.Type.MoveUp);
		CreateLevelLink(m_portalSmithy, LVL_28_SMITHY, Cursor.Type.MoveRight);

		CreateZoomLink(m_zoneZoomAirship, LVL_Z_AIRSHIP);
		CreateZoomLink(m_zoneZoomElectromagnet, LVL_Z_ELECTROMAGNET);
		CreateZoomLink(m_zoneZoomSnakesLocks, LVL_Z_SNAKES_LOCKS);
		CreateMGLink(m_zoneMgAbatis, LVL_MG_ABATIS, Cursor.Type.Zoom);
		CreateZoomLink(m_zoneZoomTrough, LVL_Z_TROUGH);

		m_animationDoor.Stop();

		m_zoneTom.Hide();
		m_layerHelbert.Hide();
		m_zoneMoveLeft.Hide();
		m_portalSmithy.Hide();
		m_animTomIdle.Hide();
		m_zoneZoomAirship.Hide();
		m_layerMagneUp.Hide();
		m_layerBlueLight.Hide();
		m_layerCable.Hide();
		m_layerChain.Hide();
		m_zoneMgAbatis.Hide();
		m_zoneTom.cursor = Cursor.Type.Zoom;
		m_animSquirrelJump.StopAndHide();
		m_animSquirrelIdle.Show();
		m_animSquirelActivity.Show();
		m_airshipFallDown.StopAndHide();
		m_layerDarkFocus.Hide();
	}
	
	public override void Start()
	{
		base.Start();

		// The hint is keyed to "27_lever_ready_to_hint", which the halberd task sets to false.
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneTriggerValve.name, "27_lever_ready_to_hint");

		AudioSystem.PlayInternoise("26/internoise");
		AudioSystem.PlayMusic("robocop_1");

		Profiles.current.journal.GoalsAdd("wiki/viki_20");
		Profiles.current.journal.AddPage("Chapter_04/Story_04_01");

		// Restoring a pushed squirrel rewinds the jump to its end state instead of playing it.
		if (GameState.Has(GS_SQUIRREL_GET_OUT))
		{
			m_zonePushSquirrel.Hide();
			m_animSquirrelIdle.Hide();
			m_animSquirrelJump.Rewind(false);
			m_animSquirrelJump.Rewind(true);
		}
		else
		{
			m_zonePushSquirrel.cursor = Cursor.Type.HandAnimated;
			m_zonePushSquirrel.onMouseClick += delegate(MouseResponder a) {
			    m_zonePushSquirrel.Hide();

			    GameState.Set(GS_SQUIRREL_GET_OUT, true);

			    // The idle frame is hidden 0.033 after the jump starts rather than at once.
			    m_animSquirrelIdle.AddTimer(0.033f, delegate(Timer t) {
			        m_animSquirrelIdle.Hide();
			    });
			    m_animSquirrelJump.ShowAndPlay();
			};
		}

		ShowTipOnClick(m_zoneTipAbatis, TIP_ABATIS);
		m_zoneTipAbatis.onMouseClick += delegate(MouseResponder responder) {
			Profiles.current.journal.AddPage("Chapter_04/Story_04_02");
		};

		m_zoneTriggerValve.cursor = Cursor.Type.HandAnimated;
		// The valve opens the grate and, when the animation ends, enables the zone that closes it
		// again.
		m_zoneTriggerValve.onMouseClick += delegate(MouseResponder responder) {
		    PlaySound(S_OPEN_GRID, false);

		    m_zoneTriggerValve.Hide();
		    m_animationDoor.Play();
		    // onFinish is assigned, not added, so the valve and close handlers each replace the
		    // other's callback.
		    m_animationDoor.onFinish = delegate(CompositionSequence sequence) {
		        m_zoneMoveLeft.Show();
		    };
		};

		m_zoneMoveLeft.onMouseClick += delegate(MouseResponder responder) {
			// Clicks are ignored while a tool is held, because the same zone receives the halberd
			// through the apply task below.
			if( InventoryPanel.instance.activeTool != null )
			{
				return;
			}
		    m_zoneMoveLeft.Hide();
		    PlaySound(S_OPEN_GRID, false);
		    m_animationDoor.PlayBackwards();
		    m_animationDoor.onFinish = delegate(CompositionSequence sequence) {
		        m_zoneTriggerValve.Show();
            };
		};

		// Fixing the grate hides both door controls for good and opens the smithy portal; a
		// restored task just rewinds the door.
		AddApplyToolTask(T_HALBERD, m_zoneMoveLeft, delegate(Task task) {
		    m_layerHelbert.Show();

		    m_zoneMoveLeft.Hide();
		    m_zoneTriggerValve.Hide();
			m_portalSmithy.Show();

		    if (task.complete) 
		    {
				GameState.Set("27_lever_ready_to_hint",false);
		    	m_animationDoor.Rewind(true);
		    }
		    else
		    {
				PlaySound("26/apply_helbert", false);
		    	ShowTip("26_apply_alabedra");
		    }
		}, TIP_GRID_DOWN);

		// Talking to Tom reveals the airship zoom. The first time, it sets the talk flag, hides
		// the dreamscope and plays the dialog, hiding Tom and the focus only when the dialog ends.
		AddTriggerTask(m_zoneTom, delegate(Task task) {

		    m_zoneTom.Hide();

		    m_zoneZoomAirship.Show();

		    if (task.complete)
		    {
		        m_animTomIdle.Hide();
		        m_layerDarkFocus.Hide();
		    }
		    else 
		    {
		        GameState.Set(GS_TOM_TALK_DONE, true);
				m_dreamscopeLift.Hide();

		        CreateDialogInScene(D_TOM, D_TOM, DV_TOM, DT_TOM, delegate {
		            m_animTomIdle.Hide();
		            m_layerDarkFocus.Hide();
		        });
		    }
		}, Cursor.Type.Zoom);

		ValidateLayers();
	}

	/// <summary>
	/// Re-syncs the layers after any zoom closes.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);

		ValidateLayers();
	}

	private void ValidateLayers()
	{
		// The minigame entry replaces the snakes-locks zoom only between opening the lock and
		// finishing the minigame.
		if (GameState.Has("26_lock_opened") && !GameState.Has("26_mg_abatis_complete"))
		{
			m_zoneMgAbatis.Show();
			m_zoneZoomSnakesLocks.Hide();
		}
		else
		{
			m_zoneMgAbatis.Hide();
			m_zoneZoomSnakesLocks.Show();
		}

		// Visible only when the broken keys are not held, the minigame is complete and Tom has not
		// been talked to.
		m_dreamscopeLift.visible = ! Tools.Have(T_BROKEN_KEYS) && GameState.Has("26_mg_abatis_complete") && !GameState.Has(GS_TOM_TALK_DONE);

		// Because ValidateLayers runs on every zoom close, this flag is what limits the movie to
		// the first run; later runs jump the fall animation to its end.
		if (GameState.SetIfNot(GS_MOVIE_SHOWED, true))
		{
			// Sets "movie_unlock_6".
			GameState.Set("movie_unlock_" + 6, true);
			PlayVoice(MV_SHIP);
			PlaySound(S_SFX, false);

			var movie = PlayMovie(M_SHIP, MT_SHIP, "25_load26.srt");
			movie.onFinish += delegate {
			    ShowTip("26_first_visit");
				StopSound(S_SFX);
				StopVoice(MV_SHIP);
				m_airshipFallDown.ShowAndPlay();
			};
		}
		else
		{
			m_airshipFallDown.Show();
			m_airshipFallDown.Rewind(false);
			m_airshipFallDown.Rewind(true);
		}

		// Runs after the first block and hides the snakes-locks zoom that its else branch just
		// showed.
		if (GameState.Has("26_mg_abatis_complete"))
		{
			m_zoneZoomSnakesLocks.Hide();
			m_layerAbatis.Hide();
			m_zoneTipAbatis.Hide();

			if (GameState.SetIfNot("26_tom_free_tip_showed", true))
			{
				ShowTip("26_tom_free");
			}
			
			if (!GameState.Has(GS_TOM_TALK_DONE))
			{
				m_zoneTom.Show();
				m_animTomIdle.Show();
				m_layerDarkFocus.Show();
				// The dark focus fades in over 1 only the first time; later runs set full opacity
				// at once.
				if (!GameState.Has("26_show_focus"))
				{
					GameState.Set("26_show_focus", true);
					m_layerDarkFocus.RunAction(Actions.FadeIn.Create(1));
				}
				else
				{
					m_layerDarkFocus.opacity = 1;
				}
			}
		}

		if (GameState.Has(GS_MAGNETE_UP))
		{
			m_layerMagneUp.Show();
			m_layerMagnetDown.Hide();
			m_layerChain.Show();
			m_layerCable.Show();

			// The blue light stays lit only while the crystal is not in the inventory.
			if (!Tools.Have(T_CRYSTAL))
				m_layerBlueLight.Show();
			else
				m_layerBlueLight.Hide();
		}
	}

	/// <summary>
	/// Plays the voice with a subtitled movie named after dialogName; when the movie ends it runs
	/// onFinish if one was given, then stops the voice.
	/// </summary>
	private void CreateDialogInScene(string movieName, string dialogName, string voice, float duration, Action onFinish)
	{
		PlayVoice(voice);
		var movie = PlayMovie(movieName, duration, dialogName + ".srt");
		movie.onFinish += delegate {
		    if (onFinish != null)
		        onFinish();

			StopVoice(voice);
		};
	}

	/// <summary>
	/// Hides anim, waits a random time between min and max, plays it, and on finish calls itself
	/// again; assigning onFinish rather than adding keeps handlers from piling up across loops.
	/// </summary>
	private void PlayAnimationRandom(CompositionSequence anim, float min, float max)
	{
		anim.Hide();
		AddTimer(Randomizer.Float(min, max), delegate(Timer timer) {
		    anim.ShowAndPlay();
		    anim.onFinish = delegate(CompositionSequence finish) {
		        PlayAnimationRandom(anim, min, max);
		    };
		});
	}
}
