/*
 * Runs the level 14 berth scene. Here the player recovers a hammer with the robot, finds a jar and
 * places a jar with worms. Once the bobber has been applied, a fishing minigame starts that needs
 * FISHES_TO_WIN catches. ValidateLayers runs at start and whenever a zoom closes, and uses the
 * tool inventory to decide whether to start the minigame or restore the won state. StartMinigame
 * wires every Minigame_14_fishing_set to the catch and loss handlers, and each catch passes
 * through OnCatchHandler into CheckFishingResult and finally OnWin. The catch count lives in
 * m_floatFishesInBag and is mirrored in GameState so that a revisit resumes it.
 */
using UnityEngine;

public class Scene_14_zoom_berth : MinigameScene
{
    #region Consts

    protected const string
        T_FISH  = "14_fish",
        T_HAMMER = "14_hammer",
        T_JAR = "14_jar",
        T_JAR_WITH_WORMS = "14_jar_with_worms",
        T_BOBBER = "14_bobber",

        LVL_14_HOUSE_TREE = "14_house_tree",
        LVL_Z_BOBBER = "14_zoom_bobber",

        GS_FISHES_IN_BAG = "14_zoom_fishing_fishes_in_bag",
        GS_HUMMER_FOUND = "14_hummer_found",

        TIP_HAMMER = "14_zoom_berth_hammer",
        TIP_WORMS = "14_zoom_berth_worms",

        S_FISH = "14/fish",
        S_FISH_IDLE = "14/fish_idle",
        S_FISH_JUMP = "14/fish_jump",
        S_FISHING = "14/fishing",
        S_FISHING_ROD = "14/fishing_fail",
        S_NET_WITH_FISH	= "14/net_with_fish",
    	S_TAKING_FISH = "14/taking_fish";

    protected const float
        MIN_FISHES_INTERVAL = 6f,
        MAX_FISHES_INTERVAL = 15f,
        MIN_RETRY_INTERVAL = 2.5f,
        MAX_RETRY_INTERVAL = 2.5f;

    /// <summary>
    /// Compared with the float counter m_floatFishesInBag, so the fifth catch (5 &gt;= 5) wins.
    /// </summary>
    protected const int FISHES_TO_WIN = 5;

    protected const string FISH_LAYER_NAME = "fish";

    protected const float TIME_TO_HIDE_FISH_ON_LOSE = 0f;

    protected const string ZONE_NAME_OF_PARTICULAR_FISH = "zone_catch";

    #endregion

    #region Inspector Variables

    //EVENT ZONE
    [SerializeField] ActiveZone m_zoneApplyBobber;
    [SerializeField] ActiveZone m_zoneApplyJarWithWorms;
    [SerializeField] ActiveZone m_zoneApplyRobot;
    [SerializeField] ActiveZone m_zoneFindJar;

    //LAYERS SPRITES
    [SerializeField] Sprite m_layerHammer;
    [SerializeField] Sprite m_layerJar;
    [SerializeField] Sprite m_layerJarWithWorms;
    [SerializeField] CompositionSequence m_layerStringBag;
    [SerializeField] Sprite m_layerWormOnHook;
    [SerializeField] CompositionElement m_layerWaterWawesUnderFish;
    [SerializeField] Sprite[] m_layerCatchedFishes;
    [SerializeField] CompositionSequence m_layerTool;

    //ANIMATIONS
    [SerializeField] CompositionSequence[] m_animFish;
    [SerializeField] CompositionSequence m_animWormsInJar;
    [SerializeField] CompositionSequence m_animGetReadyRod;
    [SerializeField] CompositionSequence m_animEmptyRodIdle;
    [SerializeField] CompositionSequence m_animRodWithWorm;
    [SerializeField] CompositionSequence m_animTakingFish;
    [SerializeField] CompositionSequence m_animCatchedFishOnHook;
    [SerializeField] CompositionSequence m_animFlyBack;
    [SerializeField] CompositionSequence m_animFlyForvard;

    [SerializeField] Minigame_14_fishing_set[] m_fishingElements;

    //UI
    [SerializeField] CompositionSequence m_animRodIdle;
    [SerializeField] TextMesh m_textQuantity;

    #endregion

    #region Protected Variables

    /// <summary>
    /// Catches so far. It is read from GS_FISHES_IN_BAG as a float in StartMinigame and saved again
    /// on every catch.
    /// </summary>
    protected float m_floatFishesInBag = default(float);

    #endregion

    #region Behaviour Functions

    public override void Awake()
    {
        base.Awake();

        // On narrow screens the scene scrolls by half the gap between screen width and view width
        // on each side; for example, 1200 and 1000 give 100 per side.
        if (!App.widescreen) {
            scrolled = true;
            m_scrollLeftDistance = (App.ScreenWidth - UI.viewSize.x)/2;
            m_scrollRightDistance = (App.ScreenWidth - UI.viewSize.x)/2;
        }

        CreateZoomLink(m_zoneApplyBobber, LVL_Z_BOBBER);
        m_returnLocationID = LVL_14_HOUSE_TREE;

        PlayInternoise(S_FISH_IDLE);
        m_zoneApplyJarWithWorms.Hide();
        m_zoneApplyRobot.Show();
        m_zoneFindJar.Show();

        // Each fish animation gets its own random first delay, and ShowFish keeps rescheduling it
        // after every run.
        foreach (CompositionSequence fishAnim in m_animFish) {
            fishAnim.Stop();
            ShowFish(fishAnim, 6f, MAX_FISHES_INTERVAL);
        }

        m_animWormsInJar.Hide();
        m_layerJarWithWorms.Hide();
        m_animGetReadyRod.StopAndHide();
        m_layerWormOnHook.Hide();
        m_animRodWithWorm.StopAndHide();
        m_layerWaterWawesUnderFish.Hide();
        m_animCatchedFishOnHook.StopAndHide();
        m_animTakingFish.StopAndHide();
        m_animFlyBack.StopAndHide();
        m_animFlyForvard.StopAndHide();
        m_layerTool.Hide();
        m_textQuantity.text = string.Empty;
    }

    public override void Start()
    {
        base.Start();

        GlobalHint.RegisterMiniQuestInfo(name, m_zoneApplyRobot.name, GS_HUMMER_FOUND);

        // On narrow screens the tool layer moves onto the in-game panel, shifted by the same half
        // gap as the scroll so it keeps its place; OnLeave moves it back.
        if (!App.widescreen && m_layerTool != null && IngamePanel.instance != null) {
            m_layerTool.x += App.ScreenWidth / 2 - UI.viewSize.x / 2;
            m_layerTool.transform.parent = IngamePanel.instance.transform;
        }

        //set Zone Logic

        if (GameState.SetIfNot("14_berth_first_visit", true))
            ShowTip("14_berth_first_visit");

        GenericPanel<MinigamePanel>.Hide();
        GenericPanel<InventoryPanel>.Show();

        m_zoneApplyRobot.onMouseClick += (responder) => {
            if (RobotAssistant.state == RobotAssistant.State.Deactive)
                ShowTip(TIP_HAMMER);
        };

        // If the fish was already won, the hammer callback sets the complete flag, mirroring the
        // check at the end of OnWin, so whichever item comes second completes the scene. The other
        // two callbacks show the input blocker with a sound and hide it again.
        AddRobotFindToolTask(T_HAMMER, m_layerHammer.gameObject, m_zoneApplyRobot, m_animFlyForvard, m_animFlyBack,
            task => {
                GameState.Set(GS_HUMMER_FOUND, true);
                m_zoneApplyRobot.Hide();
                AchievementsScreen.FindNewAchievementPart(12);
                if (Tools.Have(T_FISH))
                    GameState.Set(name + "_complete", true);
            },
            () => {
                m_inputBlocker.Show();
                PlaySound("14/jimmy", false);
            },
            m_inputBlocker.Hide);
        m_zoneApplyRobot.cursor = Cursor.Type.PunishIn;

        AddFindToolTask(T_JAR, m_layerJar.gameObject, m_zoneFindJar, task => {
            m_layerJar.Hide();
            m_zoneFindJar.Hide();
            m_zoneApplyJarWithWorms.Show();
        });

        // The jar with worms and the bobber can be applied in either order: this callback starts
        // the minigame when the bobber is already in, and ValidateLayers covers the reverse order.
        AddApplyToolTask(T_JAR_WITH_WORMS, m_zoneApplyJarWithWorms, task => {
            m_zoneApplyJarWithWorms.Hide();
            m_layerJarWithWorms.Show();
            m_animWormsInJar.Show();
            if (Tools.AlreadyBeenUsed(T_BOBBER) && !Tools.Have(T_FISH))
                StartMinigame();
            m_layerWormOnHook.visible = Tools.AlreadyBeenUsed(T_BOBBER);
        }, TIP_WORMS);

        RobotAssistant.ShowBackLightIfNeeded(this);

        ValidateLayers();
    }

    public override void OnZoomClose(ZoomScene zoom)
    {
        // The closed zoom may have used the bobber, so the rod layers and minigame state are
        // checked again.
        base.OnZoomClose(zoom);
        ValidateLayers();
    }

    #endregion

    #region Protected Functions

    /// <summary>
    /// Does nothing until the bobber is used. After that, a held fish means the minigame was won
    /// and OnWin restores that state; otherwise, a used jar with worms starts the minigame.
    /// </summary>
    void ValidateLayers()
    {
        if (Tools.AlreadyBeenUsed(T_BOBBER)) {
            m_animEmptyRodIdle.Hide();
            m_animRodWithWorm.ShowAndPlay();
            m_layerWormOnHook.visible = Tools.AlreadyBeenUsed(T_JAR_WITH_WORMS);
            if (Tools.Have(T_FISH))
                OnWin();
            else if (Tools.AlreadyBeenUsed(T_JAR_WITH_WORMS))
                StartMinigame();
        }
    }

    /// <summary>
    /// Shows fishAnim again after a random delay between minInterval and maxInterval. The first
    /// call adds a Timer component; each run's onFinish calls back with that same timer, which gets
    /// a fresh delay.
    /// </summary>
    void ShowFish(CompositionSequence fishAnim, float minInterval, float maxInterval, Timer timer = null)
    {
        float delay = Randomizer.Float(minInterval, maxInterval);
        fishAnim.StopAndHide();

        if (timer != null) {
            timer.timeToFire = delay;
            timer.onFire += t => {
                fishAnim.onFinish = (anim) => { ShowFish(anim, minInterval, maxInterval, t); };
                fishAnim.ShowAndPlay();
            };
        }
        else {
            timer = gameObject.AddComponent<Timer>();
            timer.Init(delay, t => {
                fishAnim.onFinish = (anim) => { ShowFish(anim, minInterval, maxInterval, t); };
                fishAnim.ShowAndPlay();
            });
        }
    }

    /// <summary>
    /// Puts the scene in its won state. The reward part runs only while the fish is not yet held,
    /// so a call on revisit just removes the minigame pieces.
    /// </summary>
    void OnWin()
    {
        if (!Tools.Have(T_FISH)) {
            m_layerTool.Hide();
            m_textQuantity.text = string.Empty;
            foreach (Sprite layer in m_layerCatchedFishes)
                layer.visible = false;

            ShowTip("14_catch_5_fishes");
            ToolFoundScreen.Show(Tools.Add(T_FISH), null);
        }

        m_layerStringBag.Hide();

        // Stops every fishing set so no further catches count.
        foreach (var fishingElement in m_fishingElements) {
            fishingElement.DisableFishing();
        }

        m_animRodWithWorm.StopAndHide();
        m_animRodIdle.StopAndHide();

        GenericPanel<MinigamePanel>.Hide();
        GenericPanel<InventoryPanel>.Show();

        if (Tools.Have(T_HAMMER))
            GameState.Set(name + "_complete", true);
    }

    /// <summary>
    /// Wins at FISHES_TO_WIN or more. Otherwise it shows one bag sprite per fish and the number
    /// still needed; for example, 3 fish show the first three sprites and the text 2.
    /// </summary>
    void CheckFishingResult()
    {
        if (m_floatFishesInBag >= FISHES_TO_WIN)
            OnWin();
        else {
            int i = 0;
            foreach (Sprite layer in m_layerCatchedFishes)
                layer.visible = (++i) <= m_floatFishesInBag;
            m_textQuantity.text = (FISHES_TO_WIN - m_floatFishesInBag).ToString();
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Skipping stores the full count only if none was saved yet, then wins directly.
    /// </summary>
    public override void OnSkip()
    {
        GameState.SetIfNot(GS_FISHES_IN_BAG, (float)FISHES_TO_WIN);
        m_floatFishesInBag = FISHES_TO_WIN;
        OnWin();
    }

    void OnLooseHandler()
    {
        m_animRodWithWorm.cyclic = true;
        m_animRodWithWorm.ShowAndPlay();
    }

    /// <summary>
    /// The catch is counted and saved right away, before the taking animation finishes.
    /// </summary>
    void OnCatchHandler(Minigame_14_fishing_set fishingSet)
    {
        PlaySound(S_TAKING_FISH, false);
        GameState.Set(GS_FISHES_IN_BAG, ++m_floatFishesInBag);

        // When the animation ends, the rod loops again and the result is checked, which may call
        // OnWin. Then the set's OnTryToCatchFish runs, which StartMinigame wired to EnableFishing.
        m_animTakingFish.onFinish = (a) => {
            m_animTakingFish.Hide();
            m_animRodWithWorm.cyclic = true;
            m_animRodWithWorm.ShowAndPlay();
            CheckFishingResult();

            if (fishingSet.OnTryToCatchFish != null) {
                fishingSet.OnTryToCatchFish();
            }
        };
        m_animTakingFish.ShowAndPlay();
    }

    /// <summary>
    /// Acts only while the inventory panel is visible, so a second call while the minigame panel is
    /// up does nothing; OnWin shows the inventory panel again.
    /// </summary>
    void StartMinigame()
    {
        if (GenericPanel<InventoryPanel>.visible) {
            GenericPanel<MinigamePanel>.Show();
            GenericPanel<InventoryPanel>.Hide();
            // The first start seeds the saved count with 0; later starts resume from the saved
            // value and play the net sound if fish are already in the bag.
            GameState.SetIfNot(GS_FISHES_IN_BAG, 0f);
            m_floatFishesInBag = (float)GameState.Get(GS_FISHES_IN_BAG);
            if (m_floatFishesInBag > 0f) {
                PlaySound(S_NET_WITH_FISH, true);
            }
            
            m_layerTool.Show();
            m_layerWormOnHook.ShowAndFadeIn();
            CheckFishingResult();

            int i = 0;
            // Rod use on one set disables every other set, and the set's OnTryToCatchFish triggers
            // EnableFishing.
            foreach (var fishingElement in m_fishingElements) {
                fishingElement.EnableFishing();

                for (int j = 0; j < m_fishingElements.Length; j++) {
                    if (j != i)
                        fishingElement.OnApplyRod += m_fishingElements[j].DisableFishing;
                        fishingElement.OnTryToCatchFish += m_fishingElements[j].EnableFishing;
                }

                fishingElement.OnLoose += OnLooseHandler;
                fishingElement.OnCatch += OnCatchHandler;
                ++i;
            }
        }
    }

    /// <summary>
    /// Moves the tool layer back from the in-game panel under this scene before the base leave
    /// logic runs.
    /// </summary>
    public override void OnLeave()
    {
        m_layerTool.transform.parent = transform;
        base.OnLeave();
    }

    #endregion
}
