/*
 * Runs the tree-roots location. Awake hides the portals, zooms and layers of later puzzle states
 * and wires the level and zoom links. Start registers the Beany trigger and the shield search,
 * then calls ValidateLayers. ValidateLayers also runs whenever a zoom closes, and rebuilds the
 * scene from GameState flags and tool usage. Progress made inside the ladder and snail zooms
 * reaches this scene only through those checks. Each movie here sets its flag before playing, so
 * it plays once.
 */
using UnityEngine;

public class Scene_19_tree_roots : QuestScene {
	const string GS_SNAIL_1_COMPLETE = "19_snail_1_complete";
	const string GS_FROM_16_LOC = "16_from_16_loc";

	const string LVL_Z_SNAIL_2 = "19_zoom_snail_2";
	const string LVL_Z_LADDER = "19_zoom_ladder";
	const string LVL_Z_SWAMP = "19_zoom_swamp";
	const string LVL_16_DAIS = "16_dais";
	const string LVL_20_VILLAGE = "20_village";
	const string LVL_22_ENTRANCE_TREE = "22_entrance_tree";

	const string T_SHIELD = "19_shield";
	const string T_FOOD_FOR_SNAILS = "21_food_for_snails";

	const string GS_ZOOM_LADDER_DONE = "19_zoom_ladder_done";
	const string GS_RIGHT_SNAIL_OPEN_PORTAL_PLAYED = "19_right_snail_open_portal_played";

	const string M_BEANY = "19_benny";
	const float MT_BEANY = 19f;

	const string M_RIGHT_SNAIL_OPEN_PORTAL = "19_right_snail_open_portal";
	const float MT_RIGHT_SNAIL_OPEN_PORTAL = 3f;

	const string M_FROM_16 = "16_load_lok_19";
	const float MT_FROM_16 = 7f;
	const string MS_FROM_16 = "19/load_lok_19";

	const string S_MOVIE_BEANY = "19/movie_benny";
	const string S_MOVIE_SNAIL = "19/movie_snail";

	[SerializeField] ActiveZone m_portalBack;
	[SerializeField] ActiveZone m_portalEntranceTree;
	[SerializeField] ActiveZone m_portalVillage;

	[SerializeField] ActiveZone m_zoneFindShield;
	[SerializeField] ActiveZone m_zoneTriggerBenny;
	[SerializeField] ActiveZone m_zoneZoomLadder;
	[SerializeField] ActiveZone m_zoomSnail2;
	[SerializeField] ActiveZone m_zoneZoomSwamp;

	[SerializeField] Sprite m_layerSnailLeftHappy;
	[SerializeField] Sprite m_layerSnailRightHappy;
	[SerializeField] Sprite m_layerBenny;
	[SerializeField] Sprite m_layerShield;
	[SerializeField] Sprite m_layerLeftSpiralClose;
	[SerializeField] Sprite m_layerLeftSpiralOpen;
	[SerializeField] Sprite m_layerRightSpiralClose;
	[SerializeField] Sprite m_layerRightSpiralOpen;

	[SerializeField] DreamscopeRegion m_regionSnailLeft;
	[SerializeField] DreamscopeRegion m_regionSnailRight;
	[SerializeField] DreamscopeRegion m_regionSnailLeftHappy;

	public override void Awake() {
		base.Awake();

		// The village portal, the entrance-tree portal and the swamp zoom start hidden. The Beany
		// trigger or ValidateLayers reveals them once their conditions hold.
		m_portalEntranceTree.Hide();
		m_portalVillage.Hide();
		m_zoneZoomSwamp.Hide();
		m_layerSnailLeftHappy.Hide();
		m_layerSnailRightHappy.Hide();
		m_layerLeftSpiralOpen.Hide();
		m_layerRightSpiralOpen.Hide();
		m_regionSnailLeftHappy.Hide();
		CreateLevelLink(m_portalBack, LVL_16_DAIS, Cursor.Type.MoveDown, true);

		CreateLevelLink(m_portalEntranceTree, LVL_22_ENTRANCE_TREE, Cursor.Type.MoveUp);
		CreateLevelLink(m_portalVillage, LVL_20_VILLAGE, Cursor.Type.MoveUp);

		CreateFSZoomLink(m_zoneZoomSwamp, LVL_Z_SWAMP, Cursor.Type.MoveDown);

		CreateZoomLink(m_zoneZoomLadder, LVL_Z_LADDER);

		CreateZoomLink(m_zoomSnail2, LVL_Z_SNAIL_2);
	}

	public override void Start() {
		base.Start();

		Profiles.current.journal.AddPage("Chapter_03/Story_03_17");

		AudioSystem.PlaySound("episode_3");

		// trigger Beany
		AddTriggerTask(m_zoneTriggerBenny, delegate(Task task) {
			// The layer changes run on the first trigger and again whenever the callback runs with
			// task.complete already true. Either way the left snail's happy state is rebuilt; only
			// the flag, sound, movie and tip are first-time only.
			m_zoneTriggerBenny.Hide();
			m_layerBenny.Hide();
			m_portalVillage.Show();
			m_layerSnailLeftHappy.Show();
			m_regionSnailLeft.Hide();
			m_regionSnailLeftHappy.Show();

			if (!task.complete) {
				GameState.Set(GS_SNAIL_1_COMPLETE);
				PlaySound(S_MOVIE_BEANY);
				Movie movie = PlayMovie(M_BEANY , MT_BEANY);
				movie.onFinish += delegate() {
					StopSound(S_MOVIE_BEANY);
					ShowTip("19_after_movie_with_beany");
				};
				// The spiral swap runs right after the movie starts and is not deferred to
				// onFinish. The else branch repeats the same swap.
				m_layerLeftSpiralClose.Hide();
				m_layerLeftSpiralOpen.Show();
			} else {
				m_layerLeftSpiralClose.Hide();
				m_layerLeftSpiralOpen.Show();
			}
		}, Cursor.Type.HandAnimated);

		AddFindToolTask(T_SHIELD, m_layerShield.gameObject, m_zoneFindShield, delegate(Task task) {
			m_zoneFindShield.Hide();
		});

		// The trigger and shield tasks are registered before this check runs.
		ValidateLayers();
	}

	/// <summary>
	/// Closing a zoom may have set flags or used tools, so the layers are re-derived here.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom) {
		base.OnZoomClose(zoom);

		ValidateLayers();
	}

	/// <summary>
	/// Apart from the two movie blocks, every block only reads persistent state. Repeated calls
	/// therefore reapply the same layers without changing progress.
	/// </summary>
	void ValidateLayers() {
		if (!GameState.Has(GS_FROM_16_LOC)) {
			GameState.Set(GS_FROM_16_LOC);
			PlaySound(MS_FROM_16);
			Movie movie = PlayMovie(M_FROM_16, MT_FROM_16);
			movie.onFinish += delegate() {
				StopSound(MS_FROM_16);
			};
			// Detaching sets the movie's parent to null, so it becomes a scene root and is no
			// longer moved or destroyed with its former parent.
			movie.transform.parent = null;
		}

		// The ladder zoom sets GS_ZOOM_LADDER_DONE once it is finished. The ladder link then
		// hides; the swamp link shows unless "19_zoom_swamp_disabled" is set, in which case
		// "19_zoom_ladder_disabled" is set instead.
		if (GameState.Has(GS_ZOOM_LADDER_DONE)) {
			m_zoneZoomLadder.Hide();
			if (!GameState.Has("19_zoom_swamp_disabled")) {
				m_zoneZoomSwamp.Show();
			} else {
				GameState.Set("19_zoom_ladder_disabled");
			}
		}

		// With this flag set, the right snail shows happy, its spiral opens, its region hides and
		// the entrance-tree portal appears.
		if (GameState.Has("19_zoom_snail_2_disabled")) {
			m_portalEntranceTree.Show();
			m_layerSnailRightHappy.Show();
			m_layerRightSpiralClose.Hide();
			m_layerRightSpiralOpen.Show();
			m_regionSnailRight.Hide();
		}

		// Runs after the snail food has been used and only while the movie flag is unset. Setting
		// the flag first keeps later zoom closes from replaying the movie.
		if (Tools.AlreadyBeenUsed(T_FOOD_FOR_SNAILS) && !GameState.Has(GS_RIGHT_SNAIL_OPEN_PORTAL_PLAYED)) {
			GameState.Set(GS_RIGHT_SNAIL_OPEN_PORTAL_PLAYED);
			PlaySound(S_MOVIE_SNAIL);
			Movie movie = PlayMovie(M_RIGHT_SNAIL_OPEN_PORTAL, MT_RIGHT_SNAIL_OPEN_PORTAL);
			movie.onFinish += delegate() {
				StopSound(S_MOVIE_SNAIL);
			};
		}
	}
}
