/*
 * Runs the water pipe close-up: applying the straw frees a beetle, applying the pin opens a chute
 * that shows a horn, and the close-up closes once the beetle is held and the horn is found. Each
 * task callback has two branches. With task.complete false it plays animations and sounds and sets
 * game-state flags. Otherwise it puts the zones and layers straight into their finished look. The
 * two apply zones hide and show each other, and m_inputBlocker covers the screen while an
 * animation chain runs. CheckComplete holds the exit test.
 */
using UnityEngine;

public class Scene_104_zoom_waterpipe : ZoomSceneWide
{
    private const string T_HORN_1 = "104_horn#1";
    private const string T_BEETLE = "104_beetle";
    private const string T_STRAW = "105_straw";
    private const string T_PIN = "105_pin";

    private const string GS_104_ZOOM_WATERPIPE_HORN_FOUND = "104_zoom_waterpipe_horn_found";
    private const string GS_PIN_USED_ON_104_WATERPIPE = "104_zoom_waterpipe_pin_used";
    private const string GS_PIN_USED_ON_106_MECHANISM = "106_zoom_mechanism_pin_used";

    private const string TIP_APPLYING_STRAW = "104_zoom_01_click_on_beatle";
    private const string TIP_APPLYING_PIN = "104_zoom_01_click_on_chute";

    private const string S_WATERPIPE_BEETLE = "104/104_zoom_waterpipe_beetle";
    private const string S_WATERPIPE_CHUTE_OUT = "104/104_zoom_waterpipe_chute_out";
    private const string S_WATERPIPE_IDLE = "104/104_zoom_waterpipe_idle";
    private const string S_WATERPIPE_STRAW = "104/104_zoom_waterpipe_straw";
    private const string S_WATERPIPE_CHUTE_ACTION = "104/104_zoom_waterpipe_chute_action";

    [SerializeField] private ActiveZone m_zoneApplyPin;
    [SerializeField] private ActiveZone m_zoneApplyStraw;
    [SerializeField] private ActiveZone m_zoneFindHorn;

    [SerializeField] private Sprite m_layerHorn;

    [SerializeField] private CompositionSequence m_animApplyStraw;
    [SerializeField] private CompositionSequence m_animChuteAction;
    [SerializeField] private CompositionSequence m_animBeetleIdle;
    [SerializeField] private CompositionSequence m_animChuteOut;
    [SerializeField] private CompositionSequence m_animDrops;
    [SerializeField] private CompositionSequence m_animFindBeetle;

    public override void Awake()
    {
        base.Awake();
        m_animApplyStraw.Stop();
        m_animChuteOut.Stop();
        m_animDrops.Play();

        m_animFindBeetle.Play();
        m_animFindBeetle.StopAndHide();

        m_zoneFindHorn.Hide();
    }

    public override void Start()
    {
        base.Start();

        PlaySound(S_WATERPIPE_IDLE, true);
        // Registers m_animFindBeetle with the hint system under the "104_beerle_ready_to_hint"
        // flag, which the straw callback sets to true while the beetle is out and back to false
        // once it is taken.
        GlobalHint.RegisterMiniQuestInfo(name, m_animFindBeetle.name, "104_beerle_ready_to_hint", true);

        AddApplyToolTask(T_STRAW, m_zoneApplyStraw, delegate(Task task)
        {
            m_zoneApplyStraw.Hide();
			
            if (task.complete == false)
            {
                m_zoneApplyPin.Hide();
                // The pin zone comes back only if the pin has not been used yet, so applying the
                // straw first leaves the chute step open.
                if (!Tools.AlreadyBeenUsed(T_PIN))
                {
                    m_zoneApplyPin.Show();
                }
			
                GameState.Set("104_beerle_ready_to_hint", true);

                // Input stays blocked through the three-stage chain below and is released only in
                // the innermost handler.
                m_inputBlocker.Show();
                m_animApplyStraw.onFinish += delegate(CompositionSequence anim)
                {
                    // Turning off cyclic lets the looping beetle idle reach an end so its onFinish
                    // can fire and start the find-beetle animation.
                    m_animBeetleIdle.cyclic = false;
                    m_animBeetleIdle.onFinish += delegate(CompositionSequence bettlaAnim)
                    {
                        m_animBeetleIdle.Hide();

                        m_animFindBeetle.onFinish += delegate(CompositionSequence findBettleAnim)
                        {
                            m_animFindBeetle.Hide();
                            m_animApplyStraw.Hide();
                            // CheckComplete runs when the found screen finishes, so the close-up
                            // can close here if the horn was already found.
                            ToolFoundScreen.Show(Tools.Add(T_BEETLE), CheckComplete);
                            m_inputBlocker.Hide();
                            StopSound(S_WATERPIPE_IDLE);
                            GameState.Set("104_beerle_ready_to_hint", false);
                        };

                        PlaySound(S_WATERPIPE_BEETLE);
                        m_animFindBeetle.ShowAndPlay();
                    };
                };
				
                PlaySound(S_WATERPIPE_STRAW);
                m_animApplyStraw.Play();
            }
            else
            {
                StopSound(S_WATERPIPE_IDLE);
                // The beetle is added only if it is not already held, so this path never adds it
                // twice.
                if (!Tools.Have(T_BEETLE))
                {
                    ToolFoundScreen.Show(Tools.Add(T_BEETLE), CheckComplete);
                    GameState.Set("104_beerle_ready_to_hint", false);
                }
                m_animApplyStraw.Hide();
                m_animBeetleIdle.Hide();
            }
        }, TIP_APPLYING_STRAW);

        AddApplyToolTask(T_PIN, m_zoneApplyPin, delegate (Task task)
        {
            m_animChuteAction.Hide();
            m_zoneApplyPin.Hide();
            // The held pin is dropped from the cursor unless the 106 mechanism flag is set; the
            // same flag also sets the last argument of this task.
            if (!GameState.Has(GS_PIN_USED_ON_106_MECHANISM))
            {
                InventoryPanel.instance.DropActiveTool(true, true);
            }
			
            if (task.complete == false)
            {
                if (!Tools.Have(T_BEETLE))
                {
                    m_zoneApplyStraw.Show();
                }
			
                m_inputBlocker.Show();
                m_zoneFindHorn.Show();
                GameState.Set(GS_PIN_USED_ON_104_WATERPIPE, true);
                m_animChuteOut.onFinish += delegate(CompositionSequence anim)
                {
                    m_inputBlocker.Hide();
                    if (!Tools.Have(T_BEETLE))
                    {
                        m_zoneApplyStraw.Show();
                    }
                };
				
                PlaySound(S_WATERPIPE_CHUTE_OUT);
                // Hiding the straw zone after the possible Show above keeps it out of reach during
                // the chute animation; the onFinish handler shows it again if the beetle is still
                // missing.
                m_zoneApplyStraw.Hide();
                m_animChuteOut.Play();
            }
            else
            {
                m_zoneFindHorn.Show();
                m_animChuteOut.Hide();
            }
        }, TIP_APPLYING_PIN, !GameState.Has(GS_PIN_USED_ON_106_MECHANISM));
        // With no tool in hand, a click on the pin zone plays the chute animation as feedback, and
        // the zone stays hidden until it finishes so the click cannot restart it.
        m_zoneApplyPin.onMouseClick += delegate(MouseResponder a)
        {
            if (InventoryPanel.instance.activeTool == null)
            {
                m_zoneApplyPin.Hide();
                m_animChuteAction.onFinish += delegate(CompositionSequence anim)
                {
                    StopSound(S_WATERPIPE_CHUTE_ACTION);
                    m_zoneApplyPin.Show();
                };
                m_animChuteAction.Play();
				
                PlaySound(S_WATERPIPE_CHUTE_ACTION);
            }
        };

        AddFindToolTask(T_HORN_1, m_layerHorn.gameObject, m_zoneFindHorn, delegate(Task task)
        {
            if (task.complete == false)
            {
                GameState.Set(GS_104_ZOOM_WATERPIPE_HORN_FOUND, true);
            }
        });
    }

    /// <summary>
    /// Schedules the close-up to close at 1.5 once the beetle is held and the horn flag is set; the
    /// screen argument is not read, so OnToolFoundFinish passes null.
    /// </summary>
    private void CheckComplete(ToolFoundScreen tfs)
    {
        if (Tools.Have(T_BEETLE) && GameState.Has(GS_104_ZOOM_WATERPIPE_HORN_FOUND))
        {
            DisableAt(1.5f);
        }
    }
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        CheckComplete(null);
    }
}
