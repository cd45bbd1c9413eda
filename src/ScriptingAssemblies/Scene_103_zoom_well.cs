/*
 * Runs the well zoom. The ratchet step raises the water and reveals the box minigame zone, and the
 * binoculars are then taken from the opened box. Awake sets the barrel and cork layers by whether
 * the wrench was used in the barrel zoom, and Start registers the ratchet and binocular tasks.
 * ValidateLayers runs at Start and on each zoom close, and switches the box to its open state once
 * GS_MG_BOX_COMPLETE is set.
 */
using System;
using UnityEngine;

public class Scene_103_zoom_well : ZoomSceneWide
{
  // Ga states
  const string GS_MG_BOX_COMPLETE = "103_mg_box_complete";
  /// <summary>
  /// While this flag is set, the catacomb scene opens this zoom again from its ValidateLayers.
  /// </summary>
  public const string GS_MG_WILL_OPENED = "103_mg_box_will_opened";

  const string GS_WATER_UP = "103_water_up";

  // Tools
  const string T_RATCHET = "102_ratchet";
  const string T_BINOCULARUS = "103_binoculars";
  const string T_WRENCH = "101_wrench";

  // Tip
  const string TIP_CHEST = "103_zoom_01_click_on_chast_if_barrel_closed";
  const string TIP_RATCHET = "103_zoom_01_click_on_cork";
  const string TIP_ON_BOX_UP = "103_zoom_well_on_box_up";

  // Levels
  const string LVL_MG_BOX = "103_mg_box";

  // Elements
  [SerializeField]
  ActiveZone m_zoneApplyRatchet;
  [SerializeField]
  ActiveZone m_zoneMgBox;
  [SerializeField]
  ActiveZone m_zoneTakeBinocularus;
  [SerializeField]
  ActiveZone m_zoneTipChest;

  [SerializeField]
  CompositionElement m_layerCork;
  [SerializeField]
  CompositionElement m_layerCorkMask;
  [SerializeField]
  Sprite m_layerBarrel;
  [SerializeField]
  Sprite m_layerBarrleMask;
  [SerializeField]
  Sprite[] m_layersBoxOpened;
  [SerializeField]
  Sprite m_layerBinoculars;

  [SerializeField]
  CompositionSequence m_layerBoxClosed;

  [SerializeField]
  CompositionSequence m_animCork;
  [SerializeField]
  CompositionSequence m_animWaterIdleBegin;
  [SerializeField]
  CompositionSequence m_animWaterIdleEnd;

  // Music
  const string S_WELL_CORK = "103/103_zoom_well_cork";
  const string S_WELL_IDLE = "103/103_zoom_well_idle";
  const string S_WELL_WATER_IDLE = "103/103_zoom_well_water_idle";
  const string S_WELL_WATER_POURING = "103/103_zoom_well_water_pouring";


  public override void Awake()
  {
    base.Awake();

    // Clearing the flag on each load stops the catacomb from reopening this zoom again; only a
    // fresh click on the box zone sets it.
    GameState.Remove(GS_MG_WILL_OPENED);
    m_zoneMgBox.onMouseClick += (resp) => GameState.Set(GS_MG_WILL_OPENED, true);
    CreateMGLink(m_zoneMgBox, LVL_MG_BOX, Cursor.Type.Zoom);

    m_zoneMgBox.Hide();
    m_zoneTakeBinocularus.Hide();
    m_animCork.Rewind(true);
    m_animCork.Rewind(false);
    m_animCork.StopAndHide();
    m_animWaterIdleBegin.Play();
    m_animWaterIdleEnd.StopAndHide();

    // These layers and the ratchet zone show only after the wrench was used, that is, once the
    // barrel has been dropped in the barrel zoom.
    m_layerCork.visible = Tools.AlreadyBeenUsed(T_WRENCH);
    m_layerCorkMask.visible = Tools.AlreadyBeenUsed(T_WRENCH);
    m_layerBarrleMask.visible = Tools.AlreadyBeenUsed(T_WRENCH);
    m_layerBarrel.visible = Tools.AlreadyBeenUsed(T_WRENCH);
    m_zoneApplyRatchet.visible = Tools.AlreadyBeenUsed(T_WRENCH);

    foreach (Sprite box in m_layersBoxOpened)
      box.Hide();
  }

  public override void Start()
  {
    base.Start();

    // The hint flag raised by the barrel zoom is reset on entry, and RegisterMiniQuestInfo ties
    // the ratchet zone to that flag.
    if (GameState.Has("103_zoom_well_ready_to_hint"))
      GameState.Set("103_zoom_well_ready_to_hint", false);

    GlobalHint.RegisterMiniQuestInfo(name, m_zoneApplyRatchet.name, "103_zoom_well_ready_to_hint", true);

    PlaySound(S_WELL_IDLE, true);

    ShowTipOnClick(m_zoneTipChest, TIP_CHEST);
    AddApplyToolTask(T_RATCHET, m_zoneApplyRatchet, (task) =>
    {
      m_zoneTipChest.Hide();
      m_zoneApplyRatchet.Hide();
      m_animWaterIdleBegin.Hide();

      // If the task is not yet complete, input is blocked while the cork animation runs. Its
      // finish handler unblocks input, loops the end water idle and shows the box tip. The cork
      // sound chains into the pouring sound.
      if (!task.complete)
      {
        GameState.Set(GS_WATER_UP, true);
        m_inputBlocker.Show();
        m_zoneMgBox.Show();
        m_animCork.onFinish += (sequence) => 
        {
          m_inputBlocker.Hide();
          m_animCork.Hide();
          PlaySound(S_WELL_WATER_IDLE);
          m_animWaterIdleEnd.ShowAndPlay();
          ShowTip(TIP_ON_BOX_UP);
        };

        PlaySound(S_WELL_CORK).onFinish += (sound) => PlaySound(S_WELL_WATER_POURING);
        m_animCork.ShowAndPlay();
      }
      else
      {
        // If the task is already complete, the zoom jumps straight to the end state, with no cork
        // animation and no input block.
        m_animCork.Hide();
        PlaySound(S_WELL_WATER_IDLE);
        m_animWaterIdleEnd.ShowAndPlay();
        m_zoneMgBox.Show();
        m_layerCork.Hide();
        m_layerCorkMask.Hide();
      }
    }, TIP_RATCHET, false);

    // Picking up the binoculars raises the three hint flags, and OnToolFoundFinish closes the zoom
    // after 1.5 seconds.
    AddFindToolTask(T_BINOCULARUS, m_layerBinoculars.gameObject, m_zoneTakeBinocularus, (task) =>
    {
      GameState.Set("102_aerostat_ready_to_hint", true);
      GameState.Set("102_boat_ready_to_hint", true);
      GameState.Set("102_tower_ready_to_hint", true);
    });

    ValidateLayers();
  }

  protected override void OnToolFoundFinish(Tool tool)
  {
    base.OnToolFoundFinish(tool);
    if (tool.name == T_BINOCULARUS)
      DisableAt(1.5f);
  }

  public override void OnZoomClose(ZoomScene zoom)
  {
    base.OnZoomClose(zoom);

    ValidateLayers();
  }

  void ValidateLayers()
  {
    // Once the box is done, the binocular pickup zone replaces the minigame zone and the open
    // sprites replace the closed box.
    if (GameState.Has(GS_MG_BOX_COMPLETE))
    {
      m_zoneMgBox.Hide();
      m_zoneTakeBinocularus.Show();
      m_layerBoxClosed.Hide();

      foreach (Sprite box in m_layersBoxOpened)
        box.Show();
    }
  }
}
