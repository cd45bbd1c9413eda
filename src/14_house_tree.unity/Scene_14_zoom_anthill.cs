/*
 * Runs the anthill zoom. Applying the castle-in-honey tool sets the lock-placed state, plays the
 * ant and castle animations with input blocked until the castle one ends, and reveals the lock
 * zone. Two find tasks then give the board piece and the castle. Taking the castle clears the
 * lock-placed state, and taking the board sets the boards-found state that the house-tree scene
 * checks. The zoom closes 1.5 seconds after both tools are held.
 */
using UnityEngine;

public class Scene_14_zoom_anthill : ZoomSceneWide
{
    // GameStates
    private const string GS_LOCK_PLACED = "14_lock_placed";
    private const string GS_BOARDS_FOUND = "14_board_found";

    // Tools
    private const string T_PART_OF_BOARD = "14_part_of_board";
    private const string T_CASTLE_IN_HONEY = "17_castle_in_honey";
    private const string T_CASTLE = "14_castle";

    // Tooltips
    private const string TIP_ANTHILL = "14_zoom_anthill";

    [SerializeField]
    ActiveZone m_zoneApplyLock, m_zoneLock, m_zonePartOfBoard;

    [SerializeField]
    Sprite m_layerPartOfBoard;

    [SerializeField]
    CompositionSequence m_animationAntEat, m_animationCastle;

    public override void Awake()
    {
        base.Awake();

        m_animationAntEat.Hide();
        m_animationCastle.Hide();
        m_zoneLock.Hide();
    }

    public override void Start()
    {
        base.Start();

        AddApplyToolTask(T_CASTLE_IN_HONEY, m_zoneApplyLock, (Task task) =>
        {
            m_zoneApplyLock.Hide();

            if (!task.complete)
            {
                // Input stays blocked until the castle animation ends, when the after-ants tip is
                // shown; the ant animation hides itself on its own finish.
                m_inputBlocker.Show();
                m_zoneLock.Show();
                GameState.Set(GS_LOCK_PLACED, true);
                m_animationCastle.ShowAndPlay();
                
                m_animationAntEat.ShowAndPlay();
                m_animationAntEat.onFinish = (sequence) =>
                {
                    m_animationAntEat.Hide();
                };

                m_animationCastle.onFinish = (sequence) =>
                {
                    m_inputBlocker.Hide();
                    ShowTip("14_after_ant_complete");
                };
            }
            else
            {
                // For an already placed lock, the castle is shown rewound and its zone made
                // findable with no animation.
                m_animationCastle.Show();
                m_animationCastle.Rewind();
                m_zoneLock.Show();
            }
        }, TIP_ANTHILL);

        AddFindToolTask(T_PART_OF_BOARD, m_layerPartOfBoard.gameObject, m_zonePartOfBoard, (Task task) =>
        {
            if (!task.complete)
            {
                GameState.Set(GS_BOARDS_FOUND, true);
            }
            else
            {
                // Closing waits for both tools, so holding only the board piece leaves the zoom
                // open while the castle remains.
                if (Tools.Have(T_CASTLE))
                    DisableAt(1.5f);
            }
        });

        AddFindToolTask(T_CASTLE, m_zoneLock, (Task task) =>
        {
            m_zoneLock.Hide();
            m_animationCastle.Hide();

            if (!task.complete)
            {
                GameState.Remove(GS_LOCK_PLACED);
            }
            else
            {
                if (Tools.Have(T_PART_OF_BOARD))
                    DisableAt(1.5f);
            }
        });
    }

    /// <summary>
    /// After any found tool, closes the zoom 1.5 seconds later once castle and board piece are both
    /// held, whichever came last.
    /// </summary>
    public override void OnToolFound(Task task)
    {
        base.OnToolFound(task);
        if (Tools.Have(T_CASTLE) && Tools.Have(T_PART_OF_BOARD))
            DisableAt(1.5f);
    }
}
