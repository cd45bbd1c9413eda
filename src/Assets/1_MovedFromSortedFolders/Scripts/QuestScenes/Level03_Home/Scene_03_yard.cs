/*
 * Runs the yard location. Awake wires the level, zoom and bird zones and hides every
 * state-dependent sequence. Start adds tips, the hose trigger and the ambient animation loops.
 * ValidateLayers rebuilds the visible state from GameState flags and used tools, and it runs from
 * Start and again from OnZoomClose, so flags set inside zoom scenes (03_open_bag from the bag
 * zoom, 03_apply_wing_fan from the bird zoom) show here as soon as the zoom closes.
 * OnPushBirdClick drives the balloon: it picks one of three bird animations from the wing and
 * balloon flags, and when both are set it starts the fly-out. Flocks, cloud shadows and
 * butterflies loop through onFinish callbacks and timers.
 */
using UnityEngine;

public class Scene_03_yard : QuestScene
{
	/// <summary>
	/// GameState keys. Several of them are set by the zoom scenes below (open bag, puzzle found,
	/// squirrel left, wings applied, dream showed) and only read here in ValidateLayers.
	/// </summary>
	private const string GS_BALLOON_FLYING_UP = "03_ballon_flying_up";
	private const string GS_SQUIRELL_LEFT = "03_zoom_hole_squirrel_left";
	private const string GS_OPEN_BAG = "03_open_bag";
	private const string GS_APPLY_BALLOON = "03_apply_balloon";
	private const string GS_BALLOON_UP = "03_balloon_up";
	private const string GS_BALLOON_FLY_OUT = "03_balloon_fly_out";
	private const string GS_TURN_HANDLE_FOR_WATER = "03_turn_handle_for_water";
	private const string GS_WATER_IN_TROUGH = "03_water_in_trough";
	private const string GS_TAKE_ACORN = "03_take_acorn";
	private const string GS_PUZZLE_FOUND = "03_puzzle_found";
	private const string GS_ROBOT_FOUND = "03_robot_found";
	private const string GS_DREAM_SHOWED = "03_dream_showed";
	private const string GS_APPLY_WINGS = "03_apply_wing_fan";
	
	private const string LVL_2_HOME_OUTSIDE = "02_home_outside";
	private const string LVL_Z_BAG = "03_zoom_bag";
	private const string LVL_Z_HOLE = "03_zoom_hole";
	private const string LVL_Z_HOLLOW = "03_zoom_hollow";
	private const string LVL_Z_LADDER = "03_zoom_ladder";
	private const string LVL_Z_PROPELLER = "03_zoom_propeller";
	private const string LVL_Z_TROUGH = "03_zoom_trough";
	private const string LVL_Z_BIRD = "03_zoom_bird";

	/// <summary>
	/// Tool names checked with Tools.AlreadyBeenUsed in ValidateLayers.
	/// </summary>
	private const string T_ACORN = "03_acorn";
	private const string T_WING_FAN = "01_wing_fan";
	
	private const string TIP_BALLOON_IDLE = "03_balloon_idle";
	private const string TIP_ZOOM_BAG = "03_zoom_bag";
	private const string TIP_ZOOM_HOLLOW = "03_zoom_hollow";
	private const string TIP_BIRD_WITHOUT_WINGS = "03_bird_without_wings";

	private const string S_AEROSTAT = "03/aerostat";
	private const string S_IDLE = "music/robots_castle_1";
	private const string S_INTERNOISE = "03/zone_main_idle";
	private const string S_CRANE = "03/crane";
	private const string S_PULL_ROPE = "03/pull_rope";
	private const string S_PULL_ROPE_WINGS = "03/pull_rope_wings";
	private const string S_AEROSTAT_FLY_OUT = "03/aerostat_fly_out";
	
	[SerializeField] ActiveZone m_portalHomeOutside;
	[SerializeField] ActiveZone m_zoneZoomBag;
	[SerializeField] ActiveZone m_zoneZoomHole;
	[SerializeField] ActiveZone m_zoneZoomHollow;
	[SerializeField] ActiveZone m_zoneZoomLadder;
	[SerializeField] ActiveZone m_zoneZoomPropeller;
	[SerializeField] ActiveZone m_zoneZoomTrough;
	[SerializeField] ActiveZone m_zonePushHose;
	[SerializeField] ActiveZone m_zonePushBird;
	[SerializeField] ActiveZone m_zoneZoomBird;
	[SerializeField] ActiveZone m_zoneTipBag;
	[SerializeField] ActiveZone m_zoneTipHollow;
	[SerializeField] ActiveZone m_zoneTipBalloon;
	[SerializeField] ActiveZone m_zoneRoseTip;
	
	[SerializeField] Sprite m_layerLadderLie;
	[SerializeField] Sprite m_layerLadderHank;

	[SerializeField] CompositionSequence m_animationFlock1;
	[SerializeField] CompositionSequence m_animationFlock2;
	[SerializeField] CompositionSequence m_animationFlock3;
	[SerializeField] CompositionSequence m_animationCloudShadow1;
	[SerializeField] CompositionSequence m_animationCloudShadow2;
	[SerializeField] CompositionSequence m_animationCloudShadow3;
	[SerializeField] CompositionSequence m_animationCloudShadow4;
	[SerializeField] CompositionSequence m_animationButterflyGreenFly;
	[SerializeField] CompositionSequence m_animationButterflyGreenIdle;
	[SerializeField] CompositionSequence m_animationButterflyRedFly;
	[SerializeField] CompositionSequence m_animationButterflyRedIdle;
	[SerializeField] CompositionSequence m_animationBagClose;
	[SerializeField] CompositionSequence m_animationBagOpen;
	[SerializeField] CompositionSequence m_animationBirdNoWings;
	[SerializeField] CompositionSequence m_animationBirdNoWingsInteractive;
	[SerializeField] CompositionSequence m_animationBirdWithWings;
	[SerializeField] CompositionSequence m_animationBirdWithWingsInteractive;
	[SerializeField] CompositionSequence m_animationBalloonFlyIdle;
	[SerializeField] CompositionSequence m_animationBalloonFlyOut;
	[SerializeField] CompositionSequence m_animationBalloonFlyUp;
	[SerializeField] CompositionSequence m_animationBalloonStand;
	[SerializeField] CompositionSequence m_animationCraneAcornGetout;
	[SerializeField] CompositionSequence m_animationCraneNoWaterIdle;
	[SerializeField] CompositionSequence m_animationCraneWithAcornIdle;
	[SerializeField] CompositionSequence m_animationCraneWithWaterIdle;
	
	[SerializeField] CompositionElement m_layerAcorn;

	[SerializeField] CompositionSequence m_animationSquirrelIdle;

	[SerializeField] DreamscopeRegion m_dreamscopeRegion;

	public override void Awake()
	{
		base.Awake();

		m_returnLocationID = LVL_2_HOME_OUTSIDE;
		CreateLevelLink(m_portalHomeOutside, LVL_2_HOME_OUTSIDE, Cursor.Type.MoveUp);
		CreateZoomLink(m_zoneZoomBag, LVL_Z_BAG);
		CreateZoomLink(m_zoneZoomHole, LVL_Z_HOLE);
		CreateZoomLink(m_zoneZoomHollow, LVL_Z_HOLLOW);
		CreateZoomLink(m_zoneZoomLadder, LVL_Z_LADDER);
		CreateZoomLink(m_zoneZoomPropeller, LVL_Z_PROPELLER);
		CreateZoomLink(m_zoneZoomTrough, LVL_Z_TROUGH);
		CreateZoomLink(m_zoneZoomBird, LVL_Z_BIRD);

		// The hollow and bag zoom links stay hidden until the balloon has flown out. The hose zone
		// stays hidden until the handle has been turned and the trough is still empty.
		m_zoneZoomHollow.Hide();
		m_zoneZoomBag.Hide();
		m_zonePushHose.Hide();
		// The bird zone starts visible. OnPushBirdClick hides it on each click and shows it again
		// only when the pull animation finishes.
		m_zonePushBird.cursor = Cursor.Type.HandAnimated;

		m_zonePushBird.onMouseClick = OnPushBirdClick;
		
		m_zoneTipBalloon.Hide();

		// Ambient sequences are stopped here and restarted by the loops that Start sets up.
		m_animationFlock1.Stop();
		m_animationFlock1.Stop();
		m_animationFlock1.Stop();
		m_animationCloudShadow1.Stop();
		m_animationCloudShadow2.Stop();
		m_animationCloudShadow3.Stop();
		m_animationCloudShadow4.Stop();
		m_animationButterflyGreenFly.Stop();
		m_animationButterflyGreenFly.Hide();
		m_animationButterflyRedFly.Stop();
		m_animationButterflyRedFly.Hide();
 
		// Every state-dependent sequence starts hidden, and ValidateLayers shows only the ones
		// that match the saved flags. A sequence left visible here would overlap its alternative.
		m_animationBagOpen.StopAndHide();
		m_animationBirdNoWingsInteractive.StopAndHide();
		m_animationBirdWithWings.StopAndHide();
		m_animationBirdWithWingsInteractive.StopAndHide();
		m_animationBalloonStand.StopAndHide();
		m_animationBalloonFlyUp.StopAndHide();
		m_animationBalloonFlyIdle.StopAndHide();
		m_animationBalloonFlyOut.StopAndHide();
		m_animationCraneWithAcornIdle.StopAndHide();
		m_animationCraneAcornGetout.StopAndHide();
		m_animationCraneWithWaterIdle.StopAndHide();
	}

	public override void Start()
	{
		base.Start();
		
		// Registers the trough zoom hint with key 03_zoom_thorght_open and true. The hose trigger
		// sets that key, and ValidateLayers registers the same zone again with 03_zoom_opened and
		// false once water is in the trough.
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneZoomTrough.name, "03_zoom_thorght_open", true);

		AudioSystem.StopMusic();
		AudioSystem.PlayInternoise(S_INTERNOISE);

		ShowTipOnClick(m_zoneRoseTip, "03_roses_1", "03_roses_2", "03_roses_3");
		ShowTipOnClick(m_zoneTipBalloon, TIP_BALLOON_IDLE, "03_balloon_idle_2");
		ShowTipOnClick(m_zoneTipBag, TIP_ZOOM_BAG);
		ShowTipOnClick(m_zoneTipHollow, TIP_ZOOM_HOLLOW);

		// Sets 03_zoom_opened, the key passed to the trough hint registration in ValidateLayers.
		m_zoneZoomTrough.onMouseClick += (responder) =>
			{
				GameState.SetIfNot("03_zoom_opened", true);
			};

		AddTriggerTask(m_zonePushHose, (task)=>
			{
				m_zonePushHose.Hide();
		
				// The hose zone is hidden on both branches. The water flags, the crane sound and
				// the acorn get-out run only when task.complete is false.
				if (!task.complete)
				{
					// The trough zoom is hidden while the acorn get-out plays and comes back in
					// its onFinish, so the trough can't be opened during the animation.
					m_zoneZoomTrough.Hide();
					GameState.Set(GS_WATER_IN_TROUGH, true);
					GameState.Set("03_zoom_thorght_open", true);
					
					m_animationCraneWithAcornIdle.StopAndHide();
					PlaySound(S_CRANE);
					
					m_animationCraneAcornGetout.ShowAndPlay();
					m_animationCraneAcornGetout.onFinish = (a) =>
						{
							m_zoneZoomTrough.Show();
							m_animationCraneAcornGetout.Hide();
							m_animationCraneWithWaterIdle.ShowAndPlay();
						};
				}
				
			}, Cursor.Type.HandAnimated);

		// Same call as in OnZoomClose. Here it restores the state saved from an earlier visit
		// before the ambient loops start.
		ValidateLayers();

		PlayRandomAnimationFlock();
		PlayRandomAnimationCloudShadow();
		PlayRandomAnimationButterfly(m_animationButterflyGreenIdle, m_animationButterflyGreenFly);
		PlayRandomAnimationButterfly(m_animationButterflyRedIdle, m_animationButterflyRedFly);
	}

	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
	}
	
	/// <summary>
	/// Runs on every start and every zoom close, so each block must give the same picture when
	/// repeated. The one-time effects are guarded by GS_BALLOON_FLYING_UP and by the
	/// 03_tip_about_water_showed flag.
	/// </summary>
	void ValidateLayers()
	{	
		// If the balloon is already flying, the fly-out hint is registered here. If the wings are
		// used before the balloon goes up, the balloon block below registers it instead, because
		// this check runs before GS_BALLOON_FLYING_UP is set in the same call.
		if (Tools.AlreadyBeenUsed(T_WING_FAN))
		{
			m_animationBirdNoWings.StopAndHide();
			m_animationBirdWithWings.ShowAndPlay();
			if (GameState.Has(GS_BALLOON_FLYING_UP))
			{
				 GlobalHint.RegisterMiniQuestInfo(name, m_zonePushBird.name, GS_BALLOON_FLY_OUT, false);
			}
		}

		// Once the acorn is used, the dreamscope is hidden and its handler cleared. Until then,
		// seeing the dream sets GS_DREAM_SHOWED, which the hole zoom uses to choose its squirrel
		// tip.
		if (Tools.AlreadyBeenUsed(T_ACORN))
		{
			m_dreamscopeRegion.Hide();
			m_dreamscopeRegion.onShowDream = null;
		}
		else
		{
			m_dreamscopeRegion.Show();
			m_dreamscopeRegion.onShowDream = () =>
				{
					GameState.SetIfNot(GS_DREAM_SHOWED, true);
				};
		}
		
		if (GameState.Has(GS_SQUIRELL_LEFT))
		{
			m_animationSquirrelIdle.StopAndHide();
		}

		if (GameState.Has(GS_OPEN_BAG))
		{
			m_animationBagClose.StopAndHide();
			m_animationBagOpen.ShowAndPlay();
		}
		
		// Applying the balloon replaces both ladder sprites with the standing balloon.
		if (GameState.Has(GS_APPLY_BALLOON))
		{
			m_layerLadderLie.Hide();
			m_layerLadderHank.Hide();
			m_animationBalloonStand.ShowAndPlay();
		}
		
		// Balloon up: the first time, the standing balloon gives way to the fly-up animation; on
		// later validations it goes straight to the idle loop.
		if (GameState.Has(GS_BALLOON_UP))
		{
			m_zoneTipBalloon.Show();
			m_animationBalloonStand.StopAndHide();
			
			if (!GameState.Has(GS_BALLOON_FLYING_UP))
			{
				ShowTip("03_baloon_up");
				PlaySound(S_AEROSTAT);
				// Set at once, so any later ValidateLayers call takes the idle branch instead of
				// repeating the tip and sound.
				GameState.Set(GS_BALLOON_FLYING_UP, true);
				
				if (Tools.AlreadyBeenUsed(T_WING_FAN))
				{
					GlobalHint.RegisterMiniQuestInfo(name, m_zonePushBird.name, GS_BALLOON_FLY_OUT, false);
				}
				
				// The bird can't be pulled until the fly-up finishes and onFinish shows its zone
				// again.
				m_zonePushBird.Hide();
				m_animationBalloonFlyUp.ShowAndPlay();
				m_animationBalloonFlyUp.onFinish = (a) =>
					{
						m_animationBalloonFlyUp.Hide();
						m_animationBalloonFlyIdle.ShowAndPlay();
						m_zonePushBird.Show();
					};
			}
			else
			{
				m_animationBalloonFlyIdle.ShowAndPlay();
			}
		}
		
		// After fly-out, the fly-out sequence is shown with Rewind(true) rather than played. The
		// bag and hollow tip zones give way to their zoom links, the same swap the OnPushBirdClick
		// timer makes live.
		if (GameState.Has(GS_BALLOON_FLY_OUT))
		{	
			m_zoneTipBalloon.Hide();
			m_animationBirdWithWings.StopAndHide();
			m_animationBalloonFlyIdle.StopAndHide();
			m_animationBalloonFlyOut.Show();
			m_animationBalloonFlyOut.Rewind(true);
			m_zonePushBird.Hide();
			m_zoneTipBag.Hide();
			m_zoneTipHollow.Hide();
			m_zoneZoomHollow.Show();
			m_zoneZoomBag.Show();
		}
		
		// Turning the handle removes the dry crane. The acorn crane and the hose zone appear only
		// while GS_WATER_IN_TROUGH is unset, since the hose trigger sets it.
		if (GameState.Has(GS_TURN_HANDLE_FOR_WATER))
		{
			m_animationCraneNoWaterIdle.StopAndHide();
			// The water tip is gated by the value SetIfNot returns for 03_tip_about_water_showed.
			if (GameState.SetIfNot("03_tip_about_water_showed", true))
			{
				ShowTip("03_water");
			}
			if (!GameState.Has(GS_WATER_IN_TROUGH))
			{
				m_animationCraneWithAcornIdle.ShowAndPlay();
				m_zonePushHose.Show();
			}
		}
		
		if (GameState.Has(GS_WATER_IN_TROUGH))
		{
			m_animationCraneWithWaterIdle.ShowAndPlay();
			GlobalHint.RegisterMiniQuestInfo(name, m_zoneZoomTrough.name, "03_zoom_opened", false);
		}
		
		if (GameState.Has(GS_TAKE_ACORN))
		{
			m_layerAcorn.Hide();
		}
		
		// These checks must come after the fly-out block, which shows the bag and hollow zooms.
		// Placed here, they hide each zoom again once its item is found.
		if (GameState.Has(GS_PUZZLE_FOUND))
		{
			m_zoneZoomBag.Hide();
		}
		
		if (GameState.Has(GS_ROBOT_FOUND))
		{
			m_zoneZoomHollow.Hide();
		}

	}

	/// <summary>
	/// Has three outcomes. Without GS_APPLY_WINGS, the rope animation plays and ends with a tip.
	/// With wings but no GS_BALLOON_UP, the winged pull plays. With both, the balloon flies out.
	/// The zone is hidden first so no second click lands while an animation runs.
	/// </summary>
	void OnPushBirdClick(MouseResponder respondser)
	{
		m_zonePushBird.Hide();

		if (!GameState.Has(GS_APPLY_WINGS))
		{
			m_animationBirdNoWings.StopAndHide();
			PlaySound(S_PULL_ROPE);
			m_animationBirdNoWingsInteractive.ShowAndPlay();
			m_animationBirdNoWingsInteractive.onFinish = (a) =>
				{
					m_animationBirdNoWingsInteractive.Hide();
					m_animationBirdNoWings.ShowAndPlay();
					m_zonePushBird.Show();
					ShowTip(TIP_BIRD_WITHOUT_WINGS);
				};
		}
		else
		{
			m_animationBirdWithWings.StopAndHide();

			if (!GameState.Has(GS_BALLOON_UP))
			{
				PlaySound(S_PULL_ROPE_WINGS);
				m_animationBirdWithWingsInteractive.ShowAndPlay();
				m_animationBirdWithWingsInteractive.onFinish = (a) =>
					{
						m_animationBirdWithWingsInteractive.Hide();
						m_animationBirdWithWings.Show();
						m_zonePushBird.Show();
					};
			}
			else
			{
				// This branch never shows the bird zone again, and the GS_BALLOON_FLY_OUT flag set
				// here makes ValidateLayers keep it hidden.
				m_zoneTipBalloon.Hide();
				PlaySound(S_AEROSTAT_FLY_OUT);
				GameState.Set(GS_BALLOON_FLY_OUT, true);

				// Fires 1.5 before the fly-out sequence ends. For example, a duration of 6 gives a
				// timer of 4.5.
				AddTimer(m_animationBalloonFlyOut.duration - 1.5f,
					(timer) =>
					{
						ShowTip("03_ladder_done");
						m_zoneTipBag.Hide();
						m_zoneTipHollow.Hide();
						m_zoneZoomHollow.Show();
						m_zoneZoomBag.Show();
					});

				m_animationBalloonFlyIdle.StopAndHide();
				m_animationBalloonFlyOut.ShowAndPlay();
			}
		}
	}
	
	/// <summary>
	/// Adds no randomness itself: callers pass fixed or random times straight to PlayAt.
	/// </summary>
	void RandomAnimation(CompositionSequence seq, float time)
	{	
		seq.PlayAt(time);
	}
	
	/// <summary>
	/// Chains the three flocks in a ring. Flock 1 finishing starts flock 2 with 2.3, flock 2 starts
	/// flock 3 with 2.3, and flock 3 starts flock 1 with Randomizer.Int(10, 15).
	/// </summary>
	void PlayRandomAnimationFlock()
	{
		m_animationFlock1.onFinish = (a) =>
			{
				RandomAnimation(m_animationFlock2, 2.3f);
			};
			
		m_animationFlock2.onFinish = (a) =>
			{
				RandomAnimation(m_animationFlock3, 2.3f);	
			};
			
		m_animationFlock3.onFinish = (a) =>
			{
				RandomAnimation(m_animationFlock1, Randomizer.Int(10, 15));				
			};

		// Starts the ring. The handlers are assigned first so the first finish already has a
		// successor.
		RandomAnimation(m_animationFlock1, 2.3f);
	}
	
	/// <summary>
	/// The same ring over four cloud shadows, each next one given Randomizer.Int(5, 10).
	/// </summary>
	void PlayRandomAnimationCloudShadow()
	{		
		m_animationCloudShadow1.onFinish = (a) =>
			{
				RandomAnimation(m_animationCloudShadow2, Randomizer.Int(5, 10));
			};
			
		m_animationCloudShadow2.onFinish = (a) =>
			{
				RandomAnimation(m_animationCloudShadow3, Randomizer.Int(5, 10));
			};
		
		m_animationCloudShadow3.onFinish = (a) =>
			{
				RandomAnimation(m_animationCloudShadow4, Randomizer.Int(5, 10));
			};
			
		m_animationCloudShadow4.onFinish = (a) =>
			{
				RandomAnimation(m_animationCloudShadow1, Randomizer.Int(5, 10));
			};

		RandomAnimation(m_animationCloudShadow1, Randomizer.Int(5, 10));
	}
	
	/// <summary>
	/// Plays one flight, then shows the idle sequence, and after Randomizer.Int(3, 8) calls itself
	/// again, repeating for the life of the scene. fly.onFinish is reassigned with = on each pass,
	/// so handlers don't pile up.
	/// </summary>
	void PlayRandomAnimationButterfly(CompositionSequence idle, CompositionSequence fly)
	{
		idle.Stop();
		idle.Hide();
		fly.Show();
		fly.Play();
		
		fly.onFinish = (a) =>
		{
			fly.Hide();
			idle.Show();
			idle.Play();
			
			AddTimer(Randomizer.Int(3, 8), (t) =>
				{
					PlayRandomAnimationButterfly(idle, fly);
				});
		};
	}
}
