/*
 * Lets the player pick up the spatula. OnToolFoundFinish closes the zoom 1.5 seconds after the
 * spatula is found, and the task callback does the same whenever it reports completion.
 */
using UnityEngine;

public class Scene_103_zoom_grid : ZoomSceneRound
{
  // Tools
  const string T_SPATULA = "103_spatula";

  // Elements
  [SerializeField]
  ActiveZone m_zoneTakeSpatula;
  [SerializeField]
  Sprite m_layerSpatula;

  public override void Awake()
  {
    base.Awake();
  }

  public override void Start()
  {
    base.Start();

    AddFindToolTask(T_SPATULA, m_layerSpatula.gameObject, m_zoneTakeSpatula, (task) =>
    {
      if (task.complete)
        DisableAt(1.5f);
    });
  }

  protected override void OnToolFoundFinish(Tool tool)
  {
    base.OnToolFoundFinish(tool);

    if (tool.name == T_SPATULA)
      DisableAt(1.5f);
  }
}
