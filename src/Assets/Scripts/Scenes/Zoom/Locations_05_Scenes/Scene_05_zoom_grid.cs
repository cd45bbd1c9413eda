/*
 * Runs the vacuum-cleaner close-up as a chain of clicks. Applying the cleaner tool places it,
 * clicking it switches it on, clicking again switches it off, another click opens it, and picking
 * up the plate part inside closes the zoom. Every zone after the first is hidden in Awake and
 * shown only by the previous step's callback, so the steps can only happen in that order. Most
 * callbacks have two branches: a live branch that animates, plays sound and writes GameState, and
 * a completed branch that rebuilds the end look without them.
 */
using System;
using UnityEngine;

//zoom_grid
public class Scene_05_zoom_grid : ZoomSceneWide
{
    const string GS_VAUUM_CLEANER_ON = "05_vacuum_cleaner_on";
    const string GS_VACUUM_CLEANER_PLACED = "05_vacuum_cleaner_placed";
    public const string GS_VACUUM_CLEANER_OPENED = "05_zoom_grid_vacuum_cleaner_opened";
    const string S_IDLE = "05/grid_idle";
    const string S_CLEAMER_WORK = "05/cleaner_work_on_zoom";
    const string S_PICKED_COIN = "05/cleaner_picked_coin";
    const string S_CLEANER_OPEN = "05/cleaner_open";
    const string TIP_TOKEN_1 = "05_zoom_grid_token";
    const string TIP_TOKEN_2 = "05_zoom_grid_token1";
    const string T_VACUUM_CLEANER = "06_vacuum_cleaner";
    const string T_PLATE_PART_1 = "06_plate#1";

    [SerializeField] ActiveZone m_zoneCleanerOff;
    [SerializeField] ActiveZone m_zoneApplyCleaner;
    [SerializeField] ActiveZone m_zoneOnCleaner;
    [SerializeField] ActiveZone m_zonePickedCoin;
    [SerializeField] ActiveZone m_zoneOpenCleaner;

    [SerializeField] Sprite m_layerCoinInCleaner;
    [SerializeField] Sprite m_layerCoin;
    [SerializeField] Sprite m_layerCleanerOpen;
    [SerializeField] Sprite m_layerPaper;

    [SerializeField] CompositionSequence m_animationCleanerActivete;
    [SerializeField] CompositionSequence m_animationCleanerIdle;
    [SerializeField] CompositionSequence m_animationCleanerOff;

    /// <summary>
    /// Hides all three cleaner animations and every later-step zone, so only the apply zone takes
    /// clicks until the cleaner tool is used.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_animationCleanerActivete.StopAndHide();
        m_animationCleanerIdle.StopAndHide();
        m_animationCleanerOff.StopAndHide();

        m_layerCleanerOpen.Hide();
        m_layerPaper.Hide();
        m_zoneOpenCleaner.Hide();
        m_zonePickedCoin.Hide();
        m_zoneOnCleaner.Hide();
        m_zoneCleanerOff.Hide();
    }

    public override void Start()
    {
        base.Start();

        PlayInternoise(S_IDLE);

        // GameState.Get returns an object, cast to bool with false used when the key is absent;
        // the working sound restarts on entry while the on flag is still set.
        if ((bool)GameState.Get(GS_VAUUM_CLEANER_ON, false))
            PlaySound(S_CLEAMER_WORK, false);


        // A click with no tool in hand shows one of two tips, chosen at random.
        m_zoneApplyCleaner.onMouseClick += delegate(MouseResponder responder)
        {
            if (InventoryPanel.instance.activeTool == null)
            {
                ShowTip(Randomizer.Bool() ? TIP_TOKEN_1 : TIP_TOKEN_2);
            }
        };

        // Swaps the apply zone for the switch-on zone and shows the off animation rewound instead
        // of playing it.
        AddApplyToolTask(T_VACUUM_CLEANER, m_zoneApplyCleaner, task =>
        {
            m_zoneApplyCleaner.Hide();
            m_zoneOnCleaner.Show();

            m_animationCleanerOff.Rewind(true);
            m_animationCleanerOff.Show();

            // The placed flag is written only on the not-yet-complete path.
            if (!task.complete)
                GameState.Set(GS_VACUUM_CLEANER_PLACED, true);
        }, false);

        AddTriggerTask(m_zoneOnCleaner, task =>
        {
            m_zoneOnCleaner.Hide();
            m_layerCoin.Hide();

            // Live switch-on: input stays blocked until the activate animation finishes and hands
            // over to the idle animation; the coin sound follows 1.5 s after the working sound
            // starts.
            if (!task.complete)
            {
                PlaySound(S_CLEAMER_WORK, true);
                m_inputBlocker.Show();

                m_zoneCleanerOff.Show();

                AddTimer(1.5f, timer =>
                {
                    PlaySound(S_PICKED_COIN, false);
                });

                GameState.Set(GS_VAUUM_CLEANER_ON, true);

                m_animationCleanerOff.Hide();
                m_animationCleanerActivete.ShowAndPlay();
                // Assigned with =, so it replaces any earlier finish handler; it is the only place
                // that unblocks input on this path.
                m_animationCleanerActivete.onFinish = delegate(CompositionSequence finish)
                {
                    m_animationCleanerActivete.Hide();
                    m_animationCleanerIdle.ShowAndPlay();
                    m_inputBlocker.Hide();
                };
            }
            else
            {
                // Completed path: go straight to idle with the off zone available, skipping
                // activation and the input block.
                m_animationCleanerIdle.ShowAndPlay();
                m_animationCleanerOff.Hide();
                m_zoneCleanerOff.Show();
            }
        }, Cursor.Type.HandAnimated);

        AddTriggerTask(m_zoneCleanerOff, task =>
        {
            m_zoneCleanerOff.Hide();
            m_animationCleanerIdle.StopAndHide();
            // Clearing the on flag stops Start from restarting the working sound; the open zone
            // appears only once the off animation ends.
            if (!task.complete)
            {
                StopSound(S_CLEAMER_WORK);

                GameState.Set(GS_VAUUM_CLEANER_ON, false);

                m_animationCleanerOff.ShowAndPlay();
                m_animationCleanerOff.onFinish = delegate(CompositionSequence finish)
                {
                    m_zoneOpenCleaner.Show();
                };
            }
            else
            {
                // Completed path: the off animation is shown rewound, and the open zone is offered
                // at once.
                m_animationCleanerOff.Rewind(true);
                m_animationCleanerOff.Show();
                m_zoneOpenCleaner.Show();
            }
        }, Cursor.Type.HandAnimated);

        AddTriggerTask(m_zoneOpenCleaner, task =>
        {
            // All three animations are hidden on both branches before the open cleaner, paper and
            // coin zone are shown; only the sound and GS_VACUUM_CLEANER_OPENED depend on the live
            // path.
            m_zoneOpenCleaner.Hide();
            m_animationCleanerActivete.Hide();
            m_animationCleanerIdle.Hide();
            m_animationCleanerOff.Hide();

            m_layerCleanerOpen.Show();
            m_layerPaper.Show();
            m_zonePickedCoin.Show();

            if (!task.complete)
            {
                GameState.Set(GS_VACUUM_CLEANER_OPENED, true);
                PlaySound(S_CLEANER_OPEN, false);
            }
        }, Cursor.Type.HandAnimated);

        // Removes the coin from the open cleaner; here DisableAt runs only on the complete path.
        AddFindToolTask(T_PLATE_PART_1, m_zonePickedCoin, task =>
        {
            m_zonePickedCoin.Hide();
            m_layerCoinInCleaner.Hide();
            
            if (task.complete)
            {
                DisableAt( 1.5f );
            }
        });
    }

    protected override void OnToolFoundFinish( Tool tool )
    {
        base.OnToolFoundFinish( tool );

        // Compares against the literal 06_plate, not T_PLATE_PART_1, and closes the zoom 1.5 s
        // after that tool's found sequence ends.
        if( tool.name == "06_plate" )
        {
            DisableAt( 1.5f );
        }
    }
}
