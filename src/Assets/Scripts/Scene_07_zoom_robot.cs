/*
 * A zoomed view of a broken robot that plays an idle sound and hides a clock key to find. The
 * key's shadow is hidden whenever the task callback runs. A live find sets GS_KEY_FOUND, and the
 * view closes 1.5 seconds after OnToolFoundFinish sees the key; an already found key closes it
 * directly.
 */
using UnityEngine;

public class Scene_07_zoom_robot : ZoomSceneRound
{
  private const string GS_KEY_FOUND = "07_key_found";

  private const string T_KEY_CLOCK = "07_key_clock";

  private const string S_IDLE = "07/broken_robot_idle";

  [SerializeField] private ActiveZone m_zonePickedKey;

  [SerializeField] private Sprite m_layerKey;
  [SerializeField] private Sprite m_layerKeyShadow;

  public override void Start()
  {
    base.Start();
    
    PlayInternoise(S_IDLE);

    AddFindToolTask(T_KEY_CLOCK, m_layerKey.gameObject, m_zonePickedKey, delegate (Task task) 
    {
      m_layerKeyShadow.Hide();
      
      if (task.complete == false) {
        GameState.Set(GS_KEY_FOUND, true);
      }
      else {
        DisableAt(1.5f);
      }
    });
  }

  protected override void OnToolFoundFinish(Tool tool)
  {
    base.OnToolFoundFinish(tool);

    if (tool.name == T_KEY_CLOCK)
      DisableAt(1.5f);
  }
}
