/*
 * Runs a zoom with a looping idle pigeon and a straw that can be picked up at any time. Applying
 * the bug for the first time sets a global flag, swaps the idle animation for the feeding one, and
 * closes the zoom when feeding ends. On a later visit, with the bug task complete, the pigeon is
 * gone and the horn pickup zone is shown. The zoom is disabled only after the horn is found while
 * the straw is already held.
 */
using UnityEngine;

public class Scene_105_zoom_pigeon : ZoomSceneWide
{
    /// <summary>
    /// Set to true when the bug is applied for the first time.
    /// </summary>
    public const string GS_PIGEON_GO_AWAY = "105_pigeon_go_away";
    private const string T_STRAW = "105_straw";
    private const string T_HORN = "104_horn";
    private const string T_BUG = "104_beetle";
    private const string TIP_BUG = "105_zoom_03_click_on_bird";
    private const string S_PIGEON_FEED_BUG = "105/105_zoom_pigeon_feed_bug";
    private const string S_PIGEON_IDLE = "105/105_zoom_pigeon_idle";

    [SerializeField]
    private ActiveZone m_zoneApplyBug;
    [SerializeField]
    private ActiveZone m_zoneTakeHorn;
    [SerializeField]
    private ActiveZone m_zoneTakeStraw;
    [SerializeField]
    private Sprite m_layerHorn;
    [SerializeField]
    private Sprite m_layerStraw;
    [SerializeField]
    private CompositionSequence m_animationFeedBug;
    [SerializeField]
    private CompositionSequence m_animationPigeon;

    //---------------------------------------------------
    // Methods
    //---------------------------------------------------

    public override void Awake()
    {
        base.Awake();
        m_zoneTakeHorn.Hide();
        m_animationFeedBug.StopAndHide();
    }

    public override void Start()
    {
        base.Start();
        // Started on every Start. Only the already-complete branch of the bug task stops it.
        PlaySound(S_PIGEON_IDLE, true);
        AddFindToolTask(T_STRAW, m_layerStraw.gameObject, m_zoneTakeStraw);

        AddApplyToolTask(T_BUG, m_zoneApplyBug, delegate(Task task)
        {
            m_zoneApplyBug.Hide();
            // First application: records the flag, plays the feeding animation and its sound, and
            // closes the zoom when the animation finishes.
            if (!task.complete)
            {
                GameState.Set(GS_PIGEON_GO_AWAY, true);
                m_animationPigeon.StopAndHide();
                m_animationFeedBug.ShowAndPlay();
                PlaySound(S_PIGEON_FEED_BUG); 
                // Subscribed after ShowAndPlay, so the close depends on onFinish firing after this
                // line runs.
                m_animationFeedBug.onFinish += delegate(CompositionSequence sequence)
                {
                    CloseAt(0);
                };
            }
            else
            {
                // Restore path: stops the idle sound, hides both pigeon animations and makes the
                // horn zone clickable.
                StopSound(S_PIGEON_IDLE);
                m_animationFeedBug.StopAndHide();
                m_zoneTakeHorn.Show();
                m_animationPigeon.StopAndHide();
            }
            
        }, TIP_BUG);

        AddFindToolTask("104_horn#2", m_layerHorn.gameObject, m_zoneTakeHorn);
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        // Finding the horn without the straw leaves the zoom open. Once both are held, it is
        // disabled after 1.5 seconds.
        if (tool.name == T_HORN && Tools.Have(T_STRAW))
            DisableAt(1.5f);
    }
}
