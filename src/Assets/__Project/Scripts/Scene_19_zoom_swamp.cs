/*
 * Runs a zoomed swamp scene in which the player triggers a first action, finds a flower tool and
 * then clicks 23 fluzzie zones. Each zone click lowers an on-screen counter and plays an inflate
 * animation. On its first inflation the fluzzie then flies to an inventory slot. Inflation per
 * fluzzie is saved in GameState under a numbered key, so a reloaded scene can tell collected ones
 * apart. The fields m_intCurrentElement, m_currentInFly and m_goToLevelAfterAnimFinish tie the
 * per-fluzzie tasks together. When all 23 are counted and no flights remain, CheckPussiesComplete
 * grants the fuzzies tool and loads the tree-roots level after a delay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Scene_19_zoom_swamp : QuestScene
{
    private const string T_FLOWER = "19_flower";
    private const string T_FUZZIES = "19_fuzzies";
    private const string LVL_19_TREE_ROOTS = "19_tree_roots";
    private const string GS_19_ZOOM_SWAMP_DISABLED = "19_zoom_swamp_disabled";
    private const string GS_GET_FLUZZIE_PREFIX = "19_zoom_swamp_fluzzie_complete_";
    private const float TIME_TO_LEAVE_ZOOM = 1.5f;
    private const float TIME_TO_FLY = 1.5f;
    private const string TIP_SWAMP = "19_zoom_swamp";

    private const string CT_FLUZZIES = "19_zoom_swamp_fluzzies";
    [SerializeField] private ActiveZone m_portalBack;
    [SerializeField] private ActiveZone m_zoneFirstAction;
    [SerializeField] private ActiveZone m_zoneFindFuzzies;
    [SerializeField] private ActiveZone m_zoneFindFlower;
    [SerializeField] private ActiveZone m_zoneGetFluzzie01;
    [SerializeField] private ActiveZone m_zoneGetFluzzie02;
    [SerializeField] private ActiveZone m_zoneGetFluzzie03;
    [SerializeField] private ActiveZone m_zoneGetFluzzie04;
    [SerializeField] private ActiveZone m_zoneGetFluzzie05;
    [SerializeField] private ActiveZone m_zoneGetFluzzie06;
    [SerializeField] private ActiveZone m_zoneGetFluzzie07;
    [SerializeField] private ActiveZone m_zoneGetFluzzie08;
    [SerializeField] private ActiveZone m_zoneGetFluzzie09;
    [SerializeField] private ActiveZone m_zoneGetFluzzie10;
    [SerializeField] private ActiveZone m_zoneGetFluzzie11;
    [SerializeField] private ActiveZone m_zoneGetFluzzie12;
    [SerializeField] private ActiveZone m_zoneGetFluzzie13;
    [SerializeField] private ActiveZone m_zoneGetFluzzie14;
    [SerializeField] private ActiveZone m_zoneGetFluzzie15;
    [SerializeField] private ActiveZone m_zoneGetFluzzie16;
    [SerializeField] private ActiveZone m_zoneGetFluzzie17;
    [SerializeField] private ActiveZone m_zoneGetFluzzie18;
    [SerializeField] private ActiveZone m_zoneGetFluzzie19;
    [SerializeField] private ActiveZone m_zoneGetFluzzie20;
    [SerializeField] private ActiveZone m_zoneGetFluzzie21;
    [SerializeField] private ActiveZone m_zoneGetFluzzie22;
    [SerializeField] private ActiveZone m_zoneGetFluzzie23;
    [SerializeField] private GameContainer m_containerFluzziesZones;
    
    [SerializeField] private Sprite m_layerInventorySlot;
    [SerializeField] private Sprite m_layerPussyIcon;

    [SerializeField] private CompositionSequence m_animFluzzie01Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie01Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie02Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie02Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie03Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie03Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie04Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie04Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie05Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie05Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie06Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie06Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie07Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie07Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie08Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie08Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie09Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie09Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie10Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie10Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie11Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie11Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie12Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie12Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie13Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie13Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie14Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie14Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie15Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie15Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie16Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie16Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie17Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie17Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie18Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie18Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie19Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie19Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie20Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie20Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie21Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie21Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie22Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie22Inflating;
    [SerializeField] private CompositionSequence m_animFluzzie23Inflated;
    [SerializeField] private CompositionSequence m_animFluzzie23Inflating;
    [SerializeField] private CompositionSequence m_animFlowerFlex;
    [SerializeField] private CompositionSequence m_animFlowerIdle;
    [SerializeField] private CompositionSequence m_animPussyIdle;
    [SerializeField] private CompositionSequence m_animPussyInflated;
    [SerializeField] private CompositionSequence m_animGoForward;
    [SerializeField] private CompositionSequence m_animBacks;
    [SerializeField] private CompositionSequence m_animIdleFog;
    [SerializeField] private CompositionSequence m_animMainIdle;

    /// <summary>
    /// Remaining fluzzies shown in m_textQuantity; each trigger task, live or restored, subtracts
    /// one, so after three clicks the text reads 20.
    /// </summary>
    private int m_intCounterValue = 23;
    [SerializeField] private TextMesh m_textQuantity;

    /// <summary>
    /// Per fluzzie task flag that keeps its idle sound loop going. It is set true when the task is
    /// created still incomplete, and false once the zone is clicked, which ends the loop at its
    /// next tick.
    /// </summary>
    private Dictionary<Task, bool> m_soundsCycle = new Dictionary<Task, bool>();

    private const string S_INTERNOISE = "19/back_idle";
    private const string S_IDLE = "19/back_fuzzies_idle";
    private const string S_INFLATE = "19/back_fuzzies_inflate";
    private const string S_INFLATE_IDLE = "19/back_fuzzies_inflated_idle";

    private const int ELEMENTS_QUANTITY = 23;
    /// <summary>
    /// Z depth given to the fly-to-panel target, so the flying fluzzie is at this depth when it
    /// reaches the inventory slot.
    /// </summary>
    private const float DEPTH_OF_FLY_END = -5000.0f;
    /// <summary>
    /// Count of fluzzies handled so far. CheckPussiesComplete compares it with ELEMENTS_QUANTITY,
    /// so both the live and restored branches must increment it exactly once per fluzzie.
    /// </summary>
    int m_intCurrentElement = 0;
    /// <summary>
    /// Number of fluzzies currently flying to the panel. Level loading and the completion check
    /// wait until it drops back to zero.
    /// </summary>
    int m_currentInFly = 0;
    /// <summary>
    /// Set when the return button is clicked during a flight, so the last landing flight loads the
    /// tree-roots level instead of the click.
    /// </summary>
    bool m_goToLevelAfterAnimFinish = false;

    public override void Awake()
    {
        base.Awake();

        // The flower search zone and the fluzzie zones stay hidden until the earlier steps in
        // Start reveal them.
        m_zoneFindFuzzies.Hide();
        m_zoneFindFlower.Hide();
        m_containerFluzziesZones.Hide();

        // Inflating animations are stopped but left visible, so each shows its resting frame until
        // its zone is clicked.
        m_animFluzzie01Inflating.Stop();
        m_animFluzzie02Inflating.Stop();
        m_animFluzzie03Inflating.Stop();
        m_animFluzzie04Inflating.Stop();
        m_animFluzzie05Inflating.Stop();
        m_animFluzzie06Inflating.Stop();
        m_animFluzzie07Inflating.Stop();
        m_animFluzzie08Inflating.Stop();
        m_animFluzzie09Inflating.Stop();
        m_animFluzzie10Inflating.Stop();
        m_animFluzzie11Inflating.Stop();
        m_animFluzzie12Inflating.Stop();
        m_animFluzzie13Inflating.Stop();
        m_animFluzzie14Inflating.Stop();
        m_animFluzzie15Inflating.Stop();
        m_animFluzzie16Inflating.Stop();
        m_animFluzzie17Inflating.Stop();
        m_animFluzzie18Inflating.Stop();
        m_animFluzzie19Inflating.Stop();
        m_animFluzzie20Inflating.Stop();
        m_animFluzzie21Inflating.Stop();
        m_animFluzzie22Inflating.Stop();
        m_animFluzzie23Inflating.Stop();

        // Inflated animations stay hidden until AnimateFluzzie swaps them in.
        m_animFluzzie01Inflated.StopAndHide();
        m_animFluzzie02Inflated.StopAndHide();
        m_animFluzzie03Inflated.StopAndHide();
        m_animFluzzie04Inflated.StopAndHide();
        m_animFluzzie05Inflated.StopAndHide();
        m_animFluzzie06Inflated.StopAndHide();
        m_animFluzzie07Inflated.StopAndHide();
        m_animFluzzie08Inflated.StopAndHide();
        m_animFluzzie09Inflated.StopAndHide();
        m_animFluzzie10Inflated.StopAndHide();
        m_animFluzzie11Inflated.StopAndHide();
        m_animFluzzie12Inflated.StopAndHide();
        m_animFluzzie13Inflated.StopAndHide();
        m_animFluzzie14Inflated.StopAndHide();
        m_animFluzzie15Inflated.StopAndHide();
        m_animFluzzie16Inflated.StopAndHide();
        m_animFluzzie17Inflated.StopAndHide();
        m_animFluzzie18Inflated.StopAndHide();
        m_animFluzzie19Inflated.StopAndHide();
        m_animFluzzie20Inflated.StopAndHide();
        m_animFluzzie21Inflated.StopAndHide();
        m_animFluzzie22Inflated.StopAndHide();
        m_animFluzzie23Inflated.StopAndHide();


        m_animFlowerFlex.StopAndHide();
        m_animPussyInflated.StopAndHide();
        m_animGoForward.StopAndHide();

        // The back portal leads to the tree-roots level with a move-down cursor; fluzzie flights
        // hide it temporarily.
        CreateLevelLink(m_portalBack, LVL_19_TREE_ROOTS, Cursor.Type.MoveDown, true);
    }

    public override void Start()
    {
        base.Start();

        // On non-widescreen displays the slot is shifted by half the gap between screen width and
        // view width and moved under the in-game panel. For example, 1366 − 1024 gives a shift of
        // 171. OnLeave moves it back under this scene before leaving.
        if (!App.widescreen && m_layerInventorySlot != null && IngamePanel.instance != null)
        {
            m_layerInventorySlot.x += (App.ScreenWidth / 2 - UI.viewSize.x / 2);
            m_layerInventorySlot.transform.parent = IngamePanel.instance.transform;
        }
        PlayInternoise(S_INTERNOISE);
        // First interaction: on a live click the flower flexes back to idle and the inflated
        // animation plays. When that animation finishes, the flower search zone appears. A
        // completed task on reload jumps straight to that end state.
        AddTriggerTask(m_zoneFirstAction, (task) =>
        {
            m_zoneFirstAction.Hide();
            if(!task.complete)
            {
                m_animFlowerIdle.Hide();
                m_animFlowerFlex.onFinish += (CompositionSequence flex) => 
                    {
                        m_animFlowerFlex.Hide();
                        m_animFlowerIdle.ShowAndPlay();
                    };
                m_animFlowerFlex.ShowAndPlay();
                
                m_animPussyInflated.onFinish += (CompositionSequence animPussy) =>
                {
                    m_animPussyInflated.Hide();
                    m_zoneFindFlower.Show();
                };
                // The idle sprite is hidden 0.3 s after the inflated animation starts, so the two
                // overlap briefly instead of leaving a blank frame.
                AddTimer(0.3f, (t) =>
                {
                    m_animPussyIdle.Hide();
                });
                m_animPussyInflated.ShowAndPlay();
                PlaySound("19/fuzzies", false);
            }
            else
            {
                m_animFlowerIdle.ShowAndPlay();
                m_animPussyIdle.Hide();
                m_animPussyInflated.Hide();
                m_zoneFindFlower.Show();
            }
        }, Cursor.Type.HandAnimated);
        // Finding the flower adds a journal page. If the task was already complete on load, the
        // background animations are removed and the fluzzie zones are shown at once. On a live
        // find, OnToolFoundFinish plays the go-forward animation first.
        AddFindToolTask(T_FLOWER, m_animFlowerFlex.gameObject, m_zoneFindFlower, (task) => 
        {
            m_animFlowerIdle.Hide();
            Profiles.current.journal.AddPage("Chapter_03/Story_03_28");
            if (task.complete)
            {
                m_animBacks.Destroy();
                m_animMainIdle.Destroy();
                m_animIdleFog.Destroy();
                ShowTip(TIP_SWAMP);
                m_containerFluzziesZones.Show();
                m_animGoForward.Destroy();
            }
        });
        // The ++i arguments are evaluated left to right, so zone 01 gets number 1 and zone 23 gets
        // number 23. Each number forms the fluzzie's GameState key, for example the prefix
        // followed by "7".
        int i = 0;
        MakeCompositeTask(CT_FLUZZIES,
            AddFluzzieTriggerTask(m_zoneGetFluzzie01, m_animFluzzie01Inflating, m_animFluzzie01Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie02, m_animFluzzie02Inflating, m_animFluzzie02Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie03, m_animFluzzie03Inflating, m_animFluzzie03Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie04, m_animFluzzie04Inflating, m_animFluzzie04Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie05, m_animFluzzie05Inflating, m_animFluzzie05Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie06, m_animFluzzie06Inflating, m_animFluzzie06Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie07, m_animFluzzie07Inflating, m_animFluzzie07Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie08, m_animFluzzie08Inflating, m_animFluzzie08Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie09, m_animFluzzie09Inflating, m_animFluzzie09Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie10, m_animFluzzie10Inflating, m_animFluzzie10Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie11, m_animFluzzie11Inflating, m_animFluzzie11Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie12, m_animFluzzie12Inflating, m_animFluzzie12Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie13, m_animFluzzie13Inflating, m_animFluzzie13Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie14, m_animFluzzie14Inflating, m_animFluzzie14Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie15, m_animFluzzie15Inflating, m_animFluzzie15Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie16, m_animFluzzie16Inflating, m_animFluzzie16Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie17, m_animFluzzie17Inflating, m_animFluzzie17Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie18, m_animFluzzie18Inflating, m_animFluzzie18Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie19, m_animFluzzie19Inflating, m_animFluzzie19Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie20, m_animFluzzie20Inflating, m_animFluzzie20Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie21, m_animFluzzie21Inflating, m_animFluzzie21Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie22, m_animFluzzie22Inflating, m_animFluzzie22Inflated, ++i),
            AddFluzzieTriggerTask(m_zoneGetFluzzie23, m_animFluzzie23Inflating, m_animFluzzie23Inflated, ++i));
    }

    /// <summary>
    /// Plays a fluzzie's inflation. GameState.SetIfNot is used here as true the first time this
    /// fluzzie's key is set. On that first time, the inflating animation plays with its sound, and
    /// on finish it runs onFinish before swapping to the inflated animation. When the key is
    /// already set, the inflated animation plays directly and onFinish is never called.
    /// </summary>
    private void AnimateFluzzie(CompositionSequence animInflating, CompositionSequence animInflated, int number, Action onFinish)
    {
        if (GameState.SetIfNot(GS_GET_FLUZZIE_PREFIX + number.ToString(), true))
        {
            animInflating.onFinish += (CompositionSequence a) =>
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                animInflating.Hide();
                animInflated.ShowAndPlay();
            };
            PlaySoundMultiShot(S_INFLATE);
            animInflating.Play();
        }
        else
        {
            animInflated.Play();
            animInflating.Hide();
        }
    }

    /// <summary>
    /// Builds one fluzzie trigger task and returns it for the composite task. A live click stops
    /// the fluzzie's idle sound loop, lowers the counter and inflates the fluzzie. It then detaches
    /// the inflated animation onto a new "flyer" object and sends it to the inventory slot. A task
    /// already complete on load only counts the fluzzie, removes its visuals and rechecks
    /// completion.
    /// </summary>
    private Task AddFluzzieTriggerTask(ActiveZone zone, CompositionSequence animInflating, CompositionSequence animInflated, int number)
    {
        animInflating.gameObject.AddComponent<Reactivator>();
        zone.cursor = Cursor.Type.HandAnimated;
        var result = AddTriggerTask(zone, (task) =>
        {
            zone.Hide();
            if (!task.complete)
            {
                // Flags this task so its idle sound loop stops at its next tick.
                m_soundsCycle[task] = false;
                // The flight target is computed now from the slot's current position, including
                // any widescreen shift applied in Start.
                Vector3 flyEndPosition = new Vector3(m_layerInventorySlot.pos.x, m_layerInventorySlot.pos.y, DEPTH_OF_FLY_END);
                m_textQuantity.text = (--m_intCounterValue).ToString();
                AnimateFluzzie(animInflating, animInflated, number, () =>
                {
                    // Counted only after inflation finishes. A flight is now pending, so the
                    // completion check waits for the landing timer.
                    m_currentInFly++;
                    m_intCurrentElement++;

                    // A fresh parent holds the inflated animation at its current world position,
                    // so FlyToPanel moves the flyer and carries the animation with it.
                    GameObject flyer = new GameObject("flyer");
                    animInflated.Detach();
                    flyer.transform.position = new Vector3(animInflated.transform.position.x, animInflated.transform.position.y, animInflated.transform.position.z);
                    animInflated.AttachTo(flyer);
                    // The back portal is hidden and the return button rebound while flights are
                    // pending. A click then only sets the flag, and the level loads immediately
                    // only if nothing is flying.
                    m_portalBack.Hide();
                    IngamePanel.instance.returnButton.onMouseClick = (MouseResponder a) =>
                    {
                        m_goToLevelAfterAnimFinish = true;
                        IngamePanel.instance.returnButton.Disable();
                        if (m_currentInFly == 0)
                        {
                            App.LoadLevel(LVL_19_TREE_ROOTS);
                        }
                    };
                    // This timer uses the same TIME_TO_FLY as the flight, so it fires as the
                    // fluzzie lands. It adds a shine effect to the icon and decreases the
                    // in-flight count. When the last flight lands, it checks completion and
                    // honours a deferred return click.
                    AddTimer(TIME_TO_FLY, (timer) =>
                        {
                            if (m_layerPussyIcon)
                            {
                                m_layerPussyIcon.gameObject.AddComponent<ShininessChanger>().Change(0f, 0.35f, 0f, 0.5f, ChangeType.PingPong);
                            }
                            m_currentInFly--;
                            if (m_currentInFly == 0)
                            {
                                CheckPussiesComplete();
                            }
                            if (m_currentInFly == 0 && m_goToLevelAfterAnimFinish)
                            {
                                App.LoadLevel(LVL_19_TREE_ROOTS);
                            }
                            m_portalBack.Show();
                        });
                    ToolFoundScreen.FlyToPanel(flyer.AddComponent<GameElement>(), TIME_TO_FLY, flyEndPosition);
                });
            }
            else
            {
                // Restored path: the fluzzie was collected before, so it is counted and its
                // visuals removed without animation or flight.
                m_intCurrentElement++;
                m_textQuantity.text = (--m_intCounterValue).ToString();
                animInflating.Hide();
                animInflated.Destroy();
                CheckPussiesComplete();
            }
        });
        // Only unclicked fluzzies get an idle sound loop. Its first play waits a random 0–5 s, so
        // the 23 loops do not start together.
        if (!result.complete)
        {
            m_soundsCycle.Add(result, true);
            AddTimer(Randomizer.Float(0f, 5f), (t) =>
            {
                PlaySoundMultiShot(S_IDLE, result);
            });
        }
        return result;
    }
    
    /// <summary>
    /// Acts only when all 23 fluzzies are counted. The first time, it grants the fuzzies tool,
    /// shows a tip and, after the tool screen closes, sets the disabled flag before leaving the
    /// zoom. If the tool is already owned, it just leaves after TIME_TO_LEAVE_ZOOM.
    /// </summary>
    private void CheckPussiesComplete()
    {
        if (m_intCurrentElement == ELEMENTS_QUANTITY)
        {       
            if(!Tools.Have(T_FUZZIES))
            {
                // The idle loop sound is stopped before the tool screen so it does not play over
                // it.
                StopSound(S_IDLE);
                ShowTip("19_fuzzies_complete");
                ToolFoundScreen.Show(Tools.Add(T_FUZZIES), (a) => 
                    {
                        GameState.Set(GS_19_ZOOM_SWAMP_DISABLED, true);
                        AddTimer(TIME_TO_LEAVE_ZOOM, (t) =>
                            {
                                App.LoadLevel(LVL_19_TREE_ROOTS);
                            });
                    });
            }
            else
            {
                AddTimer(TIME_TO_LEAVE_ZOOM, (t) =>
                {
                    App.LoadLevel(LVL_19_TREE_ROOTS);
                });
            }
        }
    }

    /// <summary>
    /// After the flower's tool screen, the background animations are removed and the go-forward
    /// animation plays. Only when it finishes are the tip and fluzzie zones shown, so fluzzies
    /// cannot be clicked mid-transition.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (tool.name == T_FLOWER)
        {
            m_animBacks.Destroy();
            m_animMainIdle.Destroy();
            m_animIdleFog.Destroy();
            m_animGoForward.onFinish += (anim) =>
            {
                ShowTip(TIP_SWAMP);
                m_containerFluzziesZones.Show();
            };
            m_animGoForward.ShowAndPlay();
        }
    }

    /// <summary>
    /// Idle sound loop for one task: while its m_soundsCycle flag is true, it plays the sound and
    /// schedules itself again in 10–12 s. Clearing the flag ends the chain at the next tick. The
    /// key must already be in m_soundsCycle, which AddFluzzieTriggerTask ensures before the first
    /// call.
    /// </summary>
    private void PlaySoundMultiShot(string sound, Task cyclic)
    {
        if(m_soundsCycle[cyclic])
        {
            PlaySoundMultiShot(sound);
            AddTimer(Randomizer.Float(10f,12f), (t) =>
            {
                PlaySoundMultiShot(sound, cyclic);
            });
        }
    }

    public override void OnLeave()
    {
        // The inventory slot is returned under this scene before leaving; it was parented to the
        // in-game panel in Start on non-widescreen displays.
        m_layerInventorySlot.transform.parent = transform;
        base.OnLeave();
    }
}
