/*
 * A zoomed grid view with a chain of tool uses that unlocks a set of finds. Awake hides the berry,
 * pest, paper and bottle zones. Applying the wire cutter to the wire reveals the four berry zones,
 * the pest zone and the bottle zone, and spraying the pest zone then reveals the paper zone. The
 * six finds form one composite task. Its live completion sets a flag that OnToolFoundFinish checks
 * before closing the view, while an already completed task closes the view directly.
 */
using UnityEngine;

public class Scene_07_zoom_grid : ZoomSceneWide
{
  private const string GS_GRID_OPEN = "07_grid_open";
  private const string GS_GRASS_CLEAR = "07_grass_clear";
  private const string GS_GRID_COMPLETE = "07_grid_complete";

  private const string TIP_GRID = "07_grid";
  private const string TIP_GRID_2 = "07_grid2";
  private const string TIP_PEST_1 = "07_zoom_grid_pest";
  private const string TIP_PEST_2 = "07_zoom_grid_pest2";

  private const string S_WIRE = "07/wire";
  private const string S_OPEN_GRID = "07/open_grid";
  private const string S_SPRAY = "07/spray";

  private const string CT_NAME = "07_task_grid";
  private const string T_RED_BARRIES = "07_red_berries";
  private const string T_SHEET_NOTEBOOK = "07_sheet_notebook";
  private const string T_THINER = "07_thinner";
  private const string T_POISON_PLANTS = "08_poison_plants";
  private const string T_WIRE_CUTTER = "07_wire_cutter";

  [SerializeField] private ActiveZone m_zoneBarries1;
  [SerializeField] private ActiveZone m_zoneBarries2;
  [SerializeField] private ActiveZone m_zoneBarries3;
  [SerializeField] private ActiveZone m_zoneBarries4;
  [SerializeField] private ActiveZone m_zonePaper;
  [SerializeField] private ActiveZone m_zonePest;
  [SerializeField] private ActiveZone m_zoneSolventBottle;
  [SerializeField] private ActiveZone m_zoneWire;
  [SerializeField] private ActiveZone m_zoneGridTips;

  [SerializeField] private Sprite m_layerBarries1;
  [SerializeField] private Sprite m_layerBarries2;
  [SerializeField] private Sprite m_layerBarries3;
  [SerializeField] private Sprite m_layerBarries4;
  [SerializeField] private Sprite m_layerBottle;
  [SerializeField] private Sprite m_layerPaper;
  [SerializeField] private Sprite m_layerPlies;

  [SerializeField] private CompositionSequence m_animationWire;
  [SerializeField] private CompositionSequence m_animationSpray;
  [SerializeField] private CompositionSequence m_animationOpening;
  [SerializeField] private CompositionSequence m_animationShake;

  public override void Awake()
  {
    base.Awake();

    m_zoneBarries1.Hide();
    m_zoneBarries2.Hide();
    m_zoneBarries3.Hide();
    m_zoneBarries4.Hide();
    m_zonePaper.Hide();
    m_zonePest.Hide();
    m_zoneSolventBottle.Hide();
    m_layerPlies.Hide();

    m_animationWire.Stop();
    m_animationOpening.Stop();
    m_animationSpray.Stop();
    m_animationShake.StopAndHide();

    ShowTipOnClick(m_zoneGridTips, TIP_GRID, TIP_GRID_2);
  }

  public override void Start()
  {
    base.Start();

    // This handler runs alongside the tips registered by ShowTipOnClick in Awake. The input
    // blocker covers the scene while the opening picture is swapped for the shake animation. When
    // the shake ends, the blocker is removed and the opening picture is rewound and shown again.
    m_zoneGridTips.onMouseClick += delegate (MouseResponder responder) {
      m_inputBlocker.Show();
      m_animationOpening.Hide();
      m_animationShake.ShowAndPlay();
      m_animationShake.onFinish = delegate (CompositionSequence sequence) 
      {
        m_animationShake.StopAndHide();
        m_inputBlocker.Hide();
        m_animationOpening.Rewind(false);
        m_animationOpening.Show();
      };
    };

    m_zoneWire.onMouseClick += delegate (MouseResponder responder)
    {
      // Tips only appear when no inventory tool is held, so clicking with a tool does not also pop
      // a tip. Randomizer.Bool picks one of the two tips.
      if (GenericPanel<InventoryPanel>.instance.activeTool == null) {
        ShowTip(Randomizer.Bool() ? TIP_GRID : TIP_GRID_2);
      }
    };

    m_zonePest.onMouseClick += delegate (MouseResponder responder)
    {
      if (GenericPanel<InventoryPanel>.instance.activeTool == null) {
        ShowTip(Randomizer.Bool() ? TIP_PEST_1 : TIP_PEST_2);
      }
    };

    AddApplyToolTask(T_WIRE_CUTTER, m_zoneWire, delegate (Task task) 
    {
      // Both branches hide the wire and grid-tip zones. In the live branch the found zones appear
      // only after the wire animation and then the opening animation finish, each started from the
      // previous one's onFinish.
      m_zoneWire.Hide();
      m_zoneGridTips.Hide();
      
      if (task.complete == false)
      {
        GameState.Set(GS_GRID_OPEN, true);
        m_layerPlies.Show();
        PlaySound(S_WIRE);
        m_animationWire.ShowAndPlay();
        m_animationWire.onFinish = delegate (CompositionSequence finish) 
        {
          m_animationWire.Hide();
          PlaySound(S_OPEN_GRID);
          m_animationOpening.Play();
          m_animationOpening.onFinish = delegate (CompositionSequence f) 
          {
            m_zoneBarries1.Show();
            m_zoneBarries2.Show();
            m_zoneBarries3.Show();
            m_zoneBarries4.Show();
            m_zonePest.Show();
            m_zoneSolventBottle.Show();
          };
      	};
      }
      else {
        // This branch jumps straight to the end state: the opening picture is shown with the same
        // rewind pair used in the flycatcher view, and all six zones open at once. m_layerPlies is
        // hidden here, while the live branch shows it.
        m_animationWire.Hide();
        m_animationOpening.Show();
        m_animationOpening.Rewind(false);
        m_animationOpening.Rewind(true);
        m_zoneBarries1.Show();
        m_zoneBarries2.Show();
        m_zoneBarries3.Show();
        m_zoneBarries4.Show();
        m_zonePest.Show();
        m_zoneSolventBottle.Show();
        m_layerPlies.Hide();
      }
    }, false);

    AddApplyToolTask(T_POISON_PLANTS, m_zonePest, delegate (Task task) 
    {
      // The pest zone is hidden in both branches. The paper zone appears only after the spray,
      // either when its animation finishes or right away with the spray shown rewound.
      m_zonePest.Hide();
      
      if (task.complete == false)
      {
        PlaySound(S_SPRAY);
        GameState.Set(GS_GRASS_CLEAR, true);
        m_animationSpray.Play();
        m_animationSpray.onFinish = delegate (CompositionSequence finish) 
        {
          m_zonePaper.Show(); 
        };
      }
      else {
        m_animationSpray.Show();
        m_animationSpray.Rewind(true);
        m_zonePaper.Show();
      }
    }, false);

    // Each find needs its zone shown first. The berries and the bottle depend on the wire-cutter
    // task, and the paper depends on the poison-plants task.
    MakeCompositeTask(CT_NAME, new Task[]
      {
        AddFindToolTask(T_RED_BARRIES + "#1", m_layerBarries1.gameObject, m_zoneBarries1, delegate (Task task) 
        {
          if (task.complete == false) {
          }
        }),
        AddFindToolTask(T_RED_BARRIES + "#2", m_layerBarries2.gameObject, m_zoneBarries2, delegate (Task task) 
        {
          if (task.complete == false) {
          }
        }),
        AddFindToolTask(T_RED_BARRIES + "#3", m_layerBarries3.gameObject, m_zoneBarries3, delegate (Task task) 
        {
          if (task.complete == false) {
          }
        }),
        AddFindToolTask(T_RED_BARRIES + "#4", m_layerBarries4.gameObject, m_zoneBarries4, delegate (Task task) 
        {
          if (task.complete == false) {
          }
        }),
        AddFindToolTask(T_SHEET_NOTEBOOK, m_layerPaper.gameObject, m_zonePaper, delegate (Task task) 
        {
          if (task.complete == false) {
          }
        }),
        AddFindToolTask(T_THINER, m_layerBottle.gameObject, m_zoneSolventBottle, delegate (Task task) 
        {
          if (task.complete == false) {
          }
        }),
      }
    ).onComplete += delegate (Task co) {
      // Live completion only records GS_GRID_COMPLETE, and the view then closes from
      // OnToolFoundFinish. An already complete task closes the view after 1.5 seconds here.
      if (co.complete == false)
        GameState.Set(GS_GRID_COMPLETE, true);
      else
        DisableAt(1.5f); 
    };
  }
  
  protected override void OnToolFoundFinish(Tool tool)
  {
    base.OnToolFoundFinish(tool);
    
    if (GameState.Has(GS_GRID_COMPLETE))
      DisableAt(1.5f);
  }
}
