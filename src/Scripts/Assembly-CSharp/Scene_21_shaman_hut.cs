/*
 * Runs the shaman hut scene through a chain of tool-apply tasks. The player covers the hatch,
 * knocks the shaman down with the assegai, puts the mask on him and sets the drum, which opens the
 * drums minigame. Each task callback has two branches. The first-time branch plays a sound, a
 * movie or an animation. The branch for an already complete task only sets the finished visuals.
 * Flags written by the zoom scenes are read in ValidateLayers, which runs at the end of Start and
 * again whenever a zoom closes, so the hut reflects work done inside the zooms.
 */
using System;
using UnityEngine;

public class Scene_21_shaman_hut : QuestScene
{
	/// <summary>
	/// Game-state keys shared with the zoom scenes; ValidateLayers checks the same strings as
	/// literals, so they must match what the zooms set character for character or a change made in
	/// a zoom will never show up here.
	/// </summary>
	private const string GS_MASK_FIXED = "21_mask_fixed";

	private const string GS_MASK_PICKED = "21_mask_picked";

	private const string GS_CIRCLE_REMOVED = "21_zoom_drum_circle_removed";

	private const string GS_OLD_SKIN_REMOVED = "21_zoom_drum_circle_old_skin_removed";

	private const string GS_OLD_DETAIL_REMOVED = "21_zoom_drum_old_detail_removed";

	private const string GS_NEW_DETAIL_ATTACHED = "21_zoom_drum_new_detail_attached";

	private const string GS_CIRCLE_ATTACHED = "21_zoom_dram_circle_attached";

	private const string GS_DRUM_TAKED = "21_zoom_drum_taked";

	private const string GS_SKIN_PLACED = "21_zoom_drum_skin_placed";

	private const string GS_21_GRID_CRACKED = "21_zoom_grourd_crid_cracked";

	private const string LVL_Z_MASK = "21_zoom_mask";

	private const string LVL_20_VILLAGE = "20_village";

	private const string LVL_Z_GROURD = "21_zoom_grourd";

	private const string LVL_Z_SHAMAN = "21_zoom_shaman";

	private const string LVL_Z_DRUM = "21_zoom_drum";

	private const string LVL_Z_DRUMS = "21_mg_drums";

	private const string LVL_Z_SHARPENER = "21_zoom_sharpener";

	private const string T_HATCH = "20_cover";

	private const string T_ASSAGAI = "20_assegai";

	private const string T_DRUM = "21_drum";

	private const string T_MASK = "21_mask";

	private const string T_FOOD = "21_food_for_snails";

	private const string T_IDOLS = "21_idols";

	private const string T_GROURD = "21_pumpkin";

	private const string M_SHAMAN = "21_fall_down";

	private const float MT_SHAMAN = 7f;

	private const string MS_SHAMAN = "21/beany_down_sfx";

	private const string M_APPLY_MASK = "21_apply_mask_on_benny";

	private const float MT_APPLY_MASK = 4f;

	private const string TIP_HATCH = "21_hatch";

	private const string TIP_CANTIPEDE = "21_hatch";

	private const string TIP_ROPE = "21_rope";

	private const string TIP_MASK = "21_apply_mask";

	private const string TIP_DRAMS = "21_apply_mask";

	private const string S_APPLY_HATCH = "21/apply_hatch";

	private const string S_INTERNOISE = "21/internoise";

	[SerializeField]
	private ActiveZone m_portalBack;

	[SerializeField]
	private ActiveZone m_zoneApplyHatch;

	[SerializeField]
	private ActiveZone m_zoneApplyDrum;

	[SerializeField]
	private ActiveZone m_zoneApplyMask;

	[SerializeField]
	private ActiveZone m_zoneCentipede;

	[SerializeField]
	private ActiveZone m_zoneMgDrum;

	[SerializeField]
	private ActiveZone m_zoneShaman;

	[SerializeField]
	private ActiveZone m_zoneZoomDrum;

	[SerializeField]
	private ActiveZone m_zoneZoomGrourd;

	[SerializeField]
	private ActiveZone m_zoneZoomMask;

	[SerializeField]
	private ActiveZone m_zoneZoomSharpener;

	[SerializeField]
	private DreamscopeRegion m_dreamscopeRegionMask;

	[SerializeField]
	private DreamscopeRegion m_dreamscopeRegionDrum;

	[SerializeField]
	private DreamscopeRegion m_dreamscopeRegionIdols;

	[SerializeField]
	private DreamscopeRegion m_dreamscopeRegionFall;

	[SerializeField]
	private ActiveZone m_zoneTipOnShamanWithoutDrum;

	[SerializeField]
	private ActiveZone m_zoneTipHatch;

	[SerializeField]
	private Sprite m_layerCover;

	[SerializeField]
	private GameContainer m_layerRightDrum;

	[SerializeField]
	private Sprite m_layerBrokenMask;

	[SerializeField]
	private Sprite m_layerMask;

	[SerializeField]
	private Sprite m_animationIdleBenny;

	[SerializeField]
	private GameContainer m_layerDrum;

	[SerializeField]
	private Sprite m_layerHoop;

	[SerializeField]
	private Sprite m_layerLaceratedLeather;

	[SerializeField]
	private Sprite m_layerLether;

	[SerializeField]
	private Sprite m_layerPieceLeather;

	[SerializeField]
	private Sprite m_layerPear;

	[SerializeField]
	private Sprite m_layerGrid;

	[SerializeField]
	private Sprite m_layerGridCracked;

	[SerializeField]
	private Sprite m_layerPumpkin;

	[SerializeField]
	private Sprite m_layerRopeW;

	[SerializeField]
	private CompositionSequence m_animationFly;

	[SerializeField]
	private CompositionSequence m_animationSpider;

	[SerializeField]
	private CompositionSequence m_animationSmokeAfter;

	[SerializeField]
	private CompositionSequence m_animationSmokeBefore;

	[SerializeField]
	private CompositionSequence m_animationApplyCover;

	[SerializeField]
	private CompositionSequence m_animationBennyCover;

	[SerializeField]
	private CompositionSequence m_animationBennyIdle;

	/// <summary>
	/// Wires tips, level, zoom and minigame links, then hides everything that only appears later in
	/// the quest; the task callbacks in Start and ValidateLayers bring these back from saved
	/// progress.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		ShowTipOnClick(m_zoneTipOnShamanWithoutDrum, "21_apply_mask");
		ShowTipOnClick(m_zoneCentipede, "21_hatch");
		ShowTipOnClick(m_zoneTipHatch, "21_hatch");
		// Set to the same level the back portal links to.
		m_returnLocationID = "20_village";
		CreateLevelLink(m_portalBack, "20_village", Cursor.Type.MoveDown);
		CreateZoomLink(m_zoneZoomMask, "21_zoom_mask");
		CreateZoomLink(m_zoneZoomGrourd, "21_zoom_grourd");
		CreateZoomLink(m_zoneZoomDrum, "21_zoom_drum");
		CreateMGLink(m_zoneMgDrum, "21_mg_drums", Cursor.Type.Zoom);
		CreateZoomLink(m_zoneZoomSharpener, "21_zoom_sharpener");
		// Idle loops with random pauses between plays, from 2 to 6 for the fly and from 5 to 8 for
		// the spider, passed as the delay range to AddTimer.
		PlayAnimationRandom(m_animationFly, 2f, 6f);
		PlayAnimationRandom(m_animationSpider, 5f, 8f);
		// The shaman is not a target until the hatch is covered; the hatch task shows this zone.
		m_zoneShaman.Hide();
		m_zoneZoomMask.Hide();
		m_layerRopeW.Hide();
		// The minigame zone stays hidden until both the drum and the mask have been used; the drum
		// task shows it.
		m_zoneMgDrum.Hide();
		m_zoneApplyMask.Hide();
		m_layerCover.Hide();
		m_animationSmokeAfter.StopAndHide();
		m_animationApplyCover.StopAndHide();
		m_layerRightDrum.Hide();
		m_layerBrokenMask.Hide();
		m_layerMask.Hide();
		m_dreamscopeRegionMask.Hide();
		m_animationIdleBenny.Hide();
		m_animationBennyCover.StopAndHide();
		m_dreamscopeRegionDrum.Hide();
		m_dreamscopeRegionIdols.Hide();
		m_zoneTipOnShamanWithoutDrum.Hide();
		m_layerPieceLeather.Hide();
		m_layerLether.Hide();
	}

	public override void Start()
	{
		base.Start();
		AudioSystem.PlayInternoise("21/internoise");
		AudioSystem.StopMusic();
		Profiles.current.journal.AddPage("Chapter_03/Story_03_18");
		// Adds the next journal page whenever Dreamscope raises onShowAnimation; the handler is
		// attached again on each Start.
		Dreamscope.onShowAnimation += delegate
		{
			Profiles.current.journal.AddPage("Chapter_03/Story_03_19");
		};
		// Hatch step. Applying the cover hides the hatch zone and both hatch tip zones, since the
		// hatch no longer needs a hint.
		AddApplyToolTask("20_cover", m_zoneApplyHatch, delegate(Task task)
		{
			m_zoneApplyHatch.Hide();
			m_zoneTipHatch.Hide();
			m_zoneCentipede.Hide();
			if (!task.complete)
			{
				PlaySound("21/apply_hatch");
				m_animationApplyCover.ShowAndPlay();
				// Assigning onFinish replaces any earlier handler rather than adding one. When the
				// cover animation ends, the shaman becomes a target and the smoke switches from
				// the before loop to the after loop.
				m_animationApplyCover.onFinish = delegate
				{
					ShowTip("21_apply_hatch");
					m_animationApplyCover.StopAndHide();
					m_zoneShaman.Show();
					m_layerCover.Show();
					m_animationSmokeBefore.StopAndHide();
					m_animationSmokeAfter.ShowAndPlay();
				};
			}
			else
			{
				// Restore path: the same end state as the animation's finish handler, but without
				// the sound or the tip.
				m_zoneShaman.Show();
				m_layerCover.Show();
				m_animationSmokeBefore.StopAndHide();
				m_animationSmokeAfter.ShowAndPlay();
			}
		}, "21_hatch");
		// Shaman step. The assegai on the shaman removes him as a target and reveals the broken
		// mask, its dreamscope region and its zoom, and hides the fall region.
		AddApplyToolTask("20_assegai", m_zoneShaman, delegate(Task task)
		{
			m_zoneShaman.Hide();
			m_dreamscopeRegionMask.Show();
			m_zoneZoomMask.Show();
			m_dreamscopeRegionFall.Hide();
			m_layerBrokenMask.Show();
			if (!task.complete)
			{
				PlaySound("21/beany_down_sfx");
				Movie movie = PlayMovie("21_fall_down", 7f);
				// Delegate.Combine appends this handler and keeps any already on the movie's
				// onFinish. The rope layer, the idle Benny sprite and the mask target appear only
				// after the movie, and the fall sound is stopped there.
				movie.onFinish = (Action)Delegate.Combine(movie.onFinish, (Action)delegate
				{
					AchievementsScreen.FindNewAchievementPart(11);
					m_animationBennyIdle.StopAndHide();
					m_animationIdleBenny.Show();
					m_zoneApplyMask.Show();
					m_layerRopeW.Show();
					StopSound("21/beany_down_sfx");
				});
			}
			else
			{
				// Restore path: the post-movie state is set directly, with no movie, sound or
				// achievement call.
				m_layerRopeW.Show();
				m_animationBennyIdle.StopAndHide();
				m_animationIdleBenny.Show();
				m_zoneApplyMask.Show();
			}
		}, "21_rope");
		// Mask step. The mask and drum steps can be done in either order, and whichever comes
		// second on a first run loads the minigame.
		AddApplyToolTask("21_mask", m_zoneApplyMask, delegate(Task task)
		{
			m_dreamscopeRegionMask.Hide();
			m_zoneApplyMask.Hide();
			if (!task.complete)
			{
				PlaySound("21/apply_mask_on_benny");
				Movie movie = PlayMovie("21_apply_mask_on_benny", 4f);
				movie.onFinish = (Action)Delegate.Combine(movie.onFinish, (Action)delegate
				{
					StopSound("21/apply_mask_on_benny");
					ShowTip("21_apply_mask_done");
					m_zoneTipOnShamanWithoutDrum.Show();
					m_dreamscopeRegionDrum.Show();
					m_animationIdleBenny.Hide();
					m_animationBennyCover.ShowAndPlay();
					// The drum was used before the mask, so the mask is the second step and the
					// minigame level is loaded straight after the movie.
					if (Tools.AlreadyBeenUsed("21_drum"))
					{
						m_dreamscopeRegionIdols.Show();
						App.LoadLevel("21_mg_drums");
					}
				});
			}
			else
			{
				m_zoneTipOnShamanWithoutDrum.Show();
				m_dreamscopeRegionDrum.Show();
				m_animationIdleBenny.Hide();
				m_animationBennyCover.ShowAndPlay();
			}
		}, "21_apply_mask");
		// Drum step. The drum always appears on the right, but the minigame zone appears only once
		// the mask has also been used.
		AddApplyToolTask("21_drum", m_zoneApplyDrum, delegate(Task task)
		{
			m_dreamscopeRegionDrum.Hide();
			m_zoneTipOnShamanWithoutDrum.Hide();
			m_zoneApplyDrum.Hide();
			m_layerRightDrum.Show();
			// Example: drum first, so the mask is not yet used and nothing more happens here; the
			// mask callback later sees the drum used and loads the minigame. Drum after mask on a
			// first run: the idols region and minigame zone appear and the level loads at once.
			if (!task.complete && Tools.AlreadyBeenUsed("21_mask"))
			{
				m_dreamscopeRegionIdols.Show();
				m_zoneMgDrum.Show();
				PlaySound("21/apply_drum");
				App.LoadLevel("21_mg_drums");
			}
			else if (Tools.AlreadyBeenUsed("21_mask"))
			{
				m_zoneMgDrum.Show();
				m_dreamscopeRegionIdols.Show();
			}
		}, "21_drums");
		// Runs after every task has been registered, so its flag-based hides, such as the minigame
		// zone once '21_mg_drums_complete' is set, are the last visibility changes made in Start.
		ValidateLayers();
	}

	/// <summary>
	/// Brings hut layers in line with progress made elsewhere, meaning flags set by the zooms and
	/// tools held in inventory. Apart from the first-visit tip, each check only shows or hides a
	/// layer, so calling it on every zoom close gives the same picture for the same state.
	/// </summary>
	private void ValidateLayers()
	{
		// The first-visit tip is shown only when SetIfNot returns true.
		if (GameState.SetIfNot("21_first_visit", true))
		{
			ShowTip("21_first_visit");
		}
		if (Tools.Have("21_idols"))
		{
			m_dreamscopeRegionIdols.Hide();
		}
		if (GameState.Has("21_mask_fixed"))
		{
			m_layerMask.Show();
			m_layerBrokenMask.Hide();
		}
		// This check comes after the mask_fixed check, so once the mask is picked both mask layers
		// end hidden even if it was fixed first.
		if (GameState.Has("21_mask_picked"))
		{
			m_layerBrokenMask.Hide();
			m_layerMask.Hide();
		}
		// The hoop is hidden only in the window between removing the circle and reattaching it in
		// the drum zoom; after reattachment this check no longer hides it.
		if (GameState.Has("21_zoom_drum_circle_removed") && !GameState.Has("21_zoom_dram_circle_attached"))
		{
			m_layerHoop.Hide();
		}
		if (GameState.Has("21_zoom_drum_skin_placed"))
		{
			m_layerLether.Show();
		}
		if (GameState.Has("21_zoom_drum_old_detail_removed"))
		{
			m_layerLaceratedLeather.Hide();
		}
		if (GameState.Has("21_zoom_drum_new_detail_attached"))
		{
			m_layerPieceLeather.Show();
		}
		if (GameState.Has("21_zoom_drum_taked"))
		{
			m_layerDrum.Hide();
		}
		if (Tools.Have("21_food_for_snails"))
		{
			m_layerPear.Hide();
		}
		if (GameState.Has("21_mg_drums_complete"))
		{
			m_zoneMgDrum.Hide();
		}
		// Both branches set the grid layers explicitly, so the picture flips correctly whichever
		// way the flag stands when a zoom closes.
		if (GameState.Has("21_zoom_grourd_crid_cracked"))
		{
			m_layerGrid.Hide();
			m_layerGridCracked.Show();
		}
		else
		{
			m_layerGrid.Show();
			m_layerGridCracked.Hide();
		}
		if (Tools.Have("21_pumpkin"))
		{
			m_layerPumpkin.Hide();
		}
	}

	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	/// <summary>
	/// Loops an animation with random gaps. It hides the animation, waits a random time between min
	/// and max, plays it, and on finish calls itself again with the same range. Assigning onFinish
	/// each round keeps a single restart handler on the animation.
	/// </summary>
	private void PlayAnimationRandom(CompositionSequence anim, float min, float max)
	{
		anim.Hide();
		AddTimer(Randomizer.Float(min, max), delegate
		{
			anim.ShowAndPlay();
			anim.onFinish = delegate
			{
				PlayAnimationRandom(anim, min, max);
			};
		});
	}
}
