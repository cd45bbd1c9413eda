using UnityEngine;

// "yesno_dialog": a question (the text given to DoShow) answered by Yes (result true) or No (false).
public class YesNoDialog : RequestDialog<bool>
{
    [SerializeField]
    private Button m_buttonYes = null;
    [SerializeField]
    private Button m_buttonNo = null;

    public override void Start()
    {
        base.Start();
        m_buttonYes.onMouseClick += (button) => Answer(true);
        m_buttonNo.onMouseClick += (button) => Answer(false);
    }

    private void Answer(bool yes)
    {
        result = yes;
        Close();
    }
}
