/*
 * Close-up where the slingshot is taken and the button is fitted and then pressed. Applying the
 * button shows the raised button and a press zone, and the press trigger lowers it. The rooftop
 * reads GS_BUTTON_APPLAYED to show its button layer and GS_BUTTON_PRESSED to start the propeller
 * and the vane fall. The close-up closes once the button is pressed and the slingshot is held,
 * checked both in the press trigger and in OnToolFoundFinish, so either order works.
 */
using System;
using UnityEngine;

public class Scene_105_zoom_legs : ZoomSceneWide
{
    private const string GS_BUTTON_PRESSED = "105_zoom_legs_button_pressed";
    private const string GS_BUTTON_APPLAYED = "105_zoom_legs_button_applayed";

    private const string T_SLINGSHOT = "105_slingshot";
    private const string T_BUTTON = "104_button";

    private const string TIP_BUTTON = "105_zoom_02_click_on_button_place";

    [SerializeField] private ActiveZone m_zoneApplyButton;
    [SerializeField] private ActiveZone m_zonePressButton;
    [SerializeField] private ActiveZone m_zoneTakeSlingshot;

    [SerializeField] private Sprite m_layerSlingshot;
    [SerializeField] private Sprite m_layerButtonDown;
    [SerializeField] private Sprite m_layerButtonUp;

    public override void Awake()
    {
        base.Awake();
        m_zonePressButton.Hide();
        m_layerButtonDown.Hide();
        m_layerButtonUp.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddFindToolTask(T_SLINGSHOT, m_layerSlingshot.gameObject, m_zoneTakeSlingshot, delegate(Task task)
        {
            if (task.complete && GameState.Has(GS_BUTTON_PRESSED))
            {
                DisableAt(1.5f);
            }
        });

        AddApplyToolTask(T_BUTTON, m_zoneApplyButton, delegate(Task task)
        {
            m_zoneApplyButton.Hide();
            m_layerButtonUp.Show();
            m_zonePressButton.Show();

            if (task.complete == false)
            {
                GameState.Set(GS_BUTTON_APPLAYED, true);
                PlaySound("105/105_zoom_legs_apply_button");
            }
        }, TIP_BUTTON);

        AddTriggerTask(m_zonePressButton, delegate(Task task)
        {
            m_zonePressButton.Hide();
            m_layerButtonUp.Hide();
            m_layerButtonDown.Show();
			
            if (task.complete == false)
            {
                GameState.Set(GS_BUTTON_PRESSED, true);
                PlaySound("105/105_zoom_legs_press_button");
            }
			
            // This check sits outside the first-time branch, so the completed path also closes the
            // close-up when the slingshot is already held.
            if (Tools.Have(T_SLINGSHOT))
            {
                DisableAt(1.5f);
            }
        }, Cursor.Type.HandAnimated);
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (tool.name == T_SLINGSHOT && GameState.Has(GS_BUTTON_PRESSED))
        {
            DisableAt(1.5f);
        }
    }
}
