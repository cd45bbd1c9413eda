/*
 * Builds the player's name in result from the characters typed each frame and mirrors it into the
 * TextMesh. Enter or the OK button closes the dialog with the trimmed name, but only if it is not
 * blank. Cancel empties the result and closes, unless the dialog was shown with cancel disabled;
 * in that case the button is also hidden.
 */
using UnityEngine;

// "newProfile": the player types a name (Backspace deletes, Enter is OK); result is the name, or empty if cancelled.
public class NewProfileDialog : RequestDialog<string>
{
    public const int MAX_NAME_LENGTH = 16;

    [SerializeField]
    private TextMesh m_name = null;
    [SerializeField]
    private Button m_buttonOK = null;
    [SerializeField]
    private Button m_buttonCancel = null;

    public override void Start()
    {
        base.Start();
        result = string.Empty;
        m_name.text = string.Empty;
        m_buttonOK.onMouseClick += (button) => OnOk();
        m_buttonCancel.onMouseClick += (button) => OnCancel();
        if (m_disableCancel)
        {
            m_buttonCancel.Hide();
        }
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        // inputString holds the characters typed since the last frame, in order, so a backspace
        // typed after a letter in the same frame removes that letter.
        foreach (char c in UnityEngine.Input.inputString)
        {
            if (c == '\b')
            {
                if (result.Length > 0)
                {
                    result = result.Substring(0, result.Length - 1);
                }
            }
            else if (c == '\n' || c == '\r')
            {
                OnOk();
                // Returning skips the rest of this frame's characters and the text update, even
                // when OnOk turned down a blank name.
                return;
            }
            else if (!char.IsControl(c) && result.Length < MAX_NAME_LENGTH)
            {
                result += c;
            }
        }
        m_name.text = result;
    }

    private void OnOk()
    {
        // A name of only spaces leaves the dialog open and the result unchanged.
        if (result.Trim().Length == 0)
        {
            return;
        }
        result = result.Trim();
        Close();
    }

    private void OnCancel()
    {
        if (m_disableCancel)
        {
            return;
        }
        result = string.Empty;
        Close();
    }
}
