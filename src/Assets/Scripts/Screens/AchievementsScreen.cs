/*
 * Runs the achievements screen. On start it reveals each part sprite whose "part_in_right_pos_N"
 * flag is set in GameState, and it queues parts that were found but not yet placed. Each queued
 * part then opens in a modal info window, one after another, and is marked as placed. Hovering an
 * unplaced zone pops up a framed tooltip that follows the cursor, and clicking a placed zone
 * reopens its info window. The three serialized lists are indexed in parallel by a 0-based part
 * index, while GameState keys use 1-based numbers. Static helpers let other code announce a newly
 * found part with a sliding banner, and snapshot or rewrite the achievement flags.
 */
using System;
using System.Collections.Generic;

using Actions;
using Action = System.Action;
using UnityEngine;



public class AchievementsScreen : Screen {


    #region Vars
    [SerializeField] private Button m_buttonClose;

    /// <summary>
    /// Shown only while an info window is open; ShowInfoWindow attaches a fresh click handler for
    /// each window and the handler clears itself.
    /// </summary>
    [SerializeField] private Button m_buttonOK;

    /// <summary>
    /// The intro sequence plays once in Start and is swapped for the idle sequence when it
    /// finishes.
    /// </summary>
    [SerializeField] private CompositionSequence m_animationBegin;
    [SerializeField] private CompositionSequence m_animationIdle;

    /// <summary>
    /// Hover tooltip created by SetZoneMessage on mouse enter and destroyed by OnZoneLeave; the
    /// frame sprites built around it are its children, so they go with it.
    /// </summary>
    private TextMesh m_bennyMessage;

    /// <summary>
    /// Parallel lists: part N lives at index N-1. AchievementsLogic loops over the sprite count and
    /// indexes frames and zones with the same index, so those two lists must be at least as long as
    /// the sprite list.
    /// </summary>
    [SerializeField] private List<Sprite> m_achivmentSprites = new List<Sprite>();
    [SerializeField] private List<Sprite> m_achivmentFrames = new List<Sprite>();
    [SerializeField] private List<ActiveZone> m_achivmentZones = new List<ActiveZone>();

    /// <summary>
    /// Padding between the measured text bounds and the tooltip frame on each side, so every frame
    /// length is the text size plus twice this.
    /// </summary>
    private float WINDOW_OFFSET = 8.0f;
    /// <summary>
    /// Tile size of the frame textures; dividing a frame length by it gives the texture repeat
    /// count.
    /// </summary>
    private float FRAME_HEIGHT = 12.0f;
    private float FRAME_WIDTH = 12.0f;

    /// <summary>
    /// 1-based numbers of parts that are found but not yet placed, in ascending order; filled by
    /// AchievementsLogic and consumed by ShowAchivmentWindowIfNeeded.
    /// </summary>
    private List<int> m_findParts = new List<int>();
    private int m_mainIndex = 0;

    /// <summary>
    /// Position in m_findParts of the next part to present; advanced each time a queued window is
    /// closed.
    /// </summary>
    private int m_currentAchiveShow = 0;

    #endregion

    public AchievementsScreen() {}

    #region Screen

    /// <summary>
    /// Puts both animations and the OK button into their stopped or hidden state before Start plays
    /// the intro; assigning onMouseClick with = replaces any earlier handler.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_animationIdle.StopAndHide();
        m_animationBegin.Stop();

        m_buttonOK.Hide();

        m_buttonClose.onMouseClick = a => { App.LoadLevel("main_menu"); };
    }

    public override void Start() {
        base.Start();

        m_animationBegin.ShowAndPlay();

        m_animationBegin.onFinish += sequence => {
            m_animationBegin.StopAndHide();
            m_animationIdle.ShowAndPlay();
        };

        // Runs after the animation hand-off is wired, so any queued part windows open while the
        // intro plays.
        AchievementsLogic();
        
    }

    #endregion

    /**
     *  Решение всех локальных задач по запуску окна ачивок
     */ 
    private void AchievementsLogic() {

        //Скрываем все спрайты
        for (int i = 0; i < m_achivmentSprites.Count; i++) {
            // Every part starts hidden; the third loop reveals only the placed ones.
            Sprite spr = m_achivmentSprites[i];
            spr.Hide();
        }


        //Биндим обработчик событий мыши
        for (int i = 0; i < m_achivmentZones.Count; i++) {
            ActiveZone zone = m_achivmentZones[i];
            // Copy of the loop variable: a C# for loop shares one variable across iterations, so
            // lambdas capturing i directly would all see its final value.
            int tempIndex = i;
            // Every zone gets hover handlers at first; placed zones have them removed below.
            zone.onMouseEnter += responder => { OnZoneEnter(responder, tempIndex); };
            zone.onMouseLeave += responder => { OnZoneLeave(responder, tempIndex); };
        }

        //Показываем все доступные ачивки
        for (int i = 1; i <= m_achivmentSprites.Count; i++) {

            // Keys are 1-based, so part i maps to list index i-1. For example, if part 3 is found
            // but not placed, 3 is appended to m_findParts and sprite 2 stays hidden; a part
            // neither found nor placed keeps only its hover tooltip.
            if (!GameState.Has("part_in_right_pos_" + i)) {
                if (GameState.Has("find_achievements_part_" + i))
                    m_findParts.Add(i);
                continue;
            }
            
            m_achivmentSprites[i - 1].ShowAndFadeIn();
            m_achivmentFrames[i - 1].Hide();

            // Assigning null drops all hover handlers, so placed parts show no tooltip.
            m_achivmentZones[i - 1].onMouseEnter = null;
            m_achivmentZones[i - 1].onMouseLeave = null;

                // Per-iteration copy for the click lambda; index - 1 is passed because
                // ShowInfoWindow takes a 0-based number.
                int index = i;

            m_achivmentZones[i - 1].onMouseClick += responder => {
                ShowInfoWindow(index - 1, false, null);
            };
        }

        // Starts presenting queued parts once all placed parts are displayed.
        ShowAchivmentWindowIfNeeded();

    }


    /// <summary>
    /// Undoes OnZoneEnter by resetting the frame highlight and destroying the tooltip object; it
    /// relies on m_bennyMessage having been set by the matching enter.
    /// </summary>
    private void OnZoneLeave(MouseResponder m, int index) {
        m_achivmentFrames[index].material.SetFloat("_Shininess", 0.0f);
        Destroy(m_bennyMessage.gameObject);
    }

    /// <summary>
    /// The placed flag is written as soon as the window opens. Closing it reveals the part like a
    /// placed one and advances the index. For m_findParts [3, 7]: part 3 is flagged and figure_3 is
    /// shown; on close, sprite 2 appears, the index becomes 1, and 1.5 s later part 7 opens; after
    /// that close the index 2 equals the count, so input is unblocked.
    /// </summary>
    private void ShowAchivmentWindowIfNeeded() {
        if (m_findParts.Count > 0) {
                GameState.Set("part_in_right_pos_" + m_findParts[m_currentAchiveShow], true);
                ShowInfoWindow(m_findParts[m_currentAchiveShow] - 1, true, () => {
                // Input stays blocked through the 1.5 s gap until the last queued window has
                // closed.
                m_inputBlocker.Show();

                m_achivmentSprites[m_findParts[m_currentAchiveShow] - 1].ShowAndFadeIn();
                m_achivmentFrames[m_findParts[m_currentAchiveShow] - 1].Hide();

                m_achivmentZones[m_findParts[m_currentAchiveShow] - 1].onMouseEnter = null;
                m_achivmentZones[m_findParts[m_currentAchiveShow] - 1].onMouseLeave = null;

                // Captures the current position, because the click handler must not read
                // m_currentAchiveShow, which is incremented just below.
                int curIndex = m_currentAchiveShow;
                m_achivmentZones[m_findParts[m_currentAchiveShow] - 1].onMouseClick += responder => {
                    ShowInfoWindow(m_findParts[curIndex] - 1, false, null);
                };

                m_currentAchiveShow++;
                    if (m_currentAchiveShow < m_findParts.Count) {
                        AddTimer(1.5f, timer => {
                            ShowAchivmentWindowIfNeeded();
                        });
                    } else {
                       m_inputBlocker.Hide();
                    }
                });
        }
    }

    /// <summary>
    /// Parents the tooltip to the active cursor sprite so it moves with the pointer. The offset
    /// (-50, 20) suits right-hand zones, whose text grows leftwards. For zones left of x 680 the
    /// text grows rightwards, so it is pushed past the cursor by the cursor width plus 20 and up
    /// 20, ending at local (width - 30, 40).
    /// </summary>
    private void OnZoneEnter(MouseResponder m, int index) {
        Sprite tempSprite = App.cursors[App.currentCursor.Value].GetComponent<Sprite>();
        SetZoneMessage(m, tempSprite.transform, new Vector3(-50.0f, 20.0f, 1.0f), index);
        
        if (m.transform.localPosition.x < 680) { 
            m_bennyMessage.transform.localPosition += new Vector3(tempSprite.width + 20.0f, 20.0f, 0);
        }
    }

    /**
     *  Установка всплывающего окошка с заданным текстом
     */
    private void SetZoneMessage(MouseResponder m, Transform parent, Vector3 pos, int index) {

        // Highlights the hovered zone's frame; OnZoneLeave sets it back to 0.
        m_achivmentFrames[index].material.SetFloat("_Shininess", 1.0f);

        GameObject gameObject = new GameObject("message");
        gameObject.transform.parent = parent;

        gameObject.transform.localPosition = pos;

        m_bennyMessage = gameObject.AddComponent<TextMesh>();
        // The tooltip text is looked up by the zone object's name in the "achievements" table.
        m_bennyMessage.text = Localization.GetString(m.name, "achievements");
        m_bennyMessage.font = (Font)Resources.Load("gui/font/mvboli_40");

        // Same 680 threshold as OnZoneEnter. Left-hand zones anchor the text at its upper-left
        // corner and right-hand zones at its upper-right, so the text spans x 0..width or
        // -width..0 and y -height..0 from the anchor; every frame position below follows this.
        bool left = m.transform.localPosition.x < 680;

        if (left) {
            m_bennyMessage.anchor = TextAnchor.UpperLeft;
            m_bennyMessage.alignment = TextAlignment.Left;
        } else {
            m_bennyMessage.anchor = TextAnchor.UpperRight;
            m_bennyMessage.alignment = TextAlignment.Right;
        }
                                                    
        m_bennyMessage.characterSize = 7f;
        m_bennyMessage.lineSpacing = 0.8f;

        MeshRenderer rend = gameObject.AddComponent<MeshRenderer>();

        rend.castShadows = true;
        rend.receiveShadows = true;

        // Apply  font material to mesh
        rend.material = m_bennyMessage.font.material;

        rend.material.color = new Color32(118, 248, 255, 255);

        m_bennyMessage.AlignWords(400);

    
        // The collider serves to measure the laid-out text: its bounds give the width and height
        // that size the whole frame.
        BoxCollider collider = m_bennyMessage.gameObject.AddComponent<BoxCollider>();
        Vector2 size = new Vector2(collider.bounds.max.x - collider.bounds.min.x, collider.bounds.max.y - collider.bounds.min.y);


        // The background covers the text plus WINDOW_OFFSET on each side; for example, a 200 by 44
        // text gives a 216 by 60 background.
        Sprite background = Sprite.Create("window", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/achievements/window/background"), new Vector2(size.x + WINDOW_OFFSET * 2, size.y + WINDOW_OFFSET * 2));


        Sprite upLeftCorner = Sprite.Create("window", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/achievements/window/corner"), new Vector2(25, 26));
        upLeftCorner.transform.parent = m_bennyMessage.transform;
        Sprite downLeftCorner = upLeftCorner.Clone();
        Sprite upRightCorner = upLeftCorner.Clone();
        Sprite downRightCorner = upLeftCorner.Clone();


        upLeftCorner.ignoreMouse = true;
        downLeftCorner.ignoreMouse = true;
        upRightCorner.ignoreMouse = true;
        downRightCorner.ignoreMouse = true;

        // Corners sit WINDOW_OFFSET outside the text box. With a left anchor and a 200 by 44 text:
        // upper-left (-8, 8), lower-left (-8, -52), upper-right (208, 8), lower-right (208, -52).
        // With a right anchor, the x values become -208 and 8.
        upLeftCorner.transform.localPosition = new Vector3((left ? 0 : -size.x) - WINDOW_OFFSET, WINDOW_OFFSET, -1);
        downLeftCorner.transform.localPosition = new Vector3((left ? 0 : -size.x) - WINDOW_OFFSET, -size.y - WINDOW_OFFSET, -1);
        upRightCorner.transform.localPosition = new Vector3((left ? size.x : 0) + WINDOW_OFFSET, WINDOW_OFFSET, -1);
        downRightCorner.transform.localPosition = new Vector3((left ? size.x : 0) + WINDOW_OFFSET, -size.y - WINDOW_OFFSET, -1);

        Texture horizontalTexture = WebPTexturesCache.GetTextureEx("gui/achievements/window/horizontal_frame");
        // Horizontal frames span the padded width and are 8 high.
        Sprite upFrame = Sprite.Create("frameUp", Shader.Find("evnodor/Sprites/Normal"), horizontalTexture, new Vector2(size.x + WINDOW_OFFSET * 2, 8));
        Sprite downFrame = upFrame.Clone();

        downFrame.ignoreMouse = true;
        downFrame.hotSpot = Vector2.zero;
        downFrame.transform.parent = m_bennyMessage.transform;
        // The x value is half the text width plus the offset, mirrored by anchor side: 108 for a
        // left anchor and -108 for a right anchor at width 200; y matches the corner rows.
        downFrame.transform.localPosition = new Vector3( (left ? -1 : 1) * (-size.x / 2.0f- WINDOW_OFFSET), -size.y - WINDOW_OFFSET, -1);

        upFrame.ignoreMouse = true;
        upFrame.hotSpot = Vector2.zero;
        upFrame.transform.parent = m_bennyMessage.transform;
        upFrame.transform.localPosition = new Vector3((left ? -1 : 1) * (-size.x / 2.0f - WINDOW_OFFSET), WINDOW_OFFSET, -1);



        Texture verticalTexture = WebPTexturesCache.GetTextureEx("gui/achievements/window/vertical_frame");
        // Vertical frames are 6 wide and span the padded height.
        Sprite leftFrame = Sprite.Create("frameLeft", Shader.Find("evnodor/Sprites/Normal"), verticalTexture, new Vector2(6, size.y + WINDOW_OFFSET * 2));
        Sprite rightFrame = leftFrame.Clone();

        leftFrame.ignoreMouse = true;
        leftFrame.hotSpot = Vector2.zero;
        leftFrame.transform.parent = m_bennyMessage.transform;
        // The x value matches the corner columns, and y is the text's vertical middle, e.g. -22
        // for height 44.
        leftFrame.transform.localPosition = new Vector3((left ? 0 : -size.x) - WINDOW_OFFSET, -size.y / 2.0f, -1);

        rightFrame.ignoreMouse = true;
        rightFrame.hotSpot = Vector2.zero;
        rightFrame.transform.parent = m_bennyMessage.transform;
        rightFrame.transform.localPosition = new Vector3((left ? size.x : 0) + WINDOW_OFFSET, -size.y / 2.0f, -1);



        
        background.ignoreMouse = true;
        background.HotSpotToCenter();

        background.transform.parent = m_bennyMessage.transform;
        // Centered on the text box at z 2, whereas the corners and frames use z -1; for example,
        // (100, -22) for a left-anchored 200 by 44 box.
        background.transform.localPosition = new Vector3(size.x / (left ? 2 : -2), size.y / -2, 2);

        // Repeat counts tile the frame textures instead of stretching them: height 44 gives (44 +
        // 16) / 12 = 5 vertical repeats, and width 200 gives 216 / 12 = 18 horizontal repeats.
        float verticalCount = (size.y + WINDOW_OFFSET * 2) / FRAME_HEIGHT;
        float horizontalCount = (size.x + WINDOW_OFFSET * 2) / FRAME_WIDTH;

        // wrapMode is set on the texture itself, so it applies wherever that texture is used;
        // mainTextureScale goes through renderer.material, which in Unity gives each renderer its
        // own material instance.
        downFrame.renderer.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        downFrame.renderer.material.mainTextureScale = new Vector2(horizontalCount, 1);

        upFrame.renderer.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        upFrame.renderer.material.mainTextureScale = new Vector2(horizontalCount, 1);

        leftFrame.renderer.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        leftFrame.renderer.material.mainTextureScale = new Vector2(1, verticalCount);

        rightFrame.renderer.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        rightFrame.renderer.material.mainTextureScale = new Vector2(1, verticalCount);


    }

    /// <summary>
    /// Builds a modal window for a 0-based part number, while textures and localization keys use
    /// number + 1; isNew adds a title banner. The OK button or a click on the full-screen click
    /// zone closes it, and each path clears the OK handler, hides the button, runs onFinish and
    /// destroys the panel.
    /// </summary>
    public void ShowInfoWindow(int number, bool isNew, Action onFinish) {
        
        m_buttonOK.Show();

        var achievementsPanel = new GameObject("achievements_window");
        achievementsPanel.transform.position = new Vector3(0, 0, -1);
        achievementsPanel.transform.parent = transform;
        
        Sprite window = Sprite.Create("window", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/achievements/window/window"), new Vector2(1319, 850));
        window.HotSpotToCenter();
        // World positions are set before parenting; Unity keeps the world position when a parent
        // is assigned.
        window.transform.position = new Vector3(960, 490, -8500.0f);
        window.transform.parent = achievementsPanel.transform;

        Sprite title_panel = null;

        if (isNew) {
            title_panel = Sprite.Create("title_panel", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/achievements/window/panel_up"), new Vector2(1120, 166));
            title_panel.HotSpotToCenter();
            title_panel.transform.position = new Vector3(960, 1000, -8500.0f);
            title_panel.transform.parent = achievementsPanel.transform;
        }

        Sprite figure = Sprite.Create("figure", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/achievements/icon_in_window/figure_" + (number + 1)), new Vector2(474, 612));
        figure.transform.parent = window.transform;
        figure.HotSpotToCenter();
        figure.transform.localPosition = new Vector3(0, 80, -1);
        figure.ignoreMouse = true;

        if (isNew) {
            GameObject titleObject = new GameObject("title");

            titleObject.transform.parent = title_panel.transform;
            titleObject.transform.localPosition = new Vector3(0, 0f, -2f);
            TextMesh titleMesh = titleObject.AddComponent<TextMesh>();
            titleMesh.text = Localization.GetString("last_ach", "achievements");
            titleMesh.font = (Font)Resources.Load("gui/font/mvboli_40");
            titleMesh.anchor = TextAnchor.MiddleCenter;
            titleMesh.alignment = TextAlignment.Center;
            titleMesh.characterSize = 15f;
            MeshRenderer rendTitle = titleObject.AddComponent<MeshRenderer>();
            rendTitle.castShadows = true;
            rendTitle.receiveShadows = true;
            rendTitle.material = titleMesh.font.material;
            rendTitle.material.color = new Color32(241, 255, 0, 255);
            titleMesh.AlignWords(600, 50);
        }

        GameObject nameObject = new GameObject("textName");

        nameObject.transform.parent = window.transform;
        nameObject.transform.localPosition = new Vector3(0, -240f, -2f);
        TextMesh nameMesh = nameObject.AddComponent<TextMesh>();
        nameMesh.text = Localization.GetString("name_" + (number + 1), "achievements");
        nameMesh.font = (Font)Resources.Load("gui/font/mvboli_40");
        nameMesh.anchor = TextAnchor.MiddleCenter;
        nameMesh.alignment = TextAlignment.Center;
        nameMesh.characterSize = 12f;
        nameMesh.lineSpacing = 0;
        MeshRenderer rendName = nameObject.AddComponent<MeshRenderer>();
        rendName.castShadows = true;
        rendName.receiveShadows = true;
        rendName.material = nameMesh.font.material;
        rendName.material.color = new Color32(241, 255, 0, 255);
        nameMesh.AlignWords(600, 100);

        GameObject textObject = new GameObject("text");

        textObject.transform.parent = window.transform;
        textObject.transform.localPosition = new Vector3(0, -300f, -2f);
        TextMesh textMesh = textObject.AddComponent<TextMesh>();
        textMesh.text = Localization.GetString("newpart_" + (number + 1), "achievements");
        textMesh.font = (Font)Resources.Load("gui/font/mvboli_40");
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;
        textMesh.characterSize = 8f;
        textMesh.lineSpacing = 1f;
        MeshRenderer rendText = textObject.AddComponent<MeshRenderer>();
        rendText.castShadows = true;
        rendText.receiveShadows = true;
        rendText.material = textMesh.font.material;
        rendText.material.color = new Color32(255, 255, 255, 255);
        textMesh.AlignWords(900, 100);


        GameObject blockerZone = new GameObject("zone_blocker");
        blockerZone.transform.parent = achievementsPanel.transform;
        blockerZone.transform.localPosition = new Vector3(960, 384, -1300);
        ActiveZone zoneBlocker = blockerZone.AddComponent<ActiveZone>();
        // Two full-screen 1920 by 1080 colliders: the blocker starts hidden, and the click zone
        // takes clicks anywhere on screen.
        blockerZone.AddComponent<BoxCollider>().size = new Vector3(1920, 1080);
        zoneBlocker.Hide();

        GameObject clickZone = new GameObject("zone_click");
        clickZone.transform.parent = achievementsPanel.transform;
        clickZone.transform.localPosition = new Vector3(960, 384, -1300);
        ActiveZone zoneClick = clickZone.AddComponent<ActiveZone>();
        clickZone.AddComponent<BoxCollider>().size = new Vector3(1920, 1080);


        // The handler clears itself so handlers do not pile up across successive windows; onFinish
        // runs before the panel is destroyed.
        m_buttonOK.onMouseClick += responder => {
            m_buttonOK.onMouseClick = null;
            m_buttonOK.Hide();
            

            
            if (onFinish != null)
                onFinish();

            Destroy(achievementsPanel);

        };

        // The inner += returns the blocker's updated delegate, which the outer += adds to the
        // click zone, so both zones share this close handler.
        zoneClick.onMouseClick += zoneBlocker.onMouseClick += responder => {
            m_buttonOK.onMouseClick = null;
            m_buttonOK.Hide();

   
            
            if (onFinish != null)
                onFinish();

            Destroy(achievementsPanel);

        };
    }

    /// <summary>
    /// Announces a found part with a 1-based number; the found flag is set here, so later calls
    /// with the same number do nothing. A banner built off the top at y 1200 waits wait seconds,
    /// slides to y 950 in 0.25 s with a sound, holds 4 s, slides back and is destroyed.
    /// </summary>
    public static void FindNewAchievementPart(int number, float wait = 0) {
        if (!GameState.Has("find_achievements_part_" + number)) {
            GameState.Set("find_achievements_part_" + number, true);

            var achievementsPanel = new GameObject("achievements_panel");
            achievementsPanel.transform.position = new Vector3(0, 0, -8500.0f);

            Sprite panel = Sprite.Create("panel", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/achievements/window/panel_up"), new Vector2(1120, 166));
            panel.HotSpotToCenter();
            panel.transform.parent = achievementsPanel.transform;
            panel.transform.position = new Vector3(960, 1200, 0);

            // The small icon uses the 1-based number directly, unlike ShowInfoWindow.
            Sprite figure = Sprite.Create("figure", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/achievements/small_icons/figure_" + number), new Vector2(143, 118));
            figure.transform.parent = panel.transform;
            figure.HotSpotToCenter();
            figure.transform.localPosition = new Vector3(-400, 5, -1);
            figure.ignoreMouse = true;

            GameObject titleObject = new GameObject("title");
            titleObject.transform.parent = panel.transform;
            titleObject.transform.localPosition = new Vector3(45f, 30f, -2f);
            TextMesh titleMesh = titleObject.AddComponent<TextMesh>();
            titleMesh.text = Localization.GetString("newpart_title", "achievements");
            titleMesh.font = (Font)Resources.Load("gui/font/mvboli_40");
            titleMesh.anchor = TextAnchor.MiddleCenter;
            titleMesh.alignment = TextAlignment.Center;
            titleMesh.characterSize = 9f;
            MeshRenderer rendTitle = titleObject.AddComponent<MeshRenderer>();
            rendTitle.castShadows = true;
            rendTitle.receiveShadows = true;
            rendTitle.material = titleMesh.font.material;
            rendTitle.material.color = new Color32(241, 255, 0, 255);
            titleMesh.AlignWords(600, 50);

            GameObject textObject = new GameObject("text");

            textObject.transform.parent = panel.transform;
            textObject.transform.localPosition = new Vector3(45f, -5f, -2f);
            TextMesh textMesh = textObject.AddComponent<TextMesh>();
            textMesh.text = Localization.GetString("name_" + number, "achievements");
            textMesh.font = (Font)Resources.Load("gui/font/mvboli_40");
            textMesh.anchor = TextAnchor.MiddleCenter;
            textMesh.alignment = TextAlignment.Center;
            textMesh.characterSize = 9f;
            textMesh.lineSpacing = 0.8f;
            MeshRenderer rendText = textObject.AddComponent<MeshRenderer>();
            rendText.castShadows = true;
            rendText.receiveShadows = true;
            rendText.material = textMesh.font.material;
            rendText.material.color = new Color32(255, 255, 255, 255);
            textMesh.AlignWords(600, 100);


            GameObject blockerZone = new GameObject("zone_blocker");
            blockerZone.transform.parent = achievementsPanel.transform;
            blockerZone.transform.localPosition = new Vector3(960, 384, -100);
            ActiveZone zoneBlocker = blockerZone.AddComponent<ActiveZone>();
            blockerZone.AddComponent<BoxCollider>().size = new Vector3(1920, 1080);
            zoneBlocker.Hide();

            GameObject clickZone = new GameObject("zone_click");
            clickZone.transform.parent = achievementsPanel.transform;
            clickZone.transform.localPosition = new Vector3(960, 384, -100);
            ActiveZone zoneClick = clickZone.AddComponent<ActiveZone>();
            clickZone.AddComponent<BoxCollider>().size = new Vector3(1920, 1080);


            SingleAction showPanel = Spawn.Create(
                LocalMoveTo.Create(0.25f, new Vector3(960, 950, 0)),
                CallFunc.Create(() => {
                    IngamePanel.HideTip();
                    AudioSystem.PlaySound("common/find_achievement", false);
                })
            );

            LocalMoveTo hidePanel = LocalMoveTo.Create(0.25f, new Vector3(960, 1200, 0));

            CallFunc destroyPanel = CallFunc.Create(() => {
                Destroy(achievementsPanel);
            });

            // Default timeline. Until it swaps the zones, the click zone is active during the
            // wait, so a click then skips the remaining wait.
            SingleAction seq = Sequence.Create(
                Nop.Create(wait),
                CallFunc.Create(() => {
                    zoneClick.Hide();
                    zoneBlocker.Show();
                }),
                showPanel,
                Nop.Create(4),
                hidePanel,
                destroyPanel
            );

            SingleAction clickseq = Sequence.Create(
                showPanel,
                Nop.Create(4),
                hidePanel,
                destroyPanel
            );

            SingleAction blockerseq = Sequence.Create(
                    hidePanel,
                    destroyPanel
                );

            panel.RunAction(seq);

            // Click during the wait: cancel seq and show the banner at once; the blocker becomes
            // the active zone.
            zoneClick.onMouseClick = a => {
                zoneClick.Hide();
                zoneBlocker.Show();
                panel.GetComponent<ActionManager>().RemoveAction(seq);

                panel.RunAction(clickseq);
            };

            // Click once the banner is shown: cancel both timelines and slide it away immediately,
            // skipping the 4 s hold.
            zoneBlocker.onMouseClick = a => {
                zoneBlocker.Hide();
                panel.GetComponent<ActionManager>().RemoveAction(seq);
                panel.GetComponent<ActionManager>().RemoveAction(clickseq);

                panel.RunAction(blockerseq);
            };
            
        }


    }

    /// <summary>
    /// Collects the names of the achievement flags currently set, checking numbers 0 through 13 for
    /// both found and placed keys; together with GetMainIndex and ResaveStates, it lets callers
    /// capture these flags and write them back.
    /// </summary>
    public static List<string> GetStateNames() {
        List<string> arr = new List<string>();
        for (int i = 0; i < 14; i++) {
            if (GameState.Has("find_achievements_part_" + i)) 
                arr.Add("find_achievements_part_" + i);

            if (GameState.Has("part_in_right_pos_" + i))
                arr.Add("part_in_right_pos_" + i);
        }
        
        return arr;
    }

    public static int GetMainIndex() {
        // Stored as a float, defaulting to -1 when absent, and cast back to int.
        return (int)((float)GameState.Get("achievements_main_index", -1.0f));
    }

    /// <summary>
    /// Sets every given name to true; a negative mainIndex, such as the -1 default from
    /// GetMainIndex, leaves the stored index untouched.
    /// </summary>
    public static void ResaveStates(int mainIndex, List<string> stateNames) {
        foreach (string s in stateNames) {
            GameState.Set(s, true);
        }

        if (mainIndex >= 0)
            GameState.Set("achievements_main_index", (float) mainIndex);
    }
}
