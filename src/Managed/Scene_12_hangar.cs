using UnityEngine;
using System.Collections.Generic;

//
// Script: Scene_12_hangar
// Description: Hangar scene with zoom links, bag, gun, cabin and ornithopter.
//

///
/// Class represents the hangar.
/// 
public class Scene_12_hangar : QuestScene {
	// Game States
	private const string GS_PENTAMINO_COMPLETED = "12_mg_pentamino_complete"; // Pentamino was completed
	private const string GS_ORNOTOPTER_START = "12_ornotopter_start"; // Ornotopter intro movie has been already started
	private const string GS_BALLOON_DONE = "11_balloon_done"; // Red balloon has been already done
	private const string GS_BAG_COMPLETE = "12_bag_complete"; // Finished work on the bag - magnet game
	private const string GS_SAND_COMPLETE = "12_sand_complete"; // Finished work on the sand zoom scene
	private const string GS_BAG_UP = "12_bag_up"; // Bag has been moved up
	private const string GS_KEY_COMPLETE = "12_key_complete"; // Jail key has been picked
	private const string GS_FIRST_VISIT = "12_first_visited"; // first visited hangar scene
	private const string GS_ORNOTHOPTER_COMPLETE = "12_mg_crane_complete"; // Ornothopter was repaired
	private const string GS_ORNOT_DOWN = "12_ornot_down"; // Ornot down animation was already showed
	/// <summary>
	/// Same key as GS_PENTAMINO_COMPLETED, so both names refer to one flag.
	/// </summary>
	private const string GS_MG_TETRIS_WIN = "12_mg_pentamino_complete";

	// Levels
	private const string LVL_Z_MAIL		= "12_zoom_mail";
	private const string LVL_Z_BOMB		= "12_zoom_bomb";
	private const string LVL_Z_BAG		= "12_zoom_bag";
	private const string LVL_Z_SAND		= "12_zoom_sand";
	private const string LVL_11_TRAM	= "11_tram";
	private const string LVL_Z_HOOK		= "12_zoom_hook";
	private const string LVL_Z_CABIN	= "12_zoom_cabin";
	private const string LVL_Z_ORNITHOPTER	= "12_zoom_ornothopter";

	private const string T_GUN		= "11_gun"; // Tool Barel

	private const string S_BAG_UP = "12/bag_up"; // sound of bag moving up, because counter weight

	private const string M_FIRST_MOVIE = "12_comador_flyoff"; // Movie 1
	private const float MT_FIRST_MOVIE = 25.0f; // MT Movie 1

	// names
	private const string TIP_AFTER_MOVIE = "12_after_movie"; // Tip - comrador was dropped to hangar, but he was forced to leave bus

	//names
	private const string TIP_BARREL = "12_barrel";

	[SerializeField] private ActiveZone m_zoneZoomMail;
	[SerializeField] private ActiveZone m_zoneBag;
	[SerializeField] private ActiveZone m_zoomSand;
	[SerializeField] private ActiveZone m_portalTram;
	[SerializeField] private ActiveZone m_zoomKey;
	[SerializeField] private ActiveZone m_zoneApplyGun;
	[SerializeField] private ActiveZone m_zoomCabin;
	[SerializeField] private ActiveZone m_zoomBomb;
	[SerializeField] private ActiveZone m_zoomOrothopter;

	[SerializeField] private Sprite m_layerBagDown; // bag, that was going sown
	[SerializeField] private Sprite m_layerKey; // key for comador's cell
	[SerializeField] private Sprite m_layerOrnotopter; // white red ornotopter
	[SerializeField] private Sprite m_layerDoor;

	[SerializeField] private CompositionSequence m_animationBagUp; // animation that space bag is going up
	[SerializeField] private CompositionSequence m_animationGun; // animation that uses barrel, shots
	[SerializeField] private CompositionSequence m_animationOrnotopter; // animation that ornot starts engine
	[SerializeField] private CompositionSequence m_animationBaloon;
	[SerializeField] private CompositionSequence m_animationBelka;

	[SerializeField] private DreamscopeRegion m_regionDreamscope;

	public override void Awake() {
		base.Awake();
		
		CreateZoomLink(m_zoneZoomMail, LVL_Z_MAIL);
		CreateZoomLink(m_zoneBag, LVL_Z_BAG);
		CreateZoomLink(m_zoomSand, LVL_Z_SAND);
		CreateZoomLink(m_zoomBomb, LVL_Z_BOMB);
		CreateZoomLink(m_zoomKey, LVL_Z_HOOK);
		CreateZoomLink(m_zoomCabin, LVL_Z_CABIN);
		CreateFSZoomLink(m_zoomOrothopter, LVL_Z_ORNITHOPTER);

		CreateLevelLink(m_portalTram, LVL_11_TRAM, Cursor.Type.MoveUp, true);

		// Widens the scroll range by 240 on each side.
		this.m_scrollLeftDistance += 240f;
		this.m_scrollRightDistance += 240f;

		scrolled = true;

		// Remove comps
		m_animationBagUp.StopAndHide();
		m_zoomKey.Hide();
		m_zoomSand.Hide();
		m_animationGun.Stop();
		m_zoomCabin.Hide();
		m_animationOrnotopter.StopAndHide();
		m_animationBaloon.Stop();
		m_zoomOrothopter.Hide();
	}

	public override void Start()	// Script Start
	{
		base.Start();
		AudioSystem.PlayInternoise("12/internoise");
		AudioSystem.PlayMusic("turma");
		
		// Also called from OnZoomClose, so each branch must tolerate running many times. One-shot
		// effects set their flag at once to avoid replaying.
		ValidateLayers();

		Profiles.current.journal.AddPage("Chapter_02/Story_02_22");
		Profiles.current.journal.AddPage("Chapter_02/Story_02_23");

		// Tool - Gun
		AddApplyToolTask(T_GUN, m_zoneApplyGun, task => {
			m_zoneApplyGun.Hide();
			if (!task.complete) {
				PlaySound("12/shot", false);
				m_animationGun.Play();			
				m_animationGun.onFinish = sequence => {
					m_zoomCabin.Show();
				};
			} else {
				m_animationGun.Rewind();
				m_animationGun.Rewind(true);
				m_animationGun.Show();
				m_zoomCabin.Show();
			}
		}, TIP_BARREL);
	}

	public override void OnZoomClose(ZoomScene zoom)	// go back from zoom scene
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
	}


	// Validate latyers on scene load
	private void ValidateLayers() {
		
		if (GameState.Has(GS_PENTAMINO_COMPLETED)) {
			m_regionDreamscope.Hide();
		}
		
		// The first-visit flag is set only when the movie finishes. The input blocker stays up
		// until then.
		if (!GameState.Has(GS_FIRST_VISIT)) { // visit first time, show movie 1 
			Profiles.current.journal.GoalsAdd("wiki/viki_14");
			PlaySound("12/comador_flyoff_sfx");
			PlayMovie(M_FIRST_MOVIE, MT_FIRST_MOVIE).onFinish = delegate {
				StopSound("12/comador_flyoff_sfx");				
				m_layerDoor.Show();
				m_layerOrnotopter.Hide();
				m_inputBlocker.Hide();

				GameState.Set(GS_FIRST_VISIT, true);
				
				ShowTip(TIP_AFTER_MOVIE);
				
			};

		} else {
			m_layerOrnotopter.Hide();
			m_inputBlocker.Hide();
			m_layerDoor.Show();			
		}
		
		// The key and sand zooms are reachable only after the bag game. Until then they stay
		// hidden, as set in Awake.
		if (GameState.Has(GS_BAG_COMPLETE)) { // Bag magnet game is completed
			
			m_layerBagDown.Hide();

			if (!GameState.Has(GS_BAG_UP)) { // bag is going up
				
				PlaySound(S_BAG_UP, false);
				// Set before the animation plays, so closing a zoom mid-animation does not start
				// it again. The key zoom then appears only through the next ValidateLayers.
				GameState.Set(GS_BAG_UP, true);
				m_animationBagUp.ShowAndPlay();
				m_animationBagUp.onFinish = finish => {
					m_zoomKey.Show();
				};

			} else { // no need to show animation, bag is up
				
				m_animationBagUp.Rewind(true); // rewind to 1
				m_animationBagUp.Show();		

				if (!GameState.Has(GS_KEY_COMPLETE)) {
					m_zoomKey.Show();
				} else {			
					m_layerKey.Hide();
					m_zoomKey.Hide();
				}					
			}

			
			if (!GameState.Has(GS_SAND_COMPLETE)) { // sand zoom scene is still active
				m_zoomSand.Show();
			}

		}

		if (GameState.Has(GS_BALLOON_DONE)) {			
			m_animationBaloon.Rewind(true);
		}

		if (GameState.Has(GS_ORNOTHOPTER_COMPLETE)) { // Ornot repair was already completed
			
			m_zoomOrothopter.Show();

			// The flag is set at once so the descent animation and tip appear only once. Later
			// calls jump to the final frame.
			if (!GameState.Has(GS_ORNOT_DOWN)) { // Moving down animation wasn't seen, show it
				ShowTip("12_helicopter_down");
				GameState.Set(GS_ORNOT_DOWN, true);
				PlaySound("12/helicopter_down");
				m_animationOrnotopter.ShowAndPlay();

			} else {
				m_animationOrnotopter.Show();
				m_animationOrnotopter.Rewind(true);
			}			
		}

		// Checked after the first-visit branch, which always shows the door, so this flag
		// overrides it.
		if (GameState.Has(GS_ORNOTOPTER_START)) { // door blocker - ornot movie 2 was partially shown, so blocker is hidden
			m_layerDoor.Hide();
		}

		if (GameState.Has("12_return_from_mg_tetris")) {
			// The flag is removed before opening the zoom so the redirect happens once per return.
			GameState.Remove("12_return_from_mg_tetris");
			OpenZoom(LVL_Z_MAIL); // OpenZoom - это специальный метод, который возвращает к зум-сцене, когда закрывается мини-игра(которых несколько).
		}

		if (GameState.Has("12_mg_pentamino_complete")) {
			m_animationBelka.StopAndHide();
		}
	}
}
