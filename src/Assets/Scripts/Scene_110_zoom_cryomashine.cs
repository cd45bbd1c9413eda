/*
 * Cryomachine zoom where the player takes splinter #1 and turns the empty 109_balloon into
 * 110_full_balloon. Zone visibility enforces the order: applying the balloon reveals the valve
 * zone, and opening the valve reveals the full-balloon pickup. Before the balloon is fitted, the
 * valve tip zone only plays a handle and smoke animation. The zoom closes 1.5 seconds after both
 * 110_crystal_taked and the full balloon are present, checked from the task callbacks and from
 * OnToolFoundFinish.
 */
using UnityEngine;

public class Scene_110_zoom_cryomashine : ZoomSceneWide
{
    private const string GS_CRYSTAL_TAKED = "110_crystal_taked";

    private const string GS_TRIGGER_VALVE_OPENED = "110_zoom_cryomachine_valve_opened";

    private const string T_CRYSTAL = "110_splinter";

    private const string T_FULL_BALLOON = "110_full_balloon";

    private const string T_BALLOON = "109_balloon";

    private const string TIP_BALLOON = "110_zoom_01_click_on_ballon_place";

    private const string TIP_VALVE = "110_zoom_01_click_on_valve";

    private const string TIP_CRYSTALS_FINISHED = "110_on_crystals_finished";

    private const string S_APPLY_BALLOON = "110/110_zoom_cryomashine_anim_ballon_insert";

    private const string S_WRONG = "110/110_zoom_cryomashine_anim_smoke_wrong";

    private const string S_FILL = "110/110_zoom_cryomashine_anim_ballon_filling";

    [SerializeField]
    private ActiveZone m_zoneApplyBalloon;

    [SerializeField]
    private ActiveZone m_zoneOpenValve;

    [SerializeField]
    private ActiveZone m_zoneTakeCrystal;

    [SerializeField]
    private ActiveZone m_zoneTakeFullBalloon;

    [SerializeField]
    private ActiveZone m_zoneTipValve;

    [SerializeField]
    private Sprite m_layerBalloon;

    [SerializeField]
    private Sprite m_layerCrystal;

    [SerializeField]
    private CompositionSequence m_animBallonFilling;

    [SerializeField]
    private CompositionSequence m_animBallonInsert;

    [SerializeField]
    private CompositionSequence m_animHandleAction;

    [SerializeField]
    private CompositionSequence m_animSmokeWrong;

    public override void Awake()
    {
        base.Awake();
        // The pickup, the balloon sprite and the valve start hidden; only the apply-balloon
        // callback reveals the valve.
        m_zoneTakeFullBalloon.Hide();
        m_layerBalloon.Hide();
        m_zoneOpenValve.Hide();
        m_animBallonFilling.StopAndHide();
        m_animBallonInsert.Stop();
        m_animHandleAction.Stop();
        m_animSmokeWrong.StopAndHide();
    }

    public override void Start()
    {
        base.Start();
        ShowTipOnClick(m_zoneTipValve, "110_zoom_01_click_on_valve");
        m_zoneTipValve.cursor = Cursor.Type.HandAnimated;
        // Clicking the tip zone hides it and turns the handle forward; when the handle ends, it
        // runs backwards with the smoke and the zone is restored.
        m_zoneTipValve.onMouseClick += delegate
        {
            m_zoneTipValve.Hide();
            m_animHandleAction.onFinish += delegate
            {
                // Assigning with = replaces the forward-end handler so the backward run does not
                // restart itself, and the inner handler clears onFinish so later plays, such as
                // the valve trigger, start with no leftover handler.
                m_animHandleAction.onFinish = delegate
                {
                    m_animHandleAction.onFinish = null;
                    m_zoneTipValve.Show();
                };
                m_animHandleAction.PlayBackwards();
                m_animSmokeWrong.ShowAndPlay();
            };
            m_animHandleAction.Play();
            PlaySound("110/110_zoom_cryomashine_anim_smoke_wrong");
        };
        // Crystal #1: in the true branch the zoom closes only if the full balloon is also held. In
        // the false branch it records 110_crystal_taked and checks whether all splinters are
        // ready.
        AddFindToolTask("110_splinter#1", m_layerCrystal.gameObject, m_zoneTakeCrystal, delegate (Task task)
        {
            if (task.complete && Tools.Have("110_full_balloon"))
            {
                DisableAt(1.5f);
            }
            else if (!task.complete)
            {
                GameState.Set("110_crystal_taked", value: true);
                if (Tools.ReadyToUse("110_splinter"))
                {
                    ShowTip("110_on_crystals_finished");
                }
            }
        });
        // Hides the valve tip zone so its smoke click no longer competes with the real valve. The
        // false branch blocks input during the insert animation, then swaps to the filling sprite
        // and balloon layer; the true branch shows that end state directly.
        AddApplyToolTask("109_balloon", m_zoneApplyBalloon, delegate (Task task)
        {
            m_zoneApplyBalloon.Hide();
            m_zoneTipValve.Hide();
            m_zoneOpenValve.Show();
            if (!task.complete)
            {
                m_inputBlocker.Show();
                m_animBallonInsert.onFinish += delegate (CompositionSequence anim)
                {
                    m_inputBlocker.Hide();
                    anim.Hide();
                    m_animBallonFilling.Show();
                    m_layerBalloon.Show();
                };
                m_animBallonInsert.Play();
                PlaySound("110/110_zoom_cryomashine_anim_ballon_insert");
            }
            else
            {
                m_animBallonInsert.Hide();
                m_animBallonFilling.Show();
                m_zoneOpenValve.Show();
                m_layerBalloon.Show();
            }
        }, "110_zoom_01_click_on_ballon_place");
        // The false branch records the valve flag, reveals the full-balloon pickup and keeps input
        // blocked across the handle animation and then the filling animation. The handle's
        // onFinish is assigned with =, so any earlier handler is dropped.
        AddTriggerTask(m_zoneOpenValve, delegate (Task task)
        {
            m_zoneOpenValve.Hide();
            if (!task.complete)
            {
                GameState.Set("110_zoom_cryomachine_valve_opened", value: true);
                m_zoneTakeFullBalloon.Show();
                m_inputBlocker.Show();
                m_animHandleAction.onFinish = delegate
                {
                    m_animBallonFilling.onFinish += delegate
                    {
                        m_inputBlocker.Hide();
                    };
                    m_animBallonFilling.Play();
                };
                m_animHandleAction.Play();
                PlaySound("110/110_zoom_cryomashine_anim_ballon_filling");
            }
            else
            {
                // True branch: the handle and filling animations are rewound instead of played,
                // then the pickup is offered.
                m_animHandleAction.Rewind(instantly: false);
                m_animHandleAction.Rewind();
                m_animBallonFilling.Rewind(instantly: false);
                m_animBallonFilling.Rewind();
                m_zoneTakeFullBalloon.Show();
            }
        }, Cursor.Type.HandAnimated);
        // The full balloon closes the zoom only if the crystal flag is already set;
        // OnToolFoundFinish covers the other order.
        AddFindToolTask("110_full_balloon", m_layerBalloon.gameObject, m_zoneTakeFullBalloon, delegate (Task task)
        {
            if (task.complete && GameState.Has("110_crystal_taked"))
            {
                DisableAt(1.5f);
            }
        });
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (GameState.Has("110_crystal_taked") && Tools.Have("110_full_balloon"))
        {
            DisableAt(1.5f);
        }
    }
}
