using System.Collections.Generic;
using UnityEngine;

// "profiles" (the main menu's player button): a button for each player's profile, a click makes it the current one;
// New asks for a name, Delete removes the current profile after a yes/no (with none left a new name must be given), Close goes back.
public class ProfilesScreen : Screen
{
    [SerializeField]
    private Button m_buttonNew = null;
    [SerializeField]
    private Button m_buttonDelete = null;
    [SerializeField]
    private Button m_buttonClose = null;

    private List<TextButton> m_profileButtons = new List<TextButton>();

    public override void Start()
    {
        base.Start();
        m_buttonNew.onMouseClick += (button) => AskName(false);
        m_buttonDelete.onMouseClick += (button) => AskDelete();
        m_buttonClose.onMouseClick += (button) => m_screenStack.Pop(this);
        ShowProfiles();
    }

    // a column of buttons named and captioned after the profiles
    private void ShowProfiles()
    {
        foreach (TextButton button in m_profileButtons)
        {
            button.Destroy();
        }
        m_profileButtons.Clear();
        foreach (Profile profile in Profiles.profiles)
        {
            Profile chosen = profile;
            TextButton button = TextButton.Create(profile.name, null, null, new Vector2(400, 60));
            button.m_text.text = profile.name;
            button.transform.parent = transform;
            button.transform.localPosition = new Vector3(App.ScreenWidth / 2, 800 - 80 * m_profileButtons.Count, -10);
            button.onMouseClick += (b) => Profiles.SetCurrent(chosen);
            m_profileButtons.Add(button);
        }
    }

    private void AskName(bool mustAnswer)
    {
        RequestDialog<string>.DoShow("newProfile", (dialog) => {
            if (dialog.result != string.Empty)
            {
                Profiles.AddProfile(dialog.result, true);
                Profiles.Save();
            }
            ShowProfiles();
        }, null, mustAnswer);
    }

    private void AskDelete()
    {
        Profile profile = Profiles.current;
        if (profile == null)
        {
            return;
        }
        RequestDialog<bool>.DoShow("yesno_dialog", (dialog) => {
            if (dialog.result)
            {
                Profiles.DeleteProfile(profile);
                ShowProfiles();
                if (Profiles.current == null)
                {
                    AskName(true);
                }
            }
        }, "\"" + profile.name + "\" " + Localization.GetString("want_delete_profile"));
    }
}
