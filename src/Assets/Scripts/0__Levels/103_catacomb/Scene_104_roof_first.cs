/*
 * Runs the roof location that links to four close-up zoom scenes and two neighbouring levels, and
 * keeps its background sprites in step with puzzle progress. Awake wires the links and hides the
 * layers that appear only later. Start plays a one-time intro and registers the string-bag pickup.
 * ValidateLayers rebuilds the visible state from GameState flags and tool records, at Start and
 * whenever a zoom closes, so progress made inside a zoom shows here on return.
 */
using UnityEngine;

public class Scene_104_roof_first : QuestScene {
	private const string LVL_102_GETWAY = "102_getway";
	private const string LVL_105_ROOF_SECOND = "105_roof_2";

	private const string LVL_Z_LAMP = "104_zoom_lamp";
	private const string LVL_Z_TUBE = "104_zoom_tube";
	private const string LVL_Z_WATERPIPE = "104_zoom_waterpipe";
	private const string LVL_ZOOM_ATTIC = "104_zoom_attic";

	private const string T_STRING_BAG = "104_string_bag";
	private const string T_CANDLE = "104_candle";
	private const string T_BUTTON = "104_button";
	private const string T_HORN = "104_horn";
    private const string T_BEETLE = "104_beetle";
    private const string T_GUNPOWDER = "104_gunpowder";
	private const string T_BEDSHEETS = "104_bedsheets";
	private const string T_STRINGBAG_WITH_BALLS = "104_stringbag_with_balls";
    private const string T_PIN = "105_pin";
	private const string T_CLIP = "105_clip";
	private const string T_RING = "105_ring";

	private const string GS_104_ZOOM_WATERPIPE_HORN_FOUND = "104_zoom_waterpipe_horn_found";

	private const string S_MAIN_IDLE = "104/104_main_idle";

	private const string TIP_ON_FIRST_VISIT = "104_on_first_visit";

	[SerializeField] ActiveZone m_portalBack;
	[SerializeField] ActiveZone m_portalRoofSecond;

	/* zoom, cloooose up */
	[SerializeField] ActiveZone m_zoneZoomLamp;
	[SerializeField] ActiveZone m_zoneZoomTube;
	[SerializeField] ActiveZone m_zoneZoomWaterpipe;
	[SerializeField] ActiveZone m_zoneZoomAttic;
	/* find items */
	[SerializeField] ActiveZone m_zoneFindStringBag;
	/* sprites with items */
	[SerializeField] Sprite m_layerStringBag;
	[SerializeField] Sprite m_layerHorn;

	/* layers */
	[SerializeField] Sprite m_layerLampGlass;
	[SerializeField] Sprite m_layerWaterpipeChacked;
	[SerializeField] Sprite m_layerWaterpipeNormal;
	[SerializeField] Sprite m_layerAtticDoorClosed;
	[SerializeField] Sprite m_layerAtticDoorOpened;
	[SerializeField] Sprite m_layerAtticRing;

	[SerializeField] CompositionSequence m_animCandleIdle;

	public override void Awake () {
		base.Awake ();
		// init zoom scenes
		CreateZoomLink (m_zoneZoomLamp, LVL_Z_LAMP);
		CreateZoomLink (m_zoneZoomTube, LVL_Z_TUBE);
		CreateZoomLink (m_zoneZoomWaterpipe,  LVL_Z_WATERPIPE);
		CreateZoomLink (m_zoneZoomAttic, LVL_ZOOM_ATTIC);
		// init navigation
		CreateLevelLink (m_portalBack, LVL_102_GETWAY, Cursor.Type.MoveDown, true);
		CreateLevelLink (m_portalRoofSecond, LVL_105_ROOF_SECOND, Cursor.Type.MoveRightUp);
		// These three layers start hidden, and ValidateLayers is the only code here that shows
		// them again.
		m_layerWaterpipeChacked.Hide ();
		m_layerHorn.Hide ();
        m_layerAtticRing.Hide();
    }

	public override void Start() {
		base.Start();

		// The block runs only when SetIfNot returns true, so once the flag is stored later visits
		// skip the intro; the tip waits 0.25 s after the movie finishes.
		if (GameState.SetIfNot("104_first_visit", true)){
			Movie movie = PlayMovie("104_load", 8);
			movie.onFinish += ()=>{
				AddTimer(0.25f, (timer) => {
					ShowTip(TIP_ON_FIRST_VISIT);
				});
			};
		}
		AudioSystem.PlayInternoise(S_MAIN_IDLE);
		AudioSystem.PlayMusic("roboti_zamok_1");

		// adding tasks
		AddFindToolTask (T_STRING_BAG, m_layerStringBag.gameObject, m_zoneFindStringBag);

		ValidateLayers ();
	}

	/// <summary>
	/// Zoom scenes change GameState and tools, so the roof layers are recomputed each time one
	/// closes.
	/// </summary>
	public override void OnZoomClose (ZoomScene zoom) {
		base.OnZoomClose (zoom);
		ValidateLayers ();
	}

	public void ValidateLayers () {
		// waterpipe
		if (GameState.Has (GS_104_ZOOM_WATERPIPE_HORN_FOUND)) {
			m_layerHorn.Hide ();
			m_layerWaterpipeChacked.Show ();
			m_layerWaterpipeNormal.Hide ();
		}
		else if (Tools.AlreadyBeenUsed (T_PIN)) {
			m_layerWaterpipeChacked.Show ();
			m_layerWaterpipeNormal.Hide ();
			m_layerHorn.Show ();
		}
		else {
			m_layerHorn.Hide ();
		}

		// attic
		m_layerAtticDoorClosed.visible = ! GameState.Has("104_zoom_attic_dor_opened");
		m_layerAtticDoorOpened.visible = GameState.Has ("104_zoom_attic_dor_opened");
		m_layerAtticRing.visible = Tools.AlreadyBeenUsed (T_RING) && ! GameState.Has ("104_zoom_attic_dor_opened");
		// lamp
		if (Tools.AlreadyBeenUsed (T_CLIP)) {
			m_layerLampGlass.Show ();
		}
		else {
			m_layerLampGlass.Hide ();
		}

		// This only hides the idle candle once the candle is held; nothing in this method shows it
		// again.
		if ( Tools.Have (T_CANDLE)) {
			m_animCandleIdle.Hide ();
		}
	}
}
