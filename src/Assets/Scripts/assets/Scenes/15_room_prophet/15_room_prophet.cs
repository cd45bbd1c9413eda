/*
 * Runs the prophet room hub. Awake stops or hides the scene animations and links zones to
 * neighbouring rooms, zooms and two minigames. Start sets up the ambience, the recurring colibri
 * animation and the click handlers for the mage dialogues and the leaves. ValidateLayers turns
 * GameState flags and tool state into shown or hidden layers and zones; it runs at the end of
 * Start and each time a zoom closes, so changes made inside a zoom appear in the room.
 */
using System;
using System.Xml.Serialization;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UnityEngine;

public class Scene_15_room_prophet : QuestScene
{	
	// game state
	const string GS_MAG_ALREDY_TALK = "15_mag_alredy_talk";
	const string GS_MAG_TALK = "15_mag_talk_done";
	const string GS_MG_CLOCK_COMPLETE = "15_mg_clock_theater_complete";
	const string GS_CLOCK_RUNED = "15_clock_runed";
	const string GS_BOOKS_REMOVED = "15_books_removed";
	const string GS_BOARD_REMOVED = "15_board_removed";
	const string GS_BOOK_PICKED = "15_book_picked";
	const string GS_CLOCK_ANIM_PLAYED = "15_clock_anim_played";
    const string GS_TOM_FREE = "13_tom_free";
	const string GS_SPHERE_COMPLETE = "15_mg_sphere_complete";
	const string GS_NEED_SHOW_MOVIE = "15_need_show_movie";

	
	// scene link
	const string LVL_Z_BOOKCASE = "15_zoom_bookcase";
	const string LVL_HOUSE_TREE = "14_house_tree";
	const string LVL_DAIS = "16_dais";
	const string LVL_MG_SPHERE = "15_mg_astrology";
	const string LVL_Z_CLOCK = "15_zoom_clock";
    const string LVL_MG_CLOCK = "15_mg_clock_theater";
	
	// tools
	const string T_CRYSTAL_BOLL = "15_crystal_boll";
    const string T_LOAD = "16_load";

	
	// dialogue 1st
	const string D_SHOW = "15_nostramus_show";
	/// <summary>
	/// Each dialogue takes a movie name, a duration passed to PlayMovie, a voice clip and an sfx
	/// clip.
	/// </summary>
	const float DT_SHOW = 22.0f;
	const string DV_SHOW = "15/15_nostramus_show_voice";
	const string DS_SHOW_SFX = "15/15_nostramus_show_sfx";

	// dialogue 2st
	const string D_TALK = "15_nostramus_talk";
	const float DT_TALK = 61.0f;
	const string DV_TALK = "15/15_nostramus_talk_voice";
	const string DS_TALK_SFX = "15/15_nostramus_talk_sfx";
	
	// dialogue 3st
	const string D_SECOND_TALK = "15_nostramus_second_talk";
	const float DT_SECOND_TALK = 7.0f;
	const string DV_SECOND_TALK = "15/15_nostramus_second_talk_voice";

    const string S_COLIBRI_IN = "15/colidri_in";
    const string S_COLIBRI_OUT = "15/colibri_out";
    const string S_COLIBRI_IDLE = "15/colibri_idle";
    const string S_IDLE = "15/idle";

    // zone
	[SerializeField]
	ActiveZone m_portalBack;
	[SerializeField]
	ActiveZone m_portalDais;
    [SerializeField]
    ActiveZone m_zoneColibri;
	[SerializeField]
	ActiveZone m_zoneLeafFirst;
	[SerializeField]
	ActiveZone m_zoneLeafSecond;
	[SerializeField]
	ActiveZone m_zoneZoomClock;
	[SerializeField]
	ActiveZone m_zoneMgCrystalBoll;
	[SerializeField]
	ActiveZone m_zoneZoomBookCase;
	[SerializeField]
	ActiveZone m_zoneMgClock;
	[SerializeField]
	ActiveZone m_zoneMageShow;
	[SerializeField]
	ActiveZone m_zoneMageTalk;
	
	// layer
	[SerializeField]
	Sprite m_layerBooks;
	[SerializeField]
	Sprite m_layerBoard;
	[SerializeField]
	Sprite m_layerBook;
	[SerializeField]
	Sprite m_layerBall;
	
	// animations
    [SerializeField]
    CompositionSequence m_animationColibriIn;
    [SerializeField]
    CompositionSequence m_animationColibriIdle;
    [SerializeField]
    CompositionSequence m_animationColibriOut;
    [SerializeField]
	CompositionSequence m_animationLeafFirst;
	[SerializeField]
	CompositionSequence m_animationLeafSecond;
	[SerializeField]
	CompositionSequence m_animOpenClock;
	[SerializeField]
	CompositionSequence m_animationMage;
	
	public override void Awake()
	{
		base.Awake();
		
		m_animationLeafFirst.Stop();
		m_animationLeafSecond.Stop();
		m_animOpenClock.Stop();
		
		m_zoneMageTalk.Hide();
        m_zoneColibri.Hide();
        // The clock minigame link starts hidden; ValidateLayers shows it only once the clock has
        // run.
        m_zoneMgClock.Hide();
	    
        m_animationColibriIdle.StopAndHide();
        m_animationColibriIn.StopAndHide();
        m_animationColibriOut.StopAndHide();

		m_returnLocationID = LVL_HOUSE_TREE;
		CreateLevelLink (m_portalBack, LVL_HOUSE_TREE, Cursor.Type.MoveDown);
		CreateLevelLink (m_portalDais, LVL_DAIS, Cursor.Type.MoveUp);
		CreateFSZoomLink(m_zoneMgCrystalBoll, LVL_MG_SPHERE, Cursor.Type.Zoom);
		CreateZoomLink (m_zoneZoomBookCase, LVL_Z_BOOKCASE);
		CreateZoomLink (m_zoneZoomClock, LVL_Z_CLOCK);
        CreateMGLink(m_zoneMgClock, LVL_MG_CLOCK, Cursor.Type.Zoom);
		m_zoneMageTalk.cursor = Cursor.Type.Zoom;
	}

	public override void Start()
	{
		base.Start();

        AudioSystem.PlayInternoise(S_IDLE);
        AudioSystem.StopMusic();

		PlayColibriRandom();
		
		// hand over leaves
		m_zoneLeafFirst.cursor = Cursor.Type.HandAnimated;
		m_zoneLeafSecond.cursor = Cursor.Type.HandAnimated;


        // Turning cyclic off lets the idle loop finish its current cycle before onFinish plays the
        // exit animation; the end of the exit schedules the next visit. The zone is hidden at once
        // so a second click can't restart this.
        m_zoneColibri.onMouseClick += ( responder ) =>
        {
            m_zoneColibri.Hide();

            m_animationColibriIdle.cyclic = false;
            m_animationColibriIdle.onFinish = ( sequence ) =>
            {
                StopSound(S_COLIBRI_IDLE);

                PlaySound(S_COLIBRI_OUT);

                m_animationColibriIdle.Hide();
                m_animationColibriOut.ShowAndPlay();
            };

            m_animationColibriOut.onFinish = ( sequence ) =>
            {
                PlayColibriRandom();
            };
        };
		
		// mage talk
		AddTriggerTask (m_zoneMageShow, (task) => {
			
			m_zoneMageShow.Hide();
			
			if (!task.complete)
			{
				Profiles.current.journal.GoalsAdd("wiki/viki_16");
				Profiles.current.journal.AddPage("Chapter_03/Story_03_05");
				Profiles.current.journal.AddPage("Chapter_03/Story_03_06");
				GameState.Set(GS_MAG_TALK, true);
				
				CreateDialogInScene(D_SHOW, D_SHOW, DV_SHOW, DS_SHOW_SFX, DT_SHOW, () =>
				{
					ShowTip("15_after_first_dialogue");
					m_animationMage.StopAndHide();
				});
			}
			else
			{
				m_animationMage.StopAndHide();
			}
			
		}, Cursor.Type.Zoom);
		
		m_zoneMageTalk.onMouseClick += (responder) =>
		{
			// SetIfNot gates the first talk: when it returns true the long dialogue plays and a
			// goal is added; later clicks play the short second talk.
			if (GameState.SetIfNot (GS_MAG_ALREDY_TALK, true))
			{
				Profiles.current.journal.GoalsAdd("wiki/viki_19");
				CreateDialogInScene(D_TALK, D_TALK, DV_TALK, DS_TALK_SFX, DT_TALK, null);
			}
			else
			{
				CreateDialogInScene(D_SECOND_TALK, D_SECOND_TALK, DV_SECOND_TALK, DS_TALK_SFX, DT_SECOND_TALK, null);
			}
		};
		
		// The zone is hidden while the leaf animation plays so a click can't restart it, and shown
		// again when the animation ends.
		m_zoneLeafFirst.onMouseClick += (responder) =>
		{
			m_zoneLeafFirst.Hide();
			m_animationLeafFirst.Play();
			m_animationLeafFirst.onFinish += ( CompositionSequence sequence ) =>
			{
				m_zoneLeafFirst.Show();
			};
		};
		
		m_zoneLeafSecond.onMouseClick += (responder) =>
		{
			m_zoneLeafSecond.Hide();
			m_animationLeafSecond.Play();
			m_animationLeafSecond.onFinish += ( CompositionSequence sequence ) =>
			{
				m_zoneLeafSecond.Show();
			};
		};
		
		ValidateLayers();
	}

    /// <summary>
    /// Waits a random 9 to 15 seconds, plays the arrival, then loops the idle animation and enables
    /// the click zone. The click handler closes the cycle by calling this again.
    /// </summary>
    private void PlayColibriRandom()
    {
        AddTimer(Randomizer.Float(9, 15), (Timer timer) =>
        {
            PlaySound(S_COLIBRI_IN);

            m_animationColibriIn.ShowAndPlay();
            m_animationColibriIn.onFinish = (CompositionSequence sequence) =>
            {
                PlaySound(S_COLIBRI_IDLE);
                m_animationColibriIdle.cyclic = true;

                m_animationColibriIn.Hide();
                m_animationColibriIdle.ShowAndPlay();
                m_zoneColibri.Show();
            };
        });
    }

    public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
	}
	
	/// <summary>
	/// The crystal ball zone is hidden when the sphere minigame is done or the ball is already
	/// held, and shown only when neither is true. For example, holding T_CRYSTAL_BOLL with the
	/// sphere not done hides both the zone and the ball layer.
	/// </summary>
	private void ValidateLayers()
	{
        if (GameState.Has(GS_SPHERE_COMPLETE))
        {
            m_zoneMgCrystalBoll.Hide();
            m_layerBall.Hide();
        }

		if (Tools.Have(T_CRYSTAL_BOLL))
		{
			m_zoneMgCrystalBoll.Hide ();
			m_layerBall.Hide();
		}
		else if (!GameState.Has(GS_SPHERE_COMPLETE))
		{
			m_zoneMgCrystalBoll.Show ();
		}
		
		if (GameState.Has(GS_BOOKS_REMOVED))
		{
			m_layerBooks.Hide();
		}
		
		if (GameState.Has(GS_BOARD_REMOVED))
		{
			m_layerBoard.Hide();
		}
		
		if (GameState.Has(GS_BOOK_PICKED))
		{
			m_layerBook.Hide();
		}
		
		// The clock minigame is offered only between running the clock and finishing its minigame;
		// the tip appears on the first such visit.
		if (GameState.Has(GS_CLOCK_RUNED) && !GameState.Has(GS_MG_CLOCK_COMPLETE))
		{
			m_zoneMgClock.Show();
			
			if (GameState.SetIfNot("15_clock_first_open", true))
			{
				ShowTip("15_open_clock");
			}
		}
		
		// After T_LOAD has been used, the first validation plays the clock opening, and later ones
		// call Rewind(true) instead of replaying it.
		if (Tools.AlreadyBeenUsed(T_LOAD))
		{
			if (GameState.SetIfNot(GS_CLOCK_ANIM_PLAYED, true))
			{
				m_animOpenClock.Play();
			}
			else
			{
				m_animOpenClock.Rewind(true);
			}
		}
		
		if (GameState.Has(GS_TOM_FREE))
		{
			m_animationMage.ShowAndPlay();
			m_zoneMageTalk.Show();
		}
        
        if (GameState.Has("15_mg_book_inserted"))
        {
            m_layerBall.y = 672f;
        }
        else
        {
            m_layerBall.y = 649f;
        }
	}

	/// <summary>
	/// Starts the sfx and the voice, then the movie with subtitles from dialogName + ".srt". When
	/// the movie ends, the optional callback runs first, then both sounds are stopped.
	/// </summary>
	private void CreateDialogInScene(string movieName, string dialogName, string voice, string sfx, float duration, System.Action onFinish)
	{
		PlaySound(sfx);
		PlayVoice(voice);

		Movie movie = PlayMovie(movieName, duration, dialogName + ".srt");
		movie.onFinish += () => {
			
			if (onFinish != null)
			{
				onFinish();
			}
			
			StopSound(sfx);
			StopVoice(voice);
		};
	}
}
