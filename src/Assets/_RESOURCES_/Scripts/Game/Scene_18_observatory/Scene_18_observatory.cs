/*
 * Main observatory quest scene. Awake wires the zoom and level links and hides everything that
 * later progress reveals. Start registers the quest tasks in this order: intro trigger, bellows,
 * fried fish given to the character, lens. It also starts looping ambient mouse and bird
 * animations. ValidateLayers syncs props with GameState and Tools at the end of Start and after
 * every zoom closes, so flags set inside zooms become visible here.
 */
using UnityEngine;
using System;

public class Scene_18_observatory : QuestScene
{
	
	private const string GS_SHOVEL_TAKED = "18_showvel_taked";
	private const string GS_RECIPTE_TAKED = "18_recipte_taked";
	private const string GS_TELESCOPE_COMPLETE = "18_mg_telescope_complete";
	private const string GS_SOLAR_SYSTEM_COMPLETE = "18_solar_system_complete";
	private const string GS_ZOOM_TELESCOPE_OPENED = "18_zoom_telescope_opened";
	private const string GS_ZOOM_TLESCOPE_ALREDY_OPEN = "18_zoom_telescope_alredy_open";
	private const string LVL_Z_POT = "18_zoom_pot";
	private const string LVL_Z_TABLE = "18_zoom_table";
	private const string LVL_16_DAILS = "16_dais";
	private const string LVL_MG_TELESCOPE = "18_mg_telescope_f";
	private const string LVL_MG_PLANETS = "18_mg_planets_f";
	private const string LVL_Z_LENS = "18_zoom_lens";
	private const string T_BELLOWS = "18_bellows";
	private const string T_FISH = "17_fried_fish";
	private const string T_LENS = "18_lens";
	private const string T_RECIPT = "18_recipe";
	private const string T_SUN = "14_glass_sun";
	private const string M_BEANY = "18_aborigen_up";
	private const float MT_BEANY = 11f;
	private const string MS_BEANY = "18/aborigen_up_sfx";
	private const string M_BEANY_OUT = "18_aborigen_out";
	private const float MT_BEANY_OUT = 4f;
	private const string MS_BEANY_OUT = "18/aborigen_out_sfx";
	private const string TIP_AFTER_MOVIE = "18_after_movie";
	private const string TIP_BEANY = "18_beany";
	private const string S_INTERNOISE = "18/internoise";
	private const string S_BIRDS = "18/birds_fly";
	private const string S_MOUSE_IN = "18/mouse_in";
	private const string S_MOUSE_IDLE = "18/mouse_idle";
	private const string S_MOUSE_OUT = "18/mouse_out";
	
	[SerializeField]
	private ActiveZone m_zoneMouse;
	
	[SerializeField]
	private ActiveZone m_zoomPot;
	
	[SerializeField]
	private ActiveZone m_zoomTable;
	
	[SerializeField]
	private ActiveZone m_portalBack;
	
	[SerializeField]
	private ActiveZone m_zonePickedBellows;
	
	[SerializeField]
	private ActiveZone m_zoneApplyFish;
	
	[SerializeField]
	private ActiveZone m_zoneTakeLens;
	
	[SerializeField]
	private ActiveZone m_zoneMGTelescope;
	
	[SerializeField]
	private ActiveZone m_zoneMGPlanets;
	
	[SerializeField]
	private ActiveZone m_zoneZoomLens;
	
	[SerializeField]
	private DreamscopeRegion m_dreamRegion;
	
	[SerializeField]
	private Sprite m_layerShovel;
	
	[SerializeField]
	private Sprite m_layerBellows;
	
	[SerializeField]
	private Sprite m_layerTelescopeEyepiece;
	
	[SerializeField]
	private Sprite m_layerPlanetsOpened;
	
	[SerializeField]
	private Sprite m_layerLens;
	
	[SerializeField]
	private Sprite m_layerSun;
	
	[SerializeField]
	private CompositionSequence m_animationMouseIdle;
	
	[SerializeField]
	private CompositionSequence m_animationMouseIn;
	
	[SerializeField]
	private CompositionSequence m_animationMouseOut;
	
	[SerializeField]
	private CompositionSequence m_animationBirds;
	
	[SerializeField]
	private CompositionSequence m_animationIdleBennyDown;
	
	[SerializeField]
	private CompositionSequence m_animationIdleBennyUp;
	
	[SerializeField]
	private CompositionSequence m_animIdleBennyUpAction;
	
	public override void Awake()
	{
		base.Awake();
		this.m_returnLocationID = LVL_16_DAILS;
		base.CreateZoomLink(this.m_zoomPot, LVL_Z_POT);
		base.CreateZoomLink(this.m_zoomTable, LVL_Z_TABLE);
		base.CreateZoomLink(this.m_zoneMGTelescope, LVL_MG_TELESCOPE);
		base.CreateZoomLink(this.m_zoneMGPlanets, LVL_MG_PLANETS);
		base.CreateZoomLink(this.m_zoneZoomLens, LVL_Z_LENS);
		base.CreateLevelLink(this.m_portalBack, LVL_16_DAILS, new Cursor.Type?(Cursor.Type.MoveDown));
		this.m_animationMouseIdle.StopAndHide();
		this.m_animationMouseIn.StopAndHide();
		this.m_animationMouseOut.StopAndHide();
		this.m_animIdleBennyUpAction.StopAndHide();
		this.m_zoneMouse.Hide();
		this.m_zoneTakeLens.Hide();
		this.m_zoneMGTelescope.Hide();
		this.m_layerLens.Hide();
		this.m_animationIdleBennyUp.StopAndHide();
		this.m_layerSun.Hide();
		// The blocker is the zone of the intro trigger task in Start, so the first click in the
		// scene plays the intro.
		this.m_inputBlocker.Show();
	}
	
	public override void Start()
	{
		base.Start();
		// Delegate.Combine appends this handler to the static Dreamscope hook and leaves existing
		// handlers in place.
		Dreamscope.onShowAnimation = (Action)Delegate.Combine(Dreamscope.onShowAnimation, new Action(delegate ()
		{
			Profiles.current.journal.AddPage("Chapter_03/Story_03_13");
		}));
		AudioSystem.PlayInternoise("18/internoise");
		AudioSystem.StopMusic();
		this.PlayMouseRandom();
		this.PlayAnimationRandom(this.m_animationBirds, 9f, 15f);
		// The first run plays the movie and the tip. When the task is already complete, the else
		// branch reaches the same end state without the movie.
		base.AddTriggerTask(this.m_inputBlocker, delegate (Task task)
		{
			this.m_inputBlocker.Hide();
			this.m_layerTelescopeEyepiece.Hide();
			if (!task.complete)
			{
				Profiles.current.journal.AddPage("Chapter_03/Story_03_12");
				GameState.Set("18_beany_up", true);
				this.PlaySound("18/aborigen_up_sfx", false);
				base.PlayMovie("18_aborigen_up", 11f).onFinish = delegate
				{
					base.ShowTip("18_after_movie");
					this.m_dreamRegion.Show();
					this.m_animationIdleBennyUp.ShowAndPlay();
					this.m_animationIdleBennyDown.StopAndHide();
					this.StopSound("18/aborigen_up_sfx");
				};
			}
			else
			{
				this.m_dreamRegion.Show();
				this.m_animationIdleBennyUp.ShowAndPlay();
				this.m_animationIdleBennyDown.StopAndHide();
			}
		}, new Cursor.Type?(Cursor.Type.Default));
		// Clearing cyclic is the same step the 5-second timer in PlayMouseRandom uses to end the
		// idle loop. Its onFinish then plays the exit.
		this.m_zoneMouse.onMouseClick = delegate (MouseResponder responder)
		{
			this.m_zoneMouse.Hide();
			this.m_animationMouseIdle.cyclic = false;
		};
		base.AddFindToolTask("18_bellows", this.m_layerBellows.gameObject, this.m_zonePickedBellows, delegate (Task task)
		{
			if (!task.complete)
			{
			}
		});
		// This fires only with no tool selected. It plays the character's action once and then
		// restores the idle animation and the zone. Each click adds one more onFinish handler.
		this.m_zoneApplyFish.onMouseClick += delegate (MouseResponder responder)
		{
			if (GenericPanel<InventoryPanel>.instance.activeTool == null)
			{
				this.m_zoneApplyFish.Hide();
				this.m_animationIdleBennyUp.StopAndHide();
				this.m_animIdleBennyUpAction.ShowAndPlay();
				this.m_animIdleBennyUpAction.onFinish += delegate (CompositionSequence sequence)
				{
					this.m_animIdleBennyUpAction.StopAndHide();
					this.m_animationIdleBennyUp.ShowAndPlay();
					this.m_zoneApplyFish.Show();
				};
			}
		};
		// Whether the task is fresh or already complete, the fish zone gives way to the lens layer
		// and its pickup zone. Only the first completion plays the exit movie and tip. The fourth
		// argument is the tip key, "18_beany".
		base.AddApplyToolTask("17_fried_fish", this.m_zoneApplyFish, delegate (Task task)
		{
			this.m_zoneApplyFish.Hide();
			this.m_zoneTakeLens.Show();
			this.m_layerLens.Show();
			if (!task.complete)
			{
				this.PlaySound("18/aborigen_out_sfx", false);
				Movie movie = base.PlayMovie("18_aborigen_out", 4f);
				movie.onFinish = (Action)Delegate.Combine(movie.onFinish, new Action(delegate ()
				{
					base.ShowTip("18_beany_drop_leans");
					this.m_dreamRegion.Hide();
					this.m_animationIdleBennyUp.StopAndHide();
					this.StopSound("18/aborigen_out_sfx");
				}));
			}
			else
			{
				this.m_dreamRegion.Hide();
				this.m_animationIdleBennyUp.StopAndHide();
			}
		}, "18_beany", false);
		base.AddFindToolTask("18_lens", this.m_layerLens.gameObject, this.m_zoneTakeLens, delegate (Task task)
		{
			if (!task.complete)
			{
				base.ShowTip("18_apply_lens");
			}
		});
		// This runs after all tasks are registered, so layers reflect both saved state and tool
		// use.
		this.ValidateLayers();
	}
	
	/// <summary>
	/// One loop of a cycle: a wait of 10 to 15 s, then enter, idle, exit. The exit's onFinish calls
	/// this method again. Handlers are assigned with =, not +=, so each round replaces the previous
	/// ones instead of stacking.
	/// </summary>
	private void PlayMouseRandom()
	{
		base.AddTimer(Randomizer.Float(10f, 15f), delegate (Timer timer)
		{
			this.PlaySound("18/mouse_in", false);
			this.m_animationMouseIn.ShowAndPlay();
		});
		this.m_animationMouseIn.onFinish = delegate (CompositionSequence sequence)
		{
			this.PlaySound("18/mouse_idle", true);
			this.m_animationMouseIn.StopAndHide();
			this.m_animationMouseIdle.cyclic = true;
			this.m_animationMouseIdle.ShowAndPlay();
			// Lets the idle animation loop for about 5 s before it ends and the exit runs, unless
			// a click ends it sooner.
			base.AddTimer(5f, delegate (Timer timer)
			{
				this.m_animationMouseIdle.cyclic = false;
			});
			this.m_zoneMouse.Show();
		};
		this.m_animationMouseIdle.onFinish = delegate (CompositionSequence compositionSequence)
		{
			this.StopSound("18/mouse_idle");
			this.PlaySound("18/mouse_out", false);
			this.m_animationMouseIdle.StopAndHide();
			this.m_animationMouseOut.ShowAndPlay();
		};
		this.m_animationMouseOut.onFinish = delegate (CompositionSequence sequence)
		{
			this.m_animationMouseOut.StopAndHide();
			this.PlayMouseRandom();
		};
	}
	
	/// <summary>
	/// Hides anim, waits a random time between min and max (9 to 15 s for the birds), plays it,
	/// then recurses from onFinish. The assignment replaces the previous handler. Only the birds
	/// animation gets a sound.
	/// </summary>
	private void PlayAnimationRandom(CompositionSequence anim, float min, float max)
	{
		anim.Hide();
		base.AddTimer(Randomizer.Float(min, max), delegate (Timer timer)
		{
			if (anim.Equals(this.m_animationBirds))
			{
				this.PlaySound("18/birds_fly", false);
			}
			anim.ShowAndPlay();
			anim.onFinish = delegate (CompositionSequence finish)
			{
				this.PlayAnimationRandom(anim, min, max);
			};
		});
	}
	
	/// <summary>
	/// Zooms change GameState (shovel taken, telescope opened, solar system complete), so layers
	/// are re-checked on every close.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		this.ValidateLayers();
	}
	
	/// <summary>
	/// Check order matters. The recipe/telescope check comes after the telescope-opened branch, so
	/// it can hide the telescope zone that branch just showed.
	/// </summary>
	private void ValidateLayers()
	{
		if (GameState.Has("18_showvel_taked"))
		{
			this.m_layerShovel.Hide();
		}
		if (GameState.Has("18_zoom_telescope_opened"))
		{
			// The telescope zoom opens by itself only when SetIfNot returns true. After that, the
			// zone is shown and must be clicked.
			if (GameState.SetIfNot("18_zoom_telescope_alredy_open", true))
			{
				base.OpenZoom("18_mg_telescope_f");
			}
			this.m_zoneMGTelescope.Show();
			this.m_zoneZoomLens.Hide();
		}
		else
		{
			this.m_zoneZoomLens.Show();
			this.m_zoneMGTelescope.Hide();
		}
		if (GameState.Has("18_recipte_taked") && GameState.Has("18_mg_telescope_complete"))
		{
			this.m_zoneMGTelescope.Hide();
		}
		if (Tools.AlreadyBeenUsed("18_lens"))
		{
			this.m_layerTelescopeEyepiece.Show();
		}
		// The sun sits on the device only after the glass sun was used and before the solar system
		// is solved. Once solved, the opened-planets layer takes over.
		this.m_layerSun.visible = (!GameState.Has("18_solar_system_complete") && Tools.AlreadyBeenUsed("14_glass_sun"));
		this.m_layerPlanetsOpened.visible = GameState.Has("18_solar_system_complete");
	}
}
