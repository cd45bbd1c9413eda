/*
 * Drives a zoomed hive close-up where boards, then nails, then a hammer are applied in a fixed
 * chain, and a lock item is found on its own. Each apply task hides its own zone and reveals the
 * next one. Every task callback has two branches. When the task is not yet complete, it plays
 * sounds and animations behind the input blocker and records a GameState flag. Otherwise it
 * restores the same visuals silently. The hole-closed and lock-picked flags are cross-checked, so
 * DisableAt is called once both steps are done, in whichever order they happen.
 */
using UnityEngine;

public class Scene_17_zoom_hive : ZoomSceneTall {
    /// <summary>
    /// GameState keys. The lock and hole flags are read by other tasks to decide when to call
    /// DisableAt.
    /// </summary>
    const string GS_BOARDS_APPLAYED = "17_boards_applayed";
    const string GS_LOCK_PICKED = "17_lock_picked";
    const string GS_HOLE_CLOSED = "17_zoom_hive_hole_is_closed";
	
	/// <summary>
	/// Tool names passed to the tasks. T_CASTLE is also compared with tool.name in
	/// OnToolFoundFinish.
	/// </summary>
	const string T_PART_OF_BOARD = "14_part_of_board";
    const string T_NAILS = "15_nails";
    const string T_HAMMER = "14_hammer";
	const string T_CASTLE = "17_castle_in_honey";
	
	const string CT_NAME = "17_zoom_hive";
	const string TIP_BOARD = "17_zoom_hive_apply_board";
    const string TIP_NAILS = "17_zoom_hive_apply_nails";

    const string S_BOARD = "17/board"; //вешают доску
	const string S_HUMMER = "17/hummer"; // заколачивают молотком
    const string S_NAILS = "17/nails"; // кидают гвозди на траву

    /// <summary>
    /// Click zones for each step. Awake hides the nails and tool zones, so boards must come first.
    /// </summary>
    [SerializeField]
    ActiveZone m_zoneLock;
    [SerializeField]
    ActiveZone m_zoneApplyBoards;
    [SerializeField]
    ActiveZone m_zoneApplyNails;
    [SerializeField]
    ActiveZone m_zoneApplyTool;

    [SerializeField]
    Sprite m_layerLock;
    [SerializeField]
    CompositionSequence m_animationApplyBoard;
    [SerializeField]
    CompositionSequence m_animationApplyNails;
    /// <summary>
    /// Four hammer strokes played one after another. Their durations add up to the delay given to
    /// DisableAt.
    /// </summary>
    [SerializeField]
    CompositionSequence m_animationApplyTool1;
    [SerializeField]
    CompositionSequence m_animationApplyTool2;
    [SerializeField]
    CompositionSequence m_animationApplyTool3;
    [SerializeField]
    CompositionSequence m_animationApplyTool4;

    public override void Awake()
    {
        base.Awake();
        // All animations start hidden, and each task shows its own when applied or restored.
        m_animationApplyBoard.StopAndHide();
        m_animationApplyNails.StopAndHide();
        m_animationApplyTool1.StopAndHide();
        m_animationApplyTool2.StopAndHide();
        m_animationApplyTool3.StopAndHide();
        m_animationApplyTool4.StopAndHide();

        m_zoneApplyNails.Hide();
        m_zoneApplyTool.Hide();
    }
    public override void Start()
    {
        base.Start();
        AddApplyToolTask(T_PART_OF_BOARD, m_zoneApplyBoards, (task) =>
        {
            m_zoneApplyBoards.Hide();
            if (!task.complete)
            {
                PlaySound(S_BOARD);
                GameState.Set(GS_BOARDS_APPLAYED, true);
                m_animationApplyBoard.ShowAndPlay();
                m_zoneApplyNails.Show();
                // Input stays blocked until the board animation ends, so the nails zone cannot be
                // used mid-animation.
                m_inputBlocker.Show();

                m_animationApplyBoard.onFinish = (finish) => { m_inputBlocker.Hide(); };
            }
            else
            {
                // Restore branch: shows the board animation, rewound, and reopens the nails zone,
                // with no sound and no flag write.
                m_animationApplyBoard.Show();
                m_animationApplyBoard.Rewind(true);
                m_zoneApplyNails.Show();
            }


        }, TIP_BOARD);

        AddApplyToolTask(T_NAILS, m_zoneApplyNails, (task) =>
        {
            m_zoneApplyNails.Hide();
            // The stroke animations are rewound here but stay hidden until the nails animation
            // finishes.
            m_animationApplyTool1.Rewind(false);
            m_animationApplyTool2.Rewind(false);
            m_animationApplyTool3.Rewind(false);
            m_animationApplyTool4.Rewind(false);

            if (!task.complete)
            {
                PlaySound(S_NAILS);
                m_animationApplyNails.ShowAndPlay();
                m_zoneApplyTool.Show();
                m_inputBlocker.Show();
                // When the nails land, the nails animation is swapped for the four stroke
                // animations and input is unblocked.
                m_animationApplyNails.onFinish = (finish) =>
                {
                    m_animationApplyNails.StopAndHide();
                    m_animationApplyTool1.Show();
                    m_animationApplyTool2.Show();
                    m_animationApplyTool3.Show();
                    m_animationApplyTool4.Show();
                    m_inputBlocker.Hide();
                };
            }
            else
            {
                m_animationApplyTool1.Show();
                m_animationApplyTool2.Show();
                m_animationApplyTool3.Show();
                m_animationApplyTool4.Show();
                m_zoneApplyTool.Show();
            }
        }, TIP_NAILS);

        AddApplyToolTask(T_HAMMER, m_zoneApplyTool, (task) =>
        {
            m_zoneApplyTool.Hide();
            if (!task.complete)
            {
                GameState.Set(GS_HOLE_CLOSED, true);
                // If the lock is already picked, this is the last step, so DisableAt waits for all
                // four strokes. For example, strokes of 0.5 seconds each give DisableAt(2).
                if (GameState.Has(GS_LOCK_PICKED))
                {
                    DisableAt(m_animationApplyTool1.duration + m_animationApplyTool2.duration + m_animationApplyTool3.duration + m_animationApplyTool4.duration);
                }
                PlaySound(S_HUMMER);
                m_animationApplyTool1.Play();
                // Each stroke starts from the previous one's onFinish, with one hammer sound per
                // stroke, so the four play strictly in sequence.
                m_animationApplyTool1.onFinish += (anim0) =>
                {
                    PlaySound(S_HUMMER);
                    m_animationApplyTool2.Play();
                    m_animationApplyTool2.onFinish += (anim1) =>
                    {
                        PlaySound(S_HUMMER);
                        m_animationApplyTool3.Play();
                        m_animationApplyTool3.onFinish += (anim2) =>
                        {
                            PlaySound(S_HUMMER);
                            m_animationApplyTool4.Play();
                        };
                    };
                };
            }
            else
            {
                // Restore only rewinds the strokes. Disabling a scene restored in this state is
                // handled by the lock task's restore branch.
                m_animationApplyTool1.Rewind(true);
                m_animationApplyTool2.Rewind(true);
                m_animationApplyTool3.Rewind(true);
                m_animationApplyTool4.Rewind(true);
            }
        });

        // On a fresh find, only GS_LOCK_PICKED is recorded here; the disable check for that case
        // is in OnToolFoundFinish.
        AddFindToolTask(T_CASTLE, m_layerLock.gameObject, m_zoneLock, (task) =>
        {
            if (!task.complete)
            {
                GameState.Set(GS_LOCK_PICKED, true);
            }
            else
            {
                // Restore branch: if the hole was also closed earlier, both steps are done, so
                // DisableAt gets a fixed 1.5 seconds.
                if(GameState.Has(GS_HOLE_CLOSED))
                {
                    DisableAt(1.5f);
                }
            }
        });
    }

    /// <summary>
    /// Runs after a found-tool sequence. If the lock is found after the hole was closed, it is the
    /// final step and DisableAt gets the same 1.5 second delay.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_CASTLE)
        {
            if (GameState.Has(GS_HOLE_CLOSED))
            {
                DisableAt(1.5f);
            }
        }
    }
}
