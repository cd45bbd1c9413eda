/*
 * Applying the chest piece with the task not yet complete sets GS_MG_BOX_COMPLETE and raises three
 * hint flags, then closes the zoom after 1.5 seconds. The catacomb and well scenes read that flag
 * to show the open box.
 */
using UnityEngine;

public class Scene_103_zoom_box : ZoomSceneRound
{
  // Game states
  const string GS_MG_BOX_COMPLETE = "103_mg_box_complete";

  // Tools
  const string T_CHEST = "101_piece_of_chest";

  // Elements
  [SerializeField]
  ActiveZone m_zoneApplyChest;

  public override void Awake()
  {
    base.Awake();
  }

  public override void Start()
  {
    base.Start();

    AddApplyToolTask(T_CHEST, m_zoneApplyChest, (task) =>
    {
      m_zoneApplyChest.Hide();

      if (!task.complete)
      {
        GameState.Set("102_aerostat_ready_to_hint", true);
        GameState.Set("102_boat_ready_to_hint", true);
        GameState.Set("102_tower_ready_to_hint", true);
        GameState.Set(GS_MG_BOX_COMPLETE, true);

        DisableAt(1.5f);
      }
    }, false);
  }
}
