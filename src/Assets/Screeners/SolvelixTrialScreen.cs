/*
 * Trial gate screen that shows how many of the 60 trial minutes remain, lets the player buy or
 * keep playing, and meters play time afterwards. While it is up it forces windowed mode and the
 * system cursor, and Destroy puts the profile settings back. Play starts a 60-second timer on
 * App.instance that adds 60 seconds to the stored trial time on each tick and reloads this screen
 * once 3600 is reached. Start destroys any such timer still running when the screen opens again.
 */
using UnityEngine;

public class SolvelixTrialScreen : Screen
{
    /// <summary>
    /// Total trial allowance in seconds, compared with the trial time stored in AppState.
    /// </summary>
    private const float TRIAL_TIME = 3600; // seconds
    private const string SOLVELIX_INI_FILE_NAME = "mpx.ini";

    [SerializeField] TextButton m_buttonBuy;
    [SerializeField] TextButton m_buttonPlay;

    [SerializeField] Sprite m_progressFill;
    [SerializeField] TextMesh m_progressText;

    /// <summary>
    /// Fullscreen setting saved before this screen forces windowed mode; it stays null when no
    /// profile was loaded.
    /// </summary>
    private bool? m_fullScreen = null;
    private string m_link = string.Empty;

    /// <summary>
    /// Static so the play-time timer outlives this screen; CheckTrialTimeFinished creates it on
    /// App.instance.
    /// </summary>
    private static Timer s_trialTimer = null;

    public override void Awake()
	{
		base.Awake();

        // Hides the in-game panels so the trial screen is shown on its own; the movie fade is used
        // only when HideDynamically returns false.
        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<MinigamePanel>.Hide();

        if (!IngamePanel.HideDynamically())
        {
            IngamePanel.MovieFadeOut();
        }

        GetLink();

        m_buttonBuy.onMouseClick = OnBuyClick;
        m_buttonPlay.onMouseClick = OnPlayClick;
	}

    public override void Start()
    {
        base.Start();

        // Reaching this screen stops any running play-time timer, including the one that loaded it
        // when time ran out.
        if (s_trialTimer != null)
        {
            Destroy(s_trialTimer);
            s_trialTimer = null;
        }

        SaveOptions();
        ResetOptions();

        // Stored seconds are shown as whole minutes left. For example, 1500 stored gives 25 used,
        // 60 - 25 = 35 left, a fill bar at 35/60 of its width and the text "35 … 60 …". Values
        // past 60 clamp the remainder to 0.
        float trialMinutes = (float)AppState.Get("solvelix_trial_time", 0f) / 60;
        float totalMinutes = TRIAL_TIME / 60;
        Vector3 fillScale = m_progressFill.transform.localScale;
        float diff = totalMinutes - trialMinutes;
        diff = diff < 0? 0 : diff;
        fillScale.x = diff / totalMinutes * fillScale.x;
        m_progressFill.transform.localScale = fillScale;
        m_progressText.text = string.Empty + (int)diff + " " + Localization.GetString("time_of", "mpx") + " " + totalMinutes + " " + Localization.GetString("time_minutes", "mpx");

        // With no time left, Play is disabled.
        if (trialMinutes >= totalMinutes)
        {
            m_buttonPlay.Disable();
        }
    }
    
    public override void Destroy()
    {
        RestoreOptions();

        base.Destroy();
    }

    private void SaveOptions()
    {
        if (Profiles.current != null)
            m_fullScreen = Profiles.current.options.fullScreen;
    }

    private void ResetOptions()
    {
        // The camera aspect is recomputed around the switch to windowed mode: from the real screen
        // size in widescreen mode, otherwise from the UI view size. The system cursor is then
        // forced on for this screen.
        App.instance.camera.aspect = App.widescreen ? (float)App.ScreenWidth / (float)App.ScreenHeight : (float)UI.viewSize.x / (float)UI.viewSize.y;
        UnityEngine.Screen.fullScreen = false;
        App.instance.camera.aspect = App.widescreen ? (float)App.ScreenWidth / (float)App.ScreenHeight : (float)UI.viewSize.x / (float)UI.viewSize.y;
        App.useSystemCursor = true;
    }

    private void RestoreOptions()
    {
        // With a profile, the saved fullscreen value is put back and the whole profile is
        // re-applied; without one, fullscreen and the custom cursor are simply forced on.
        if (Profiles.current != null)
        {
            if (m_fullScreen.HasValue) Profiles.current.options.fullScreen = m_fullScreen.Value;
            Profiles.current.Apply();
        }
        else
        {
            UnityEngine.Screen.fullScreen = true;
            App.useSystemCursor = false;
        }
    }

    private void GetLink()
    {
        try
        {
            // Built games look in the folder above the data folder. In the editor a build folder
            // under the working directory is used instead, with a _CE suffix when the collector's
            // edition flag is set.
            string solvelixINIFile = !Application.isEditor
              ? Application.dataPath + "/../"
              : System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "build" + (App.COLLECTORS_EDITION ? "_CE" : string.Empty));
            solvelixINIFile = System.IO.Path.Combine(solvelixINIFile, SOLVELIX_INI_FILE_NAME);

            // A missing file or any read error leaves m_link empty, so Buy then only quits.
            if (System.IO.File.Exists(solvelixINIFile))
            {
                StringTable st = new StringTable();
                st.Load(solvelixINIFile);
                m_link = st.GetString("CEPurchaseLink");
            }
        }
        catch (System.Exception e)
        {
            LOG.Log(e.ToString());
        }
    }

    private void OnBuyClick(MouseResponder m)
    {
        if (!string.IsNullOrEmpty(m_link))
        {
            Application.OpenURL(m_link);
        }
        // The game quits whether or not a link was opened.
        Application.Quit();
    }

    private void OnPlayClick(MouseResponder m)
    {
        // Play-time metering starts before the first level loads.
        CheckTrialTimeFinished();
        App.LoadLevelWithoutAnim("publisher_logo");
    }

    private void CheckTrialTimeFinished()
    {
        // Each tick adds 60 seconds to the stored time and re-arms itself until 3600 is reached.
        // Starting from 3480, one tick stores 3540 and re-arms, and the next stores 3600 and
        // returns to this screen. Only whole-minute ticks are stored, so a partial minute before
        // quitting is lost.
        s_trialTimer = App.instance.AddTimer(60, t =>
        {
            float trialTime = (float)AppState.Get("solvelix_trial_time", 0f);
            trialTime += 60;
            AppState.Set("solvelix_trial_time", trialTime);

            if (trialTime >= TRIAL_TIME)
            {
                App.LoadLevelWithoutAnim("solvelix_trial_screen");
            }
            else
            {
                CheckTrialTimeFinished();
            }
        });
    }
}
