/*
 * A zoomed view of a lit UV lamp that the player takes off with the mitten tool, receiving the UV
 * lamp as a new tool. The light animation plays from Start until the mitten is applied. Clicking
 * the lamp with no tool held shows one of two random tips. Every branch of the mitten callback
 * ends by closing the view after 1.5 seconds, either directly or from the found-tool screen's
 * callback.
 */
using UnityEngine;

public class Scene_07_zoom_lamp : ZoomSceneTall
{
  private const string GS_LAMP_OFF = "07_uv_lamp_off";
  private const string GS_GLASS_FOUND = "11_glass_found";
  private const string GS_LAMP_TAKED = "07_zoom_lamp_uv_lamp_taked";

  private const string TIP_LAMP_1 = "07_lamp_1";
  private const string TIP_LAMP_2 = "07_lamp_2";

  private const string T_MITTEN = "07_mitten";
  private const string T_UV_LAMP = "07_uv_lamp";

  [SerializeField] private ActiveZone m_zoneLampOn;

  [SerializeField] private CompositionSequence m_animGetLamp;
  [SerializeField] private CompositionSequence m_animLight;

  public override void Start()
  {
    base.Start();

    m_animLight.Play();

    m_zoneLampOn.onMouseClick += delegate (MouseResponder responder) 
    {
      if (GenericPanel<InventoryPanel>.instance.activeTool == null) {
        ShowTip(Randomizer.Bool() ? TIP_LAMP_1 : TIP_LAMP_2);
      }
    };

    AddApplyToolTask(T_MITTEN, m_zoneLampOn, delegate (Task task) 
    {
      m_zoneLampOn.Hide();
      // The light animation is stopped, hidden and destroyed in both branches.
      m_animLight.StopAndHide();
      m_animLight.Destroy();
      
      if (task.complete == false)
      {
        PlaySound("07/remove_lamp");
        GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
        GameState.Set(GS_LAMP_OFF, true);
        // GS_GLASS_FOUND is only read in this file. When it is set, the mitten's state is reset to
        // 0 and the inventory is reloaded.
        if (GameState.Has(GS_GLASS_FOUND)) {
          Tools.Get(T_MITTEN).state = 0;
          InventoryPanel.Reload(true);
        }
        GameState.Set(GS_LAMP_TAKED, true);
        // The finish handler is attached before Play so that it is already in place when the
        // take-lamp animation ends and hands out the UV lamp.
        m_animGetLamp.onFinish += delegate (CompositionSequence a) 
        {
          ToolFoundScreen.Show(Tools.Add(T_UV_LAMP), delegate (ToolFoundScreen tool)
          {
            DisableAt(1.5f);
          });
        };
        
        m_animGetLamp.Play();
      }
      else {
        // The UV lamp is added only if it is not already held, so this branch never adds a second
        // one.
        if (!Tools.Have(T_UV_LAMP)) {
              ToolFoundScreen.Show(Tools.Add(T_UV_LAMP), delegate (ToolFoundScreen tool)
        {
          DisableAt(1.5f);
        });
        }
        else {
          DisableAt(1.5f);
        }
      }
    }, true);
      
  }
}
