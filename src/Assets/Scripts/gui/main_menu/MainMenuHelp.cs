/*
 * Shows paged help text, where each page is a localized string numbered from 1. The left and right
 * buttons move a zero-based page index and are enabled or disabled at the ends. Each page flip
 * fades the text out, swaps it after a timer and fades it back in. OK or Escape closes the screen
 * only once.
 */
using UnityEngine;
public class MainMenuHelp : Screen {
    [SerializeField]
    private ColorPlane m_fade;
    [SerializeField]
    private Button m_btnOk;
    [SerializeField]
    private TextMesh m_textMesh;
    [SerializeField]
    private Button m_btnLeft;
    [SerializeField]
    private Button m_btnRight;
    /// <summary>
    /// Zero-based, so page n shows key HELP_TEXT_(n+1). Index 0 shows HELP_TEXT_1, the text Start
    /// loads.
    /// </summary>
    private int m_pageIndex;

    [SerializeField]
    private int m_pageCount = 1;

    public MainMenuHelp() {
    }

    public override void Start() {
        base.Start();
        m_textMesh.text = GetText("HELP_TEXT_1");
        m_textMesh.AlignWords(560f);
        m_btnLeft.onMouseClick += delegate(MouseResponder responder)
        {
            ScrollLeft();
        };
        m_btnRight.onMouseClick += delegate(MouseResponder responder)
        {
            ScrollRight();
        };
        m_btnOk.onMouseClick += Close;
        // Start shows the first page, so at index 0 the left button begins disabled.
        if (m_pageIndex == 0) {
            m_btnLeft.Disable();
        } else if (m_pageIndex == (m_pageCount - 1)) {
            m_btnRight.Disable();
        }
    }

    public override void DoUpdate(float timeDelta) {
        base.DoUpdate(timeDelta);
        if (Input.GetKeyUp(KeyCode.Escape)) {
            Close(null);
        }
    }

    private void ScrollLeft() {
        if (m_pageIndex > 0) {
            m_btnRight.Enable();
            m_pageIndex--;
            FlipText("HELP_TEXT_" + (m_pageIndex + 1));
            if (m_pageIndex == 0) {
                m_btnLeft.Disable();
            }
        }
    }

    private void ScrollRight() {
        if (m_pageIndex < (m_pageCount - 1)) {
            m_btnLeft.Enable();
            m_pageIndex++;
            FlipText("HELP_TEXT_" + (m_pageIndex + 1));
            if (m_pageIndex == (m_pageCount - 1)) {
                m_btnRight.Disable();
            }
        }
    }

    private void FlipText(string newTextID) {
        // The new string is looked up at once but applied only when the 0.25 s timer fires, after
        // the fade-out. It is then wrapped to width 560 again and faded in.
        newTextID = GetText(newTextID);
        m_textMesh.FadeOutOldWay(0.25f);
        AddTimer(0.25f, delegate(Timer a) {
            m_textMesh.text = newTextID;
            m_textMesh.AlignWords(560f);
            m_textMesh.FadeInOldWay(1f, 0.25f);
        });
    }

    private string GetText(string text) {
        return Localization.GetString(text, "main_help");
    }

    private void Close(MouseResponder responder) {
        // m_fade.ignoreMouse works as a closed flag. The first call pops the screen and sets it,
        // so later clicks or Escape presses do nothing.
        if (!m_fade.ignoreMouse) {
            if (m_screenStack != null) {
                m_screenStack.Pop(this);
            }
            m_fade.ignoreMouse = true;
            m_btnOk.Disable();
            m_btnLeft.Disable();
            m_btnRight.Disable();
        }
    }

    public override void FadeOut() {
        base.FadeOut();
        m_textMesh.FadeOutOldWay(0.25f);
    }

    public override void FadeIn(float to) {
        base.FadeIn(to);
        m_textMesh.FadeInOldWay(1f, 0.25f);
    }
}
