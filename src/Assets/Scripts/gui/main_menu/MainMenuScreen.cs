/*
 * Runs the main menu: it wires buttons, hides optional ones by edition and by ini settings, and
 * plays intro sequences that hand off to idle loops. On start it hides in-game panels and reports
 * corrupt profiles one dialog at a time before the new-profile prompt. The play button routes by
 * the profile's game mode and completion flags in GameState. Hovering four buttons builds a framed
 * tooltip under the cursor sprite, which is destroyed on leave or when the screen is left.
 */
using System.IO;
using UnityEngine;
public class MainMenuScreen : Screen {
    [SerializeField]
    private Button m_playButton;
    [SerializeField]
    private Button m_optionsButton;
    [SerializeField]
    private Button m_exitButton;
    [SerializeField]
    private Button m_btnProfile;
    [SerializeField]
    private Button m_creditsButton;
    [SerializeField]
    private Button m_btnExtras;
    [SerializeField]
    private Button m_btnMoreGames;
    [SerializeField]
    private Button m_btnAchivments;
    [SerializeField]
    private TextMesh m_playerName;
    [SerializeField]
    private Sprite m_animationGraySmoke1;
    [SerializeField]
    private Sprite m_animationGraySmoke2;
    [SerializeField]
    private Sprite m_animationGraySmoke3;
    [SerializeField]
    private Sprite m_animationGraySmoke4;
    [SerializeField]
    private Sprite m_animationGraySmoke5;
    [SerializeField]
    private Sprite m_animationSlowSparks;
    [SerializeField]
    private CompositionSequence m_animationMenuMoveIn;
    [SerializeField]
    private CompositionSequence m_animatioMenuIdle;
    [SerializeField]
    private CompositionSequence m_animationAerostatMoveIn;
    [SerializeField]
    private CompositionSequence m_animationAerostatIdle;
    [SerializeField]
    private CompositionSequence m_animationUnlockButton1;
    [SerializeField]
    private Button m_btnUnlock;
    /// <summary>
    /// Tooltip for the hovered button. SetZoneMessage replaces it on each enter, and leave or
    /// OnLeave destroys its object.
    /// </summary>
    private TextMesh m_tooltip;
    [SerializeField]
    private LocalizedText m_txtCollectorsEdition;
    [SerializeField]
    private LocalizedText m_txtCollectorsEditionShadow;
    /// <summary>
    /// Two logo sprites at one position. Entering spritena shows spritea, and leaving spritea hides
    /// it, so clicks land on spritea while it is shown.
    /// </summary>
    private Sprite spritena;
    private Sprite spritea;
    /// <summary>
    /// WINDOW_OFFSET is the padding between the tooltip text bounds and its frame. FRAME_HEIGHT and
    /// FRAME_WIDTH are the tile size used to work out how often the frame textures repeat.
    /// </summary>
    private float WINDOW_OFFSET = 8f;
    private float FRAME_HEIGHT = 12f;
    private float FRAME_WIDTH = 12f;

    public MainMenuScreen() {
    }

    /// <summary>
    /// Reads the whole file into memory and decodes it into a new ARGB32 texture without mipmaps.
    /// Relative paths are resolved inside the build first. Returns null when the file does not
    /// exist. Unity's LoadImage resizes the texture to the decoded image, so width and height only
    /// set the starting size.
    /// </summary>
    public static Texture2D LoadTexture(string texturePath, int width, int height, bool isAbsolute = false) {
        Texture2D texture2D = null;

        if (!isAbsolute) {
            texturePath = App.GetPathInBuild(texturePath);
        }
        if (File.Exists(texturePath)) {
            texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);

            FileStream fileStream = File.Open(texturePath, FileMode.Open);
            BinaryReader binaryReader = new BinaryReader(fileStream);
            texture2D.LoadImage(binaryReader.ReadBytes((int)fileStream.Length));

            binaryReader.Close();
            fileStream.Close();
        }
        return texture2D;
    }

    /// <summary>
    /// The idle sequences and their buttons stay hidden until the matching move-in sequence
    /// finishes and shows them.
    /// </summary>
    public override void Awake() {
        base.Awake();
        m_playButton.onMouseClick   += OnPlayButton;
        m_exitButton.onMouseClick   += OnExitButton;
        m_optionsButton.onMouseClick += OnOptionsButton;
        if (SolvelixMoreGamesVisible()) {
            // Assigned with = rather than +=, so this replaces any handler already on the button.
            m_btnMoreGames.onMouseClick = OnMoreGamesClick;
            m_btnMoreGames.Show();
            m_btnMoreGames.GetComponent<GameContainer>().Show();
        } else {
            m_btnMoreGames.Hide();
            m_btnMoreGames.GetComponent<GameContainer>().Hide();
        }
        m_btnAchivments.onMouseClick += delegate(MouseResponder responder) {
            App.LoadLevel("achievements_screen");
        };
        if (App.COLLECTORS_EDITION) {
            m_btnExtras.onMouseClick += delegate(MouseResponder responder) {
                App.LoadLevel("bonus_gameplay_screen");
            };
        } else {
            m_txtCollectorsEdition.Hide();
            m_txtCollectorsEditionShadow.Hide();
            m_btnExtras.Hide();
        }
        m_btnUnlock.Hide();
        m_animationUnlockButton1.Hide();
        m_btnProfile.onMouseClick += delegate(MouseResponder btnProfile) {
            App.LoadScreen("profiles");
        };
        m_creditsButton.onMouseClick += delegate(MouseResponder responder) {
            App.LoadLevel("credits");
        };
        if (Profiles.current != null) {
            m_playerName.text = Profiles.current.name.ToUpper();
        }
        m_animationGraySmoke1.Hide();
        m_animationGraySmoke2.Hide();
        m_animationGraySmoke3.Hide();
        m_animationGraySmoke4.Hide();
        m_animationGraySmoke5.Hide();
        m_animationSlowSparks.Hide();

        m_animatioMenuIdle.StopAndHide();
        // Buttons inside the idle sequence are hidden on their own so they cannot be clicked
        // during the move-in. The menu move-in finish handler shows them again.
        foreach (Button button in m_animatioMenuIdle.GetObjects<Button>(true)) {
            button.Hide();
        }

        m_animationAerostatIdle.StopAndHide();
        // Reparents the profile button and player name under the idle sequence's "aerostat" child
        // so they move with the idle loop, then stops and hides the move-in.
        m_animationAerostatMoveIn.onFinish += delegate(CompositionSequence a) {
            m_btnProfile.transform.parent = m_animationAerostatIdle.transform.FindChild("aerostat");
            m_playerName.transform.parent = m_animationAerostatIdle.transform.FindChild("aerostat");
            m_animationAerostatIdle.ShowAndPlay();
            m_animationAerostatMoveIn.StopAndHide();
        };
        m_animationAerostatMoveIn.ShowAndPlay();

        // Assigned with =, so this replaces any earlier finish handler on this sequence.
        m_animationMenuMoveIn.onFinish = delegate(CompositionSequence a) {
            m_animationMenuMoveIn.Hide();
            m_animatioMenuIdle.ShowAndPlay();
            foreach (Button button2 in m_animatioMenuIdle.GetObjects<Button>(true)) {
                button2.Show();
            }
        };
        m_animationMenuMoveIn.ShowAndPlay();

        PlaySound("common/main_menu_bottons", false);
    }

    private void OnMoreGamesClick(MouseResponder obj) {
        App.LoadLevel("more_solvelix_games");
    }

    public override void Start() {
        base.Start();
        m_playButton.onMouseEnter += OnButtonEnter;
        m_optionsButton.onMouseEnter += OnButtonEnter;
        m_exitButton.onMouseEnter += OnButtonEnter;
        m_btnAchivments.onMouseEnter += OnButtonEnter;
        m_playButton.onMouseLeave += OnButtonLeave;
        m_optionsButton.onMouseLeave += OnButtonLeave;
        m_exitButton.onMouseLeave += OnButtonLeave;
        m_btnAchivments.onMouseLeave += OnButtonLeave;

        AudioSystem.PlayMusic("music/robots_castle_1");
        ShowGameFinishMessage();

        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<MinigamePanel>.Hide();

        // MovieFadeOut runs only when HideDynamically returns false.
        if (!IngamePanel.HideDynamically()) {
            IngamePanel.MovieFadeOut();
        }

        // Corrupt profiles are reported first, and the last report's callback goes on to
        // ShowNewProfileDialog. With none, it is called directly.
        if (Profiles.corruptProfiles.Count > 0) {
            ReportCorruptedProfiles();
        } else {
            ShowNewProfileDialog();
        }

        Profiles.ApplyCurrent();

        // Runs only for this publisher and only when both logo images exist. The position defaults
        // to (785, 445). An ini file can override it, but if either value fails to parse, both go
        // back to the defaults.
        if (App.PUBLISHER == App.Publisher.ElsaVik && File.Exists(App.GetPathInBuild("fsdata/logo_na.png")) && File.Exists(App.GetPathInBuild("fsdata/logo_a.png"))) {
            string iniFilePath = App.GetPathInBuild(App.ELSAVIK_INI_FILE_NAME);
            int LogoX = 785;
            int LogoY = 445;
            if (File.Exists(iniFilePath)) {
                StringTable iniTable = new StringTable();
                iniTable.Load(iniFilePath);
                try {
                    LogoX = int.Parse(iniTable.GetString("LogoX"));
                    LogoY = int.Parse(iniTable.GetString("LogoY"));
                }
                catch {
                    LogoX = 785;
                    LogoY = 445;
                }
            }
            // Both textures are created at 200x82 as a starting size. spritea gets a different
            // depth (-550 against -500) and starts hidden.
            spritena = Sprite.Create("elsavik_na", null, LoadTexture(App.GetPathInBuild("fsdata/logo_na.png"), 200, 82));
            spritena.globalPos = new Vector2(LogoX, LogoY);
            spritena.z = -500f;
            spritena.AttachTo(this);
            spritea = Sprite.Create("elsavik_a", null, LoadTexture(App.GetPathInBuild("fsdata/logo_a.png"), 200, 82));
            spritea.globalPos = new Vector2(LogoX, LogoY);
            spritea.z = -550f;
            spritea.AttachTo(this);
            spritea.Hide();
            spritena.onMouseEnter += delegate(MouseResponder mrsp) {
                spritea.Show();
            };
            spritea.onMouseLeave += delegate(MouseResponder mrsp) {
                spritea.Hide();
            };
            spritea.onMouseClick += delegate(MouseResponder mrps) {
                // Opens the URL key from website.url only when the file exists and the value is
                // not empty.
                string websiteFile = App.GetPathInBuild("website.url");
                if (File.Exists(websiteFile)) {
                    StringTable websiteTable = new StringTable();
                    websiteTable.Load(websiteFile);
                    string url = websiteTable.GetString("URL");
                    if (url.Length > 0)
                        Application.OpenURL(url);
                }
            };
        }
    }

    /// <summary>
    /// Removes every observer for these two names, including any not registered by this screen.
    /// </summary>
    public virtual void OnDestroy() {
        NotificationCenter.RemoveAllObserversByNotifiName("LastProfileDelete");
        NotificationCenter.RemoveAllObserversByNotifiName("ProfileChoosed");
    }

    /// <summary>
    /// Refreshes the name each time this screen is on top again, and clears it when there is no
    /// current profile.
    /// </summary>
    public override void OnBecameTop() {
        m_playerName.text = Profiles.current != null
            ? Profiles.current.name.ToUpper()
            : string.Empty;
        base.OnBecameTop();
    }

    public override void FadeIn(float to) {
        base.FadeIn(to);
        if (m_playerName != null) {
            m_playerName.FadeInOldWay(to, 0.25f);
        }
    }

    public override void FadeOut() {
        base.FadeOut();
        if (m_playerName != null) {
            m_playerName.FadeOutOldWay(0.25f);
        }
    }

    /// <summary>
    /// Each end-of-game message is shown once. Its SHOW_* flag is set inside the 1 s timer as the
    /// dialog opens, so later visits skip it. In the collector's edition both messages can be
    /// queued on one visit, and each records an achievement part at once.
    /// </summary>
    private void ShowGameFinishMessage() {
        if (Profiles.current != null) {
            if (App.COLLECTORS_EDITION) {
                if (GameState.Has("STANDART_GAME_HAS_COMPLETE") && !GameState.Has("SHOW_SE_FINISHED_MESSAGE")) {
                    AchievementsScreen.FindNewAchievementPart(6, 0);
                    AddTimer(1f, delegate(Timer a) {
                        MessageDialog.DoShow(
                            "message_dialog", Localization.GetString("standart_game_finished", "common"));
                        GameState.Set("SHOW_SE_FINISHED_MESSAGE", true);
                    }
                   );
                }
                if (GameState.Has("COLLECTORS_GAME_HAS_COMPLETE") && !GameState.Has("SHOW_CE_FINISHED_MESSAGE")) {
                    AchievementsScreen.FindNewAchievementPart(2, 0);
                    AddTimer(1f, delegate(Timer a) {
                        MessageDialog.DoShow(
                            "message_dialog", Localization.GetString("ce_is_complete", "common"));
                        GameState.Set("SHOW_CE_FINISHED_MESSAGE", true);
                    }
                    );
                }
            } else if (GameState.Has("STANDART_GAME_HAS_COMPLETE") && !GameState.Has("SHOW_SE_FINISHED_MESSAGE")) {
                AddTimer(1f, delegate(Timer a) {
                    MessageDialog.DoShow(
                        "message_dialog", Localization.GetString("ce_is_complete", "common"));
                    GameState.Set("SHOW_SE_FINISHED_MESSAGE", true);
                }
                );
            }
        }
    }

    /// <summary>
    /// gameType -1 means no mode is chosen yet, so a mode dialog comes before the intro, or
    /// hardcore builds fix mode 2. Once the standard game is complete, a collector's edition build
    /// with the bonus game unfinished goes on to bonus content. Otherwise the player is asked to
    /// start again.
    /// </summary>
    private void OnPlayButton(MouseResponder button) {
        if (Profiles.current.options.gameType == -1) {
            if (!App.HARDCORE) {
                RequestDialog<int>.DoShow("mode_select", delegate(RequestDialog<int> d) {
                    Profiles.current.options.gameType = d.result;
                    PlayGame();
                });
            }
            else {
                Profiles.current.options.gameType = 2;
                PlayGame();
            }
        } else if (GameState.Has("STANDART_GAME_HAS_COMPLETE")) {
            if (App.COLLECTORS_EDITION && (!GameState.Has("COLLECTORS_GAME_HAS_COMPLETE"))) {
                // When SetIfNot returns true, the saved last level is cleared and the bonus intro
                // starts. Otherwise play resumes at the saved lastLevel.
                if (GameState.SetIfNot("COLLECTORS_GAME_FIRST_IN", true)) {
                    Profiles.current.lastLevel = string.Empty;
                    Profiles.current.Save();
                    App.StartPlaying("100_intro_ce");
                    IngamePanel.Hide();
                } else {
                    App.StartPlaying(Profiles.current.lastLevel);
                }
            } else {
                RequestDialog<bool>.DoShow(
                    "yesno_dialog",
                    delegate(RequestDialog<bool> dialog) {
                        if (dialog.result) {
                            // Achievement state names and the main index are captured before
                            // GameState.Reset and passed to ResaveStates after it, so they outlive
                            // the reset of the game state.
                            var states = AchievementsScreen.GetStateNames();
                            var index = AchievementsScreen.GetMainIndex();
                            GameState.Reset();
                            AchievementsScreen.ResaveStates(index, states);
                            Profiles.current.options.gameType = -1;
                            Profiles.current.lastLevel = string.Empty;
                            Profiles.current.Save();
                            RequestDialog<int>.DoShow(
                                "mode_select",
                                delegate(RequestDialog<int> d) {
                                    Profiles.current.options.gameType = d.result;
                                    PlayGame();
                                }
                            );
                        }
                    },
                    Localization.GetString("want_play_again", "common")
                );
            }
        } else {
            PlayGame();
        }
    }

    private void OnExitButton(MouseResponder button) {
        RequestDialog<bool>.DoShow(
            "yesno_dialog",
            delegate(RequestDialog<bool> dialog) {
                if (dialog.result) {
                    // Blocks further clicks on the exit button while the application quits.
                    m_exitButton.ignoreMouse = true;
                    Application.Quit();
                }
            },
            Localization.GetString("want_to_exit")
        );
    }

    private void OnOptionsButton(MouseResponder button) {
        App.LoadScreen("options");
    }

    private void PlayGame() {
        App.StartPlaying("00_intro");
    }

    private void UpdateChain() {
        if (Profiles.current != null && GameState.Has("EXTRA_BUTTON_HAS_UNLOCKED")) {
            return;
        }
    }

    /// <summary>
    /// Chains one message dialog per corrupt profile, with the counter i shared through the
    /// closure. Every dialog but the last uses this same delegate as its close callback, which
    /// shows the next name. Example with 2 profiles: the timer shows index 0 with
    /// showNextCorruptProfile as callback, and closing it shows index 1 with the final callback.
    /// That final callback hides the blocker, opens the new-profile dialog and clears the list.
    /// </summary>
    private void ReportCorruptedProfiles() {
        int cnt = Profiles.corruptProfiles.Count;
        int i = 0;
        // Declared as null first so that the delegate can refer to itself.
        System.Action<MessageDialog> showNextCorruptProfile = null;
        showNextCorruptProfile = delegate(MessageDialog a) {
            string profileName = Profiles.corruptProfiles[i];
            MessageDialog.DoShow(
                "message_dialog",
                "\"" + profileName + "\" " + Localization.GetString("PROFILE_CORRUPT", "common"),
                (i == (cnt - 1))
                    ? delegate(MessageDialog m) {
                        m_inputBlocker.Hide();
                        ShowNewProfileDialog();
                        Profiles.corruptProfiles.Clear();
                    }
                    : showNextCorruptProfile
            );
            // Incremented after DoShow, so when the callback runs it reads the next index.
            i++;
        };

        // Blocks input during the 0.5 s delay and for the whole dialog chain.
        m_inputBlocker.Show();
        AddTimer(0.5f, delegate(Timer timer) {
            showNextCorruptProfile(null);
        });
    }

    /// <summary>
    /// With no current profile, it prompts for a name after 0.5 s behind the input blocker, and an
    /// empty result adds nothing. With a profile, it shows the name and stores the current
    /// fullscreen state in the profile's options.
    /// </summary>
    private void ShowNewProfileDialog() {
        if (Profiles.current == null) {
            m_inputBlocker.Show();
            AddTimer(0.5f, delegate(Timer timer) {
                RequestDialog<string>.DoShow(
                    "newProfile",
                    delegate(RequestDialog<string> dialog) {
                        m_inputBlocker.Hide();
                        if (dialog.result != string.Empty) {
                            Profiles.AddProfile(dialog.result, true);
                            Profiles.Save();
                        }
                    },
                    null,
                    true
                );
            });
        } else {
            m_playerName.text = Profiles.current.name.ToUpper();
            Profiles.current.options.fullScreen = UnityEngine.Screen.fullScreen;
        }
    }

    /// <summary>
    /// Schedules itself again each time. It waits Randomizer.Int(5, 10) seconds, shows the sprite
    /// and plays it once, then hides it on finish and schedules the next run.
    /// </summary>
    private void PlayRandomAnimation(Sprite anim) {
        AddTimer(Randomizer.Int(5, 10), delegate(Timer t) {
            anim.Show();
            anim.PlayAnimation(ChangeType.StartToEnd).onFinish = delegate {
                anim.Hide();
                PlayRandomAnimation(anim);
            };
        });
    }

    /// <summary>
    /// Reads the MoreSolvelixGamesButton key from one of two ini files, chosen by publisher. The
    /// value may be bool text or an integer, and anything above 0 counts as true. Example: "1"
    /// fails bool.Parse, then int.Parse gives 1 &gt; 0, so the result is true. A missing file or an
    /// unparseable value gives false.
    /// </summary>
    private bool SolvelixMoreGamesVisible() {
        if (App.PUBLISHER == App.Publisher.SOLVELIX) {
            string iniFilePath = App.GetPathInBuild(App.SOLVELIX_INI_FILE_NAME);
            if (File.Exists(iniFilePath)) {
                StringTable iniTable = new StringTable();
                iniTable.Load(iniFilePath);
                try {
                    return bool.Parse(iniTable.GetString("MoreSolvelixGamesButton"));
                }
                catch {
                    try {
                        return int.Parse(iniTable.GetString("MoreSolvelixGamesButton")) > 0;
                    }
                    catch {
                        return false;
                    }
                }
            }
        }
        else {
            string iniFilePath = App.GetPathInBuild(App.ELSAVIK_INI_FILE_NAME);
            if (File.Exists(iniFilePath)) {
                StringTable iniTable = new StringTable();
                iniTable.Load(iniFilePath);
                try {
                    return bool.Parse(iniTable.GetString("MoreSolvelixGamesButton"));
                }
                catch {
                    try {
                        return int.Parse(iniTable.GetString("MoreSolvelixGamesButton")) > 0;
                    }
                    catch {
                        return false;
                    }
                }
            }
        }
        return false;
    }

    private void OnButtonLeave(MouseResponder m) {
        Destroy(m_tooltip.gameObject);
    }

    /// <summary>
    /// The tooltip is parented under the current cursor sprite, and nothing is built when no cursor
    /// is set. Buttons with local x below 680 get the tooltip moved by (50, 50).
    /// </summary>
    private void OnButtonEnter(MouseResponder m) {
        if (App.currentCursor != null) {
            Sprite curSpr = App.cursors[App.currentCursor.Value].GetComponent<Sprite>();
            SetZoneMessage(m, curSpr.transform, new Vector3(0f, 0f, 1));
            if (m.transform.localPosition.x < 680f) {
                m_tooltip.transform.localPosition += new Vector3(50, 50, 0);
            }
        }
    }

    /// <summary>
    /// Builds the text, wrapped at width 400, and measures it with a BoxCollider. A background,
    /// four corners and four tiled edge strips are then parented to the text and placed relative to
    /// its anchor.
    /// </summary>
    private void SetZoneMessage(MouseResponder m, Transform parent, Vector3 tooltipPosition) {
        GameObject go = new GameObject("message");
        go.transform.parent = parent;
        go.transform.localPosition = tooltipPosition;
        m_tooltip = go.AddComponent<TextMesh>();
        // Once the standard game is complete, a collector's edition build gives btn_play its own
        // tip. Every other case uses the object name plus "_tip".
        if (GameState.Has("STANDART_GAME_HAS_COMPLETE") && App.COLLECTORS_EDITION && m.name == "btn_play") {
            m_tooltip.text = Localization.GetString("btn_play_ce_tip", "common");
        }
        else {
            m_tooltip.text = Localization.GetString(m.name + "_tip", "common");
        }
        m_tooltip.font = (Font)Resources.Load("gui/font/mvboli_40");
        // Buttons with local x below 600 anchor the text upper-left so it extends right. The
        // others anchor upper-right so it extends left. The offsets below mirror on this flag.
        bool alignToLeft = m.transform.localPosition.x < 600;
        if (alignToLeft) {
            m_tooltip.anchor = TextAnchor.UpperLeft;
            m_tooltip.alignment = TextAlignment.Left;
        }
        else {
            m_tooltip.anchor = TextAnchor.UpperRight;
            m_tooltip.alignment = TextAlignment.Right;
        }
        m_tooltip.characterSize = 10f;
        m_tooltip.lineSpacing = 0.8f;
        MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
        meshRenderer.castShadows = true;
        meshRenderer.receiveShadows = true;
        meshRenderer.material = m_tooltip.font.material;

        meshRenderer.material.color = new Color32(118, 248, 255, 255);

        TextMeshExtensions.AlignWords(m_tooltip, 400f);

        // The collider is added only to read the text bounds, so containerSize is the text's width
        // and height.
        BoxCollider boxCollider = m_tooltip.gameObject.AddComponent<BoxCollider>();
        Vector2 containerSize = new Vector2(
            boxCollider.bounds.max.x - boxCollider.bounds.min.x,
            boxCollider.bounds.max.y - boxCollider.bounds.min.y
        );

        // Sized to the text plus WINDOW_OFFSET on each side. For example, text 100x40 gives a
        // 116x56 window.
        Sprite window = Sprite.Create("window", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/main_menu/tooltip/background"), new Vector2(containerSize.x + WINDOW_OFFSET * 2, containerSize.y + WINDOW_OFFSET * 2));
        Sprite windowCorner1 = Sprite.Create("window", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/main_menu/tooltip/corner"), new Vector2(25, 26));
        windowCorner1.transform.parent = m_tooltip.transform;
        Sprite windowCorner2 = windowCorner1.Clone();
        Sprite windowCorner3 = windowCorner1.Clone();
        Sprite windowCorner4 = windowCorner1.Clone();

        windowCorner1.ignoreMouse = true;
        windowCorner2.ignoreMouse = true;
        windowCorner3.ignoreMouse = true;
        windowCorner4.ignoreMouse = true;
        // Corners sit WINDOW_OFFSET outside the text box. Left-aligned text spans x 0..w from the
        // anchor, and right-aligned text spans -w..0. In both cases y spans 0..-h.
        windowCorner1.transform.localPosition = new Vector3((alignToLeft ? 0 : -containerSize.x) - WINDOW_OFFSET, WINDOW_OFFSET, -1f);
        windowCorner2.transform.localPosition = new Vector3((alignToLeft ? 0 : -containerSize.x) - WINDOW_OFFSET, -containerSize.y - WINDOW_OFFSET, -1f);
        windowCorner3.transform.localPosition = new Vector3((alignToLeft ? containerSize.x : 0) + WINDOW_OFFSET, WINDOW_OFFSET, -1f);
        windowCorner4.transform.localPosition = new Vector3((alignToLeft ? containerSize.x : 0) + WINDOW_OFFSET, -containerSize.y - WINDOW_OFFSET, -1f);

        Texture horizontalFrameTexture = WebPTexturesCache.GetTextureEx("gui/main_menu/tooltip/horizontal_frame");
        Sprite frameTop = Sprite.Create("frameUp", Shader.Find("evnodor/Sprites/Normal"), horizontalFrameTexture, new Vector2(containerSize.x + WINDOW_OFFSET * 2, 8));
        Sprite frameBottom = frameTop.Clone();
        frameBottom.ignoreMouse = true;
        frameBottom.hotSpot = new Vector2(0, 0);
        frameBottom.transform.parent = m_tooltip.transform;
        // Example with w = 100: x is 58 when left-aligned and -58 when right-aligned. The top
        // strip uses the same x.
        frameBottom.transform.localPosition = new Vector3((alignToLeft ? -1 : 1) * (-containerSize.x / 2 - WINDOW_OFFSET), -containerSize.y - WINDOW_OFFSET, -1f);
        frameTop.ignoreMouse = true;
        frameTop.hotSpot = new Vector2(0, 0);
        frameTop.transform.parent = m_tooltip.transform;
        frameTop.transform.localPosition = new Vector3((alignToLeft ? -1 : 1) * (-containerSize.x / 2 - WINDOW_OFFSET), WINDOW_OFFSET, -1f);

        Texture verticalFrameTexture = WebPTexturesCache.GetTextureEx("gui/main_menu/tooltip/vertical_frame");
        Sprite frameLeft = Sprite.Create("frameLeft", Shader.Find("evnodor/Sprites/Normal"), verticalFrameTexture, new Vector2(6, containerSize.y + WINDOW_OFFSET * 2));
        Sprite frameRight = frameLeft.Clone();
        frameLeft.ignoreMouse = true;
        frameLeft.hotSpot = new Vector2(0, 0);
        frameLeft.transform.parent = m_tooltip.transform;
        frameLeft.transform.localPosition = new Vector3((alignToLeft ? 0 : -containerSize.x) - WINDOW_OFFSET, -containerSize.y / 2, -1f);
        frameRight.ignoreMouse = true;
        frameRight.hotSpot = new Vector2(0, 0);
        frameRight.transform.parent = m_tooltip.transform;
        frameRight.transform.localPosition = new Vector3((alignToLeft ? containerSize.x : 0) + WINDOW_OFFSET, -containerSize.y / 2, -1f);

        window.ignoreMouse = true;
        window.HotSpotToCenter();
        window.transform.parent = m_tooltip.transform;
        // The hotspot is centered, so this puts the window at the text's center: (w/2, -h/2)
        // left-aligned or (-w/2, -h/2) right-aligned.
        window.transform.localPosition = new Vector3(containerSize.x / (alignToLeft ? 2 : -2), containerSize.y / -2, 2f);

        // The repeat count is the edge length divided by the 12-unit tile, so textures repeat
        // rather than stretch. For example, a 116 edge gives 116 / 12 ≈ 9.67. The wrap mode is set
        // on the shared material's texture, so it applies wherever that texture is used.
        float vScaleFrame = (containerSize.y + WINDOW_OFFSET * 2) / FRAME_HEIGHT;
        float hScaleFrame = (containerSize.x + WINDOW_OFFSET * 2) / FRAME_WIDTH;
        frameTop.renderer.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        frameTop.renderer.material.mainTextureScale = new Vector2(hScaleFrame, 1);
        frameBottom.renderer.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        frameBottom.renderer.material.mainTextureScale = new Vector2(hScaleFrame, 1);
        frameLeft.renderer.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        frameLeft.renderer.material.mainTextureScale = new Vector2(1, vScaleFrame);
        frameRight.renderer.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;
        frameRight.renderer.material.mainTextureScale = new Vector2(1, vScaleFrame);
    }

    public override void OnLeave() {
        // Unity's bool check skips a tooltip that is null or already destroyed.
        if (m_tooltip) {
            Destroy(m_tooltip.gameObject);
        }
        base.OnLeave();
    }
}
