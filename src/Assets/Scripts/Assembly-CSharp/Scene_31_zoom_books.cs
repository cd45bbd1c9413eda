/*
 * Runs the books close-up. Applying the press opens the book, reveals the eye and the face tip,
 * and sets GS_BOOK_OPEN; taking the pupil sets GS_EYE_PICKED. The lord's chambers scene reads both
 * flags to show the open book and to hide the eye once it has been taken.
 */
using UnityEngine;

public class Scene_31_zoom_books : ZoomSceneWide
{
    const string GS_BOOK_OPEN                   = "31_book_open";
    const string GS_EYE_PICKED                  = "31_eye_picked";

    const string T_PRESS                        = "33_press_from_the_book";
    const string T_PUPIL                        = "31_pupil";

    const string TIP_CLOSED_BOOK                = "31_zoom_books_click_on_closed_book";
    const string TIP_PAGE_WITH_HACE             = "31_zoom_books_click_on_page_with_face";

    // Sounds

    const string S_APPLY_PRESS                  = "31/apply_key_from_book";

    [SerializeField]
    ActiveZone m_zoneApplySignet;

    [SerializeField]
    ActiveZone m_zoneTakeEye;

    [SerializeField]
    ActiveZone m_zoneTipFace;

    [SerializeField]
    GameContainer m_layerEye;

    [SerializeField]
    Sprite m_layerOpenBook;

    [SerializeField]
    CompositionSequence m_animationApplyToken;

    public override void Awake()
    {
        base.Awake();

        // Everything behind the closed book starts hidden; the apply task reveals it.
        m_zoneTakeEye.Hide();
        m_animationApplyToken.Stop();

        m_layerEye.Hide();
        m_layerOpenBook.Hide();
        
        m_zoneTipFace.Hide();
    }

    public override void Start()
    {
        base.Start();

        ShowTipOnClick(m_zoneTipFace, TIP_PAGE_WITH_HACE);

        // A second click handler on the tip zone adds the journal page alongside the tip.
        m_zoneTipFace.onMouseClick += responder =>
        {
            Profiles.current.journal.AddPage("Chapter_04/Story_04_11");
        };

        AddApplyToolTask(T_PRESS, m_zoneApplySignet, task =>
        {
            m_zoneApplySignet.Hide();

            if (!task.complete)
            {                
                PlaySound(S_APPLY_PRESS, false);

                GameState.Set(GS_BOOK_OPEN, true);
                m_animationApplyToken.Play();
                // The take zone is shown at once, while m_inputBlocker stays shown until the
                // animation finishes.
                m_zoneTakeEye.Show();
                m_inputBlocker.Show();
                
                m_animationApplyToken.onFinish += sequence =>
                {
                    m_animationApplyToken.StopAndHide();
                    m_inputBlocker.Hide();

                    m_layerEye.Show();
                    m_layerOpenBook.Show();

                    m_zoneTipFace.Show();
                };
            }
            else
            {
                // For a task that is already complete, the animation is skipped and the open-book
                // state is shown directly.
                m_animationApplyToken.StopAndHide();
                m_zoneTakeEye.Show();

                m_layerEye.Show();
                m_layerOpenBook.Show();
                    
                m_zoneTipFace.Show();
            }
        }, TIP_CLOSED_BOOK);

        AddFindToolTask(T_PUPIL, m_layerEye.gameObject, m_zoneTakeEye,task =>
        {   
            // The take zone is hidden in both branches; only a first-time pickup records the flag.
            m_zoneTakeEye.Hide();

            if (!task.complete)
            {
                GameState.Set(GS_EYE_PICKED, true);
            }
        });
    }
}
