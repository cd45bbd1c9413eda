/*
 * Runs the catacomb hub scene. Awake wires click zones to level, zoom and minigame links and hides
 * what later progress reveals; Start begins music, ambient animations and the first-visit tip.
 * Progress lives in GameState flags and tool records that the zoom scenes write. ValidateLayers
 * reads them and shows or hides layers, portals and zones to match. It runs at Start and again
 * whenever a zoom closes, so a change made inside a zoom appears as soon as the player returns.
 */
using System;
using UnityEngine;

public class Scene_103_catacomb : QuestScene
{
  // Game states
  const string GS_DOOR_OPEN = "103_door_open";
  const string GS_BARREL_DOWN = "103_barrel_down";
  const string GS_WATER_UP = "103_water_up";
  const string GS_PORTAL_112_OPENED_TIP = "103_portal_to_112_opened_tip_showed";
  const string GS_RIGHT_DOOR_OPENED_ANIM_PLAYED = "103_right_door_opened_anim_played";
  const string GS_MG_BOX_COMPLETE = "103_mg_box_complete";

  // Tools
  const string T_BINOCULARUS = "103_binoculars";
  const string T_SPATULA= "103_spatula";
  const string T_SPLINTER = "110_splinter";
  const string T_KEY = "106_key";
  const string T_WRENCH = "101_wrench";

  // Tip
  const string TIP_RIGHT_DOOR = "103_click_on_right_door";
  const string TIP_ON_FIRST_VISIT = "103_on_first_visit";
  const string TIP_ON_BARREL_FALL = "103_on_barrel_fall";
  const string TIP_PORTAL_112_OPENED = "103_portal_to_112_opened";

  // Levels
  const string LVL_101_ARMOR = "101_armor";
  const string LVL_108 = "108_elevator";
  const string LVL_112 = "112_mine_entrance";
  const string LVL_Z_WELL = "103_zoom_well";
  const string LVL_Z_GRID = "103_zoom_grid";
  const string LVL_Z_DOOR = "103_zoom_door";
  const string LVL_Z_BARREL = "103_zoom_barrel";
  const string LVL_MG_CRYSTALS = "103_mg_cristals";
  const string LVL_MG_STINGS = "103_mg_stings";

  // Music
  const string S_MAIN_IDLE = "103/103_main_idle";

  // Elements
  [SerializeField]
  ActiveZone m_portal108;
  [SerializeField]
  ActiveZone m_portal112;
  [SerializeField]
  ActiveZone m_portalBack;
  [SerializeField]
  ActiveZone m_zoneMgCrystals;
  [SerializeField]
  ActiveZone m_zoneZoomBarrel;
  [SerializeField]
  ActiveZone m_zoneZoomGrid;
  [SerializeField]
  ActiveZone m_zoneZoomWell;
  [SerializeField]
  ActiveZone m_zoneZoomDoor;
  [SerializeField]
  ActiveZone m_zoneTipRightDoor;

  [SerializeField]
  Sprite m_layerSpatula;
  [SerializeField]
  Sprite m_layerWaterUp;
  [SerializeField]
  Sprite m_layerWaterDown;
  [SerializeField]
  Sprite m_layerFixtureUp;
  [SerializeField]
  Sprite m_layerFixtureDown;
  [SerializeField]
  Sprite m_layerBarrelUp;
  [SerializeField]
  Sprite m_layerBarrelDown;
  [SerializeField]
  Sprite m_layerCrystalPanelComplete;
  [SerializeField]
  Sprite m_layerCrystalPanelReady;
  [SerializeField]
  Sprite m_layerLeftDoorClosed;
  [SerializeField]
  Sprite m_layerLeftDoorOpened;
  [SerializeField]
  Sprite m_layerBinocular;
  [SerializeField]
  Sprite m_layerOpenBox;

  [SerializeField]
  CompositionSequence m_animOpenDoors;
  [SerializeField]
  CompositionSequence m_animationDrop;
  [SerializeField]
  CompositionSequence m_animationRat1;
  [SerializeField]
  CompositionSequence m_animationRat2;

  public override void Awake()
  {
    base.Awake();

    // A click on the door zone adds one journal page. The crystal zone has two handlers, so one
    // click on it adds both of its pages.
    m_zoneZoomDoor.onMouseClick += (responder) => Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_08");
    m_zoneMgCrystals.onMouseClick += (responder) => Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_09");
    m_zoneMgCrystals.onMouseClick += (responder) => Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_10");

    CreateLevelLink(m_portal108, LVL_108);
    CreateLevelLink(m_portal112, LVL_112);
    CreateLevelLink(m_portalBack, LVL_101_ARMOR, Cursor.Type.MoveDown);

    CreateZoomLink(m_zoneZoomBarrel, LVL_Z_BARREL);
    CreateZoomLink(m_zoneZoomGrid, LVL_Z_GRID);
    CreateZoomLink(m_zoneZoomWell, LVL_Z_WELL);

    CreateMGLink(m_zoneZoomDoor, LVL_MG_STINGS, Cursor.Type.Zoom);
    CreateMGLink(m_zoneMgCrystals, LVL_MG_CRYSTALS, Cursor.Type.Zoom);

    m_portal112.Hide();
    m_portal108.Hide();
    m_layerBinocular.Hide();
    m_layerOpenBox.Hide();
    // The door animation is held still here; only ValidateLayers plays or rewinds it, after the
    // crystals minigame.
    m_animOpenDoors.Stop();
  }

  public override void Start()
  {
    // Show tip when entering for the first time.
    if (!GameState.Has(name + "_visited"))
      AddTimer(0.25f, t => ShowTip(TIP_ON_FIRST_VISIT));

    base.Start();

    AudioSystem.PlayMusic("episode_4");
    PlaySound(S_MAIN_IDLE, true);

    Profiles.current.journal.AddPage("Chapter_05_CE/Story_CE_06_07");

    ShowTipOnClick(m_zoneTipRightDoor, TIP_RIGHT_DOOR);

    // The drip replays after a random 3 to 6 second wait. One of the two rat animations plays
    // after a random 5 to 13 second wait.
    PlayAnimationRandom(m_animationDrop, 3f, 6f);
    PlayTwoAnimationRandom(m_animationRat1, m_animationRat2, 5f, 13f);

    ValidateLayers();
  }

  public override void OnZoomClose(ZoomScene zoom)
  {
    base.OnZoomClose(zoom);

    ValidateLayers();

    // The barrel zoom sets GS_BARREL_DOWN as soon as the wrench is applied, so this tip shows
    // whenever that zoom closes with the flag set. Nothing here limits it to once.
    if (GameState.Has(GS_BARREL_DOWN) && zoom.name == LVL_Z_BARREL)
      ShowTip(TIP_ON_BARREL_FALL);
  }

  /// <summary>
  /// Hides the sequence, waits a random min..max seconds, plays it, and on finish calls itself
  /// again, so it loops for as long as the scene runs. onFinish is assigned with =, which replaces
  /// the previous handler instead of stacking one per cycle.
  /// </summary>
  void PlayAnimationRandom(CompositionSequence anim, float min, float max)
  {
    anim.StopAndHide();

    AddTimer(Randomizer.Float(min, max), (timer) =>
    {
      anim.ShowAndPlay();
      anim.onFinish = (a) => PlayAnimationRandom(anim, min, max);
    });
  }
  /// <summary>
  /// Same loop over two sequences. Both are hidden, then a coin flip picks which one plays after
  /// the delay. The flip is redone every cycle, so the same one can play twice in a row.
  /// </summary>
  void PlayTwoAnimationRandom(CompositionSequence anim1, CompositionSequence anim2, float min, float max)
  {
    anim1.StopAndHide();
    anim2.StopAndHide();

    CompositionSequence animToPlay = Randomizer.Bool() ? anim1 : anim2;

    AddTimer(Randomizer.Float(min, max), (timer) =>
    {
      animToPlay.ShowAndPlay();
      animToPlay.onFinish = (a) => PlayTwoAnimationRandom(anim1, anim2, min, max);
    });
  }

  void ValidateLayers()
  {
    // Well stuff
    if (GameState.Has(GS_BARREL_DOWN) && !Tools.Have(T_BINOCULARUS))
    {
      // With the barrel down and no binoculars, the fallen barrel and fixture show. With the
      // barrel down and the binoculars held, neither branch runs and these four layers keep their
      // last visibility.
      m_layerFixtureUp.Hide();
      m_layerFixtureDown.Show();
      m_layerBarrelUp.Hide();
      m_layerBarrelDown.Show();
    }
    else if (!GameState.Has(GS_BARREL_DOWN))
    {
      m_layerFixtureUp.Show();
      m_layerFixtureDown.Hide();
      m_layerBarrelUp.Show();
      m_layerBarrelDown.Hide();
    }

    m_zoneTipRightDoor.visible = !GameState.Has("103_mg_cristals_complete");

    if (Tools.Have(T_SPATULA))
      m_layerSpatula.Hide();

    if (GameState.Has(GS_WATER_UP))
    {
      m_layerWaterUp.Show();
      m_layerWaterDown.Hide();
    }
    else
    {
      m_layerWaterUp.Hide();
      m_layerWaterDown.Show();
    }

    if (GameState.Has(GS_MG_BOX_COMPLETE))
    {
      m_layerOpenBox.Show();

      if (Tools.Have(T_BINOCULARUS))
        m_layerBinocular.Hide();
      else
        m_layerBinocular.Show();
    }

    // Right area stuff
    m_portal112.visible = GameState.Has("103_mg_cristals_complete");
    m_layerCrystalPanelComplete.visible = GameState.Has("103_mg_cristals_complete");
    if (GameState.Has("103_mg_cristals_complete"))
    {
      // The first time the crystals flag is seen, SetIfNot returns true and the door sound and
      // animation play. On later calls the sequence is rewound instead of played.
      if (GameState.SetIfNot(GS_RIGHT_DOOR_OPENED_ANIM_PLAYED, true))
      {
        PlaySound("103/103_main_open_doors");
        m_animOpenDoors.Play();
      }
      else
      {
        m_animOpenDoors.Rewind(false);
        m_animOpenDoors.Rewind(true);
      }
    }

    m_layerCrystalPanelReady.visible = Tools.AlreadyBeenUsed(T_SPLINTER) && !GameState.Has("103_mg_cristals_complete");
    m_zoneMgCrystals.visible = !GameState.Has("103_mg_cristals_complete");
    m_layerLeftDoorClosed.visible = !GameState.Has("103_mg_stings_complete");
    m_layerLeftDoorOpened.visible = GameState.Has("103_mg_stings_complete");

    // This overrides the barrel-up visibility set in the well block above: once the wrench has
    // been used, the upright barrel stays hidden whatever GS_BARREL_DOWN says.
    m_layerBarrelUp.visible = !Tools.AlreadyBeenUsed(T_WRENCH);

    m_portal108.visible = GameState.Has("103_mg_stings_complete");
    m_zoneZoomDoor.visible = !GameState.Has("103_mg_stings_complete");

    // The well zoom sets this flag when its box zone is clicked and clears it in its own Awake.
    // While it is set, each ValidateLayers call opens the well zoom again.
    if (GameState.Has("103_mg_box_will_opened"))
      OpenZoom(m_zoneZoomWell);

    // Tips
    if (GameState.Has("103_mg_cristals_complete") && GameState.SetIfNot(GS_PORTAL_112_OPENED_TIP, true))
      ShowTip(TIP_PORTAL_112_OPENED);
  }
}
