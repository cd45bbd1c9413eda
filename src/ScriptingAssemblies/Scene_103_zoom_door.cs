/*
 * Applying the key with the task not yet complete sets GS_DOOR_OPEN and closes the zoom after 1.5
 * seconds.
 */
using UnityEngine;

public class Scene_103_zoom_door : ZoomSceneWide
{
  // Ga states
  const string GS_DOOR_OPEN = "103_door_open";

  // Tools
  const string T_KEY = "106_key";

  // Elements
  [SerializeField]
  ActiveZone m_zoneApplyKey;

  public override void Awake()
  {
    base.Awake();
  }

  public override void Start()
  {
    base.Start();

    AddApplyToolTask(T_KEY, m_zoneApplyKey, (task) =>
    {
      m_zoneApplyKey.Hide();

      if (!task.complete)
      {
        GameState.Set(GS_DOOR_OPEN, true);
        DisableAt(1.5f);
      }
    }, false);
  }
}
