/*
 * Runs a fixed nine-step tutorial overlay whose state is kept entirely in static fields. The
 * overlay is a window with two text meshes, a pointer arrow, an optional second arrow, a skip
 * button and two collider zones, all under one root object. Steps are registered by index into
 * parallel arrays with AddTutorialStep. CreateTutorial builds the objects, or repositions them if
 * they already exist, and ShowCurrentStep reads the saved step index from GameState to fill in and
 * fade in the overlay. HideTutorialByMouseClick arms a click zone whose handler advances the saved
 * index through CurrentStepDone; after the last step the same teardown as the skip button runs.
 * Three check flags record which optional parts are active, so the show, hide and fade methods
 * only touch those parts.
 */
using UnityEngine;
using System;

public class Tutorial
{
    /// <summary>
    /// Sizes every per-step array, so valid step indices are 0 to 8; when CurrentStepDone reaches
    /// this value the tutorial is torn down.
    /// </summary>
    private const int StepsCount = 9;
    /// <summary>
    /// Set true by ShowCurrentStep and false by the click-zone handler; the fade and hide methods
    /// do nothing while it is false.
    /// </summary>
    private static bool m_isVisible = false;
    /// <summary>
    /// Width handed to AlignWords for both text meshes on every text change.
    /// </summary>
    private const int c_textAlignment = 340;

    /// <summary>
    /// These flags mirror whether the second arrow, input blocker and click zone are currently
    /// shown, so the fade and hide methods restore or hide only the parts the current step turned
    /// on.
    /// </summary>
    private static bool m_secondArrowCheck = false;
    private static bool m_zoneBlockerCheck = false;
    private static bool m_zoneClickCheck = false;

    /// <summary>
    /// Local z of the current step's trigger, saved before it is moved in ShowCurrentStep and
    /// restored in CurrentStepDone; it holds a single value, so only one raised trigger is tracked
    /// at a time.
    /// </summary>
    private static float m_trigger_temp_z;

    /// <summary>
    /// Root of every tutorial object; null means no tutorial exists, and most methods check it
    /// before acting.
    /// </summary>
    private static GameObject m_tutorial = null;
    private static TextMesh m_text;
    private static TextMesh m_clicktext;
    private static Sprite m_window;
    private static Sprite m_arrow;
    private static Sprite m_second_arrow;

    private static ActiveZone m_zone_click;
    private static ActiveZone m_zone_blocker;

    /// <summary>
    /// Parallel per-step arrays indexed by step number and filled by AddTutorialStep; an index
    /// never registered leaves null text and zero positions.
    /// </summary>
    private static string[] m_array_text = new string[StepsCount];
    private static string[] m_array_clicktext = new string[StepsCount];
    private static Vector2[] m_array_window_pos = new Vector2[StepsCount];
    private static Vector2[] m_array_arrow_pos = new Vector2[StepsCount];
    private static float[] m_array_arrow_angle = new float[StepsCount];
    private static ActiveZone[] m_array_trigger = new ActiveZone[StepsCount];

    private static TextButton m_skipbutton;

    /// <summary>
    /// Skip-button handler, also called with null by CurrentStepDone after the final step. It gives
    /// mouse input back to the panels, removes scene hint cursors and indicators, hides the overlay
    /// parts and then schedules destruction of the root.
    /// </summary>
    private static void OnSkipTutorialClick(MouseResponder m)
    {
        IngamePanel.SetHintButtonIgnoreMouse(false);
        // The return button keeps ignoring the mouse for 0.65 seconds; the timer then re-enables
        // it.
        IngamePanel.SetReturnButtonIgnoreMouse(true);
        App.instance.AddTimer(0.65f, (Timer t) =>
        {
            IngamePanel.SetReturnButtonIgnoreMouse(false);
        });
        
        GenericPanel<InventoryPanel>.instance.ignoreMouse = false;

        // Scene-specific cleanup runs only when the top screen on the stack is a Scene.
        var currentScreen = App.screenStack.Top();
        if (currentScreen is Scene)
        {

            //Убираем всплывающие стрелки при нажатии на skip
            var scene = currentScreen as Scene;
            if (scene.name == "01_room")
                scene.scrolled = true;

            ZoomedScreen zs = scene.GetComponent<ZoomedScreen>();
            // A zoomed screen still locked at this point is unlocked.
            if (zs != null && zs.IsLock)
                zs.Unlock();
            // Every sprite named tutorial_help_cursor that is returned for the scene is destroyed.
            var cursors = scene.GetObjects<Sprite>(true);

            foreach (var cur in cursors)
            {
                if (cur.name == "tutorial_help_cursor")
                    UnityEngine.Object.Destroy(cur.gameObject);
            }
            UnityEngine.Object.Destroy(GameObject.Find("indicator_left"));
            UnityEngine.Object.Destroy(GameObject.Find("indicator_right"));
        }

        // The overlay fades out and the blocker and second arrow are hidden first; the root is
        // destroyed 0.25 seconds later, so the fades begin on objects that still exist.
        FadeOutTutorial();
        HideInputBlocker();
        HideSecondArrow();

        Destroy(0.25f);
    }

    /// <summary>
    /// Records tutorial_closed in GameState and attaches a timer to the root itself, which destroys
    /// the root after the given delay and nulls it. The method does nothing when there is no root.
    /// </summary>
    public static void Destroy(float time)
    {
        if (m_tutorial != null)
        {
            GameState.Set("tutorial_closed", true);
            var timer = m_tutorial.AddComponent<Timer>();
            timer.Init(time, (Timer tmr) =>
            {
                UnityEngine.Object.Destroy(m_tutorial.gameObject);
                m_tutorial = null;
            }, false);
        }
    }

    public static bool IsVisible 
    {
        get { return m_isVisible; }
        set { m_isVisible = value; }
    }

    #region Show or Hide Methods

    /// <summary>
    /// Fades the window and arrow, hides the skip button and both texts, and hides the optional
    /// parts according to their flags. It does not clear IsVisible or any of the flags, so a later
    /// FadeInTutorial restores the same set of parts.
    /// </summary>
    public static void FadeOutTutorial()
    {
        if (IsVisible)
        {
            if (m_tutorial != null)
            {
                m_window.FadeOut();
                m_arrow.FadeOut();
                m_skipbutton.Hide();
                m_text.renderer.enabled = false;
                m_clicktext.renderer.enabled = false;
                if (m_secondArrowCheck)
                    m_second_arrow.FadeOut();
                if (m_zoneBlockerCheck)
                    m_zone_blocker.Hide();
                if (m_zoneClickCheck)
                    m_zone_click.Hide();
            }
        }
    }

    /// <summary>
    /// Same as FadeOutTutorial but instant: opacity is set to zero instead of fading.
    /// </summary>
    public static void HideTutorial()
    {
        if (IsVisible)
        {
            if (m_tutorial != null)
            {
                m_window.opacity = 0f;
                m_arrow.opacity = 0f;
                m_skipbutton.Hide();
                m_text.renderer.enabled = false;
                m_clicktext.renderer.enabled = false;
                if (m_secondArrowCheck)
                    m_second_arrow.opacity = 0f;
                if (m_zoneBlockerCheck)
                    m_zone_blocker.Hide();
                if (m_zoneClickCheck)
                    m_zone_click.Hide();
            }
        }
    }

    /// <summary>
    /// Counterpart of FadeOutTutorial. It relies on the flags set by ShowInputBlocker,
    /// ShowSecondArrow and HideTutorialByMouseClick to decide which optional parts come back.
    /// </summary>
    public static void FadeInTutorial()
    {
        if (IsVisible)
        {
            if (m_tutorial != null)
            {
                m_window.FadeIn();
                m_arrow.FadeIn();
                m_arrow.ignoreMouse = true; // чтобы стрелка не отлавливала мышь, призывая курсор вопросительного знака
                m_skipbutton.Show();
                m_text.renderer.enabled = true;
                m_clicktext.renderer.enabled = true;
                if (m_secondArrowCheck)
                    m_second_arrow.FadeIn();
                if (m_zoneBlockerCheck)
                    m_zone_blocker.Show();
                if (m_zoneClickCheck)
                    m_zone_click.Show();
            }
        }
    }
    #endregion

    /// <summary>
    /// Loads the saved step, shows the input blocker, raises that step's trigger, applies the
    /// step's texts, positions and arrow angle, then marks the overlay visible and fades it in. The
    /// saved step must be below StepsCount, or the array reads throw.
    /// </summary>
    public static void ShowCurrentStep()
    {
        if (m_tutorial != null)
        {
            ShowInputBlocker();
            int currentStep = GetCurrentStep();

            if (m_array_trigger[currentStep] != null)
            {
                // The local z is saved first, then the trigger's world z is set to -9100 while x
                // and y are kept.
                m_trigger_temp_z = m_array_trigger[currentStep].transform.localPosition.z;
                m_array_trigger[currentStep].transform.position = new Vector3(m_array_trigger[currentStep].transform.position.x, m_array_trigger[currentStep].transform.position.y, -9100.0f);
            }

            m_text.text = m_array_text[currentStep];
            m_text.AlignWords(c_textAlignment);
            m_clicktext.text = m_array_clicktext[currentStep];
            m_clicktext.AlignWords(c_textAlignment);

            // Only x and y come from the step data; each sprite keeps its current z.
            m_window.transform.localPosition = new Vector3(m_array_window_pos[currentStep].x, m_array_window_pos[currentStep].y, m_window.transform.localPosition.z);
            m_arrow.transform.localPosition = new Vector3(m_array_arrow_pos[currentStep].x, m_array_arrow_pos[currentStep].y, m_arrow.transform.localPosition.z);
            m_arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, m_array_arrow_angle[currentStep]);

            IsVisible = true;
            FadeInTutorial();
        }
    }

    /// <summary>
    /// Puts the trigger back at its pos x and y with the saved z, then increments the step and
    /// stores it as a float. For example, finishing step 8 stores 9, which equals StepsCount and
    /// triggers the skip teardown.
    /// </summary>
    public static void CurrentStepDone(int currentStep)
    {
        if (m_array_trigger[currentStep] != null)
        {
            m_array_trigger[currentStep].transform.localPosition = new Vector3(m_array_trigger[currentStep].pos.x, m_array_trigger[currentStep].pos.y, m_trigger_temp_z);
        }
        currentStep += 1;
        GameState.Set("tutorial_current_step", (float)currentStep);
        if (currentStep == StepsCount)
        {
            OnSkipTutorialClick(null);
        }
    }

    /// <summary>
    /// Must be called for each index before CreateTutorial or ShowCurrentStep reads that index;
    /// calling it again for the same index overwrites the step. A null clicktextKey gives an empty
    /// click text.
    /// </summary>
    public static void AddTutorialStep(int stepNumber, string textKey, string clicktextKey,
                                        Vector2 windowPos, Vector2 arrowPos, float arrowAngle, ActiveZone trigger = null)
    {
        m_array_text[stepNumber] = Localization.GetString(textKey, "tutorial");
        if (clicktextKey == null)
        {
            m_array_clicktext[stepNumber] = string.Empty;
        }
        else
            m_array_clicktext[stepNumber] = Localization.GetString(clicktextKey, "tutorial");
        m_array_window_pos[stepNumber] = windowPos;
        m_array_arrow_pos[stepNumber] = arrowPos;
        m_array_arrow_angle[stepNumber] = arrowAngle;
        m_array_trigger[stepNumber] = trigger;
    }

    /// <summary>
    /// The step is stored as a float (see CurrentStepDone), so the value is unboxed as a float and
    /// then truncated to int; it is 0 when nothing is saved.
    /// </summary>
    public static int GetCurrentStep()
    {
        return (int)(float)GameState.Get("tutorial_current_step", 0f);
    }

    /// <summary>
    /// Блокер для всех кликабельных зон в игре, кроме "кликни, чтобы продолжить"
    /// </summary>
    private static void CreateZoneInputBlocker()
    {
        // Needs m_tutorial set, so it is called only during construction. It creates a 2400 by
        // 1080 box collider centred at local (960, 540, -20), which starts hidden.
        var tutorial_input_blocker = new GameObject("tutorial_blocker");
        tutorial_input_blocker.transform.parent = m_tutorial.transform;
        tutorial_input_blocker.transform.localPosition = new Vector3(960, 540, -20);
        m_zone_blocker = tutorial_input_blocker.AddComponent<ActiveZone>();
        var box = tutorial_input_blocker.AddComponent<BoxCollider>();
        box.size = new Vector3(2400, 1080);
        m_zone_blocker.Hide();
    }
    
    /// <summary>
    /// Both blocker methods dereference the zone created in CreateTutorial, so they fail before the
    /// tutorial exists.
    /// </summary>
    public static void ShowInputBlocker()
    {
        m_zone_blocker.Show();
        m_zoneBlockerCheck = true;
    }

    public static void HideInputBlocker()
    {
        m_zone_blocker.Hide();
        m_zoneBlockerCheck = false;
    }

    /// <summary>
    /// Создаем зону в которой нужно было кликнуть, чтобы выключить туториал. Если кликнули вне - пытаемся прожать type 3 подсказку
    /// </summary>
    private static void CreateZoneForClick()
    {
        // A 1440 by 768 box centred at local (512, 384), at z -30 against the blocker's -20; it
        // starts hidden until HideTutorialByMouseClick shows it.
        var tutorial_zone_click = new GameObject("tutorial_zone_click");
        tutorial_zone_click.transform.parent = m_tutorial.transform;
        tutorial_zone_click.transform.localPosition = new Vector3(512, 384, -30);
        m_zone_click = tutorial_zone_click.AddComponent<ActiveZone>();
        var box = tutorial_zone_click.AddComponent<BoxCollider>();
        box.size = new Vector3(1440, 768);
        m_zone_click.Hide();
    }

    /// <summary>
    /// Shows the click zone and replaces its click handler with the assignment below. On click the
    /// handler fades out, hides the zone, clears visibility, advances from curStep and then runs
    /// afterClick. FadeOutTutorial has to run before IsVisible is cleared, because it does nothing
    /// once IsVisible is false.
    /// </summary>
    public static void HideTutorialByMouseClick(int curStep, Action afterClick = null)
    {
        m_zone_click.Show();
        m_zoneClickCheck = true;
        m_zone_click.onMouseClick = (MouseResponder a) =>
        {
            FadeOutTutorial();
            m_zone_click.Hide();
            m_zoneClickCheck = false;

            IsVisible = false;
            // Advances from the curStep passed in, not from the step saved in GameState.
            CurrentStepDone(curStep);

            if (afterClick != null)
            {
                afterClick();
            }
        };

    }

    public static void HideZoneForClick()
    {
        m_zone_click.Hide();
        m_zoneClickCheck = false;
    }

    #region SpawningSecondArrows
    

    private static void CreateSecondArrow()
    {
        // Uses the same texture and size as the main arrow; it starts fully transparent.
        m_second_arrow = Sprite.Create("tutorial_second_arrow", Shader.Find("evnodor/Sprites/Normal"),
            WebPTexturesCache.GetTextureEx("tutorial/texture/tutorial_arrow"), new Vector2(154, 110));
        m_second_arrow.transform.parent = m_tutorial.transform;
        m_second_arrow.opacity = 0f;
        m_second_arrow.HotSpotToCenter();
        m_second_arrow.transform.localPosition = new Vector3(512f, 384, -5010);
        m_second_arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

        m_second_arrow.ignoreMouse = true; // чтобы стрелка не отлавливала мышь, призывая курсор вопросительного знака
        
        m_second_arrow.collider.enabled = false;
        m_second_arrow.collider.enabled = true;
    }

    /// <summary>
    /// Does nothing until CreateTutorial has built the arrow. A null arrowScale resets the scale to
    /// one, so a scale from an earlier call does not carry over.
    /// </summary>
    public static void ShowSecondArrow(Vector2 arrowPos, float arrowAngle, Vector3? arrowScale = null)
    {
        if (m_second_arrow != null)
        {
            m_second_arrow.pos = arrowPos;
            m_second_arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, arrowAngle);
            m_second_arrow.transform.localScale = arrowScale != null ? (Vector3)arrowScale : Vector3.one;
            m_second_arrow.FadeIn();
            m_secondArrowCheck = true;
            m_second_arrow.ignoreMouse = true; // чтобы стрелка не отлавливала мышь, призывая курсор вопросительного знак
        }
    }

    /// <summary>
    /// Hides the second arrow instantly and clears its flag, so later FadeInTutorial calls leave it
    /// hidden.
    /// </summary>
    public static void HideSecondArrow()
    {
        if (m_second_arrow != null)
        {
            m_second_arrow.opacity = 0f;
            m_secondArrowCheck = false;
            m_second_arrow.ignoreMouse = true; //возвращаем назад, чтобы мышь не перебило
        }
    }
    #endregion

    #region Create tutorial objects
    /// <summary>
    /// The first call builds every object from step 0's data and leaves it all hidden. Later calls
    /// reuse the objects: the root is moved to 1200 below the screen's z instead of 1000, and the
    /// saved step's content is reloaded, still hidden.
    /// </summary>
    public static void CreateTutorial(Screen currentScreen)
    {
        if (m_tutorial == null)
        {
            // Construction always uses step 0; ShowCurrentStep applies the saved step afterwards.
            int currentStep = 0;
            m_tutorial = new GameObject("tutorial");
            m_tutorial.transform.position = new Vector3(0, 0, currentScreen.transform.position.z - 1000.0f);

            // The zones and second arrow are created here, after the root exists, because they
            // parent themselves to m_tutorial.
            CreateZoneInputBlocker();
            CreateZoneForClick();
            CreateSecondArrow();

            m_window = Sprite.Create("window", Shader.Find("evnodor/Sprites/Normal"), 
                WebPTexturesCache.GetTextureEx("tutorial/texture/tutorial_window"), new Vector2(428, 304));
            m_window.opacity = 0f;
            m_window.transform.parent = m_tutorial.transform;
            m_window.HotSpotToCenter();
            m_window.ignoreMouse = true; //чтобы не отлавливала мышь (стрелка, окно) и не призывала курсор, прячущий кликабельность предмета, объекта
            m_window.transform.localPosition = new Vector3(m_array_window_pos[currentStep].x, m_array_window_pos[currentStep].y, -5);

            GameObject text = new GameObject("text_area");
            text.transform.parent = m_window.transform;
            text.transform.localPosition = new Vector3(0.0f, 0.0f, -2f);

            m_text = text.AddComponent<TextMesh>();
            m_text.font = (Font)Resources.Load("gui/font/nrkis");
            m_text.fontStyle = FontStyle.Bold;
            m_text.anchor = TextAnchor.MiddleCenter;
            m_text.alignment = TextAlignment.Center;
            m_text.characterSize = 10.0f;
            MeshRenderer mesh = text.AddComponent<MeshRenderer>();
            mesh.castShadows = true;
            mesh.receiveShadows = true;
            mesh.material = m_text.font.material;
            mesh.material.color = new Color32(255, 255, 255, 255);
            // Both text renderers start disabled; FadeInTutorial enables them.
            mesh.enabled = false;
            m_text.text = m_array_text[currentStep];
            m_text.AlignWords(c_textAlignment);

            GameObject click_text = new GameObject("click_text_area");
            click_text.transform.parent = m_window.transform;
            click_text.transform.localPosition = new Vector3(160f, -115.0f, -2f);

            m_clicktext = click_text.AddComponent<TextMesh>();
            m_clicktext.font = (Font)Resources.Load("gui/font/nrkis");
            m_clicktext.fontStyle = FontStyle.Bold;
            m_clicktext.anchor = TextAnchor.LowerRight;
            m_clicktext.characterSize = 9.0f;
            m_clicktext.alignment = TextAlignment.Right;
            MeshRenderer clickmesh = click_text.AddComponent<MeshRenderer>();
            clickmesh.castShadows = true;
            clickmesh.receiveShadows = true;
            clickmesh.material = m_clicktext.font.material;
            clickmesh.material.color = new Color32(255, 255, 255, 255);
            clickmesh.material.shader = Shader.Find("evnodor/FontNormal");
            clickmesh.enabled = false;
            m_clicktext.text = m_array_clicktext[currentStep];
            m_clicktext.AlignWords(c_textAlignment);

            m_arrow = Sprite.Create("arrow", Shader.Find("evnodor/Sprites/Normal"), 
                WebPTexturesCache.GetTextureEx("tutorial/texture/tutorial_arrow"), new Vector2(154, 110));
            m_arrow.opacity = 0f;
            m_arrow.transform.parent = m_tutorial.transform;
            m_arrow.HotSpotToCenter();

            m_arrow.collider.enabled = false;
            m_arrow.collider.enabled = true;

            m_arrow.ignoreMouse = true; // чтобы стрелка не отлавливала мышь, призывая курсор вопросительного знака
            // The local z of -5010 places the arrow far from the window's -5 within the same root.
            m_arrow.transform.localPosition = new Vector3(m_array_arrow_pos[currentStep].x, m_array_arrow_pos[currentStep].y, -5010);
            m_arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, m_array_arrow_angle[currentStep]);

            //кнопка "Пропустить"
            m_skipbutton = TextButton.Create("skip_button", Shader.Find("evnodor/Sprites/Normal"), 
                WebPTexturesCache.GetTextureEx("tutorial/texture/tutorial_btn_skip"), new Vector2(208, 52.5f));
            m_skipbutton.transform.parent = m_tutorial.transform;
            m_skipbutton.transform.localPosition = new Vector3(1800, 1050, -50);
            m_skipbutton.MouseEnterSound = "common/button_enter";
            m_skipbutton.MouseClickSound = "common/button_click";
            m_skipbutton.m_text.font = (Font)Resources.Load("gui/font/nrkis");
            m_skipbutton.m_text.renderer.material = m_skipbutton.m_text.font.material;
            m_skipbutton.m_text.text = Localization.GetString("tutorial_skip_button");
            m_skipbutton.m_text.characterSize = 14f;
            // Colours are 0-255 RGB values scaled to 0-1; the pressed and disabled colours are
            // identical.
            m_skipbutton.m_defaultColor = new Color(191f/255f, 194f/255f, 156f/255f, 1);
            m_skipbutton.m_overColor = new Color(226f/255f, 228f/255f, 201f/255f, 1);
            m_skipbutton.m_pressedColor = new Color(115f/255f, 117f/255f, 95f/255f, 1);
            m_skipbutton.m_disableColor = new Color(115f/255f, 117f/255f, 95f/255f, 1);
            m_skipbutton.m_text.renderer.sharedMaterial.color = m_skipbutton.m_defaultColor;
            // The click is routed to the full skip teardown; the button stays hidden until
            // FadeInTutorial shows it.
            m_skipbutton.onMouseClick = OnSkipTutorialClick;
            m_skipbutton.Hide();
        }
        else
        {
            int currentStep = GetCurrentStep();

            m_tutorial.transform.position = new Vector3(0, 0, currentScreen.transform.position.z - 1200.0f);
            m_window.transform.localPosition = new Vector3(m_array_window_pos[currentStep].x, m_array_window_pos[currentStep].y, -5);
            m_window.opacity = 0f;
            m_text.text = m_array_text[currentStep];
            m_text.AlignWords(c_textAlignment);
            m_text.renderer.enabled = false;
            m_clicktext.text = m_array_clicktext[currentStep];
            m_clicktext.AlignWords(c_textAlignment);
            m_clicktext.renderer.enabled = false;

            m_arrow.transform.localPosition = new Vector3(m_array_arrow_pos[currentStep].x, m_array_arrow_pos[currentStep].y, -5010);
            m_arrow.transform.eulerAngles = new Vector3(0.0f, 0.0f, m_array_arrow_angle[currentStep]);
            // After the local position is set, the world z is overridden to -9010, so on this path
            // the local -5010 only contributes x and y.
            m_arrow.transform.position = new Vector3(m_arrow.transform.position.x, m_arrow.transform.position.y, -9010);
            m_arrow.opacity = 0f;
        }
    }
    #endregion
}
