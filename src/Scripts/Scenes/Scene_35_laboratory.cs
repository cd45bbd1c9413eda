/*
 * Runs the laboratory room. It links to the hall, to three zooms and to the final minigame. Awake
 * sets every layer and animation to a base state. Start plays audio, adds journal goals, shows the
 * trapped-uncle intro once, and sets up the axe task. ValidateLayers runs on Start and each time a
 * zoom closes. It reads GameState flags and tool use, some written by the fire shield zoom, to
 * show or hide layers. After the final minigame it plays the win animations once and then loads
 * the outro level.
 */
using UnityEngine;

/// ЛАБОРАТОРИЯ
public class Scene_35_laboratory: QuestScene
{

	const string GS_HELMET_APPLAYED = "35_helmet_applayed";
	const string GS_WIN_ANIM_SHOWED = "35_win_anim_showed";
	const string GS_ALARM_RUN = "35_alarm_run";
	const string GS_AXE_PICKED = "35_axe_picked";
	
	const string GS_START_MOVIE_PLAYED = "35_start_movie_played";
	
	const string LVL_33_HALL = "33_hall";
	const string LVL_Z_BALCONY = "35_zoom_balcony";
	const string LVL_Z_FIRE_SHIELD = "35_zoom_fire_shield";
	const string LVL_Z_HEADS = "35_zoom_heads";
	const string LVL_MG_FINAL = "35_mg_grand_finale";
	
	const string T_AXE = "35_axe";
	const string T_HELMET = "35_helmet";
	
	const string T_CRYSTAL = "34_crystal";
	
	const string M_UNCLE = "35_davinchino_lock";
	const float MT_UNCLE = 28.0f;
	const string MV_UNCLE = "35/35_davinchino_lock_voice";
	const string MS_LOCK_SFX = "35/davinchino_lock_sfx";
	
	const string M_UNCLE_FREE = "35_davinchino_load_tool";
	const float MT_UNCLE_FREE = 16.0f;
	const string MV_UNCLE_FREE = "35/35_davinchino_load_tool_voice";
	const string MS_UNCLE_FREE_SFX = "35/davinchino_load_tool_sfx";
	
	const string M_OUTRO = "outro";
	const float MT_OUTRO = 104.0f;
	const string MS_OUTRO = "35/outro";
	
	const string TIP_UNCLE_CATCH = "35_click_on_uncle_catch";
	const string TIP_BATTERY = "35_click_on_energy_bag";
	
	const string S_INTERNOISE = "35/idle";
	const string S_ALARM_IDLE = "35/alarm_idle";
	const string S_BULB_OPENING = "35/bulb_opening";
	const string S_LAMP_BREAKING = "35/lamp_breaking";
	const string S_PANEL_OPENING = "35/panel_opening";
	const string S_WATER_OUT = "35/water_out";
	
	const string D_UNCLE = "35_davinchino_wires";
	const float DT_UNCLE = 8.0f;
	const string DV_UNCLE = "35/35_davinchino_wires_voice";
	
	const float TIME_FADE = 1.0f;
	const string SUBTITLES_SUFFIX = ".srt";
	
	[SerializeField] ActiveZone m_portalBack;
	[SerializeField] ActiveZone m_zoneApplyAxe;
	[SerializeField] ActiveZone m_zoneZoomFireShield;
	[SerializeField] ActiveZone m_zoneHeads;
	[SerializeField] ActiveZone m_zoneMgFinal;
	[SerializeField] ActiveZone m_zoneZoomBalcony;
	[SerializeField] ActiveZone m_zoneUncleDialog;
	[SerializeField] ActiveZone m_zoneFireAlarm;
	
	[SerializeField] DreamscopeRegion m_dreamscopeUncleCatched;
	[SerializeField] DreamscopeRegion m_dreamscopeUncleFree;
	
	[SerializeField] Sprite m_layerRightDoor;
	[SerializeField] GameContainer m_layerAxe;
	[SerializeField] Sprite m_layerHelmet;
	[SerializeField] Sprite m_layerHelmetInZoom;
	
	[SerializeField] Sprite m_layerWiresBack;
	[SerializeField] Sprite m_layerWiresShadow;
	[SerializeField] Sprite m_layerWiresTop;
	
	[SerializeField] Sprite m_layerDoors;
	
	[SerializeField] CompositionSequence m_animationLampBreaking;
	[SerializeField] CompositionSequence m_animationPanelOpening;
	[SerializeField] CompositionSequence m_animationAlarm;
	[SerializeField] CompositionSequence m_animationCrystalIdle;
	[SerializeField] CompositionSequence m_animationBulbOpening;
	[SerializeField] CompositionSequence m_animationWaterOut;
	[SerializeField] CompositionSequence m_animDavinchinoIdle;
	[SerializeField] CompositionSequence m_animDavinchinoFinalIdle;
	
	[SerializeField] ColorPlane m_planeFade;
	
	public override void Awake()
	{
		base.Awake();
		
		CreateLevelLink(m_portalBack, LVL_33_HALL, Cursor.Type.MoveDown, true);
		CreateZoomLink(m_zoneHeads, LVL_Z_HEADS);
		CreateZoomLink(m_zoneZoomBalcony, LVL_Z_BALCONY);
		CreateZoomLink(m_zoneZoomFireShield, LVL_Z_FIRE_SHIELD);
		
		CreateMGLink(m_zoneMgFinal, LVL_MG_FINAL, Cursor.Type.Zoom);
		
		scrolled = true;
		
		m_zoneMgFinal.Hide();
		m_layerHelmet.Hide();
		
		m_animationLampBreaking.Stop();
		m_animationPanelOpening.Stop();
		m_animationAlarm.StopAndHide();
		m_animDavinchinoIdle.StopAndHide();
		
		m_layerWiresBack.Hide();
		m_layerWiresShadow.Hide();
		m_layerWiresTop.Hide();
		
		m_animationWaterOut.StopAndHide();
		m_animationBulbOpening.StopAndHide();
		// The final idle starts visible. Start hides it once the trapped state is shown: at once
		// on later visits, or after the intro movie on the first.
		m_animDavinchinoFinalIdle.ShowAndPlay();
		
		m_dreamscopeUncleCatched.Hide();
		m_dreamscopeUncleFree.Hide();
	}

	public override void Start()
	{
		base.Start();
		
		AudioSystem.PlayInternoise(S_INTERNOISE);
		AudioSystem.PlayMusic("robocop_1");
		
		Profiles.current.journal.GoalsAdd("wiki/viki_21");
		Profiles.current.journal.GoalsAdd("wiki/viki_22");
		
		ShowTipOnClick(m_zoneFireAlarm, "35_fire_alarm");
		
		// The flag is set only inside the click handler, so the intro stays pending until the
		// player clicks the blocker.
		if (!GameState.Has(GS_START_MOVIE_PLAYED))
		{
			m_inputBlocker.Show();
			m_inputBlocker.onMouseClick += (MouseResponder responder) => {
				Profiles.current.journal.AddPage("Chapter_04/Story_04_14");
				GameState.Set(GS_START_MOVIE_PLAYED, true);
				m_inputBlocker.Hide();
				PlaySound(MS_LOCK_SFX, false);
				PlayVoice(MV_UNCLE);
				// The subtitle file is the movie name plus the suffix, for example
				// "35_davinchino_lock.srt".
				Movie movie = PlayMovie(M_UNCLE, MT_UNCLE, M_UNCLE+SUBTITLES_SUFFIX);
				movie.onFinish += () => 
				{
					ShowTip("35_uncle_in_trap");
					
					m_animDavinchinoIdle.ShowAndPlay();
					
					m_dreamscopeUncleCatched.Show();
					
					m_layerWiresBack.Show();
					m_layerWiresShadow.Show();
					m_layerWiresTop.Show();
					
					// The voice and lock sound started with the movie are stopped when it
					// finishes.
					StopVoice(MV_UNCLE);
					StopSound(MS_LOCK_SFX);
					m_animDavinchinoFinalIdle.StopAndHide();
				};
			};
		}
		else
		{
			// Same trapped state as the movie's finish handler, applied directly without the
			// intro.
			m_animDavinchinoIdle.ShowAndPlay();
					
			m_dreamscopeUncleCatched.Show();
			
			m_layerWiresBack.Show();
			m_layerWiresShadow.Show();
			m_layerWiresTop.Show();
			m_animDavinchinoFinalIdle.StopAndHide();
		}
		
		// The zone is hidden first so the axe cannot be applied again. When task.complete is false
		// the full lamp, movie and fade chain runs. Otherwise the freed state is set directly with
		// no movie.
		AddApplyToolTask(T_AXE, m_zoneApplyAxe, (Task task) =>
		{
			m_zoneApplyAxe.Hide();
			
			if (!task.complete)
			{
				PlaySound(S_LAMP_BREAKING, false);
				m_animationLampBreaking.Play();
				// Each stage is chained on the previous one's onFinish: the lamp animation, then
				// the free-uncle movie, then the fade and the swap to the freed layers.
				m_animationLampBreaking.onFinish += (CompositionSequence sequence) =>
				{
					// The dialog zone is hidden before the movie. ValidateLayers also hides it
					// whenever the axe has been used.
					m_zoneUncleDialog.Hide();
					PlaySound(MS_UNCLE_FREE_SFX, false);
					PlayVoice(MV_UNCLE_FREE);
					Movie movie = PlayMovie(M_UNCLE_FREE, MT_UNCLE_FREE, M_UNCLE_FREE+SUBTITLES_SUFFIX);
					movie.onFinish += () => 
					{
						m_animationPanelOpening.Rewind();
						m_animationPanelOpening.Rewind(true);
						
						m_planeFade.Show();
						m_animDavinchinoIdle.StopAndHide();
						m_dreamscopeUncleCatched.Hide();
						
						m_animDavinchinoFinalIdle.ShowAndPlay();
						m_dreamscopeUncleFree.Show();
						
						// The swap from trapped to freed happens while the fade plane is shown. A
						// new OpacityChanger runs for TIME_FADE (1.0) and hides the plane when it
						// ends.
						m_planeFade.gameObject.AddComponent<OpacityChanger>().Change(TIME_FADE, 0.0f, 0, 1.0f, ChangeType.StartToEnd).onFinish += () => 
						{
							m_planeFade.Hide();
						};
			
						m_layerWiresBack.Hide();
						m_layerWiresShadow.Hide();
						m_layerWiresTop.Hide();
						
						// The final minigame link becomes clickable only once the uncle is free.
						// Awake and ValidateLayers hide it otherwise.
						m_zoneMgFinal.Show();
						
						StopVoice(MV_UNCLE_FREE);
						StopSound(MS_UNCLE_FREE_SFX);
					};
					
					// This runs right after the movie starts, not when it finishes.
					PlaySound(S_PANEL_OPENING, false);
				};
			}
			else
			{
				m_animationLampBreaking.Rewind(true);
				m_animationPanelOpening.Rewind(true);
				m_animationPanelOpening.Play();
				
				m_zoneMgFinal.Show();
				
				m_layerWiresBack.Hide();
				m_layerWiresShadow.Hide();
				m_layerWiresTop.Hide();
				
				m_animDavinchinoIdle.StopAndHide();
				m_dreamscopeUncleCatched.Hide();
				
				m_animDavinchinoFinalIdle.ShowAndPlay();
				m_dreamscopeUncleFree.Show();
			}
		}, TIP_BATTERY, false);
		
		m_zoneUncleDialog.onMouseClick += (MouseResponder responder) =>
		{
			// The same key serves as both movie name and subtitle base. No finish callback is
			// needed.
			CreateMasterDialog(D_UNCLE, D_UNCLE, DV_UNCLE, DT_UNCLE, null);
		};
		
		ValidateLayers();
	}

	/// <summary>
	/// Plays a voice line with a subtitled movie. When the movie finishes, onFinish runs if it is
	/// not null, and then the voice is stopped.
	/// </summary>
	void CreateMasterDialog(string movieName, string dialogName, string voice, float duration, System.Action onFinish)
	{
		PlayVoice(voice);
		Movie movie = PlayMovie(movieName, duration, dialogName + SUBTITLES_SUFFIX);
		movie.onFinish += () =>
		{
			if (onFinish != null)
				onFinish();
			StopVoice(voice);
        };
	}
	
	/// <summary>
	/// Re-runs ValidateLayers so that flags set inside a zoom show up here as soon as it closes.
	/// </summary>
	public override void OnZoomClose (ZoomScene zoom)
	{
		base.OnZoomClose (zoom);
		
		ValidateLayers();
	}

	/// <summary>
	/// Checks run in a fixed order, and the alarm block is placed after the helmet block on
	/// purpose. If both 35_helmet_applayed and 35_alarm_run are set, the helmet is first shown and
	/// then hidden again.
	/// </summary>
	void ValidateLayers()
	{
		// The first-visit tip is shown only when SetIfNot returns true.
		if (GameState.SetIfNot("35_first_visit",true))
		{
			ShowTip("35_first_visit");
		}
		
		if (Tools.AlreadyBeenUsed(T_AXE))
		{
			m_zoneUncleDialog.Hide();
		}
		
		// The helmet drawn in the heads zoom area is hidden once the helmet is in the inventory.
		if (Tools.Have(T_HELMET))
			m_layerHelmetInZoom.Hide();
		
		if (GameState.Has(GS_HELMET_APPLAYED))
		{	
			m_layerHelmet.Show();
		}
		
		if (Tools.AlreadyBeenUsed(T_CRYSTAL))
		{
			m_layerDoors.Hide();
		}
		
		if (GameState.Has(GS_ALARM_RUN))
		{
			m_layerHelmet.Hide();
			// The alarm loop and animation restart on every validation while the flag is set.
			PlaySound(S_ALARM_IDLE, true);
			m_animationAlarm.ShowAndPlay();
			m_layerRightDoor.Hide();
			
			// The axe layer is checked only inside the alarm branch. The fire shield zoom sets
			// 35_axe_picked only after 35_alarm_run.
			if (GameState.Has(GS_AXE_PICKED))
			{
				m_layerAxe.Hide();
			}
		}
		
		// Once the final minigame is complete, the crystal idle and minigame link are removed on
		// every pass.
		if (GameState.Has("35_mg_grand_finale_complete"))
		{
			m_animationCrystalIdle.StopAndHide();
			m_zoneMgFinal.Hide();
			// On the pass where SetIfNot returns true, the game is marked complete and the
			// water-out animation plays. That leads to the bulb opening and then loads level
			// "77_outro". Other passes only show the bulb via Rewind(true).
			if (GameState.SetIfNot(GS_WIN_ANIM_SHOWED, true))
			{
				GameState.Set("STANDART_GAME_HAS_COMPLETE", true);
				
				PlaySound(S_WATER_OUT, false);
				m_animationWaterOut.ShowAndPlay();
				m_animationWaterOut.onFinish += (CompositionSequence sequence) => 
				{
					PlaySound(S_BULB_OPENING, false);
					m_animationWaterOut.StopAndHide();
					m_animationBulbOpening.ShowAndPlay();
					
					m_animationBulbOpening.onFinish += (CompositionSequence compositionSequence) =>
					{
						App.LoadLevel("77_outro");
					};
				};
			}
			else
			{
				m_animationBulbOpening.Show();
				m_animationBulbOpening.Rewind(true);
			}
		}
	}
}
