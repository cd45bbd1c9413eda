/*
 * Sets up a zoomed view with five blue flowers to find, grouped into one composite task. Finding
 * flowers #1, #3 and #4 sets the three public picked flags; #2 and #5 set none. When the group
 * completes live it only records a done flag, and OnToolFoundFinish closes the view once that flag
 * exists. When the group is already complete, the completion callback closes the view itself.
 */
using UnityEngine;

public class Scene_07_zoom_flowers : ZoomSceneWide
{
  public const string GS_FLOWER_1_PICKED = "07_flower_1_picked";
  public const string GS_FLOWER_2_PICKED = "07_flower_2_picked";
  public const string GS_FLOWER_3_PICKED = "07_flower_3_picked";

  private const string GS_FLOWERS_DONE = "07_flowers_done";
  private const string CT_NAME = "08_flowers_picked";
  private const string T_BLUE_FLOWERS = "07_blue_flowers";

  [SerializeField] private ActiveZone m_zoneFlower1;
  [SerializeField] private ActiveZone m_zoneFlower2;
  [SerializeField] private ActiveZone m_zoneFlower3;
  [SerializeField] private ActiveZone m_zoneFlower4;
  [SerializeField] private ActiveZone m_zoneFlower5;

  [SerializeField] private Sprite m_layerFlower1;
  [SerializeField] private Sprite m_layerFlower2;
  [SerializeField] private Sprite m_layerFlower3;
  [SerializeField] private Sprite m_layerFlower4;
  [SerializeField] private Sprite m_layerFlower5;

  public override void Start()
  {
    base.Start();
    
    MakeCompositeTask (CT_NAME, new Task[] {

      AddFindToolTask(
      T_BLUE_FLOWERS + "#1", 
      m_layerFlower1.gameObject,
      m_zoneFlower1,
      delegate (Task task) 
      {
        // The flag numbering does not follow the flower numbering: #1 sets GS_FLOWER_1_PICKED, #3
        // sets GS_FLOWER_2_PICKED and #4 sets GS_FLOWER_3_PICKED.
        if (task.complete == false)
          GameState.Set(GS_FLOWER_1_PICKED, true);
      }),

      AddFindToolTask(
      T_BLUE_FLOWERS + "#2", 
      m_layerFlower2.gameObject, 
      m_zoneFlower2,
      delegate (Task task) 
      {
        if (task.complete == false) {
        }
      }),

      AddFindToolTask(
      T_BLUE_FLOWERS + "#3", 
      m_layerFlower3.gameObject, 
      m_zoneFlower3,
      delegate (Task task) 
      {
        if (task.complete == false)
          GameState.Set(GS_FLOWER_2_PICKED, true);
      }),

      AddFindToolTask(
      T_BLUE_FLOWERS + "#4", 
      m_layerFlower4.gameObject, 
      m_zoneFlower4,
      delegate (Task task) 
      {
        if (task.complete == false)
          GameState.Set(GS_FLOWER_3_PICKED, true);
      }),

      AddFindToolTask(
      T_BLUE_FLOWERS + "#5", 
      m_layerFlower5.gameObject, 
      m_zoneFlower5,
      delegate (Task task) 
      {
        if (task.complete == false) {
        }
      })

      }).onComplete = delegate (Task task) 
      {
        // The live branch records GS_FLOWERS_DONE but does not close the view; closing happens in
        // OnToolFoundFinish instead. The other branch closes it after 1.5 seconds.
        if (task.complete == false)
          GameState.Set(GS_FLOWERS_DONE, true);
        else
          DisableAt(1.5f);
      };
  }

  protected override void OnToolFoundFinish(Tool tool)
  {
    base.OnToolFoundFinish(tool);
    
    // The base handling runs first. The flag only exists once the whole composite task has
    // completed, so earlier finds leave the view open.
    if (GameState.Has(GS_FLOWERS_DONE))
      DisableAt(1.5f);
  }
}
