/*
 * Runs the extras screen: a music player, a video list gated by unlock flags, and art tabs that
 * can save concept art, set the desktop wallpaper or install a screensaver. Awake hides the
 * optional controls, caches the start positions of the sliders and track markers, and wires one
 * play button per playlist row. Start wires the remaining buttons, volume dragging and a
 * half-second progress timer, and then opens the Art tab. ChangeState hides every panel before
 * showing the chosen one. The player handlers share m_index, m_isPlaying and m_currentMusic, and
 * SetMark must update the mark before PlayMusic reads m_index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

public class BonusGameplayScreen : Screen
{    
	/// <summary>
	/// Art, Music and Video are the top tabs. ConceptArt, Wallpapers and Screensavers are sub-tabs
	/// of Art, and selecting Art switches straight to ConceptArt.
	/// </summary>
	private enum ExtrasMenuState
	{
		Art,
		Music,
		Video,
		ConceptArt,
		Wallpapers,
		Screensavers,
	}
	
	/// <summary>
	/// Half the horizontal travel of the volume slider either side of its start position, so the
	/// full range is 90 units, the divisor used for volume.
	/// </summary>
	private const float VOLUME_MAX_DIF = 45f;
	/// <summary>
	/// Vertical distance between playlist rows. The active and pause markers move down by this much
	/// per track index.
	/// </summary>
	private const float ACTIVE_TRACK_STEP = 65f;

	[SerializeField]
	private Button m_btnArt;
	[SerializeField]
	private Button m_btnMusic;
	[SerializeField]
	private Button m_btnVideo;
	[SerializeField]
	private Button m_btnPlayGame;
	[SerializeField]
	private Button m_btnMainMenu;

	[SerializeField]
	private Button m_btnConceptArt;
	[SerializeField]
	private Button m_btnWallpaters;
	[SerializeField]
	private Button m_btnScreensavers;

	[SerializeField]
	private Button m_btnSaveArt;
	[SerializeField]
	private Button m_btnSetWallpaper;
	[SerializeField]
	private Button m_btnSetScreensaver;

	[SerializeField]
	private ImageViewer m_imageConceptViewer;
	[SerializeField]
	private ImageViewer m_imageWallpaperstViewer;
	[SerializeField]
	private ImageViewer m_imageScreensaversViewer;

	[SerializeField]
	private Sprite m_layerFrame;

	[SerializeField]
	private GameContainer m_artButtons;

	[SerializeField]
	private GameContainer m_playlist;
	[SerializeField]
	private GameContainer m_player; 

	[SerializeField]
	private CompositionSequence m_animationCamera;
	[SerializeField]
	private CompositionSequence m_animationRecordIdle;
	[SerializeField]
	private CompositionSequence m_animationRecordStart;

	[SerializeField]
	private LocalizedText m_title;

	[SerializeField]
	private Sprite m_btnPrev;
	[SerializeField]
	private Sprite m_btnNext;
	[SerializeField]
	private Sprite m_btnPlay;
	[SerializeField]
	private Sprite m_btnStop;

	[SerializeField]
	private Sprite m_musicSlider;
	[SerializeField]
	private Sprite m_volumeSlider;	

	[SerializeField]
	private List<Sprite> m_layerTracks = new List<Sprite>();

	[SerializeField]
	private Sprite m_layerTrackActive;
	[SerializeField]
	private Sprite m_layerTrackPause;

	[SerializeField]
	private GameContainer m_movieButtonsContainer;
	[SerializeField]
	private GameContainer m_movieLocksContainer;

	/// <summary>
	/// Read in Awake before Start uses them. The volume slider's start x stands for volume 0.5, and
	/// the music slider's start x stands for playback time zero.
	/// </summary>
	private Vector3 m_musicSliderStartPos;
	private Vector3 m_volumeSliderStartPos;
	
	/// <summary>
	/// Filled in Awake in the same order as m_layerTracks, so a button's position in this list is
	/// its track index.
	/// </summary>
	private List<Sprite> m_btnPlayTracks = new List<Sprite>();
	/// <summary>
	/// Clip names passed to AudioSystem.PlayMusic, indexed by the same track index as
	/// m_layerTracks.
	/// </summary>
	[SerializeField]
	private List<string> m_nameTracks = new List<string>();
	
	/// <summary>
	/// Parallel to m_movieLocks, m_movieName, m_movieTime, m_movieSound and m_movieVoice. Entry i-1
	/// of each belongs to unlock flag "movie_unlock_i", so those lists need at least as many
	/// entries as this one.
	/// </summary>
	[SerializeField]
	private List<Button> m_movieButtons = new List<Button>();
	[SerializeField]
	private List<string> m_movieName = new List<string>();
	
	[SerializeField]
	private List<float> m_movieTime = new List<float>();	
	[SerializeField]
	private List<string> m_movieSound = new List<string>();
	[SerializeField]
	private List<string> m_movieVoice = new List<string>();	

	[SerializeField]
	private List<Sprite> m_movieLocks = new List<Sprite>();
	
	/// <summary>
	/// Fetched lazily from the AudioSystem and cleared by StopMusic. The progress timer moves the
	/// slider only while this is set.
	/// </summary>
	private AudioItem m_currentMusic = null;
	
	/// <summary>
	/// Index of the marked playlist row. Only SetMark changes it, and it is assigned last so
	/// SetMark can still reach the previous row.
	/// </summary>
	private int m_index = 0;
	private bool m_isPlaying = false;
	
	private Vector2 m_trackActivePos;
	private Vector2 m_trackPausePos;
	
	/// <summary>
	/// Win32 call, reached only through SetWallpaper, which returns early on platforms other than
	/// Windows.
	/// </summary>
	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	static extern int SystemParametersInfo(uint uiAction, uint uiParam, string pvParam, uint fWinIni);
	
	/// <summary>
	/// Standard Win32 values: set the desktop wallpaper, and write the change to the user profile
	/// so it persists.
	/// </summary>
	static uint SPI_SETDESKWALLPAPER = 20;
	static uint SPIF_UPDATEINIFILE = 1;
	
	public override void Awake()
		{
				base.Awake();
								
				IngamePanel.Hide();
		  		AudioSystem.StopMusic();
		
				m_btnSaveArt.Hide();
				m_btnSetWallpaper.Hide();
				m_btnSetScreensaver.Hide();
				m_title.Hide();
		
				m_animationCamera.Stop();
				m_animationRecordIdle.StopAndHide();
				m_animationRecordStart.Stop();
		
				// m_isPlaying is still false here, so this shows Play and hides Stop.
				SetPlayBtnState();
		
				m_musicSliderStartPos = m_musicSlider.transform.localPosition;
				m_volumeSliderStartPos = m_volumeSlider.transform.localPosition;
		
				m_layerTrackPause.opacity = 0f;
				m_layerTrackPause.ignoreMouse = true;

				m_trackActivePos = m_layerTrackActive.pos;
				m_trackPausePos = m_layerTrackPause.pos;
								
				// For each row, the lambda finds its own index by looking up the clicked responder
				// in m_btnPlayTracks. It sets m_isPlaying before SetMark so that SetMark shows the
				// pause overlay on that row.
				foreach(var track in m_layerTracks)
				{		
						var playTrackBtn = track.GetComponentInChild<Button>("play");
						m_btnPlayTracks.Add(playTrackBtn);				
						var name = track.GetComponentInChild<LocalizedText>("name");
						name.ignoreMouse = true;
				
						playTrackBtn.onMouseClick += (m) => 
								{
									m_isPlaying = true;
									SetMark(m_btnPlayTracks.IndexOf(m as Sprite));
									PlayMusic(m_index);
									SetPlayBtnState();
								};
				}		
		}
	
	public override void Start()
		{
			base.Start();
		
			m_btnArt.onMouseClick += (responder) =>
			{
				ChangeState(ExtrasMenuState.Art);
			};
		
			m_btnMusic.onMouseClick += (responder) =>
			{
				ChangeState(ExtrasMenuState.Music);
			};
		
			m_btnVideo.onMouseClick += (responder) =>
			{
				ChangeState(ExtrasMenuState.Video);
			};
		
			m_btnConceptArt.onMouseClick += (responder) =>
			{
				ChangeState(ExtrasMenuState.ConceptArt);
			};
		
			m_btnWallpaters.onMouseClick += (responder) =>
			{
				ChangeState(ExtrasMenuState.Wallpapers);
			};
		
			m_btnScreensavers.onMouseClick += (responder) =>
			{
				ChangeState(ExtrasMenuState.Screensavers);
			};
			
			m_btnMainMenu.onMouseClick += (responder) =>
				{
					App.LoadLevel("main_menu");
				};
		
			// Maps volume to slider offset: 0 gives start-45, 0.5 gives start, 1 gives start+45.
			// For example, volume 0.75 puts the slider 22.5 to the right of its start.
			m_volumeSlider.x = m_volumeSliderStartPos.x + 90f * (AudioSystem.MusicVolume-0.5f);
			Debug.Log("In Start");
		
			m_btnSaveArt.onMouseClick += OnSaveClick;		
		
			m_btnSetWallpaper.onMouseClick += OnSetWallpaperClick;
		
			m_btnSetScreensaver.onMouseClick += OnSetClick;
		
			m_btnPlayGame.onMouseClick += (responder) =>
				{
					// Until the standard game is complete, only a message is shown. If the
					// collector's game is also complete, the player must confirm a full reset.
					// Otherwise the CE intro starts, clearing lastLevel only on the first entry.
					if(GameState.Has("STANDART_GAME_HAS_COMPLETE"))
					{
						if(GameState.Has("COLLECTORS_GAME_HAS_COMPLETE"))
						{ 
							RequestDialog<bool>.DoShow("yesno_dialog", (dialog) =>
								{
									if(dialog.result == true)
									{
										// Achievement state names and the main index are read
										// before GameState.Reset and written back after it, so
										// achievements survive the reset.
										var oldStateNames = AchievementsScreen.GetStateNames();
										var newIndex = AchievementsScreen.GetMainIndex();
										GameState.Reset();
										AchievementsScreen.ResaveStates(newIndex, oldStateNames);
										GameState.Set("STANDART_GAME_HAS_COMPLETE", true);

										GameState.Set("COLLECTORS_GAME_FIRST_IN", true);
										GameState.Set("SHOW_SE_FINISHED_MESSAGE", true);
										Profiles.current.lastLevel = string.Empty;
										Profiles.current.Save();
										App.StartPlaying("100_intro_ce");				
									}
								}, Localization.GetString("extra_reset_ce", "common"));
						}else
						{
							if(!GameState.Has("COLLECTORS_GAME_FIRST_IN"))
							{
								GameState.Set("COLLECTORS_GAME_FIRST_IN", true);
								Profiles.current.lastLevel = string.Empty;
								Profiles.current.Save();
							}
						
							App.StartPlaying("100_intro_ce");
						}
					}else
					{
						MessageDialog.DoShow("message_dialog", Localization.GetString("extra_se_complete", "common"), null, 7f, 1f);
					}
				};
			//Player
			m_btnPrev.onMouseClick += (a) =>
				{
					// The bounds check keeps the mark inside the playlist. Because PlayMusic plays
					// only while m_isPlaying, Prev and Next just move the mark when the player is
					// stopped.
					if(m_index > 0)
					{
						SetMark(m_index - 1);
						PlayMusic(m_index);
					}
				};
		
			m_btnNext.onMouseClick += (a) =>
				{
					if(m_index < m_layerTracks.Count - 1)
					{
						SetMark(m_index + 1);
						PlayMusic(m_index);
					}
				};
		
			m_btnPlay.onMouseClick += (a) =>
				{
					m_isPlaying = true;
					SetMark(m_index);
					PlayMusic(m_index);
					SetPlayBtnState();
				};
		
			m_btnStop.onMouseClick += (a) =>
				{
					StopMusic();
				};
		
			m_layerTrackActive.onMouseClick += (a) =>
				{
					StopMusic();
				};
		
			// Assigned with '=' rather than '+=', so this replaces any earlier handler.
			m_volumeSlider.onMouseDown = (a) =>
				{					
					App.TrackMouse(mp => 
					{
						Debug.Log("Mouse Down");
						// Clamps the pointer x to start±45, then derives volume as 0.5 +
						// offset/90. A drag to start+60 is clamped to +45, which gives volume 1.0.
						if (mp.x > m_volumeSliderStartPos.x + VOLUME_MAX_DIF)
						{
							mp.x = m_volumeSliderStartPos.x + VOLUME_MAX_DIF;
						}		      
						
						if(mp.x < m_volumeSliderStartPos.x - VOLUME_MAX_DIF)
						{
							mp.x = m_volumeSliderStartPos.x - VOLUME_MAX_DIF;
						}
						
						m_volumeSlider.transform.position = new Vector3(mp.x, m_volumeSlider.transform.position.y, m_volumeSlider.transform.position.z);
						AudioSystem.MusicVolume = 0.5f + (m_volumeSlider.pos.x - m_volumeSliderStartPos.x) / 90f;

					});					
				};
		
			//Update Timer
			m_musicSlider.AddTimer(0.5f, (a) =>
                                       {
							
						// The current clip is fetched only while playing, so after StopMusic
						// clears it, the slider stays at its start position.
						if(m_currentMusic == null && m_isPlaying)
						{
							m_currentMusic = GetCurrentMusic();
						}
					
						if(m_currentMusic != null)
						{					
							// Playback progress from 0 to 1 maps to an offset of 0 to 360. Halfway
							// through a track (time/length 0.5), the slider sits 180 to the right
							// of its start.
							m_musicSlider.x = m_musicSliderStartPos.x + 360 * m_currentMusic.time / m_currentMusic.length;
						
							// Once the slider's local x passes 178, the marked track is started
							// again through AudioSystem.PlayMusic.
							if(m_musicSlider.transform.localPosition.x > 178f)
							{
								AudioSystem.PlayMusic(m_nameTracks[m_index]);
							}
						}
					}, true);
		
		
			// The initial tab. Through the Art case, this opens the concept art viewer.
			ChangeState(ExtrasMenuState.Art);	
		}

	
	private void ChangeState(ExtrasMenuState state)
	{
			
			// Every panel, viewer and art action button is hidden first, so each case needs to
			// show only what its tab uses.
			m_player.Hide();
			m_playlist.Hide();
			m_imageConceptViewer.Hide();
			m_imageWallpaperstViewer.Hide();
			m_imageScreensaversViewer.Hide();
			m_artButtons.Hide();
			
			m_movieButtonsContainer.Hide();
			m_movieLocksContainer.Hide();
			
			m_btnSaveArt.Hide();
			m_btnSetWallpaper.Hide();
			m_btnSetScreensaver.Hide();
			
			switch(state)
			{
			case ExtrasMenuState.Art: 
			
				m_layerFrame.ShowAndFadeIn();
				m_animationCamera.Play();
			
				m_animationRecordIdle.StopAndHide();
				m_animationRecordStart.Stop();
				
				m_animationRecordStart.Rewind(false);				
				m_animationRecordStart.Show();
				
				// Recursive call. It hides everything again and then shows the concept art
				// sub-tab, so Art never shows a viewer of its own.
				ChangeState(ExtrasMenuState.ConceptArt);		
		
				break;			
			case ExtrasMenuState.Music:
			
				m_title.Show();
				m_title.Text = Localization.GetString("extras_title_music");
				m_title.Autoalign();
			
				m_player.Show();
				m_playlist.Show();
				m_layerTrackPause.ignoreMouse = true;
			
				m_layerFrame.Hide();
				m_animationCamera.Stop();
							
				m_animationRecordStart.ShowAndPlay();
				// Adds a handler each time the Music tab is chosen. When the start animation
				// finishes, the idle record loop replaces it.
				m_animationRecordStart.onFinish += ( sequence ) => 
				{
						m_animationRecordStart.StopAndHide();
						m_animationRecordIdle.ShowAndPlay();
				};		
	
				break;
			case ExtrasMenuState.Video:
			
				m_title.Show();
				m_title.Text = Localization.GetString("extras_title_video");
				m_title.Autoalign();
					
				m_layerFrame.Hide();
				m_animationCamera.Play();
			
				m_animationRecordIdle.StopAndHide();
				m_animationRecordStart.Stop();
			
				m_animationRecordStart.Rewind(false);				
				m_animationRecordStart.Show();			
			
				// Builds the movie buttons from the current unlock flags each time the Video tab
				// opens.
				ValidateMovieButtonsState();
			
				break;
			case ExtrasMenuState.ConceptArt:
			
				ShowArtTab("extras_title_concept_art");
			
				m_imageConceptViewer.Show();			
				m_imageWallpaperstViewer.Hide();
				m_imageScreensaversViewer.Hide();
			
				// The button of the current sub-tab is disabled and the other two are enabled,
				// here and in the two cases below.
				m_btnConceptArt.enabled = false;
				m_btnWallpaters.enabled = true;
				m_btnScreensavers.enabled = true;
					
				// Saving concept art is offered only on Windows and macOS, in both the player and
				// the editor.
				if(Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.WindowsEditor ||
						Application.platform == RuntimePlatform.OSXPlayer ||
							Application.platform == RuntimePlatform.OSXEditor)
				{
					m_btnSaveArt.Show();
				}else
				{
					m_btnSaveArt.Hide();
				}
		
				break;
			case ExtrasMenuState.Wallpapers:
			
				ShowArtTab("extras_title_wallpapers");
			
				m_imageWallpaperstViewer.Show();
				m_imageScreensaversViewer.Hide();
				m_imageConceptViewer.Hide();
				
				m_btnConceptArt.enabled = true;
				m_btnWallpaters.enabled = false;
				m_btnScreensavers.enabled = true;
			
				// The button also appears on macOS, but SetWallpaper returns false there, so the
				// click ends in the WALLPAPER_NOT_SET message.
				if(Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.WindowsEditor ||
						Application.platform == RuntimePlatform.OSXPlayer ||
							Application.platform == RuntimePlatform.OSXEditor)
				{
					m_btnSetWallpaper.Show();
				}else
				{
					m_btnSetWallpaper.Hide();
				}
			
				break;
			case ExtrasMenuState.Screensavers:
			
				ShowArtTab("extras_title_screensavers");
			
				m_imageScreensaversViewer.Show();
				// Shown on every platform, but on macOS and Linux players ShowArtTab hides the
				// Screensavers tab button that leads here.
				m_btnSetScreensaver.Show();
			
				m_imageWallpaperstViewer.Hide();
				m_imageConceptViewer.Hide();
				
				m_btnConceptArt.enabled = true;
				m_btnWallpaters.enabled = true;
				m_btnScreensavers.enabled = false;

				break;
			}
	}
	
	private void ValidateMovieButtonsState()
	{			
			m_movieButtonsContainer.Show();
		
			// Loop i runs from 1 to Count so that it matches the unlock keys "movie_unlock_1" and
			// up, while the lists are read at i-1.
			for(var i=1; i<m_movieButtons.Count+1; i++)
			{
				if(GameState.Has("movie_unlock_"+i))
				{
					m_movieLocks[i-1].Hide();
					// A for-loop variable is a single variable shared by all iterations in C#, so
					// each closure needs this per-iteration copy. Without it, every button would
					// read the final value of i.
					var count = i;
					// Assigned with '=' so that reopening the Video tab replaces the click handler
					// instead of stacking it.
					m_movieButtons[i-1].onMouseClick = (responder) =>
						{
							if(!string.IsNullOrEmpty(m_movieVoice[count - 1]))
							{
								PlayVoice(m_movieVoice[count - 1]);
							}	
						
							if(!string.IsNullOrEmpty(m_movieSound[count - 1]))
							{
								PlaySound(m_movieSound[count - 1]);
							}

							// The subtitle file name is the movie name with ".srt" appended.
							var movie = PlayMovie(m_movieName[count-1], m_movieTime[count-1], m_movieName[count-1]+".srt");
							// When the movie finishes, any voice and sound started for it are
							// stopped, and the in-game and inventory panels are hidden again.
							movie.onFinish +=  () => 
							{
								if(!string.IsNullOrEmpty(m_movieVoice[count - 1]))
								{					
									StopVoice(m_movieVoice[count - 1]);
								}
								
								if(!string.IsNullOrEmpty(m_movieSound[count - 1]))
								{
									StopSound(m_movieSound[count - 1]);
								}

								IngamePanel.Hide();
								GenericPanel<InventoryPanel>.Hide();
							};
						};
				}else
				{
					m_movieLocks[i-1].Show();
					// Locked entries show their lock sprite and stop taking mouse input.
					m_movieButtons[i-1].ignoreMouse = true;
				}
			}
	}
	
	private void ShowArtTab(string nam)
	{
			m_title.Show();
			m_title.Text = Localization.GetString(nam);
			m_title.Autoalign();
			m_artButtons.Show();
			
			// The Screensavers tab button is hidden on macOS and Linux players.
			if(Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.OSXEditor ||
						Application.platform == RuntimePlatform.LinuxPlayer)
			{
				m_btnScreensavers.Hide();
			}
	}
	
	private void StopMusic()
	{
			m_isPlaying = false;
			AudioSystem.StopMusic();
			// Resets the progress slider and clears the cached clip, so the timer leaves the
			// slider alone until playback starts again.
			m_musicSlider.transform.localPosition = m_musicSliderStartPos;
			m_currentMusic = null;
			SetPlayBtnState();
		
			m_layerTrackPause.ignoreMouse = true;
			m_layerTrackPause.opacity = 0f;
			// Shows the play icon again on the marked row, which SetMark had hidden while playing.
			m_btnPlayTracks[m_index].opacity = 1f;
	}
	
	private void SetMark(int index)
	{
		// Row offset equals index × 65. For index 2, the marker sits 130 below its cached
		// position.
		m_layerTrackActive.transform.SetLocalY(m_trackActivePos.y - (index) * ACTIVE_TRACK_STEP);
		m_layerTrackActive.ignoreMouse = false;
		
		if(m_isPlaying)
		{
			// m_index still holds the previous row here. Its play icon is restored before the new
			// row's icon is hidden, so only one row ever lacks its icon.
			m_btnPlayTracks[m_index].opacity = 1f;
			m_btnPlayTracks[index].opacity = 0f;
			
			m_layerTrackPause.ignoreMouse = false;
			m_layerTrackPause.opacity = 1f;
			// The pause overlay sits over the playing row, and clicking it stops playback.
			m_layerTrackPause.onMouseClick += (responder) =>
				{
					StopMusic();
					m_layerTrackPause.ignoreMouse = true;
				};
		}
		
		// The pause overlay follows the mark even when stopped, though it then stays invisible and
		// ignores the mouse.
		m_layerTrackPause.transform.SetLocalY(m_trackPausePos.y - (index) * ACTIVE_TRACK_STEP);
		
		m_index = index;
	}

	
	private void PlayMusic(int index)
	{
		// A muted player is reset to half volume, and the slider is moved back to its start
		// position (offset 0) to match.
		if(AudioSystem.MusicVolume == 0f)
		{
			AudioSystem.MusicVolume = 0.5f;
			m_volumeSlider.x = m_volumeSliderStartPos.x + 90f * (AudioSystem.MusicVolume-0.5f);
		}
		
		// Plays only when the caller has already set m_isPlaying, so the same call serves both
		// starting playback and a mark-only change.
		if(m_isPlaying)
		{
			AudioSystem.PlayMusic(m_nameTracks[index]);
			m_currentMusic = GetCurrentMusic();
		}
	}
	
	private AudioItem GetCurrentMusic()
	{
		return App.instance.GetComponent<AudioSystem>().currentMusic;
	}
	
	private void SetPlayBtnState()
	{
		m_btnPlay.visible = !m_isPlaying;
		m_btnStop.visible = m_isPlaying;
	}
	private void OnSaveClick(MouseResponder m)
	{
		try{
				// Copies the source JPEG from extra_data/concept_art, named after the shown
				// texture, into the user's Pictures folder, overwriting any file of the same name.
				// Any exception is logged, and no dialog is shown.
				var txr = m_imageConceptViewer.CurrentImage.texture as Texture2D;
			
				var currentPath = string.Empty;
			
				currentPath += Application.dataPath + "/extra_data/concept_art/";
			
				var path = currentPath + txr.name + ".jpg";
				var folderDir = System.IO.Path.DirectorySeparatorChar.ToString();
				var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
				var newPath = folder + folderDir + txr.name +".jpg";
				System.IO.File.Copy(path, newPath, true);
				// Wraps the path for the dialog with lines of at most about 35 characters.
				newPath = CropPath(newPath, 35);
				MessageDialog.DoShow("message_dialog", Localization.GetString("SAVED_TO", "common") + "\n" + newPath, null, 8f, 1f);
		}
		catch (Exception e)
		{
				LOG.Log(e.ToString());
		}
	}

	/// <summary>
	/// Breaks the path after the last separator that falls before cropStep, then recurses on the
	/// rest. For "C:\Users\player\Pictures\concept_01.jpg" (39 chars), the separators are at 2, 8,
	/// 15 and 24, so it splits after index 24. The 14-character remainder is returned unchanged.
	/// </summary>
	private string CropPath(string path, int cropStep)
	{
			var divisor = "/";
		
			divisor = System.IO.Path.DirectorySeparatorChar.ToString();
		
			if(path.Length > cropStep)
			{
					var pos = path.IndexOf(divisor);
					// With no separator, the path cannot be split and is returned whole. This also
					// stops the recursion.
					if(pos == -1) return path;
			
					// If the first separator already lies at or past cropStep, the loop does not
					// run and the split happens at that separator.
					while(pos < cropStep)
					{
							var newPos = path.IndexOf(divisor, pos + 1);
							if(newPos == -1) break;
							if(newPos < cropStep)
							{
									pos = newPos;
							}else
							{
								break;
							}
					}
					path = path.Substring(0, pos + 1) + "\n" + CropPath(path.Substring(pos + 1), cropStep);
			}
			return path;
	}

	private void OnSetClick(MouseResponder m)
	{
			var scrName = m_imageScreensaversViewer.CurrentImage.texture.name;
			var currentPath = string.Empty;
			
			currentPath += Application.dataPath + "/extra_data/screensaver/";
			
			// Always installs the same .scr file from extra_data/screensaver. The chosen image is
			// recorded separately in app.config.
			SetScreenSaver(currentPath + "Namariel_Legends.scr");
		
			var data = new StringTable();
			// Stores the shown texture's name with ".ogv" under current_scr in app.config in the
			// profile save folder, written as ASCII.
			data.SetString("current_scr", scrName + ".ogv");
			data.Save(System.IO.Path.Combine(Profiles.GetSavePath(), "app.config"), true, Encoding.ASCII);	
		
			MessageDialog.DoShow("message_dialog", Localization.GetString("SCREENSAVER_SET", "common"), null);
	}

	private void SetScreenSaver(string filename)
	{		
			// Sets the Windows per-user screensaver executable and turns the screensaver on.
			Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "SCRNSAVE.EXE", filename);
			Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "ScreenSaveActive", "1");
	}

	private void OnSetWallpaperClick(MouseResponder m)
	{
			var txr = m_imageWallpaperstViewer.CurrentImage.texture as Texture2D;
			
			var currentPath = string.Empty;
			
			currentPath += Application.dataPath + "/extra_data/wallpapers/";
			// The wallpaper file is the BMP in extra_data/wallpapers named after the texture shown
			// in the wallpaper viewer.
			var result = SetWallpaper(currentPath + txr.name + ".bmp");
			
			if(result)
			{
					Debug.Log(Application.dataPath + "/extra_data/wallpapers/" + txr.name + ".bmp");
					MessageDialog.DoShow("message_dialog", Localization.GetString("WALLPAPER_SET", "common"), null);
			}else
			{
					MessageDialog.DoShow("message_dialog", Localization.GetString("WALLPAPER_NOT_SET", "common"), null);
			}
	}

	private bool SetWallpaper(string filename)
	{			
			// Returns false on anything but Windows, and the caller then shows the not-set
			// message.
			if(Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
				return false;

			// On Windows, WallpaperStyle "2" with TileWallpaper "0" stretches the image across the
			// desktop. These values are written before the wallpaper is applied so the call picks
			// them up.
			Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "WallpaperStyle", "2",Microsoft.Win32.RegistryValueKind.String);
			Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Control Panel\Desktop", "TileWallpaper", "0", Microsoft.Win32.RegistryValueKind.String);
						
			SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, filename, SPIF_UPDATEINIFILE);		
			
			return true;
	}
}
