/*
 * Combination safe whose three digit wheels hold one number from 0 to 999 in currentCode. Each up
 * or down button changes one decimal digit with wrap-around and plays a click. DoUpdate redraws
 * the three digit sprites and calls Unlock every frame. Once the code equals m_password, Unlock
 * shows the handle zone and detaches the digit handlers, so the code stays fixed. Opening the
 * handle reveals the TNT find zone, the rocket part is a separate find task, and DisableAt is
 * called once both items are collected.
 */
using System;
using UnityEngine;

public class Scene_112_zoom_safe : ZoomSceneTall
{
    private const string GS_ON_COMPLETE = "112_code_complete";
    private const string GS_ROCKET_PART_2_ALREADY_HAVE = "112_zoom_safe_rocket_part_already_have";
    private const string T_TNT = "112_tnt";
    private const string T_ROCKET_PART = "112_rocket_cone";
    private const string TIP_CODE = "112_zoom_02_click_on_door";
    private const string LVL_113_Z_TRAIN = "113_zoom_train";

    [SerializeField] private ActiveZone m_zoneHandler;
    [SerializeField] private ActiveZone m_zoneFindRocketPart;
    [SerializeField] private ActiveZone m_zoneFindTnt;
    [SerializeField] private ActiveZone m_zoneTipCode;

    /// <summary>
    /// Serialized, so each scene instance can set its own value; Unlock compares it with
    /// currentCode every frame.
    /// </summary>
    [SerializeField] private int m_password = 123;

    [SerializeField] private Button m_buttonUp1;
    [SerializeField] private Button m_buttonDown1;
    [SerializeField] private Sprite m_layerNumber1;
    [SerializeField] private Button m_buttonUp2;
    [SerializeField] private Button m_buttonDown2;
    [SerializeField] private Sprite m_layerNumber2;
    [SerializeField] private Button m_buttonUp3;
    [SerializeField] private Button m_buttonDown3;
    [SerializeField] private Sprite m_layerNumber3;

    [SerializeField] private Sprite m_layerRocketPart;
    [SerializeField] private Sprite m_layerTnt;
    [SerializeField] private Sprite m_layerDoorClosed;
    [SerializeField] private Sprite m_layerDoorOpened;
    [SerializeField] private Sprite m_layerDoorPart;
    [SerializeField] private Sprite m_layerHandler;
    [SerializeField] private Sprite m_layerHandlerShadow;

    /// <summary>
    /// Holds the hundreds, tens and units digits as one number; it starts at 0, and the button
    /// handlers keep it within 0 to 999.
    /// </summary>
    private int currentCode;

    public override void Awake()
    {
        base.Awake();
        m_zoneHandler.Hide();
        m_zoneFindTnt.Hide();

        // Each button gets two handlers: the digit change, which Unlock later removes, and a click
        // sound, which stays attached.
        m_buttonDown1.onMouseClick += ButtonDownMouseClick1;
        m_buttonDown1.onMouseClick += responder => { PlaySound("112/112_zoom_safe_button"); };
        m_buttonUp1.onMouseClick += ButtonUpMouseClick1;
        m_buttonUp1.onMouseClick += responder => { PlaySound("112/112_zoom_safe_button"); };

        m_buttonDown2.onMouseClick += ButtonDownMouseClick2;
        m_buttonDown2.onMouseClick += responder => { PlaySound("112/112_zoom_safe_button"); };
        m_buttonUp2.onMouseClick += ButtonUpMouseClick2;
        m_buttonUp2.onMouseClick += responder => { PlaySound("112/112_zoom_safe_button"); };

        m_buttonDown3.onMouseClick += ButtonDownMouseClick3;
        m_buttonDown3.onMouseClick += responder => { PlaySound("112/112_zoom_safe_button"); };
        m_buttonUp3.onMouseClick += ButtonUpMouseClick3;
        m_buttonUp3.onMouseClick += responder => { PlaySound("112/112_zoom_safe_button"); };
    }

    public override void Start()
    {
        ShowTipOnClick(m_zoneTipCode, TIP_CODE);
        // The code tip zone is visible only while the train zoom visit key is unset in GameState.
        m_zoneTipCode.visible = !GameState.Has("113_zoom_train_visited");

        GlobalHint.RegisterMiniQuestInfo(name, m_buttonUp1.name, "112_safe_ready_to_hint");

        // Collecting the rocket part records a GameState flag that OnToolFoundFinish checks later.
        AddFindToolTask(T_ROCKET_PART, m_layerRocketPart.gameObject, m_zoneFindRocketPart,
            task => { GameState.Set(GS_ROCKET_PART_2_ALREADY_HAVE, true); });

        AddTriggerTask(m_zoneHandler, task =>
        {
            // Written in both branches; Unlock reads it to keep the handle zone hidden once the
            // safe has been opened.
            GameState.Set(GS_ON_COMPLETE, true);

            if (!task.complete)
            {
                GameState.Set("112_safe_ready_to_hint", false);

                PlaySound("112/112_zoom_safe_open");

                m_layerDoorOpened.opacity = 0;
                m_layerDoorOpened.Show();
                // The opened door is shown from opacity 0 with an OpacityChanger over 0.125 s,
                // while the closed door, handle and every code control fade out.
                m_layerDoorOpened.gameObject.AddComponent<OpacityChanger>().Change(1f, 0f, 0.125f);

                m_layerDoorClosed.FadeOutAndHide();
                m_layerHandler.FadeOutAndHide();
                m_layerHandlerShadow.FadeOutAndHide();
                m_buttonDown1.FadeOutAndHide();
                m_buttonDown2.FadeOutAndHide();
                m_buttonDown3.FadeOutAndHide();
                m_buttonUp1.FadeOutAndHide();
                m_buttonUp2.FadeOutAndHide();
                m_buttonUp3.FadeOutAndHide();
                m_layerNumber1.FadeOutAndHide();
                m_layerNumber2.FadeOutAndHide();
                m_layerNumber3.FadeOutAndHide();

                m_zoneFindTnt.Show();
                m_inputBlocker.Show();
                // After the same 0.125 s, input unblocks and the inner door part is shown from
                // opacity 0 with its own OpacityChanger.
                AddTimer(0.125f, t =>
                {
                    m_inputBlocker.Hide();

                    m_layerDoorPart.opacity = 0;
                    m_layerDoorPart.Show();

                    m_layerDoorPart.gameObject.AddComponent<OpacityChanger>().Change(1f, 0f, 0.125f);
                    m_layerDoorOpened.gameObject.AddComponent<OpacityChanger>().Change(0f, 0f, 0.125f);
                });
            }
            else
            {
                m_layerDoorPart.Show();
                m_layerDoorClosed.Hide();
                m_layerHandler.Hide();
                m_layerHandlerShadow.Hide();
                m_buttonDown1.Hide();
                m_buttonDown2.Hide();
                m_buttonDown3.Hide();
                m_buttonUp1.Hide();
                m_buttonUp2.Hide();
                m_buttonUp3.Hide();
                m_layerNumber1.Hide();
                m_layerNumber2.Hide();
                m_layerNumber3.Hide();

                m_zoneFindTnt.Show();
            }
        }, Cursor.Type.HandAnimated);

        AddFindToolTask(T_TNT, m_layerTnt.gameObject, m_zoneFindTnt, task =>
        {
            // This only handles the already complete case; a fresh pickup reaches DisableAt
            // through OnToolFoundFinish.
            if (task.complete)
                DisableAt(1.5f);
        });

        base.Start();
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        // Each digit sprite is set to its digit minus one. For 472: (472 - 72) / 100 - 1 = 3, (72
        // - 2) / 10 - 1 = 6, and 2 - 1 = 1. A zero digit gives -1.
        m_layerNumber1.frame = (currentCode - currentCode % 100) / 100 - 1;
        m_layerNumber2.frame = (currentCode % 100 - currentCode % 10) / 10 - 1;
        m_layerNumber3.frame = currentCode % 10 - 1;

        Unlock();
    }

    /// <summary>
    /// Hundreds digit down with wrap: 45 becomes 945, and 345 becomes 245.
    /// </summary>
    private void ButtonDownMouseClick1(MouseResponder responder)
    {
        if (currentCode < 100)
            currentCode += 900;
        else
            currentCode -= 100;
    }

    /// <summary>
    /// Hundreds digit up with wrap: 950 becomes 50.
    /// </summary>
    private void ButtonUpMouseClick1(MouseResponder responder)
    {
        if (currentCode >= 900)
            currentCode -= 900;
        else
            currentCode += 100;
    }

    /// <summary>
    /// Tens digit down with wrap: 305 becomes 395, leaving the other digits unchanged.
    /// </summary>
    private void ButtonDownMouseClick2(MouseResponder responder)
    {
        if (currentCode % 100 < 10)
            currentCode += 90;
        else
            currentCode -= 10;
    }

    /// <summary>
    /// Tens digit up with wrap: 395 becomes 305.
    /// </summary>
    private void ButtonUpMouseClick2(MouseResponder responder)
    {
        if (currentCode % 100 >= 90)
            currentCode -= 90;
        else
            currentCode += 10;
    }

    /// <summary>
    /// Units digit down with wrap: 470 becomes 479.
    /// </summary>
    private void ButtonDownMouseClick3(MouseResponder responder)
    {
        if (currentCode % 10 == 0)
            currentCode += 9;
        else
            currentCode -= 1;
    }

    /// <summary>
    /// Units digit up with wrap: 479 becomes 470.
    /// </summary>
    private void ButtonUpMouseClick3(MouseResponder responder)
    {
        if (currentCode % 10 == 9)
            currentCode -= 9;
        else
            currentCode += 1;
    }

    /// <summary>
    /// Runs every frame. After the first match, removing the digit handlers again does nothing for
    /// C# events. The sound handlers stay, so the buttons still click but no longer change the
    /// code.
    /// </summary>
    private void Unlock()
    {
        if (currentCode == m_password)
        {
            if (!GameState.Has(GS_ON_COMPLETE))
                m_zoneHandler.Show();
            else
                m_zoneHandler.Hide();

            m_buttonDown1.onMouseClick -= ButtonDownMouseClick1;
            m_buttonUp1.onMouseClick -= ButtonUpMouseClick1;

            m_buttonDown2.onMouseClick -= ButtonDownMouseClick2;
            m_buttonUp2.onMouseClick -= ButtonUpMouseClick2;

            m_buttonDown3.onMouseClick -= ButtonDownMouseClick3;
            m_buttonUp3.onMouseClick -= ButtonUpMouseClick3;
        }
    }

    /// <summary>
    /// Whichever item is picked up second leads to DisableAt: the TNT when the rocket part flag is
    /// set, or the rocket part when the TNT is in the inventory.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if ((tool.name == T_TNT && GameState.Has(GS_ROCKET_PART_2_ALREADY_HAVE))
            || (tool.name == T_ROCKET_PART && Tools.Have(T_TNT)))
            DisableAt(1.5f);
    }
}
