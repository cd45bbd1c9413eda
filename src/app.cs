/*
 * Boots the game and then serves as its static hub for input, cursors and scene loading. The
 * static constructor fixes the logical screen size. Awake hooks native window callbacks, stores
 * the instance and runs InitEx, which picks the language, loads localization, builds the cursor
 * objects, registers tools and console commands, calls Init and starts the first
 * publisher-dependent scene. Every DoUpdate then runs mouse hit testing, cursor drawing,
 * window-size checks and the screenshot key, all through static state: the object under the mouse,
 * the cursor stack and override, target responders and the drag or track callbacks. Edition,
 * publisher and cheat flags are recomputed on every property read through small ref-parameter
 * helper methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using UnityEngine;

public class App : MonoBehaviourEx
{
    /// <summary>
    /// Page counts per story chapter, read by AddJournalPages. Each loop adds pages 1 through N, so
    /// chapter 1 yields Chapter_01/Story_01_01 up to Chapter_01/Story_01_09.
    /// </summary>
    private const int PAGE_COUNT_CHAPTER_1 = 9;
    private const int PAGE_COUNT_CHAPTER_2 = 24;
    private const int PAGE_COUNT_CHAPTER_3 = 29;
    private const int PAGE_COUNT_CHAPTER_4 = 17;

    /// <summary>
    /// PAGE_COUNT_CE is used only when COLLECTORS_EDITION is true. PAGE_COUNT_WIKI adds goal
    /// entries wiki/viki_01 through wiki/viki_22 rather than journal pages.
    /// </summary>
    private const int PAGE_COUNT_CE = 17;
    private const int PAGE_COUNT_WIKI = 22;
    /// <summary>
    /// Pairs OnFocusLost with OnFocusGain, so pause_screen is loaded only once per loss of focus
    /// and popped only after a matching loss.
    /// </summary>
    private bool m_haveFocus = true;

    /// <summary>
    /// Loads a Windows .cur file into a native cursor handle. PrepareCursors stores the handle as
    /// the Cursor's systemRepresentation.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr LoadCursorFromFile(string filename);

    /// <summary>
    /// Title last given to the WindowTitle setter; UpdateWindowTitle writes this value onto the
    /// native window.
    /// </summary>
    private static string s_currentWindowTitle = string.Empty;

    /// <summary>
    /// Signature the native plugin calls on a fullscreen toggle. The static field fsCBKDel holds
    /// the instance handed to the plugin, so the delegate stays referenced while the class is
    /// loaded.
    /// </summary>
    public delegate void FullScreenCallback();

    /// <summary>
    /// Called from Awake inside a try block, so a missing plugin library is logged instead of
    /// stopping startup.
    /// </summary>
    [DllImport("U3DWindowEventsControl")]
    protected static extern void win32_proc_set_fullscreen_callback (FullScreenCallback clbck);

    /// <summary>
    /// Signature for log lines coming from the native plugin; logCBKDel routes them to DOLOG and
    /// from there to LOG.Log.
    /// </summary>
    public delegate void LogCallback(string str);

    [DllImport("U3DWindowEventsControl")]
    protected static extern void win32_proc_set_log_callback (LogCallback clbck);

    /// <summary>
    /// UpdateWindowTitle uses FindWindow to locate the game window by title and then SetWindowText
    /// to rename it.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern bool SetWindowText(IntPtr hwnd, String lpString);

    [DllImport("user32.dll")]
    public static extern IntPtr FindWindow(string className, string windowName);

    [DllImport("U3DWindowEventsControl")]
    protected static extern bool win32_proc_intercept_init();

    /// <summary>
    /// Counterpart of the interception set up by the plugin; OnDestroy calls it and logs any
    /// exception.
    /// </summary>
    [DllImport("U3DWindowEventsControl")]
    protected static extern void win32_proc_intercept_release();

    /// <summary>
    /// MinimizeWindow and MaximizeWindow pass the foreground window to ShowWindow with the Win32
    /// show commands SW_MINIMIZE (6) and SW_MAXIMIZE (3).
    /// </summary>
    [DllImport("user32.dll")]
    protected static extern IntPtr GetForegroundWindow();

    [DllImport("USER32.DLL")]
    protected static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

#region Solvelix branding
    /// <summary>
    /// Passed to MessageDialog.DoShow by both fullscreen notice dialogs, in the same argument
    /// position as the 7f that the no-sound dialog gets.
    /// </summary>
    private const int TRIAL_TIMEOUT = 7;
    /// <summary>
    /// Delay handed to AddTimer in OnApplicationQuitEx; after it elapses m_allowQuit turns true
    /// again, so a later quit attempt goes through.
    /// </summary>
    private float m_showTrialScreenTimeout = 2f;
    /// <summary>
    /// When false, OnApplicationQuitEx calls Application.CancelQuit.
    /// </summary>
    private bool m_allowQuit = true;

    /// <summary>
    /// Both INI names point to the same file. The SOLVELIX name is read for the cheat and trial
    /// flags; the ELSAVIK name is read in InitEx through GetPathInBuild.
    /// </summary>
    public static string SOLVELIX_INI_FILE_NAME = "mpx.ini";
    public static string ELSAVIK_INI_FILE_NAME = "mpx.ini";
    /// <summary>
    /// Read by GetDemoLink for its DEMOLink key.
    /// </summary>
    private static string LINKS_FILE = "links.ini";

    //Флаги для cheat-чекинга
    private static bool s_cheatsEnabled = false;
    /// <summary>
    /// Once set, SolvelixCheatsEnable returns the cached s_cheatsEnabled without touching the disk.
    /// Edits to the INI file after the first check therefore have no effect until restart.
    /// </summary>
    private static bool s_cheatsFileRead = false;
    //Mac address чекинг
    private static string s_cachedMacAddress = string.Empty;

    /// <summary>
    /// Keeps a second fullscreen notice from stacking on top of an open one. The close callback of
    /// each dialog clears it again.
    /// </summary>
    private static bool s_fullscreenForbiddenShown = false;
#endregion

#region Decivie sizes
    /// <summary>
    /// Logical design size that ScreenWidth and ScreenHeight report. The static constructor
    /// replaces the 1024x768 seed with 1920x1080 from GET_REAL_SCREEN_SIZE, and Init and
    /// _UpdateMouse divide it by the real window size to get s_mouseScale.
    /// </summary>
    private static Point s_screenSize = new Point (1024, 768);

    /// <summary>
    /// Runs before any static member is used. s_screenResolution is seeded from the design size and
    /// then overwritten by GET_REAL_SCREEN_RESOLUTION (1280x720). UI.viewSize starts as the full
    /// 1920x1080 design; InitEx may narrow it later.
    /// </summary>
    static App()
    {
        GET_REAL_SCREEN_SIZE (ref s_screenSize);
        s_screenResolution = s_screenSize;
        GET_REAL_SCREEN_RESOLUTION (ref s_screenResolution);

        UI.viewSize = s_screenSize;

        // Created eagerly here. The screenStack getter also creates the stack lazily if it is ever
        // null.
        s_screenStack = new ScreenStack ();
    }

    /// <summary>
    /// Minimum resolution threshold. Awake compares the desktop height with ScreenResolutionHeight
    /// (720) to set s_startedInLowRes.
    /// </summary>
    private static Point s_screenResolution;
#endregion

#region Publisher help functions
    //Флаг trial версии для Solvelix
    private static bool s_trialEnabled = false;
    /// <summary>
    /// Same caching scheme as the cheat flags, used by SolvelixTrialScreenEnable: the INI file is
    /// read once per run.
    /// </summary>
    private static bool s_trialFileRead = false;

    /// <summary>
    /// Reads the optional app.ini one folder above Application.dataPath, which in a standalone
    /// build is the folder holding the executable. Enum.Parse with this overload is case-sensitive
    /// and also accepts numeric strings. A value that matches no member throws, and the empty catch
    /// falls through to EN. A missing file or a missing key also gives EN.
    /// </summary>
    public static Localization.Language GetPreferredLanguage ()
    {
        string appINIPath = Application.dataPath + "/../app.ini";
        if (System.IO.File.Exists (appINIPath))
        {
            StringTable settingsINIFile = new StringTable ();
            settingsINIFile.Load (appINIPath);
            if (settingsINIFile.HasString ("language"))
            {
                try
                {
                    return (Localization.Language)System.Enum.Parse (typeof (Localization.Language), settingsINIFile.GetString ("language"));
                }
                catch
                {
                }
            }
        }
        return Localization.Language.EN;
    }
#endregion

#region Initialization
    public static bool is_textures_compressed = false;
    public static bool is_video_compressed = true;

    /// <summary>
    /// The order here matters. The language is set before localization loads, so the right text set
    /// is picked. Localization loads before _RegisterTools, which calls Localization.GetString for
    /// every tool. PrepareCursors fills s_cursors before Init, whose _InitCursors pushes the
    /// Default cursor that _SetCursor looks up. Init sets widescreen before the view-size and panel
    /// checks below read it.
    /// </summary>
    private static void InitEx ()
    {
        is_textures_compressed = true;
        is_video_compressed = true;

        Localization.currentLanguage = GetPreferredLanguage ();
        // The flag is fixed to true, so an external localization.xml beside the data folder wins
        // whenever it exists. Otherwise a resource path such as "text/en" is built from the
        // lower-cased language name.
        bool useMAXXMLFile = true;
        string filePath = System.IO.Path.Combine (Application.dataPath, "../localization.xml");
        if (useMAXXMLFile && System.IO.File.Exists (filePath))
        {
            XmlDocument doc = new XmlDocument ();
            // With XmlResolver set to null, the loader resolves no external entities or DTDs
            // referenced by the file.
            doc.XmlResolver = null;
            doc.Load (filePath);
            Localization.Init (doc);
        }
        else
        {
            Localization.Init ("text/" + Localization.currentLanguage.ToString ().ToLower ());
        }

        PrepareCursors ();
        _RegisterTools ();
        Init ();

        // In non-widescreen mode the UI view becomes 1440x1080, a 4:3 band of the 1920x1080
        // design. mousePosition then remaps x into that band.
        if (!widescreen)
        {
            UI.viewSize = new Point(1440, 1080);
        }

        // Shortcut boot: with SkipLevelLoading set and a profile loaded, the in-game and inventory
        // panel scenes load at once, in wide or _small variants chosen by widescreen.
        if (SkipLevelLoading && Profiles.current != null)
        {
            Application.LoadLevelAdditive (GetLevelName ((widescreen ? "ingame_panel" : "ingame_panel_small")));
            Application.LoadLevelAdditive (GetLevelName ((widescreen ? "inventory_panel" : "inventory_panel_small")));
        }

        _RegisterConsoleCommands ();

        // Normal boot picks the first scene from PUBLISHER. GET_REAL_PUBLISHER yields SOLVELIX and
        // ShowSolvelixTrialScreenIfNeeded returns false, so this path loads publisher_logo.
        if (!SkipLevelLoading)
        {
            switch (PUBLISHER)
            {
                
                case Publisher.SOLVELIX:
                    if (!ShowSolvelixTrialScreenIfNeeded ())
                    {
                        Application.LoadLevelAdditive(GetLevelName("publisher_logo"));
                    }
                    break;              
                case Publisher.G5:
                    Application.LoadLevelAdditive(GetLevelName("shaman_logo"));
                    break;
                
                // isFileCorrect starts true and becomes false only when the INI exists and its
                // CheckControl value parses to the fixed constant. A parse failure or an
                // unreadable value resets it to true. The logo then loads when the value matched
                // or a play.url file exists; otherwise a nolink_message dialog is shown and
                // closing it quits the application.
                case Publisher.ElsaVik:

                    string path = GetPathInBuild(ELSAVIK_INI_FILE_NAME);
                    bool isFileCorrect = true;
                    if (System.IO.File.Exists(path))
                    {
                        StringTable settingsINIFile = new StringTable();
                        settingsINIFile.Load(path);

                        try
                        {
                            isFileCorrect = (Int32.Parse(settingsINIFile.GetString("CheckControl")) != 0x68B36E44);
                        }
                        catch
                        {
                            isFileCorrect = true;
                        }
                    }

                    if (isFileCorrect && !System.IO.File.Exists(GetPathInBuild("play.url")))
                    {
                        MessageDialog.DoShow("message_dialog", Localization.GetString("nolink_message"),
                            a => { Application.Quit(); });
                    }
                    else
                    {
                        Application.LoadLevelAdditive(GetLevelName("publisher_logo"));
                    }

                    break;
                default:
                    Application.LoadLevelAdditive(GetLevelName("publisher_logo"));
                    break;
            }

            // Checked after the publisher branch has started its scene, for every publisher.
            // Without audio, a no_sound_card dialog appears and intro_screen loads when it closes;
            // 7f and 1 are passed through to DoShow unchanged.
            if (!AudioSystem.AudioEnabled)
            {
                MessageDialog.DoShow("message_dialog", Localization.GetString("no_sound_card"),
                    dlg => { App.LoadScreen("intro_screen"); }, 7f, 1);
            }
        }
    }

    /// <summary>
    /// Runs from Start. In widescreen the camera aspect follows the design size (1920/1080 ≈
    /// 1.778); otherwise it is fixed at 4:3. In a window shorter than the desktop, the width is
    /// rebuilt from height times aspect, so a 900-high window becomes 1600 wide in widescreen or
    /// 1200 wide at 4:3.
    /// </summary>
    private static void OnStart ()
    {
        if(widescreen)
            s_instance.camera.aspect = (float) ScreenWidth / (float) ScreenHeight;
        else
            s_instance.camera.aspect = 4.0f/3.0f;

        if (!UnityEngine.Screen.fullScreen && UnityEngine.Screen.height < UnityEngine.Screen.currentResolution.height)
        {
            UnityEngine.Screen.SetResolution ((int)(UnityEngine.Screen.height * s_instance.camera.aspect), UnityEngine.Screen.height, false); //Устанавливаем поддерживаемое разрешение
        }
    }

    /// <summary>
    /// Replaces the Default seed that the PUBLISHER getter starts from, so every PUBLISHER read
    /// returns SOLVELIX.
    /// </summary>
    private static void GET_REAL_PUBLISHER (ref Publisher pbl)
    {
        pbl = Publisher.SOLVELIX;
    }

    /// <summary>
    /// Builds each cursor as a hidden GameObject with a Cursor component, parented under the App
    /// object. Each cursor is drawn from a sprite sheet of colsCount by rowsCount cells holding
    /// framesCount frames, played in a loop at FPS unless autoPlayType is None. The default
    /// cursor's 11x11 grid has 121 cells for its 120 frames. s_instance must already be set,
    /// because every object is parented to s_instance.transform.
    /// </summary>
    private static void PrepareCursors ()
    {
        s_cursors = new Dictionary<Cursor.Type, GameObject>();
        Cursor cursor = null;
        GameObject newObj = null;

        //----------------------------------------

        newObj = new GameObject("GlobalCursorDefault");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(22, 86);
        // hotSpot is set before Init, and Resize runs after size is set, so the frame dimensions
        // are known when the sprite is scaled.
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/default"));
        cursor.Hide();
        cursor.colsCount = 11;
        cursor.rowsCount = 11;
        cursor.framesCount = 120;
        cursor.FPS = 14;
        cursor.size = new Vector2(109, 100);
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;

        s_cursors.Add(Cursor.Type.Default, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorZoom");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(39, 72);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/zoom"));
        cursor.Hide();
        cursor.colsCount = 7;
        cursor.rowsCount = 7;
        cursor.framesCount = 45;
        cursor.FPS = 24;
        cursor.size = Vector2.one*110;
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        // Zoom, the eight directional cursors and HandAnimated also carry a native .cur handle
        // from extra_data/system_cursors. Default, Hand, PunishIn, PunishOut and Slingshot get
        // none.
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/Magnify.cur");
        s_cursors.Add(Cursor.Type.Zoom, newObj);
        newObj.transform.parent = s_instance.transform;

        //----------------------------------------

        newObj = new GameObject("GlobalCursorLeft");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(73, 34);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/left"));
        cursor.Hide();
        cursor.colsCount = 10;
        cursor.rowsCount = 10;
        cursor.framesCount = 96;
        cursor.FPS = 24;
        cursor.size = new Vector2(96, 72);
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/Left.cur");
        s_cursors.Add(Cursor.Type.MoveLeft, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorRight");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(36, 34);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/right"));
        cursor.Hide();
        cursor.colsCount = 10;
        cursor.rowsCount = 10;
        cursor.framesCount = 96;
        cursor.FPS = 24;
        cursor.size = new Vector2(91, 71);
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/Right.cur");
        s_cursors.Add(Cursor.Type.MoveRight, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorUp");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(38, 39);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/up"));
        cursor.Hide();
        cursor.colsCount = 10;
        cursor.rowsCount = 10;
        cursor.framesCount = 96;
        cursor.FPS = 24;
        cursor.size = new Vector2(71, 91);
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/Up.cur");
        s_cursors.Add(Cursor.Type.MoveUp, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorDown");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(37, 62);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/down"));
        cursor.Hide();
        cursor.colsCount = 10;
        cursor.rowsCount = 10;
        cursor.framesCount = 96;
        cursor.FPS = 12;
        cursor.size = new Vector2(71, 95);
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        cursor.Hide();
        newObj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/Down.cur");
        s_cursors.Add(Cursor.Type.MoveDown, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorLeftUp");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(58, 34);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/left_up"));
        cursor.Hide();
        cursor.colsCount = 10;
        cursor.rowsCount = 10;
        cursor.framesCount = 96;
        cursor.FPS = 24;
        cursor.size = new Vector2(80, 79);
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/LeftUp.cur");
        s_cursors.Add(Cursor.Type.MoveLeftUp, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorRightUp");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(36, 35);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/right_up"));
        cursor.Hide();
        cursor.colsCount = 10;
        cursor.rowsCount = 10;
        cursor.framesCount = 96;
        cursor.FPS = 24;
        cursor.size = new Vector2(78, 80);
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/RightUp.cur");
        s_cursors.Add(Cursor.Type.MoveRightUp, newObj);
        // The same GameObject is registered under both MoveRightUp and MoveLeftDown, so either
        // type shows this sprite, and the layer loop below visits the object twice.
        s_cursors.Add(Cursor.Type.MoveLeftDown, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorRightDown");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(35, 41);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/right_down"));
        cursor.Hide();
        cursor.colsCount = 10;
        cursor.rowsCount = 10;
        cursor.framesCount = 96;
        cursor.FPS = 24;
        cursor.size = Vector2.one*80;
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/RightDown.cur");
        s_cursors.Add(Cursor.Type.MoveRightDown, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorHand");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(20, 51);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/hand"));
        cursor.Hide();
        cursor.colsCount = 10;
        cursor.rowsCount = 10;
        cursor.framesCount = 96;
        cursor.FPS = 24;
        cursor.size = Vector2.one * 80;
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;

        s_cursors.Add(Cursor.Type.Hand, newObj);

        //----------------------------------------

        newObj = new GameObject("GlobalCursorHandAnimated");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(20, 51);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/hand_anim"));
        cursor.Hide();
        // A 5x4 grid gives 20 cells, of which 17 hold animation frames.
        cursor.colsCount = 5;
        cursor.rowsCount = 4;
        cursor.framesCount = 17;
        cursor.FPS = 24;
        cursor.size = new Vector2(89, 90);
        cursor.Resize();
        cursor.autoPlayType = ChangeType.StartToEndCycled;
        newObj.transform.parent = s_instance.transform;
        cursor.systemRepresentation = LoadCursorFromFile(Application.dataPath + "/extra_data/system_cursors/Hand.cur");

        s_cursors.Add(Cursor.Type.HandAnimated, newObj);

        //----------------------------------------

        newObj = new GameObject("PunishIn");
        cursor = newObj.AddComponent<Cursor>();
        // Single-frame cursors with autoPlayType None show a static image; FPS has no visible
        // effect with one frame.
        cursor.hotSpot = new Vector2(4, 66); 
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/default_in"));
        cursor.Hide();
        cursor.colsCount = 1;
        cursor.rowsCount = 1;
        cursor.framesCount = 1;
        cursor.FPS = 32;
        cursor.FitToFrame();
        cursor.size = new Vector2(132, 112);
        cursor.autoPlayType = ChangeType.None;
        newObj.transform.parent = s_instance.transform;

        s_cursors.Add(Cursor.Type.PunishIn, newObj);

        //----------------------------------------

        newObj = new GameObject("PunishOut");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(4, 66);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/default_out"));
        cursor.Hide();
        cursor.colsCount = 1;
        cursor.rowsCount = 1;
        cursor.framesCount = 1;
        cursor.FPS = 32;
        cursor.size = Vector2.one * 148;
        cursor.Resize();
        cursor.autoPlayType = ChangeType.None;
        newObj.transform.parent = s_instance.transform;

        s_cursors.Add(Cursor.Type.PunishOut, newObj);

        //----------------------------------------

        newObj = new GameObject("Slingshot");
        cursor = newObj.AddComponent<Cursor>();
        cursor.hotSpot = new Vector2(4, 66);
        cursor.Init(null, WebPTexturesCache.GetTextureEx("gui/cursor/slingshot"));
        cursor.Hide();
        cursor.colsCount = 1;
        cursor.rowsCount = 1;
        cursor.framesCount = 1;
        cursor.FPS = 32;
        cursor.size = Vector2.one * 148;
        cursor.Resize();
        cursor.autoPlayType = ChangeType.None;
        newObj.transform.parent = s_instance.transform;

        s_cursors.Add(Cursor.Type.Slingshot, newObj);
        
        // Puts every cursor object on the GUI layer.
        foreach(GameObject cursorObj in s_cursors.Values)
        {
            cursorObj.layer = LayerMask.NameToLayer("GUI");
        }
    }

    /// <summary>
    /// Callers seed the flag with false, and this hook sets it to true, so every load that consults
    /// it shows the loading animation.
    /// </summary>
    private static void ShowLoadingAnimationRules(ref bool showAnimation)
    {
        showAnimation = true;
    }

    /// <summary>
    /// Stops music and ambient noise, then makes sure the HUD exists. A missing in-game panel is
    /// loaded as a scene; an existing one is re-shown, its start state is validated and its hint
    /// cooldown is restored. A missing inventory panel is loaded too. Finally the profile's
    /// lastLevel is loaded, or defaulLevelName when there is no profile or lastLevel is empty.
    /// </summary>
    public static void StartPlaying(string defaulLevelName = "00_intro")
    {
        AudioSystem.StopMusic();
        AudioSystem.StopInternoise();

        if (IngamePanel.instance == null)
        {
            Application.LoadLevelAdditive(GetLevelName(widescreen ?  "ingame_panel" : "ingame_panel_small"));
        }
        else
        {
            IngamePanel.ShowDynamically ();
            IngamePanel.instance.ValidateStartState ();
            // Seeds hint_cooldown with 0f only when the key is missing, so a saved cooldown
            // survives and a fresh profile starts at zero before the value is cast to float.
            GameState.SetIfNot ("hint_cooldown", 0f);
            IngamePanel.instance.hintCooldown = (float)GameState.Get ("hint_cooldown");
        }

        if (!GenericPanel<InventoryPanel>.instance)
        {
            Application.LoadLevelAdditive(GetLevelName ((widescreen ? "inventory_panel" : "inventory_panel_small")));
        }

        if (Profiles.current != null && Profiles.current.lastLevel.Length > 0)
        {
            LoadLevel (Profiles.current.lastLevel);
        }
        else
        {
            LoadLevel (defaulLevelName);
        }
    }
#endregion

#region Tools registration
    /// <summary>
    /// Maps a tool name to an ordered list of (help texture name, GameState key) pairs that
    /// GetHelpTextureName walks from the front. Dictionary.Add in the _RegisterToolHelp overloads
    /// throws on a duplicate tool name.
    /// </summary>
    private static Dictionary<string, KeyValuePair<string, string>[]> m_toolsHelp = new Dictionary<string, KeyValuePair<string, string>[]>();

    /// <summary>
    /// Every name needs an underscore: the part before the first one becomes the folder, so
    /// "01_bracket" maps to tools/01/01_bracket with icon tools/01/01_bracket_icon, and a name
    /// without one throws in Substring. The optional number is how many pieces make up the tool,
    /// e.g. 5 for 01_bracket; the plain overload uses 1. Help entries are registered last, after
    /// all tools exist.
    /// </summary>
    private static void _RegisterTools()
    {
//        control 10           
        _RegisterToolEx("01_balloon");
        _RegisterToolEx("01_bolt_lamb");
        _RegisterToolEx ("01_bracket",5);//5	Кронштейн на землю	1/5
        _RegisterToolEx("01_glasses");
        _RegisterToolEx("01_kettle");
        _RegisterToolEx("01_lighter");
        _RegisterToolEx("01_oiler");
        _RegisterToolEx("01_umbrella");
        _RegisterToolEx("01_valve");
        _RegisterToolEx ("01_wing_fan",2);//2	Веер	1/2
        _RegisterToolEx ("01_crystal",2);//2	Осколок кристалла	1/2

        _RegisterToolEx("02_iron");
        _RegisterToolEx("02_board");

        _RegisterToolEx("03_bicycle_chain");
        _RegisterToolEx("03_acorn");
        _RegisterToolEx ("03_part_of_puzzle", 2);
        _RegisterToolEx("03_robot");
        _RegisterToolEx ("03_bird", 3); //3	Голова птицы	1/3
        _RegisterToolEx("03_scissors");
        _RegisterToolEx("03_kettle_water");

        _RegisterToolEx("04_coin");
        _RegisterToolEx("04_stack_paper");
        _RegisterToolEx("04_circular_saw");
        _RegisterToolEx("04_taser");

        _RegisterToolEx("05_token");
        _RegisterToolEx("05_rope_handle");
        _RegisterToolEx("05_wrench");//Нет в файле инвентаря
        _RegisterToolEx("05_lamps");
        _RegisterToolEx("05_hose");

        _RegisterToolEx("06_lever_blinds");
        _RegisterToolEx("06_disk");
        _RegisterToolEx("06_vacuum_cleaner");
        _RegisterToolEx("06_acorn");
        _RegisterToolEx("06_sticks_dynamite");
        _RegisterToolEx("06_key_safe");//Нет в файле инвентаря
        _RegisterToolEx ("06_plate",2); //2	Пластина в коридор	1/2
        _RegisterToolEx("06_pimion_with_lights");
        _RegisterToolEx("06_colored_sticks_dynamite");
        _RegisterToolEx("06_full_gas_burner");
        _RegisterToolEx("06_babin");

        _RegisterToolEx ("07_moss_green");
        _RegisterToolEx ("07_blue_flowers", 5);
        _RegisterToolEx ("07_red_berries", 4);
        _RegisterToolEx("07_thinner");
        _RegisterToolEx("07_wire_cutter");
        _RegisterToolEx("07_sheet_notebook");
        _RegisterToolEx("07_mitten");
        _RegisterToolEx("07_uv_lamp");
        _RegisterToolEx("07_empty_bottle");
        _RegisterToolEx ("07_bottle_accelerator_growth"); // Склянки с ростовой эссенцией	в файле 3/3

        _RegisterToolEx ("07_book", 3); // Книга	1/3

        _RegisterToolEx ("07_key_clock");

        _RegisterToolEx("08_hook");

        _RegisterToolEx ("08_blade_propeller", 2);
        _RegisterToolEx("08_poison_plants");
        _RegisterToolEx("08_spyglass");
        _RegisterToolEx("08_arrow_compass");
        _RegisterToolEx("08_figurine_clock");
        _RegisterToolEx("08_captain_key");

        _RegisterToolEx ("09_fang_boar"); // Клык волка - 1/1

        _RegisterToolEx ("09_bathyscaf");

        _RegisterToolEx ("10_fuse");
        _RegisterToolEx("10_iron_bone");
        _RegisterToolEx("10_crane");
        _RegisterToolEx("10_tweezers");
        _RegisterToolEx("10_magnet");
        _RegisterToolEx ("10_used_ticket");
        _RegisterToolEx("10_empty_gas_burner");

        _RegisterToolEx("11_ladder");
        _RegisterToolEx("11_ticket");
        _RegisterToolEx("11_punch");
        _RegisterToolEx ("11_broken_glass");//Нет в файле инвентаря
        _RegisterToolEx("11_gun");
        _RegisterToolEx ("11_lamp", 2);
        _RegisterToolEx ("11_emblem");

        _RegisterToolEx ("12_boathook");
        _RegisterToolEx ("12_sand");
        _RegisterToolEx ("12_opener_for_hatch");
        _RegisterToolEx ("12_ring");
        _RegisterToolEx("12_bag");
        _RegisterToolEx ("12_tetris_element",2);//2	Дополнительный эл-т Тетриса	1/2

        _RegisterToolEx("13_empty_power_box");
        _RegisterToolEx ("13_power_box"); // Батарейка – 2-х легковая

        _RegisterToolEx ("14_part_of_board");
        _RegisterToolEx ("14_castle");
        _RegisterToolEx ("14_net");
        _RegisterToolEx ("14_bobber");
        _RegisterToolEx ("14_jar");
        _RegisterToolEx ("14_jar_with_worms");
        _RegisterToolEx ("14_glass_sun");
        _RegisterToolEx ("14_fish");
        _RegisterToolEx ("14_hammer");

        _RegisterToolEx("15_nails");
        _RegisterToolEx ("15_crystal_boll");
        _RegisterToolEx ("15_book_of_constellations"); //Нет в файле инвентаря
        _RegisterToolEx ("15_needle");

        _RegisterToolEx("16_beekeepers_hat");
        _RegisterToolEx("16_load");

        _RegisterToolEx("17_castle_in_honey");
        _RegisterToolEx("17_bowstring");
        _RegisterToolEx("17_pie");
        _RegisterToolEx("17_fried_fish");
        _RegisterToolEx("17_crossbow_bolt");
        _RegisterToolEx("17_bell");

        _RegisterToolEx("18_propeller");
        _RegisterToolEx("18_shovel");
        _RegisterToolEx("18_recipe");
        _RegisterToolEx("18_bellows");
        _RegisterToolEx("18_lens");

        _RegisterToolEx("19_glowworm");
        _RegisterToolEx("19_shield");
        _RegisterToolEx("19_fuzzies");
        _RegisterToolEx("19_flower");

        _RegisterToolEx("20_assegai");
        _RegisterToolEx("20_cover");
        _RegisterToolEx("20_honey_stick");
        _RegisterToolEx("20_skin");

        _RegisterToolEx("21_pumpkin");
        _RegisterToolEx("21_food_for_snails");
        _RegisterToolEx("21_drum");
        _RegisterToolEx("21_idols");
        _RegisterToolEx("21_mask");
        _RegisterToolEx("21_razor");

        _RegisterToolEx("22_adhesive_resin");
        _RegisterToolEx("22_machete");
        _RegisterToolEx("23_cupped_leaf");
        _RegisterToolEx("23_key_to_the_larvae");

        _RegisterToolEx("24_tree_blood");
        _RegisterToolEx("24_sprout_tree");
        _RegisterToolEx("25_rope_ladder");
        _RegisterToolEx("25_rusty_razor");

        _RegisterToolEx("26_crystal");
        _RegisterToolEx("26_tube");
        _RegisterToolEx("26_clay");
        _RegisterToolEx("26_robot_head");

        _RegisterToolEx ("27_halberd");
        _RegisterToolEx ("27_chains");
        _RegisterToolEx ("27_bucket");
        _RegisterToolEx ("27_pieces_of_key");
        _RegisterToolEx ("27_coal"); 
        _RegisterToolEx ("27_spring");

        _RegisterToolEx("28_shovel_coal");
        _RegisterToolEx ("28_pick"); //Нет в инвентаре
        _RegisterToolEx("28_three_forms_of_keys");
        _RegisterToolEx("28_three_keys");
        _RegisterToolEx("28_metal_mongoose");
        _RegisterToolEx("28_bucket_of_water");
        _RegisterToolEx("28_crystal");
        _RegisterToolEx("28_three_forms_with_keys");

        _RegisterToolEx("29_chisel");
        _RegisterToolEx("29_balloon");
        _RegisterToolEx("29_crowbar");
        _RegisterToolEx ("29_bellows", 2); //2	Кран-опрокидыватель	1/2

        _RegisterToolEx ("30_sheet_metal");//1 Лист металла

        _RegisterToolEx("31_champagne");
        _RegisterToolEx("31_pennant");
        _RegisterToolEx("31_banana");
        _RegisterToolEx("31_sponge");
        _RegisterToolEx("31_pupil");
        _RegisterToolEx("31_key_to_the_clock");

        _RegisterToolEx("32_pass");
        _RegisterToolEx("32_mechanical_rat");
        _RegisterToolEx("32_remote_control");
        _RegisterToolEx("32_piece_of_schedule");

        _RegisterToolEx("33_punch_card");
        _RegisterToolEx("33_press_from_the_book");
        _RegisterToolEx("33_anchor");
        _RegisterToolEx("33_activator_armor");

        _RegisterToolEx("34_bulldog_head");
        _RegisterToolEx("34_valve");
        _RegisterToolEx("34_brush_for_rust");
        _RegisterToolEx("34_ship");
        _RegisterToolEx("34_crystal");
        
        _RegisterToolEx("35_palm_leaves");
        _RegisterToolEx("35_helmet");
        _RegisterToolEx("31_helmet_with_coal");
        _RegisterToolEx("35_axe");

      

        // control 20
        _RegisterToolEx("101_piece_of_cement");
        _RegisterToolEx("101_wrench");//нет в файле интенторя
        _RegisterToolEx("101_hand");
        _RegisterToolEx("101_heart");
        _RegisterToolEx("101_piece_of_chest");

        _RegisterToolEx("102_ball");
        _RegisterToolEx("102_ratchet");
        _RegisterToolEx("102_matches");

        _RegisterToolEx("103_spatula");
        _RegisterToolEx("103_binoculars");

        _RegisterToolEx("104_string_bag");
        _RegisterToolEx("104_candle");
        _RegisterToolEx("104_button");
        _RegisterToolEx ("104_horn", 2);// 2	Рог буйвола	1/2
        _RegisterToolEx("104_beetle");
        _RegisterToolEx("104_gunpowder");
        _RegisterToolEx ("104_bedsheets");
        _RegisterToolEx("104_stringbag_with_balls");

        _RegisterToolEx("105_clip");
        _RegisterToolEx("105_pin");
        _RegisterToolEx ("105_arrow"); // Стрела – Нету в файле инвентаря
        _RegisterToolEx("105_slingshot");
        _RegisterToolEx("105_straw");
        _RegisterToolEx("105_ring");
        _RegisterToolEx("105_gears");

        _RegisterToolEx("106_key");
        _RegisterToolEx("106_acid");
        _RegisterToolEx("106_spring");
        _RegisterToolEx ("106_ball");
        _RegisterToolEx ("106_saw_blade");

        _RegisterToolEx ("107_ladder");
        _RegisterToolEx("107_kettle");
        _RegisterToolEx("107_saw");
        _RegisterToolEx ("107_hot_kettle");

        _RegisterToolEx ("108_shovel");

        _RegisterToolEx("109_balloon");
        
        _RegisterToolEx ("110_syringe_with_liquid");

        _RegisterToolEx ("110_full_balloon");
        _RegisterToolEx("110_pliers");
        _RegisterToolEx ("110_splinter", 10);
        _RegisterToolEx ("110_eyes");
        _RegisterToolEx ("110_arrester_block");

        _RegisterToolEx("111_rat");
        _RegisterToolEx("111_screwdrive");
        _RegisterToolEx("111_syringe");
        _RegisterToolEx("111_hummer");
        _RegisterToolEx("111_key");
        _RegisterToolEx("111_chain");

        _RegisterToolEx ("112_rocket_parts", 2);
        _RegisterToolEx ("112_rocket_tube");
        _RegisterToolEx ("112_rocket_cone");
        _RegisterToolEx ("112_tnt");
        _RegisterToolEx ("112_rocket");
        _RegisterToolEx ("112_extinguisher");
        
        _RegisterToolEx ("113_nippers");//нет в файле инвентаря
        _RegisterToolEx ("113_lamp");//нет в файле инвентаря
        _RegisterToolEx ("113_control_wheel");//нет в файле инвентаря

        _RegisterToolsHelp ();
    }

    private static void _RegisterToolsHelp()
    {
    }

    /// <summary>
    /// Returns the first texture in the tool's list whose GameState key is not yet set. For [(a,
    /// s1), (b, s2)] with s1 set and s2 unset the result is "b". An unknown tool, or one whose keys
    /// are all set, gives string.Empty.
    /// </summary>
    public static string GetHelpTextureName(string toolName)
    {
        KeyValuePair <string, string> [] conditions;
        if(m_toolsHelp.TryGetValue(toolName, out conditions))
        {
            foreach(KeyValuePair<string, string> helpTexture in conditions)
            {
                if (!GameState.Has(helpTexture.Value))
                {
                    return helpTexture.Key;
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Converts the empty-name result into null; any other name is loaded from the tools_help
    /// texture folder.
    /// </summary>
    public static Texture GetHelpTexture(string toolName)
    {
        string textureName = GetHelpTextureName(toolName);
        if(textureName == string.Empty)
        {
            return null;
        }
        return WebPTexturesCache.GetTextureEx ("tools_help/" + textureName);
    }

    /// <summary>
    /// Builds the Tool with icon and resource paths, sets its localized name from the "tools" table
    /// and its piece count, then registers it with Tools and returns it.
    /// </summary>
    private static Tool _RegisterToolEx(string toolName, int pieces)
    {
        string toolDirBase = "tools/" + toolName.Substring(0, toolName.IndexOf('_')) + "/" + toolName;
        Tool tool = new Tool (toolName, toolDirBase + "_icon", toolDirBase);
        tool.localizedName = Localization.GetString (toolName, "tools");
        tool.pieces = pieces;
        Tools.RegisterTool (tool);
        return tool;
    }

    private static Tool _RegisterToolEx (string toolName)
    {
        return _RegisterToolEx (toolName, 1);
    }

    /// <summary>
    /// Three ways to register help: a single pair, a params array kept in the given order, and a
    /// texture name alone, paired with an empty condition key.
    /// </summary>
    private static void _RegisterToolHelp(string toolName, KeyValuePair<string, string> textureCondition)
    {
        m_toolsHelp.Add (toolName, new KeyValuePair<string, string>[]{textureCondition});
    }

    private static void _RegisterToolHelp(string toolName, params KeyValuePair<string, string>[] textureConditions)
    {
        m_toolsHelp.Add (toolName, textureConditions);
    }

    private static void _RegisterToolHelp(string toolName, string textureName)
    {
        _RegisterToolHelp (toolName, new KeyValuePair<string, string>(textureName, string.Empty));
    }
#endregion

#region Solvelix.Chesker

    /// <summary>
    /// In a build the INI is looked for one folder above dataPath; in the editor it is looked for
    /// in build or build_CE under the current directory. CommandLineInit must parse as an Int32
    /// equal to the fixed constant. A missing file leaves the flag false, and a parse failure sets
    /// it false. The result is cached for the whole run.
    /// </summary>
    private static bool SolvelixCheatsEnable ()
    {
        //Проверяем файлик только при первом вызове
        if (s_cheatsFileRead)
        {
            return s_cheatsEnabled;
        }
        string solvelixINIFilePath = !Application.isEditor 
            ? Application.dataPath + "/../" 
            : System.IO.Path.Combine (System.IO.Directory.GetCurrentDirectory (), "build" + (COLLECTORS_EDITION ? "_CE" : string.Empty));

        solvelixINIFilePath = System.IO.Path.Combine (solvelixINIFilePath, SOLVELIX_INI_FILE_NAME);

        if (System.IO.File.Exists (solvelixINIFilePath))
        {
            StringTable settingsINIFile = new StringTable ();
            settingsINIFile.Load (solvelixINIFilePath);
            try
            {
                s_cheatsEnabled = Int32.Parse (settingsINIFile.GetString ("CommandLineInit")) == 0x74727565;
            }
            catch
            {
                s_cheatsEnabled = false;
            }
        }

        s_cheatsFileRead = true;
        
        return s_cheatsEnabled;
    }
#endregion

    /// <summary>
    /// Each handler receives the whole command line as an array whose element 0 is the command
    /// word, which is why arguments are read from index 1. The handler's returned string is its
    /// reply.
    /// </summary>
    private static void _RegisterConsoleCommands()
    {
        Console.RegisterCommand ("loadlevel", LoadLevelCommand);
        Console.RegisterCommand ("addtool", AddToolCommand);
        Console.RegisterCommand ("gettools", GetTools);
        Console.RegisterCommand ("getalltools", GetAllTools);
        Console.RegisterCommand ("resetstates", ResetGameStatesCommand);
        Console.RegisterCommand ("setstate", SetGameState);
        Console.RegisterCommand ("loggamestates", LogGameStates);
        Console.RegisterCommand ("win", WinLevelCommand);
        Console.RegisterCommand ("openinventory", OpenInventoryCommand);
        Console.RegisterCommand ("activatepanel", ActivatePanel);
        Console.RegisterCommand ("addjournalpages", AddJournalPages);
        Console.RegisterCommand ("resetsystemstates", ResetSystemStates);
        Console.RegisterCommand ("setsystemstate", SetSystemState);
        Console.RegisterCommand ("topscreenname", TopScreenName);
    }

    /// <summary>
    /// Reports the name of the top screen, or a message when the stack is empty.
    /// </summary>
    private static string TopScreenName(string[] commandInput)
    {
        Screen screen = screenStack.Top();
        if (screen != null)
        {
            return "Screen name: " + screenStack.Top().name;
        }
        else
        {
            return "Top screen is null.";
        }
    }

    /// <summary>
    /// The page index is zero-padded to two digits, so chapter 3 page 7 becomes
    /// Chapter_03/Story_03_07 and page 12 becomes Story_03_12. Story pages go to AddPage and wiki
    /// entries to GoalsAdd. The command needs Profiles.current to be non-null.
    /// </summary>
    private static string AddJournalPages(string[] commandInpu)
    {
        for (int i = 1; i <= PAGE_COUNT_CHAPTER_1; ++i)
        {
            string pageID = string.Format ("Chapter_0{0}/Story_0{0}_{1}", 1, i < 10 ? "0" + i : i.ToString ());
            Profiles.current.journal.AddPage (pageID);
        }

        for (int i = 1; i <= PAGE_COUNT_CHAPTER_2; ++i)
        {
            string pageID = string.Format ("Chapter_0{0}/Story_0{0}_{1}", 2, i < 10 ? "0" + i : i.ToString ());
            Profiles.current.journal.AddPage (pageID);
        }

        for (int i = 1; i <= PAGE_COUNT_CHAPTER_3; ++i)
        {
            string pageID = string.Format ("Chapter_0{0}/Story_0{0}_{1}", 3, i < 10 ? "0" + i : i.ToString ());
            Profiles.current.journal.AddPage (pageID);
        }

        for (int i = 1; i <= PAGE_COUNT_CHAPTER_4; ++i)
        {
            string pageID = string.Format ("Chapter_0{0}/Story_0{0}_{1}", 4, i < 10 ? "0" + i : i.ToString ());
            Profiles.current.journal.AddPage (pageID);
        }

        for (int i = 1; i <= PAGE_COUNT_WIKI; ++i)
        {
            string pageID = string.Format ("wiki/viki_{0}", i < 10 ? "0" + i : i.ToString ());
            Profiles.current.journal.GoalsAdd (pageID);
        }

        if (COLLECTORS_EDITION)
        {
            for (int i = 1; i <= PAGE_COUNT_CE; ++i)
            {
                string pageID = string.Format ("Chapter_05_CE/Story_CE_0{0}_{1}", 6, i < 10 ? "0" + i : i.ToString ());
                Profiles.current.journal.AddPage (pageID);
            }
        }

        return "added";
    }

    /// <summary>
    /// Clears all app-wide state held by AppState, as opposed to the per-game GameState.
    /// </summary>
    private static string ResetSystemStates (string[] commandInput)
    {
        AppState.Reset ();
        
        return "resetting system states";
    }

    /// <summary>
    /// Infers the type from the text in a fixed order: bool, then float, then string. "True" or
    /// "false" (case-insensitive) become bool, "1" and "1.5" become float because bool.Parse
    /// rejects them, and anything else is stored as text. float.Parse follows the current culture,
    /// so the decimal separator it accepts depends on the system locale.
    /// </summary>
    private static string SetSystemState (string[] commandInput)
    {
        if (commandInput.Length < 3)
        {
            return "not enough arguments";
        }
        string name = commandInput [1];
        try
        {
            bool val = bool.Parse (commandInput [2]);
            AppState.Set (name, val);
            return "setting system state " + name + " to " + val + " as bool";
        }
        catch (Exception)
        {
        }
        try
        {
            float val = float.Parse (commandInput [2]);
            AppState.Set (name, val);
            return "setting system state " + name + " to " + val + " as float";
        }
        catch (Exception)
        {
        }
       
        AppState.Set (name, commandInput[2]);
        return "setting system state " + name + " to " + commandInput [2] + " as string";
    }

    /// <summary>
    /// Both flags are written to GameState first, so a panel loaded later picks them up; a panel
    /// that already exists is updated right away.
    /// </summary>
    private static string ActivatePanel (string[] commandInput)
    {
        GameState.Set ("robot_in_panel", true);
        GameState.Set ("thoughtscope_in_panel", true);
        if (IngamePanel.instance != null)
        {
            IngamePanel.instance.ShowRobotAssistant();
            IngamePanel.instance.ActivateThoughtscope ();
        }

        return "robot and music box activated";
    }

    /// <summary>
    /// Collects the tool names of every ApplyToolTask active in the top scene. The list starts with
    /// a placeholder entry so it has the same shape as console input, because AddToolCommand skips
    /// index 0. A count above 1 means at least one tool was found.
    /// </summary>
    private static string GetTools (string[] commandInput)
    {
        List<string> addCommands = new List<string>();
        Scene scene = screenStack.Top().GetComponent<Scene>();
        if (scene != null)
        {
            addCommands.Add("addtool ");
            foreach (var it in scene.activeTasks)
            {
                foreach(var it2 in it.Value)
                {
                    ApplyToolTask tsk = it2 as ApplyToolTask;
                    if (tsk != null)
                    {
                        addCommands.Add(tsk.toolName);
                    }
                }
            }
            if (addCommands.Count > 1)
            {
                return AddToolCommand(addCommands.ToArray());
            }
        }
        
        return "no active tools";
    }

    /// <summary>
    /// Clears GameState and reloads the in-game panel so it reflects the cleared state.
    /// </summary>
    private static string ResetGameStatesCommand (string[] commandInput)
    {
        GameState.Reset ();
        IngamePanel.Reload ();
        return "resetting game states";
    }

    /// <summary>
    /// Same bool, float, string inference as SetSystemState, written to GameState.
    /// </summary>
    private static string SetGameState (string[] commandInput)
    {
        if (commandInput.Length < 3)
        {
            return "not enough arguments";
        }
        string name = commandInput [1];
        try
        {
            bool val = bool.Parse (commandInput [2]);
            GameState.Set (name, val);
            return "setting state " + name + " to " + val + " as bool";
        }
        catch (Exception)
        {
        }
        try
        {
            float val = float.Parse (commandInput [2]);
            GameState.Set (name, val);
            return "setting state " + name + " to " + val + " as float";
        }
        catch (Exception)
        {
        }
      
        GameState.Set (name, commandInput[2]);
        return "setting state " + name + " to " + commandInput [2] + " as string";
    }

    /// <summary>
    /// Prints every GameState entry to the console and returns an empty reply.
    /// </summary>
    private static string LogGameStates (string[] commandInput)
    {
        foreach (KeyValuePair<string, object> state in GameState.GetAll())
        {
            Console.LOG (state.Key + " is " + state.Value);
        }

        return string.Empty;
    }

    /// <summary>
    /// For each argument: a tool already in the inventory has its piecesFound filled to its full
    /// pieces count; a registered tool that is not held is added with all pieces; an unknown name
    /// is only logged. The inventory panel reloads after every change.
    /// </summary>
    private static string AddToolCommand (string[] commandInput)
    {
        if (commandInput.Length < 2)
        {
            return "not enough arguments";
        }
        for (int i = 1; i < commandInput.Length; ++i)
        {
            string arg = commandInput [i];
            Tool tool = Tools.Get (arg);
            if(tool != null)
            {
                tool.piecesFound = tool.pieces;
                Console.LOG ("tool " + arg + " already found");
                InventoryPanel.Reload (true);
            }
            else if(Tools.Registered().ContainsKey(arg))
            {
                tool = Tools.Add (arg);
                tool.piecesFound = tool.pieces;
                InventoryPanel.Reload (true);
                Console.LOG ("adding " + arg + " to inventory");
            }
            else
            {
                Console.LOG ("tool " + arg + " does not exist");
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Adds every registered tool through Tools.Add, fills its pieces when Add returns a tool, and
    /// reloads the inventory once at the end.
    /// </summary>
    private static string GetAllTools (string[] commandInput)
    {
        foreach (var tool in Tools.Registered())
        {
            Tool srcTool = Tools.Add(tool.Key);
            if (srcTool != null)
            {
            srcTool.piecesFound = srcTool.pieces;
        }
        }

        InventoryPanel.Reload (true); 
        return "all tools added";
    }

    /// <summary>
    /// Usage is "loadlevel &lt;chapter&gt; [suffix] [index]". Every level name must start with a
    /// number followed by an underscore, since the prefix is parsed as an Int32; "03_room" matches
    /// chapter 3. Without a suffix, the first level of that chapter in Levels.List order loads.
    /// Chapter 0 is accepted; only negative numbers are rejected.
    /// </summary>
    private static string LoadLevelCommand (string[] commandInput)
    {
        if (commandInput.Length < 2)
        {
            return "not enough arguments";
        }
        int level = 1;
        try
        {
            level = Int32.Parse (commandInput [1]);
        }
        catch (FormatException)
        {
            return "first argument should be integer";
        }
        if (level < 0)
        {
            return "level num should be positive.";
        }

        int index = 0;
        int index2 = 0;
        foreach (string levelName in Levels.List ().Keys)
        {
            int chapter = Int32.Parse (levelName.Substring (0, levelName.IndexOf ('_')));
            if (chapter == level)
            {
                if (commandInput.Length > 2)
                {
                    string suffix = commandInput [2].ToLower();
                    if (levelName.Contains ("_" + suffix))
                    {
                        // For "zoom", index2 counts the matching zoom levels in list order, and
                        // with an index argument only that 1-based match loads; "loadlevel 3 zoom
                        // 2" loads the second matching zoom level of chapter 3. Without an index
                        // the first match loads.
                        if (suffix == "zoom")
                        {
                            index2++;
                            if (commandInput.Length > 3)
                            {
                                try
                                {
                                    index = Int32.Parse (commandInput [3]);
                                }
                                catch (FormatException)
                                {
                                    return "sub level index should be integer";
                                }
                                if (index2 != index)
                                {
                                    continue;
                                }
                            }
                        }
                     
                        // For "ho", "_ho" must be the end of the name, so "03_room_ho" loads while
                        // "03_room_ho_zoom" is skipped.
                        if(suffix == "ho")
                        {
                            int lastIndex = levelName.LastIndexOf("_ho");
                            if(lastIndex != (levelName.Length - 3))
                            {
                                continue;
                            }
                        }

                        LoadLevel (levelName);
                        return "loading level " + levelName;
                    }
                }
                else
                {
                    LoadLevel (levelName);
                    return "loading level " + levelName;
                }

            }

        }

        return "level not found";
    }

    /// <summary>
    /// Checks for a minigame before a hidden-object scene and calls OnComplete on whichever the top
    /// screen is.
    /// </summary>
    private static string WinLevelCommand (string[] commandInput)
    {
        Screen screen = screenStack.Top();
        if (screen != null)
        {
            MinigameScene mgScreen = screen as MinigameScene;
            if (mgScreen != null)
            {
                mgScreen.OnComplete ();
                return "trying to win mg " + mgScreen.name;
            }
            else
            {
                HiddenObjectScene hoScreen = screen as HiddenObjectScene;
                if (hoScreen != null)
                {
                    hoScreen.OnComplete ();
                    return "trying to win ho " + hoScreen.name;
                }
                else
                {
                    return "Win command error: screen is neither minigame or hidden object scene";
                }
            }
        }
        else
        {
            return "Win command error: no screen in screen stack";
        }
    }

    private static string OpenInventoryCommand (string[] commandInput)
    {
        InventoryPanel.DoOpen ();
        return "opening inventory manually";
    }

    #region Check functions
    /// <summary>
    /// Computed on every CHEATS_ENABLED read. G5 enables cheats only for a profile whose name
    /// upper-cases to G5CHTR. SOLVELIX and ElsaVik read the cached INI flag. C1 and every other
    /// publisher enable cheats.
    /// </summary>
    private static void IS_REALLY_CHEATS_ENABLED (ref bool flag)
    {
        switch (PUBLISHER)
        {
            case Publisher.G5:
            {
                flag = (Profiles.current != null) && (Profiles.current.name.ToUpper () == "G5CHTR");
                break;
            }
            case Publisher.SOLVELIX:
            {
                flag = SolvelixCheatsEnable ();
                break;
            }
            case Publisher.ElsaVik:
            {
                flag = SolvelixCheatsEnable();
                break;
            }
            case Publisher.C1:
            {
                flag = true;
                break;
            }
            default:
            {
                flag = true;
                break;
            }
        }
    }
    /// <summary>
    /// The survey, demo and collectors-edition helpers each set their flag to false. The matching
    /// properties start from false and pass it through these helpers.
    /// </summary>
    private static void IS_REALLY_SURVEY(ref bool flag)
    {
        flag = false;
    }

    private static void IS_REALLY_DEMO(ref bool flag)
    {
        flag = false;
    }

    private static void IS_REALLY_COLLECTORS_EDITION(ref bool flag)
    {
        flag = false;
    }

    /// <summary>
    /// The codename set below is the prefix of screenshot file names and the title WindowTitle
    /// returns while s_bundleIdentifier is empty.
    /// </summary>
    private static void GET_REAL_PRODUCT_NAME(ref string name)
    {
        name = "NamarielLegends_IronLord";
    }

    private static void GET_REAL_PRODUCT_CODENAME(ref string name)
    {
        name = "namariel";
    }
    #endregion

    #region Fullscreen change on focus callback
    /// <summary>
    /// Outside the editor, the first focus loss loads pause_screen over the current screen and
    /// records that focus is gone.
    /// </summary>
    void OnFocusLost()
    {
        if(!Application.isEditor)
        {
            if(m_haveFocus)
            {
                LoadScreen("pause_screen");
                m_haveFocus = false;
            }
        }
    }

    /// <summary>
    /// Pops the pause screen only if one exists, so regaining focus with no pause screen changes
    /// nothing on the stack.
    /// </summary>
    void OnFocusGain()
    {
        if(!Application.isEditor)
        {
            if(!m_haveFocus)
            {
                m_haveFocus = true;
                if(PauseScreen.instance != null)
                {
                    screenStack.Pop(PauseScreen.instance);
                }
            }
        }
    }

    /// <summary>
    /// Set in Awake when the desktop is shorter than the 720-pixel threshold. Init then calls
    /// AdjustWindowSize for profiles that play windowed.
    /// </summary>
    private static bool s_startedInLowRes = false;

    /// <summary>
    /// Shows at most one notice at a time. It remembers the current cursor override, which may be
    /// null, forces the Default cursor so the dialog is usable, and restores that override when the
    /// dialog closes.
    /// </summary>
    private static void OnFullscreenChangeForbidden()
    {
        if(!s_fullscreenForbiddenShown)
        {
            s_fullscreenForbiddenShown = true;
            Cursor.Type? previousOverridenCursor = overridenCursor;
            OverrideCursor(Cursor.Type.Default);

            MessageDialog.DoShow (
                "message_dialog",
                Localization.GetString ("CANNOT_SWITCH_WINDOWED", "common"),
                (MessageDialog dlg) => { s_fullscreenForbiddenShown = false; OverrideCursor(previousOverridenCursor); },
                TRIAL_TIMEOUT,
                1);
        }
    }

    public static void ShowFullscreenChangeForbidden()
    {
        OnFullscreenChangeForbidden();
    }

    /// <summary>
    /// Same flow as OnFullscreenChangeForbidden, with the FORCING_FULLSCREEN text, sharing the
    /// one-dialog guard.
    /// </summary>
    private static void OnForcingFullscreen()
    {
        if(!s_fullscreenForbiddenShown)
        {
            s_fullscreenForbiddenShown = true;
            Cursor.Type? previousOverridenCursor = overridenCursor;
            OverrideCursor(Cursor.Type.Default);

            MessageDialog.DoShow (
                "message_dialog",
                Localization.GetString ("FORCING_FULLSCREEN", "common"),
                (MessageDialog dlg) => { s_fullscreenForbiddenShown = false; OverrideCursor(previousOverridenCursor); },
                TRIAL_TIMEOUT,
                1);
        }
    }
    #endregion

#region Get default sizes
    /// <summary>
    /// Design size 1920x1080 and the 1280x720 resolution threshold, read once by the static
    /// constructor.
    /// </summary>
    private static void GET_REAL_SCREEN_SIZE(ref Point size)
    {
        size = new Point(1920, 1080);
    }
    private static void GET_REAL_SCREEN_RESOLUTION(ref Point size)
    {
        size = new Point(1280, 720);
    }
#endregion

#region Hardcore
    /// <summary>
    /// Sets the hardcore flag to false, so HARDCORE reads false.
    /// </summary>
    private static void IS_REALLY_HARDCORE(ref bool flag)
    {
        flag = false;
    }
#endregion

#region Solvelix trial screen
    /// <summary>
    /// Looks for the links file in the same place as the cheat INI. It returns the DEMOLink value,
    /// or string.Empty when the file is missing or reading it throws; the exception text is logged.
    /// </summary>
    private static string GetDemoLink ()
    {
        try
        {
            string linksPath = !Application.isEditor
                            ? Application.dataPath + "/../"
                            : System.IO.Path.Combine (System.IO.Directory.GetCurrentDirectory (), "build" + (COLLECTORS_EDITION ? "_CE" : string.Empty));

            linksPath = System.IO.Path.Combine (linksPath, LINKS_FILE);
            if (System.IO.File.Exists (linksPath))
            {
                StringTable linksFile = new StringTable ();
                linksFile.Load (linksPath);
                return linksFile.GetString ("DEMOLink");
            }
        }
        catch (System.Exception e)
        {
            LOG.Log (e.ToString ());
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns false, so InitEx loads the publisher logo and OnApplicationQuitEx never holds back a
    /// quit on this account.
    /// </summary>
    private static bool ShowSolvelixTrialScreenIfNeeded()
    {
        return false;
    }

    /// <summary>
    /// Leaves the caller's value untouched. Init passes true, so a first run without profiles goes
    /// fullscreen when the engine controls the screen.
    /// </summary>
    private static void DefaultIsFullscreen(ref bool fullscreen)
    {
    }

    //Чекает trial или нету
    private static bool SolvelixTrialScreenEnable()
    {
        //Проверяем файлик только при первом вызове
        if (s_trialFileRead)
            return s_trialEnabled;

        // Same file location rule as the cheat check.
        string solvelixINIFilePath = !Application.isEditor 
            ? Application.dataPath + "/../" 
            : System.IO.Path.Combine (System.IO.Directory.GetCurrentDirectory (), "build" + (COLLECTORS_EDITION ? "_CE" : string.Empty));

        solvelixINIFilePath = System.IO.Path.Combine (solvelixINIFilePath, SOLVELIX_INI_FILE_NAME);

        if (System.IO.File.Exists (solvelixINIFilePath))
        {
            StringTable settingsINIFile = new StringTable ();
            settingsINIFile.Load (solvelixINIFilePath);
            // Trial is on when the INI exists and GameVersion differs from the fixed string. A
            // missing file leaves trial off. The plain string comparison cannot throw, so there is
            // no try block here.
            s_trialEnabled = settingsINIFile.GetString("GameVersion") != "747269616c";
        }

        s_trialFileRead = true;

        return s_trialEnabled;
    }
#endregion

#region Macroshit
    /// <summary>
    /// Runs from OnApplicationQuit after Close has saved profiles. The trial check can hold the
    /// quit for m_showTrialScreenTimeout. For ElsaVik, the URL from play.url is opened and
    /// fscommand/wgame.exe is started when present. For a SOLVELIX demo, the DEMOLink URL is
    /// opened.
    /// </summary>
    private void OnApplicationQuitEx()
    {
        //Показываем trial-screen, если получилось
        Screen currentScreen = screenStack.Top();
        if (currentScreen != null && currentScreen.name != "solvelix_trial_screen" && ShowSolvelixTrialScreenIfNeeded())
        {
            m_allowQuit = false;
            // Re-enables quitting after the delay so the next quit attempt is not cancelled again.
            AddTimer(m_showTrialScreenTimeout, (t) => { m_allowQuit = true; });
        }

        if (!m_allowQuit)
        {
            Application.CancelQuit ();
        }

        if (PUBLISHER == Publisher.ElsaVik)
        {
            string urlPath = GetPathInBuild("play.url");
            if (System.IO.File.Exists(urlPath))
            {
                StringTable urlFile = new StringTable();
                urlFile.Load(urlPath);
                string url = urlFile.GetString("URL");
                if (url.Length > 0)
                {
                    Application.OpenURL(url);
                }
            }

            if (System.IO.File.Exists(GetPathInBuild("fscommand/wgame.exe")))
            {
                System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
                myProcess.StartInfo.FileName = GetPathInBuild("fscommand/wgame.exe");
                myProcess.Start();
            }
        }
        else
        {
            if (DEMO && PUBLISHER == Publisher.SOLVELIX)
            {
                string url = GetDemoLink ();
                if (!string.IsNullOrEmpty (url))
                {
                    Application.OpenURL(url);
                }
            }
        }
    }

    /// <summary>
    /// Same location rule as the INI lookups, but in the editor the folder keeps a trailing
    /// separator. In a build, "play.url" resolves to &lt;dataPath&gt;/../play.url.
    /// </summary>
    public static string GetPathInBuild(string fileName)
    {
        string filePath = !Application.isEditor 
            ? Application.dataPath + "/../" 
            : System.IO.Path.Combine (System.IO.Directory.GetCurrentDirectory (), "build" + (COLLECTORS_EDITION ? "_CE/" : "/"));

        return System.IO.Path.Combine(filePath, fileName);
    }

    /// <summary>
    /// Sets the flag to true, so LoadLevel(string) always loads asynchronously.
    /// </summary>
    private static void ShowLoadLevelAsync(ref bool loadAsync)
    {
        loadAsync = true;
    }
#endregion
    //Флаг отображает, что опции были изменены из кода, тсответственно их нужно обновить в рекорде
    public static bool ScreenOptionsIsDirty
    { 
        // Awake resets it to false; FullscreenModeChanged sets it after toggling the mode.
        get;
        set;
    }

    /// <summary>
    /// Invoked by the native plugin through fsCBKDel. The target mode is the inverse of the current
    /// one; it is written into the profile first and then applied. From fullscreen, the profile
    /// gets false and the window becomes windowed.
    /// </summary>
    public static void FullscreenModeChanged()
    {
        if (Profiles.current != null)
            Profiles.current.options.fullScreen = !UnityEngine.Screen.fullScreen;
        UnityEngine.Screen.fullScreen = !UnityEngine.Screen.fullScreen;
        ScreenOptionsIsDirty = true;
    }


    /// <summary>
    /// Destination of plugin log lines passed through logCBKDel.
    /// </summary>
    public static void DOLOG(string str)
    {
        LOG.Log (str);
    }

    /// <summary>
    /// Order matters: s_instance must be set before InitEx, because PrepareCursors and later steps
    /// use s_instance.transform and s_instance.camera. The default system cursor and the fullscreen
    /// state are captured first. The DebugInformer is fetched only after InitEx.
    /// </summary>
    private void Awake()
    {
        ScreenOptionsIsDirty = false;

        //Регистрируем coll-back на смену фуллскрина

        try
        {
            win32_proc_set_fullscreen_callback(fsCBKDel);
            win32_proc_set_log_callback(logCBKDel);
        }
        catch (Exception ex)
        {
            DebugUtils.Log (ex.ToString ());
        }

        // A desktop shorter than ScreenResolutionHeight (720) marks a low-resolution start and,
        // when the engine controls the screen, forces fullscreen.
        if(UnityEngine.Screen.currentResolution.height < ScreenResolutionHeight)
        {
            s_startedInLowRes = true;

            if(s_enableScreenControlInEngine)
            {
                UnityEngine.Screen.fullScreen = true;
            }
        }

        s_defaultSystemCursor = win32_proc_get_default_cursor ();
        s_wasFullscreen = UnityEngine.Screen.fullScreen;

        s_instance = this;
        InitEx();
        s_debugInformer = GetComponent<DebugInformer>();
    }

#region Publihser logo helper func
    /// <summary>
    /// isHD is false, so with compressed textures every scene name gets _ssd_webp: "intro_screen"
    /// becomes "intro_screen_ssd_webp". With is_textures_compressed false the name is returned
    /// unchanged.
    /// </summary>
    public static string GetLevelName (string level_name)
    {
        if (isHD)
        {
            if (is_textures_compressed)
            {
                return level_name + "_shd_webp";
            }
        }
        else
        {
            if (is_textures_compressed)
            {
                return level_name + "_ssd_webp";
            }
        }
        return level_name;
    }
    
#endregion

    /// <summary>
    /// OnStart sets the camera aspect and window width. For SOLVELIX, C1 and ElsaVik, black side
    /// planes are then added; other publishers get the aspect from the design size instead. Setting
    /// WindowTitle renames the native window.
    /// </summary>
    private void Start ()
    {
        OnStart ();

        if (PUBLISHER == Publisher.SOLVELIX || PUBLISHER == Publisher.C1 || PUBLISHER == Publisher.ElsaVik)
        {
            CreateBorders ();
        }
        else
        {
            s_instance.camera.aspect = (float)ScreenWidth / (float)ScreenHeight;
        }

        WindowTitle = BuildWindowTitle();
        UpdateAutorotationState();
    }

    private void UpdateAutorotationState()
    {
    }

    /// <summary>
    /// Collectors edition wins over everything else; otherwise demo, then survey, then the standard
    /// title key. The HD suffix is appended after a space. With every edition flag false this
    /// yields window_title_se.
    /// </summary>
    public string BuildWindowTitle()
    {
        string title = string.Empty;

        if (!COLLECTORS_EDITION)
        {
            if (DEMO)
            {
                title = Localization.GetString ("window_title_demo");
            }
            else
            {
                if (SURVEY)
                {
                    title = Localization.GetString ("window_title_survey");
                }
                else
                {
                    title = Localization.GetString ("window_title_se");
                }
            }
        }
        else
        {
            title = Localization.GetString ("window_title_ce");
        }

        if (isHD)
        {
            title = title + " " + Localization.GetString ("window_title_hd_sufix");
        }

        return title;
    }

    /// <summary>
    /// The window is looked up by the WindowTitle getter, which returns PRODUCT_CODENAME while
    /// s_bundleIdentifier is empty, and is renamed to the stored title.
    /// </summary>
    public void UpdateWindowTitle()
    {
        IntPtr winPtr = FindWindow (null, WindowTitle);
        SetWindowText (winPtr, s_currentWindowTitle);
    }

    /// <summary>
    /// The setter stores the new title and pushes it to the native window immediately.
    /// </summary>
    public string WindowTitle
    {
        set
        {
            s_currentWindowTitle = value;
            UpdateWindowTitle();
        }
        get
        {
            if(s_bundleIdentifier == string.Empty)
            {
                return PRODUCT_CODENAME;
            }
            return s_currentWindowTitle;
        }
    }
    
    private void OnDestroy()
    {
        try
        {
            win32_proc_intercept_release();
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
        }
    }

    /// <summary>
    /// Outside the editor, a full garbage collection runs every 30th frame (frames 30, 60, 90 and
    /// so on). Window size is then checked, the fullscreen state snapshotted, and mouse and
    /// keyboard handled.
    /// </summary>
    public override void DoUpdate(float timeDelta)
    {
        if (!Application.isEditor && Time.frameCount % 30 == 0)
            System.GC.Collect ();
        
        AdjustWindowSize ();
        s_wasFullscreen = UnityEngine.Screen.fullScreen;
        
        StaticUpdate();
    }

    /// <summary>
    /// Delegates to Render, which draws nothing.
    /// </summary>
    private void OnRenderObject()
    {
        Render ();
    }

    /// <summary>
    /// Set when ZoomGestur reports a pinch. While it is true, _UpdateMouse skips enter, leave and
    /// move events and button dispatch. It clears once no touches remain.
    /// </summary>
    private static bool s_pinchedNow = false;



    /// <summary>
    /// s_mouseScale maps window pixels to design units: a 1280x720 window against 1920x1080 gives
    /// (1.5, 1.5, 1). On first run widescreen is chosen from the desktop aspect, e.g. 1920/1080 ≈
    /// 1.78 or 1440/900 = 1.6 is wide while 1280/1024 = 1.25 is not, and it is stored in AppState
    /// for later runs.
    /// </summary>
    public static void Init()
    {
        s_mouseScale = new Vector3((1f * ScreenWidth)/UnityEngine.Screen.width, (1f * ScreenHeight)/UnityEngine.Screen.height, 1);

        AppState.Load ();

        if (!AppState.Has("widescreen"))
        {
            float AR = UnityEngine.Screen.currentResolution.width / (float)UnityEngine.Screen.currentResolution.height;
            widescreen = AR > 1.5f;
            AppState.widescreen = widescreen;
        }
        else
        {
            widescreen = AppState.widescreen;
        }

        UI.wide = widescreen;

        _InitCursors();

        // With saved profiles, the current one is applied, and a windowed profile after a
        // low-resolution start gets its window width corrected. Without profiles, the default
        // fullscreen setting is used when the engine controls the screen.
        if (Profiles.Load())
        {
            Profiles.ApplyCurrent();
            if (!Profiles.current.options.fullScreen && s_startedInLowRes)
            {
                AdjustWindowSize();
            }
        }
        else
        {
            bool fullscreen = true;
            DefaultIsFullscreen(ref fullscreen);
            if(s_enableScreenControlInEngine)
            {
                UnityEngine.Screen.fullScreen = fullscreen;
            }
        }

        // Unity log forwarding to the console and XML file is registered only when cheats are
        // enabled.
        RegisterLogCallback();
    }


    /// <summary>
    /// Adds two black planes, each the full design size, one design-width to the left and right of
    /// the origin at z = 1, with ignoreMouse set. Both are children of the App object.
    /// </summary>
    private void CreateBorders()
    {
        SpriteBase leftMargin = null;
        SpriteBase rightMargin = null;

        if (leftMargin == null || rightMargin == null)
        {
            leftMargin = ColorPlane.Create("leftMargin", new Vector2(ScreenWidth, ScreenHeight));
            leftMargin.color = Color.black;
            leftMargin.transform.parent = transform;
            leftMargin.transform.localPosition = new Vector3(-ScreenWidth, 0, 1);
            leftMargin.ignoreMouse = true;

            rightMargin = ColorPlane.Create("rightMargin", new Vector2(ScreenWidth, ScreenHeight));
            rightMargin.color = Color.black;
            rightMargin.transform.parent = transform;
            rightMargin.transform.localPosition = new Vector3(ScreenWidth, 0, 1);
            rightMargin.ignoreMouse = true;
        }
    }

    public static void RegisterTools ()
    {
        _RegisterTools ();
    }

    /// <summary>
    /// Called from OnApplicationQuit. In engine-control mode the current fullscreen state is
    /// written into the profile before all profiles are saved.
    /// </summary>
    public static void Close ()
    {
        if(Profiles.current != null && s_enableScreenControlInEngine)
        {
            Profiles.current.options.fullScreen = UnityEngine.Screen.fullScreen;
        }

        Profiles.Save();
    }

    private static void StaticUpdate()
    {
        _UpdateMouse();
        _UpdateKeyboard();
    }

    /// <summary>
    /// Raw input is scaled into design units. When the UI view differs from the design size, x is
    /// squeezed into the centered band: with a 1440-wide view in 1920, x' = x·1440/1920 + 240, so 0
    /// maps to 240 and 1920 to 1680. y is left alone because both heights are 1080.
    /// </summary>
    public static Vector3 mousePosition
    {
        get
        {
            Vector3 pos = Input.mousePosition;
            pos.Scale(s_mouseScale);

            if (screenSize != UI.viewSize)
            {
                pos.x = (pos.x * UI.viewSize.x) / ScreenWidth + (ScreenWidth - UI.viewSize.x) / 2f;
            }

            return pos;
        }
    }

    /// <summary>
    /// Implicit Vector3 to Vector2 conversion drops z.
    /// </summary>
    public static Vector2 mousePosition2D
    {
        get
        {
            return mousePosition;
        }
    }

    /// <summary>
    /// Both rule hooks set their flags to true, so this overload loads asynchronously with the
    /// loading animation.
    /// </summary>
    public static void LoadLevel(string levelID)
    {
        bool showAnimation = false;
        ShowLoadingAnimationRules(ref showAnimation);

        bool async = false;
        ShowLoadLevelAsync(ref async);

        LoadLevel(levelID, async, showAnimation);
    }

    /// <summary>
    /// Releases audio data first, then unused Unity assets, then forces a garbage collection.
    /// </summary>
    public static void UnloadUnusedData ()
    {
        AudioSystem.UnloadUnusedData ();
        Resources.UnloadUnusedAssets ();
        System.GC.Collect ();
    }

    /// <summary>
    /// Shows the loading animation, empties the screen stack, frees unused data and clears the
    /// target responders so every responder takes input again. The scene is then loaded additively
    /// under its suffixed name.
    /// </summary>
    public static void LoadLevel (string levelID, bool async, bool showAnimation)
    {
        LoadingAnimation.ShowLoadingAnim (true, showAnimation);

        s_screenStack.Clear ();
        UnloadUnusedData ();
        SetTargetResponder (null);
        if (async)
            Application.LoadLevelAdditiveAsync (GetLevelName (levelID));
        else
            Application.LoadLevelAdditive (GetLevelName (levelID));
    }

    public static void LoadLevelWithoutAnim (string levelID)
    {
        LoadLevel (levelID, false, false);
    }

    /// <summary>
    /// Defers the load through a timer on the App instance, so s_instance must exist.
    /// </summary>
    public static void LoadLevel (string levelID, float delay)
    {
        s_instance.AddTimer (delay, (timer) => LoadLevel(levelID));
    }

    /// <summary>
    /// Shows the loading animation, then LoadLevel shows it again before loading asynchronously.
    /// </summary>
    public static void LoadLevelAsync (string levelID)
    {
        bool showAnimation = false;
        ShowLoadingAnimationRules(ref showAnimation);
        LoadingAnimation.ShowLoadingAnim(true, showAnimation);
        LoadLevel (levelID, true, showAnimation);
    }

    /// <summary>
    /// showAnimation is also passed as the async argument, so with the current rule the load is
    /// asynchronous.
    /// </summary>
    public static void MobileLoadLevel (string levelID)
    {
        bool showAnimation = false;
        ShowLoadingAnimationRules(ref showAnimation);
        LoadingAnimation.ShowLoadingAnim(true, showAnimation);

        s_screenStack.Clear ();
        Resources.UnloadUnusedAssets ();
        SetTargetResponder (null);
        LoadLevel (levelID, showAnimation, showAnimation);
    }

    /// <summary>
    /// Unlike LoadLevel, this stacks a screen: the current top screen is frozen rather than
    /// cleared, and the new scene loads additively and synchronously.
    /// </summary>
    public static void LoadScreen (string levelID)
    {
        LoadScreenStandalone (levelID);
    }

    private static void LoadScreenStandalone (string levelID)
    {
        Screen currentScreen = screenStack.Top ();
        if (currentScreen != null)
        {
            currentScreen.Freeze ();
        }
        Application.LoadLevelAdditive (GetLevelName (levelID));
    }

    public static void LoadScreen (string levelID, float delay)
    {
        s_instance.AddTimer (delay, (timer) => LoadScreen(levelID));
    }

    public static void LoadScreenAsync (string levelID)
    {
        bool showAnimation = false;
        ShowLoadingAnimationRules(ref showAnimation);
        LoadScreen(levelID, true, showAnimation);
    }

    /// <summary>
    /// Same stacking as LoadScreen, with a loading-animation call and an async option.
    /// </summary>
    public static void LoadScreen (string levelID, bool async, bool showAnimation)
    {
        LoadingAnimation.ShowLoadingAnim (false, showAnimation);

        Screen currentScreen = screenStack.Top ();
        if (currentScreen != null)
        {
            currentScreen.Freeze ();
        }

        if (async)
            Application.LoadLevelAdditiveAsync (GetLevelName (levelID));
        else
            Application.LoadLevelAdditive (GetLevelName (levelID));
    }

    /// <summary>
    /// Sorts by transform z, ascending. Rays travel toward +z from z = -10000, so after sorting the
    /// object with the smallest z comes first; z -5 sorts before z 3.
    /// </summary>
    public static int HitCloser(RaycastHit r1, RaycastHit r2)
    {
        if (r1.transform.position.z == r2.transform.position.z)
            return 0;
        if (r1.transform.position.z > r2.transform.position.z)
            return 1;
        return -1;
    }

    /// <summary>
    /// Casts from the mouse, shifted by seek, at z = -10000 toward +z with a 10000 length, so only
    /// the part of the collider at z ≤ 0 can be hit. A null collider gives false.
    /// </summary>
    public static bool HitTestItemWithSeek(Collider collider, Vector2 seek)
    {
        if (collider == null)
            return false;

        Vector3 mouse = mousePosition;
        mouse.z = -10000;
        RaycastHit hitInfo;
        return collider.Raycast(new Ray(mouse + new Vector3(seek.x, seek.y, 0), new Vector3(0, 0, 1)), out hitInfo, 10000);
    }

    /// <summary>
    /// Uses the inventory icon offset, so the test follows the dragged icon rather than the raw
    /// pointer.
    /// </summary>
    public static bool HitTestItemWithSeek(Collider collider)
    {
        return HitTestItemWithSeek(collider, InventoryPanel.iconSeek);
    }

    public static bool HitTestItem(Collider collider)
    {
        return HitTestItemWithSeek(collider, Vector2.zero);
    }

    private static void _UpdateMouse()
    {
        // Recomputed every frame so mouse mapping stays correct after the window is resized.
        s_mouseScale = new Vector3((1f * ScreenWidth) / UnityEngine.Screen.width, (1f * ScreenHeight) / UnityEngine.Screen.height, 1);
        Vector3 mousePos = mousePosition;

        // Если мыть mouse tracking ничего не надо делать
        if (s_trackingMouse)
        {
            // While TrackMouse or DragItem owns the mouse, all normal dispatch and cursor drawing
            // here are skipped; those coroutines draw the cursor themselves.
            return;
        }

        Vector2 mousePos2 = new Vector2(mousePos.x, mousePos.y);
        mousePos.z = -10000;
        // Each axis is bounds-checked only when the view fits inside the design size. Outside the
        // frame, the hovered object gets MouseLeft and is forgotten, the sprite cursor is hidden
        // and the OS cursor is shown.
        if ((UI.viewSize.x <= ScreenWidth &&
                (mousePos.x < 0 || mousePos.x > ScreenWidth)) ||
            (UI.viewSize.y <= ScreenHeight &&
                (mousePos.y < 0 || mousePos.y > ScreenHeight)))
        {
            if(s_objUnderMouse)
            {
                s_objUnderMouse.MouseLeft(mousePos2);
                s_objUnderMouse = null;
            }
            if (s_currentCursor != null)
            {
                s_currentCursor.Hide();
            }
            UnityEngine.Screen.showCursor = true;

            return;
        }

        // When no collider is hit, the top screen becomes the responder, so clicks on empty space
        // reach the screen itself.
        MouseResponder objUnderMouse = _GetObjUnderMouse();
        if (objUnderMouse == null)
        {
            objUnderMouse = screenStack.Top();
        }
        
        if(!s_pinchedNow)
        {
            // Enter and leave events fire only when the hovered object changes. If target
            // responders are set and the new object is not among them, it gets no MouseEntered and
            // the Default cursor is pushed instead, though it is still recorded as hovered.
            if (s_objUnderMouse != objUnderMouse)
            {
                if (s_objUnderMouse)
                {
                    s_objUnderMouse.MouseLeft(mousePos2);
                }
                if(objUnderMouse)
                {
                    if(s_targetResponders == null || s_targetResponders.Contains(objUnderMouse))
                    {
                        objUnderMouse.MouseEntered(mousePos2);
                    }
                    else
                    {
                        // Если наверху неподключённый предмет и мы в тракинге, курсор меняем на дефолтный
                        if(currentCursor != Cursor.Type.Default || currentCursor == null)
                        {
                            PushCursor(Cursor.Type.Default);
                        }
                    }
                }
                s_objUnderMouse = objUnderMouse;
            }
            else if(s_objUnderMouse && s_mousePosition != mousePos2)
            {
                // MouseMoved is sent only when the position changed since last frame and the
                // responder is allowed.
                if (s_targetResponders == null || s_targetResponders.Contains(s_objUnderMouse))
                {
                    s_objUnderMouse.MouseMoved(mousePos2);
                }
            }
        }
        // Stored for next frame's movement check and used as the position of the button events
        // below.
        s_mousePosition = mousePos2;

        if (s_objUnderMouse)
        {
            if (s_targetResponders == null || s_targetResponders.Contains(s_objUnderMouse))
            {
                if (!s_pinchedNow)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        s_objUnderMouse.LeftMouseDown(s_mousePosition);
                    }
                    if (Input.GetMouseButtonUp(0))
                    {
                        // The flag is cleared before LeftMouseUp so the responder handling the
                        // click can set it to keep the active tool. Otherwise the held tool is
                        // dropped. For a tool taken by click, wrongToolApplyingByClick decides
                        // whether to drop, and wrongToolApplying is notified before the drop.
                        Scene.m_dontDropTool = false;
                        s_objUnderMouse.LeftMouseUp(s_mousePosition);
                        if(!Scene.m_dontDropTool && GenericPanel<InventoryPanel>.instance != null)
                        {
                            bool deactivate = true;
                            bool clickedOnTool = GenericPanel<InventoryPanel>.instance.toolTakedByClick;

                            if(clickedOnTool && wrongToolApplyingByClick != null)
                            {
                                deactivate = wrongToolApplyingByClick(s_objUnderMouse);
                            }

                            if(deactivate)
                            {
                                if(wrongToolApplying != null)
                                {
                                    wrongToolApplying(s_objUnderMouse);
                                }
                                GenericPanel<InventoryPanel>.instance.DropActiveTool(true);
                            }
                        }
                    }

                    if (Input.GetMouseButtonDown(1))
                    {
                        s_objUnderMouse.RightMouseDown(s_mousePosition);
                    }
                    if (Input.GetMouseButtonUp(1))
                    {
                        s_objUnderMouse.RightMouseUp(s_mousePosition);
                    }

                }

                //zoom
                bool toolCatched = GenericPanel<InventoryPanel>.instance != null ? GenericPanel<InventoryPanel>.instance.activeTool != null : false;

                // A pinch starting on two touches begins zoom on the hovered object only when no
                // tool is held. Later zoom factors are sent only while that same object stays
                // hovered.
                if (UnityEngine.Input.touchCount == 2)
                {
                    if (UnityEngine.Input.touches[0].phase == TouchPhase.Began || UnityEngine.Input.touches[1].phase == TouchPhase.Began)
                    {
                        if (!toolCatched)
                        {
                            s_objUnderMouse.BegamZoom();
                            s_zoomedObj = s_objUnderMouse;
                        }
                    }
                }
                float zoomFactor;
                if (!toolCatched && s_zoomedObj == s_objUnderMouse && Input.ZoomGestur(out zoomFactor))
                {
                    s_objUnderMouse.Zoom(zoomFactor);
                }
                
            }
        }

        // Lifting every finger ends the pinch state so normal dispatch resumes next frame.
        if (UnityEngine.Input.touchCount == 0)
        {
            s_pinchedNow = false;
        }

        _ShowCurrentCursor ();
        // This reduces to: show the OS cursor when system-cursor mode is on, when a sprite cursor
        // object exists, or when the current type is anything other than None (null included).
        UnityEngine.Screen.showCursor = (!s_useSystemCursor && (s_currentCursor != null || s_currentCursorType != Cursor.Type.None)) || s_useSystemCursor;
    }

    /// <summary>
    /// Wraps the gesture query and raises s_pinchedNow whenever a pinch is reported.
    /// </summary>
    public static bool ZoomGestur (out float factor, out float delta)
    {
        bool retVal = Input.ZoomGestur (out factor, out delta);
        if (retVal)
        {
            s_pinchedNow = true;
        }
        return retVal;
    }

    /// <summary>
    /// Predicate for RemoveAll: drops hits whose collider has no MouseResponder, whose responder
    /// ignores the mouse, or whose own HitTest rejects the hit.
    /// </summary>
    private static bool hitRemove(RaycastHit hit)
    {
        MouseResponder r = hit.collider.GetComponent<MouseResponder>();

        return (r == null || r.ignoreMouse || !r.HitTest(hit));
    }

    /// <summary>
    /// Casts an unlimited ray along +z from z = -10000 against a fixed layer mask, filters the hits
    /// with hitRemove, and picks the one with the smallest transform z. With cheats on, the
    /// filtered hits are handed to the DebugInformer.
    /// </summary>
    private static MouseResponder _GetObjUnderMouse()
    {
        MouseResponder responderHit;

        Vector3 mousePos = mousePosition;
        mousePos.z = -10000;

        List<RaycastHit> hits = new List<RaycastHit>(Physics.RaycastAll(mousePos, new Vector3(0, 0, 1), Mathf.Infinity, 0x0FFF7FFF));
        hits.RemoveAll(hitRemove);
        hits.Sort(HitCloser);

        if (hits.Count > 0)
        {
            responderHit = hits[0].collider.GetComponent<MouseResponder>();
        }
        else
        {
            responderHit = null;
        }

        if (CHEATS_ENABLED && (s_debugInformer != null))
        {
            s_debugInformer.rayHits = hits.ToArray ();
        }
        return responderHit;
    }

    /// <summary>
    /// Places the sprite at the mouse in design units at z = -9999 and hides it while system-cursor
    /// mode is on.
    /// </summary>
    private static void _ShowCurrentCursor()
    {
        if (s_currentCursor)
        {
            s_currentCursor.transform.position = new Vector3(mousePosition.x, mousePosition.y, -9999);
            s_currentCursor.visible = !s_useSystemCursor;
        }
    }

    /// <summary>
    /// Ignored while any tracking or drag is active. The coroutine calls onTrackUpdate each frame
    /// until the left button is released, then onTrackFinish, and releases the tracking flag.
    /// </summary>
    public static void TrackMouse(Action<Vector2> onTrackUpdate, Action<Vector2> onTrackFinish = null)
    {
        if (s_trackingMouse)
        {
            return;
        }

        s_trackingMouse = true;

        s_onMouseTrackUpdate = onTrackUpdate;
        s_onMouseTrackFinalize = onTrackFinish;
        s_instance.StartCoroutine(s_instance.DoTrackMouse());                
    }

    IEnumerator DoTrackMouse()
    {
        while (!Input.GetMouseButtonUp(0))
        {
            _ShowCurrentCursor();
            ContinueMouseTracking();
            yield return null;
        }

        _ShowCurrentCursor();
        FinishMouseTracking();
        yield return null;
    }


    /// <summary>
    /// Shares the exclusive tracking flag with TrackMouse, so a drag started during another track
    /// or drag is ignored.
    /// </summary>
    public static void DragItem(GameElement item, Func<Vector2, bool> onDragFinish, Action<Vector2> onDragAbort, Transform sceneTransform, bool ignorePointAndTap = false)
    {
        if (s_trackingMouse)
        {
            return;
        }

        s_trackingMouse = true;

        s_onDragFinish = onDragFinish;
        s_onDragAbort = onDragAbort;
        s_draggedItem = item;
        s_instance.StartCoroutine(s_instance.DoDragItem(sceneTransform, ignorePointAndTap));
    }

    public static void DragItem(GameElement item, Func<Vector2, bool> onDragFinish, Action<Vector2> onDragAbort, bool ignorePointAndTap = false)
    {
        DragItem(item, onDragFinish, onDragAbort, null, ignorePointAndTap);
    }


    /// <summary>
    /// Drag state set by DragItem and read by the running DoDragItem coroutine.
    /// </summary>
    private static GameElement s_draggedItem = null;
    private static Func<Vector2, bool> s_onDragFinish = null;
    private static Action<Vector2> s_onDragAbort = null;

    /// <summary>
    /// While the left button is held, the item follows the corrected mouse at z = -450, and a right
    /// click aborts. A release closer than MAX_CLICK_DELTA_WHEN_DRAGGING to the start counts as a
    /// tap and switches to point-and-tap: the item keeps following until the next left press places
    /// it or a right press aborts. Pressing at (100,100) and releasing at (102,102) gives about
    /// 2.83, which enters tap mode; releasing at (103,104) gives exactly 5, which finishes at once.
    /// </summary>
    private IEnumerator DoDragItem(Transform sceneTransform, bool ignorePointAndTap = false)
    {
        bool waitingForNextClick = false;
        Vector2 initialMousePos = mousePosition;
        Vector2 initialItemPos = s_draggedItem.pos;
        float originalZ = s_draggedItem.z;
        OverrideCursor(Cursor.Type.Hand);
        bool aborted = false;
        while (!Input.GetMouseButtonUp(0))
        {
            _ShowCurrentCursor();
            s_draggedItem.globalPos = CorrectDragPos(mousePosition);
            s_draggedItem.z = -450;
            if (Input.GetMouseButtonDown(1))
            {
                aborted = true;
                break;
            }
            yield return null;

        }

        if (!ignorePointAndTap && !waitingForNextClick && !aborted)
        {
            Vector2 currentMousePos = mousePosition;
            if (Vector2.Distance(initialMousePos, currentMousePos) < MAX_CLICK_DELTA_WHEN_DRAGGING)
            {
                waitingForNextClick = true;

                while (true)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        s_draggedItem.globalPos = CorrectDragPos(mousePosition);
                        break;
                    }
                    _ShowCurrentCursor();
                    s_draggedItem.globalPos = CorrectDragPos(mousePosition);
                    if (Input.GetMouseButtonDown(1))
                    {
                        aborted = true;
                        break;
                    }

                    yield return null;
                }
            }
        }
        // An abort restores the position and calls onDragAbort. Otherwise onDragFinish decides,
        // and a false result also snaps the item back.
        if(aborted)
        {
            s_draggedItem.pos = initialItemPos;
            if(s_onDragAbort != null)
            {
                s_onDragAbort(mousePosition);
            }
        }
        else if (s_onDragFinish != null && !s_onDragFinish(mousePosition))
        {
            s_draggedItem.pos = initialItemPos;
        }

        // Cleanup restores z, clears the drag state and correctDragPos, releases tracking, and
        // clears any cursor override rather than restoring an earlier one.
        s_draggedItem.z = originalZ;
        s_draggedItem = null;
        s_onDragFinish = null;
        s_correctDragPos = null;
        s_trackingMouse = false;
        OverrideCursor(null);
        yield return null;
    }

    /// <summary>
    /// Measured in design units, since mousePosition is already scaled by s_mouseScale.
    /// </summary>
    public const float MAX_CLICK_DELTA_WHEN_DRAGGING = 5; // pixels
    /// <summary>
    /// Optional filter applied to every drag position, for example to clamp it. DoDragItem resets
    /// it to null at the end, so it must be set again for each drag.
    /// </summary>
    public static Func <Vector2, Vector2> s_correctDragPos = null;

    public static Func<Vector2, Vector2> correctDragPos
    {
        get
        {
            return s_correctDragPos;
        }
        set
        {
            s_correctDragPos = value;
        }
    }

    private static Vector2 CorrectDragPos(Vector2 v)
    {
        if (correctDragPos != null)
        {
            v = correctDragPos(v);
        }
        return v;
    }

    /// <summary>
    /// Forwards the current mouse position to the tracking callback, if any.
    /// </summary>
    private static void ContinueMouseTracking()
    {
        if (s_onMouseTrackUpdate != null)
        {
            s_onMouseTrackUpdate (mousePosition);
        }
    }

    /// <summary>
    /// The finish callback runs before the flag clears, so inside it trackingMouse still reads
    /// true.
    /// </summary>
    private static void FinishMouseTracking()
    {
        if (s_onMouseTrackFinalize != null)
        {
            s_onMouseTrackFinalize(mousePosition);
        }

        s_trackingMouse = false;
    }

    /// <summary>
    /// During tracking, _UpdateMouse does not refresh s_objUnderMouse, so the getter raycasts
    /// afresh instead.
    /// </summary>
    public static MouseResponder objectUnderMouse
    {
        get { return (s_trackingMouse ? _GetObjUnderMouse() : s_objUnderMouse); }
    }

    public static bool trackingMouse
    {
        get { return s_trackingMouse; }
    }

    /// <summary>
    /// F11 scans My Pictures for "&lt;codename&gt;_screenshot*.png", parses the number between
    /// "_screenshot" and ".png", and saves the next one. Existing 1 and 4 give screenshot5; an
    /// empty folder gives screenshot1. Every matching file needs a numeric suffix, or Int32.Parse
    /// throws and no shot is taken.
    /// </summary>
    private static void _UpdateKeyboard()
    {
        if (Input.GetKeyDown(KeyCode.F11))
        {
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(fileName);

            System.IO.FileInfo[] fileList = dirInfo.GetFiles(PRODUCT_CODENAME + "_screenshot*.png");

            int maxIndex = 0;
            int curIndex = 0;
            foreach (System.IO.FileInfo fileInfo in fileList)
            {
                int strStart = fileInfo.Name.IndexOf("_screenshot") + "_screenshot".Length;
                curIndex = Int32.Parse(fileInfo.Name.Substring(strStart, fileInfo.Name.IndexOf(".png") - strStart));
                
                if (curIndex > maxIndex)
                {
                    maxIndex = curIndex;
                }
            }

            Application.CaptureScreenshot(fileName + "/" + PRODUCT_CODENAME + "_screenshot" + (maxIndex + 1) + ".png");
        }
    }

    public static void Render()
    {

    }

    /// <summary>
    /// A new stack replaces any earlier one, and Default is pushed as its bottom entry.
    /// </summary>
    private static void _InitCursors()
    {
        s_cursorStack = new Stack<Cursor.Type>();
      
        if (s_cursors == null)
        {
            s_cursors = new Dictionary<Cursor.Type, GameObject>();
        }

        PushCursor(Cursor.Type.Default);
    }

    /// <summary>
    /// The pushed type is displayed only when no override is active; otherwise it waits until the
    /// override is cleared.
    /// </summary>
    public static void PushCursor(Cursor.Type cursor)
    {
        s_cursorStack.Push(cursor);
        _SetCursor(cursor);
    }

    /// <summary>
    /// [Default, Hand] popped shows Default. Popping the last entry leaves the current cursor on
    /// screen, and an empty stack is a no-op.
    /// </summary>
    public static void PopCursor()
    {
        if (s_cursorStack.Count > 0)
        {
            s_cursorStack.Pop();
        }

        if (s_cursorStack.Count > 0)
        {
            _SetCursor(s_cursorStack.Peek());
        }
    }

    [DllImport("user32.dll")]
    private static extern IntPtr SetCursor(IntPtr cursor);

    [DllImport("U3DWindowEventsControl.dll")]
    private static extern void win32_proc_set_cursor (IntPtr cursor);

    [DllImport("U3DWindowEventsControl.dll")]
    private static extern IntPtr win32_proc_get_cursor ();

    [DllImport("U3DWindowEventsControl.dll")]
    private static extern IntPtr win32_proc_get_default_cursor();

    [DllImport("user32.dll")]
    private static extern IntPtr GetCursor();

    /// <summary>
    /// Type actually displayed, with the override taking precedence; null before the first cursor
    /// is set.
    /// </summary>
    public static Cursor.Type? currentCursor
    {
        get { return s_currentCursorType; }
    }

    /// <summary>
    /// Nothing happens when the effective type is unchanged. Otherwise the old sprite is hidden and
    /// the new one is looked up; a type with no object, such as None, leaves s_currentCursor null.
    /// The new sprite is moved to the pointer at once so it starts there rather than where it was
    /// last hidden.
    /// </summary>
    private static void _SetCursor(Cursor.Type cursor)
    {
        Cursor.Type _cursor = s_cursorOverride.HasValue ? s_cursorOverride.Value : cursor;

        if (s_currentCursorType != _cursor)
        {
            if (s_currentCursor != null)
                s_currentCursor.Hide();

            if (s_cursors.ContainsKey(_cursor))
            {
                GameObject cur = s_cursors[_cursor];
                s_currentCursor = cur.GetComponent<Cursor>();
                s_currentCursor.visible = !s_useSystemCursor;
            }
            else
            {
                s_currentCursor = null;
            }

            s_currentCursorType = _cursor;

            if (s_currentCursor != null)
                s_currentCursor.transform.position = new Vector3(mousePosition.x, mousePosition.y, -9999);
        }
    }

    /// <summary>
    /// Null clears the override and falls back to the top of the stack. With Zoom on top,
    /// overriding with Hand shows Hand, and OverrideCursor(null) shows Zoom again.
    /// </summary>
    public static void OverrideCursor(Cursor.Type? cursorOverride = null)
    {
        if (s_cursorOverride != cursorOverride)
        {
            s_cursorOverride = cursorOverride;
            if (s_cursorOverride.HasValue)
            {
                _SetCursor(s_cursorOverride.Value);
            }
            else if (s_cursorStack.Count > 0)
            {
                _SetCursor(s_cursorStack.Peek());
            }
        }
    }

    /// <summary>
    /// Design-size accessors, as opposed to the ScreenResolution pair, which gives the resolution
    /// threshold.
    /// </summary>
    public static Point screenSize
    {
        get { return s_screenSize; }
    }

    public static int ScreenWidth
    {
        get { return s_screenSize.x; }
    }

    public static int ScreenResolutionWidth
    {
        get { return s_screenResolution.x; }
    }

    public static int ScreenResolutionHeight
    {
        get { return s_screenResolution.y; }
    }

    public static int ScreenHeight
    {
        get { return s_screenSize.y; }
    }

    /// <summary>
    /// Creates the stack on demand, so callers never receive null.
    /// </summary>
    public static ScreenStack screenStack
    {
        get
        {
            if (s_screenStack == null)
            {
                s_screenStack = new ScreenStack ();
            }

            return s_screenStack;
        }
    }

    /// <summary>
    /// Null lifts the restriction so every responder gets input; a responder narrows input to a
    /// one-element list.
    /// </summary>
    public static void SetTargetResponder ( MouseResponder responder)
    {
        if(responder == null)
        {
            s_targetResponders = null;
        }
        else
        {
            List<MouseResponder> responders = new List<MouseResponder>();
            responders.Add(responder);
            s_targetResponders = responders;
        }
    }

    /// <summary>
    /// Keeps the caller's list itself, so later edits to that list change which responders get
    /// input.
    /// </summary>
    public static void SetTargetResponders(List<MouseResponder> responders)
    {
        s_targetResponders = responders;
    }

    private void OnApplicationPause(bool pause)
    {
    }

    /// <summary>
    /// On focus loss: mute, load the pause screen, then freeze App and every MonoBehaviourEx found.
    /// On focus gain the same steps run in reverse, and the pause screen is popped before anything
    /// unfreezes.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            AudioSystem.Mute();
            OnFocusLost();
            Freeze ();

            List<MonoBehaviourEx> behaviours = GetObjects<MonoBehaviourEx> (true);
            foreach (MonoBehaviourEx behaviour in behaviours)
            {
                behaviour.Freeze ();
            }
        }
        else
        {
            UpdateAutorotationState();

            AudioSystem.UnMute ();
            OnFocusGain();
            UnFreeze ();

            List<MonoBehaviourEx> behaviours = GetObjects<MonoBehaviourEx> (true);
            foreach (MonoBehaviourEx behaviour in behaviours)
            {
                behaviour.UnFreeze ();
            }
        }
    }

    public static App instance
    {
        get { return s_instance; }
    }

    public static List<MouseResponder> targetResponders
    {
        get { return s_targetResponders;}
    }

    public static Cursor CurrentCursor
    {
        get { return s_currentCursor; }
    }

    public static Cursor.Type? overridenCursor
    {
        get { return s_cursorOverride; }
    }

    public static bool useSystemCursor
    {
        get { return s_useSystemCursor; }
        set { s_useSystemCursor = value; }
    }

    public static bool widescreen
    {
        get { return s_wideScreen; }
        set { s_wideScreen = value; }
    }

    public static Dictionary<Cursor.Type, GameObject> cursors
    {
        get { return s_cursors; }
    }
    
    /// <summary>
    /// Profiles are saved by Close before OnApplicationQuitEx may cancel the quit, so they are
    /// saved even when the application stays open.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (SURVEY || DEMO)
        {
            OpenSurveyURL ();
        }
        Close ();
        
        OnApplicationQuitEx ();
    }

    /// <summary>
    /// The whole file content, including any trailing newline, is passed to OpenURL; any failure is
    /// swallowed.
    /// </summary>
    public static void OpenSurveyURL ()
    {

        try
        {
            string filePath =  Application.dataPath + "/../survey_link.txt";
            if(System.IO.File.Exists(filePath))
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(filePath);
                string buffer = reader.ReadToEnd();
                reader.Close();
                Application.OpenURL(buffer);
            }
        }
        catch(Exception)
        {
        }

    }

    public static void MinimizeWindow()
    {
        if (!Application.isEditor)
        {
            ShowWindow(GetForegroundWindow(), 6);
        }
    }

    public static void MaximizeWindow()
    {
        if (!Application.isEditor)
        {
            ShowWindow(GetForegroundWindow(), 3);
        }
    }

    /// <summary>
    /// Runs every frame from DoUpdate. A window wider than the desktop gets width = height × camera
    /// aspect with the height kept, so a 768-high window at 4:3 becomes 1024 wide.
    /// </summary>
    public static void AdjustWindowSize()
    {
        if (s_enableScreenControlInEngine && !UnityEngine.Screen.fullScreen)
        {
            if (UnityEngine.Screen.width > UnityEngine.Screen.currentResolution.width)
            {
                UnityEngine.Screen.SetResolution((int)(UnityEngine.Screen.height * s_instance.camera.aspect), UnityEngine.Screen.height, false); //Устанавливаем поддерживаемое разрешение
            }
        }
    }

    /// <summary>
    /// CHEATS_ENABLED is read once, at registration time.
    /// </summary>
    private static void RegisterLogCallback()
    {
        bool cheatsEnable = CHEATS_ENABLED;
        if(cheatsEnable)
        {
            Application.RegisterLogCallback (DoLogError);
        }
    }

    /// <summary>
    /// Plain Log messages are ignored. Warnings and worse are echoed to the console, and errors,
    /// exceptions and asserts also open it and print the stack trace. Each such entry is appended
    /// to gameLogs.xml in the working directory. The file is created with an empty Logs root when
    /// missing, then loaded, extended and rewritten in full for every message.
    /// </summary>
    private static void DoLogError(string condition, string trace, LogType logType)
    {
        if (logType != LogType.Log)
        {
            Console.LOG (logType.ToString () + ": " + condition);
            if (logType == LogType.Error || logType == LogType.Exception || logType == LogType.Assert)
            {
                Console.Show ();
                Console.LOG (trace);
            }
            //Write log to XML file
            string xmlFile = "gameLogs.xml";
            XmlDocument doc;
            XmlNode newElem, errorText, stackTrase;
            XmlAttribute debugTime, errorType;
            
            if (!System.IO.File.Exists(xmlFile))
            {
                XmlTextWriter writer = new XmlTextWriter(xmlFile, Encoding.UTF8);
                writer.WriteStartDocument();
                writer.WriteStartElement("Logs");
                writer.WriteEndElement();
                writer.Close();
            }

            doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlFile);
            newElem = doc.CreateElement("Log");
            doc.DocumentElement.AppendChild(newElem);
            debugTime = doc.CreateAttribute("time");
            debugTime.Value = DateTime.Now.ToString();
            newElem.Attributes.Append(debugTime);
            errorType = doc.CreateAttribute("type");
            errorType.Value = logType.ToString();
            newElem.Attributes.Append(errorType);
            errorText = doc.CreateElement("Condition");
            errorText.InnerText = condition;
            newElem.AppendChild(errorText);
            stackTrase = doc.CreateElement("Trace");
            stackTrase.InnerText = trace;
            newElem.AppendChild(stackTrase);
            doc.Save(xmlFile);
        }
    }

    /// <summary>
    /// Recomputed on every read; survey builds always report false.
    /// </summary>
    public static bool CHEATS_ENABLED
    {
        get
        {
            bool value = false;
            IS_REALLY_CHEATS_ENABLED (ref value);
            return value && !SURVEY;
        }
    }

    /// <summary>
    /// Each of these flags starts false and is passed through its helper on every read.
    /// </summary>
    public static bool SURVEY
    {
        get
        {
            bool value = false;
            IS_REALLY_SURVEY(ref value);
            return value;
        }
    }

    public static bool COLLECTORS_EDITION
    {
        get
        {
            bool value = false;
            IS_REALLY_COLLECTORS_EDITION (ref value);
            return value;
        }
    }

    public static bool DEMO
    {
        get
        {
            bool value = false;
            IS_REALLY_DEMO(ref value);
            return value;
        }
    }

    public static string COMPANY_NAME
    {
        get
        {
            return "QuaraVio";
        }
    }

    public static string PRODUCT_NAME
    {
        get
        {
            string name = "Application";
            GET_REAL_PRODUCT_NAME(ref name);
            return name;
        }
    }
    public static string PRODUCT_CODENAME
    {
        get
        {
            string name = "app";
            GET_REAL_PRODUCT_CODENAME(ref name);
            return name;
        }
    }
    /// <summary>
    /// Starts from Default and is replaced by GET_REAL_PUBLISHER on every read.
    /// </summary>
    public static Publisher PUBLISHER
    {
        get
        {
            Publisher pbl = Publisher.Default;
            GET_REAL_PUBLISHER (ref pbl);
            return pbl;
        }
    }
    public static Store STORE
    {
        get
        {
            Store store = Store.GooglePlay;
            return store;
        }
    }

    //Hardсore - сложный режим
    public static bool HARDCORE
    {
        get
        {
            bool flag = false;
            IS_REALLY_HARDCORE(ref flag);
            return flag;
        }
    }

    public static string macAddress
    {
        get
        {
            if (s_cachedMacAddress == string.Empty)
            {
                s_cachedMacAddress = string.Empty;
            }
            return s_cachedMacAddress;
        }
    }

    public static bool isPhone
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Drives the level suffix in GetLevelName and the HD title suffix; IsHD sets the flag to
    /// false.
    /// </summary>
    public static bool isHD
    {
        get
        {
            bool result = false;
            IsHD(ref result);
            return result;
        }
    }

    /// <summary>
    /// Aspect of the actual window, which can differ from the camera aspect chosen in OnStart.
    /// </summary>
    public static float aspect
    {
        get
        {
            return (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
        }
    }

    public static bool isWideDevice
    {
        get
        {
            return false;
        }
    }

    public static bool isFreemium
    {
        get
        {
            return false;
        }
    }

    private static void IsHD(ref bool result)
    {
        result = false;
    }

    public enum Store
    {
        AppStore,
        MacAppStore,
        AmazonAppStore,
        GooglePlay,
        NookStore,
        WindowsStore,
        SamsungApps
    };

    public enum Publisher
    {
        Default,
            PELLARA,
            G5,
            SOLVELIX,
            C1,
            CYDERIX,
            ElsaVik
    };

    public static string bundleIdentifier
    {
        get
        {
            if(s_bundleIdentifier != string.Empty)
            {
                return s_bundleIdentifier;
            }
            return s_bundleIdentifier;
        }
    }

    /// <summary>
    /// Static fields hold the delegates handed to the native plugin in Awake.
    /// </summary>
    public static FullScreenCallback fsCBKDel = FullscreenModeChanged;
    public static LogCallback        logCBKDel = DOLOG;

    //Лямбда с заменой действия тулзы из-за перетаскивания на другой предмет и действия этого предмета
    private static Func<MouseResponder, bool> s_wrongToolApplyingByClick = null;
    //Действие тулзы из-за перетаскивания на другой предмет на полуквадратном поле, а не системой
    private static Action<MouseResponder> s_wrongToolApplying = null;

    /// <summary>
    /// Hooks consulted in _UpdateMouse when a left click releases with a tool held; the click
    /// variant returns whether the tool should be dropped.
    /// </summary>
    public static Func<MouseResponder, bool> wrongToolApplyingByClick
    {
        get { return s_wrongToolApplyingByClick; }
        set { s_wrongToolApplyingByClick = value; }
    }

    public static Action<MouseResponder> wrongToolApplying
    {
        get { return s_wrongToolApplying; }
        set { s_wrongToolApplying = value; }
    }

    /// <summary>
    /// While empty, the WindowTitle getter returns PRODUCT_CODENAME instead of the stored title.
    /// </summary>
    static string s_bundleIdentifier = string.Empty;
    /// <summary>
    /// Captured from the plugin in Awake, before InitEx runs.
    /// </summary>
    static IntPtr s_defaultSystemCursor = IntPtr.Zero;

    /// <summary>
    /// Gates the fullscreen forcing in Awake and Init, the window-width correction, and the saving
    /// of the fullscreen flag in Close.
    /// </summary>
    public static bool s_enableScreenControlInEngine = true;

    //Обьет который мы сейчас зумим
    private static MouseResponder s_zoomedObj = null;

    /// <summary>
    /// Receives the filtered ray hits each frame when cheats are on.
    /// </summary>
    private static DebugInformer s_debugInformer = null;

    private static App s_instance = null;
    private static ScreenStack s_screenStack = null;
    private static MouseResponder s_objUnderMouse = null;
    private static Vector2 s_mousePosition = new Vector2(0, 0);
    /// <summary>
    /// Null means no restriction on which responders receive mouse input.
    /// </summary>
    private static List<MouseResponder> s_targetResponders = null;
    private static Cursor s_currentCursor = null;
    private static bool s_wideScreen = false;
    private static bool s_useSystemCursor = false;
    /// <summary>
    /// Snapshot of the fullscreen state, taken in Awake and refreshed every frame in DoUpdate.
    /// </summary>
    private static bool s_wasFullscreen = true;
    private static Cursor.Type? s_currentCursorType = null;
    /// <summary>
    /// When set, this type is shown regardless of the cursor stack.
    /// </summary>
    private static Cursor.Type? s_cursorOverride = null;
    private static Stack<Cursor.Type> s_cursorStack;
    private static Dictionary<Cursor.Type, GameObject> s_cursors;
    /// <summary>
    /// Design units per window pixel on each axis, recomputed each frame in _UpdateMouse.
    /// </summary>
    private static Vector3 s_mouseScale;
    /// <summary>
    /// Set by TrackMouse and DragItem; while true, _UpdateMouse stops early and any new track or
    /// drag is ignored.
    /// </summary>
    private static bool s_trackingMouse;
    private static Action<Vector2> s_onMouseTrackUpdate;
    private static Action<Vector2> s_onMouseTrackFinalize;

    /// <summary>
    /// When true, InitEx skips the publisher splash and the no-sound dialog and, with a profile
    /// loaded, opens the HUD panels directly.
    /// </summary>
    public static bool SkipLevelLoading = false;
}
