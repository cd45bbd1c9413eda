/*
 * Options dialog that edits audio volumes, fullscreen, widescreen, custom cursor and game mode
 * live, then either saves or rolls the changes back. Start fills the controls from the current
 * profile and snapshots those values into m_optionValues and m_gameType. Only after that does it
 * attach the change handlers, so filling the controls writes nothing back. Each handler pushes its
 * value straight into the profile and into the running audio, window or cursor state. OK saves the
 * profile that is already updated; Cancel or Escape copies the snapshot back and re-applies it,
 * and both end in Close.
 */
using UnityEngine;

public class OptionsScreen : Screen
{
    [SerializeField] ColorPlane m_fade;
    [SerializeField] Button m_buttonOK;
    [SerializeField] Button m_buttonCancel;
    [SerializeField] LinearSlider m_sliderMusicVolume;
    [SerializeField] LinearSlider m_sliderSoundVolume;
    [SerializeField] LinearSlider m_sliderAmbientVolume;
    [SerializeField] LinearSlider m_sliderVoiceVolume;
    [SerializeField] CheckBox m_fullScreenCheckBox;
    [SerializeField] CheckBox m_wideScreenCheckBox;
    [SerializeField] CheckBox m_customCursorCheckBox;

    [SerializeField] CheckBox m_regularModeCheckBox;
    [SerializeField] CheckBox m_expertModeCheckBox;
    [SerializeField] CheckBox m_hardcoreModeCheckBox;

    [SerializeField] Sprite m_redSmok;
    [SerializeField] Sprite m_graySmok;

    /// <summary>
    /// Last fullscreen state seen by DoUpdate, used to notice fullscreen changes that did not come
    /// from the checkbox.
    /// </summary>
    bool m_prevFullscreenState;

    /// <summary>
    /// Values the screen opened with; OnBtnCancel writes them back into the profile.
    /// </summary>
    private OptionValues m_optionValues = new OptionValues();
    /// <summary>
    /// One preview sound shared by all four volume sliders, replayed at the slider's level on every
    /// change.
    /// </summary>
    private AudioItem m_sliderSound;

    /// <summary>
    /// Game type at opening, restored on cancel because the mode checkboxes write the profile as
    /// soon as they are clicked.
    /// </summary>
    ProfileOptions.GameType m_gameType;

    struct OptionValues
    {
        public float music;
        public float sound;
        public float interNoise;
        public float voice;
        public bool fullScreen;
        public bool widescreen;
        public bool customCursor;
    }

    public override void Awake()
    {
        base.Awake();        
    }

    public override void Start()
    {
        base.Start();

        PlayAnimationRandom(m_redSmok);
        PlayAnimationRandom(m_graySmok);

        m_gameType = (ProfileOptions.GameType)Profiles.current.options.gameType;

        // The profile flag is overwritten with the real window state first, so the checkbox and
        // the cancel snapshot match what is on screen rather than what was last saved.
        Profiles.current.options.fullScreen = UnityEngine.Screen.fullScreen;
        m_prevFullscreenState = UnityEngine.Screen.fullScreen;

        // The controls are filled before any onChange handler is attached below, so these
        // assignments leave the profile, audio and window untouched.
        m_sliderMusicVolume.Value = Profiles.current.options.musicVolume;
        m_sliderSoundVolume.Value = Profiles.current.options.soundVolume;
        m_sliderAmbientVolume.Value = Profiles.current.options.interNoiseVolume;
        m_sliderVoiceVolume.Value = Profiles.current.options.voiceVolume;

        m_fullScreenCheckBox.Value = Profiles.current.options.fullScreen;
        m_wideScreenCheckBox.Value = AppState.widescreen;
        m_customCursorCheckBox.Value = Profiles.current.options.customCursor;

        m_buttonOK.onMouseClick  += OnBtnOk;
        m_buttonCancel.onMouseClick += OnBtnCancel;

        // The snapshot is read back from the controls after they are set, so it holds the slider
        // values after LinearSlider has clamped them to 0..1.
        m_optionValues.music = m_sliderMusicVolume.Value;
        m_optionValues.sound = m_sliderSoundVolume.Value;
        m_optionValues.interNoise = m_sliderAmbientVolume.Value;
        m_optionValues.voice = m_sliderVoiceVolume.Value;

        m_optionValues.fullScreen = m_fullScreenCheckBox.Value;
        m_optionValues.widescreen = m_wideScreenCheckBox.Value;
        m_optionValues.customCursor = m_customCursorCheckBox.Value;

        m_sliderSound = AudioItem.Create("sounds/common/options_slider", gameObject, () => { return 1f; });

        // Each volume handler writes the profile and the live audio channel, then replays the
        // preview at the new level so the change can be heard; dragging music to 0.3, for example,
        // plays the preview at volume 0.3.
        m_sliderMusicVolume.onChange += (sender) =>
        {
            Profiles.current.options.musicVolume = sender.Value;
            AudioSystem.MusicVolume = sender.Value;

            m_sliderSound.volume = sender.Value;
            m_sliderSound.Continue();
        };

        m_sliderSoundVolume.onChange += (sender) =>{
            Profiles.current.options.soundVolume = sender.Value;
            AudioSystem.SoundVolume = sender.Value;

            m_sliderSound.volume = sender.Value;
            m_sliderSound.Continue();
        };

        m_sliderAmbientVolume.onChange += (sender) =>{
            Profiles.current.options.interNoiseVolume = sender.Value;
            AudioSystem.InternoiseVolume = sender.Value;

            m_sliderSound.volume = sender.Value;
            m_sliderSound.Continue();
        };

        m_sliderVoiceVolume.onChange += (sender) =>{
            Profiles.current.options.voiceVolume = sender.Value;
            AudioSystem.VoiceVolume = sender.Value;

            m_sliderSound.volume = sender.Value;
            m_sliderSound.Continue();
        };

        // Fullscreen is applied to the window at once; DoUpdate then sees the new state and keeps
        // the profile and checkbox in step.
        m_fullScreenCheckBox.onChange += (sender) =>{
            Profiles.current.options.fullScreen = sender.Value;
            UnityEngine.Screen.fullScreen = sender.Value;
        };

        // Widescreen is kept only in AppState and is not applied here; OnBtnOk compares it with
        // the snapshot to decide whether a restart is needed.
        m_wideScreenCheckBox.onChange += (sender) =>{
            AppState.widescreen = sender.Value;
        };

        // The checkbox stands for the custom cursor, so the system cursor flag is set to its
        // inverse.
        m_customCursorCheckBox.onChange += (sender) =>{
            Profiles.current.options.customCursor = sender.Value;
            App.useSystemCursor = !sender.Value;
        };

        // One mode box is ticked from the stored game type: Wings is shown as the expert box, and
        // any unknown value falls back to regular.
        if (Profiles.current.options.gameType == (int)ProfileOptions.GameType.Normal)
        {
            m_regularModeCheckBox.Value = true;
        }
        else if (Profiles.current.options.gameType == (int)ProfileOptions.GameType.Wings)
        {
            m_expertModeCheckBox.Value = true;
        }
        else if (Profiles.current.options.gameType == (int)ProfileOptions.GameType.Hardcore)
        {
            m_hardcoreModeCheckBox.Value = true;
        }
        else
        {
            m_regularModeCheckBox.Value = true;
        }

        // The mode boxes act as radio buttons. The clicked box is forced back on, so clicking a
        // ticked box cannot clear it; the other two are cleared and the profile game type is set
        // at once.
        m_regularModeCheckBox.onChange += (a) => 
        {
            m_regularModeCheckBox.Value = true;
            m_hardcoreModeCheckBox.Value = !m_regularModeCheckBox.Value;
            m_expertModeCheckBox.Value = !m_regularModeCheckBox.Value;
            Profiles.current.options.gameType = (int)ProfileOptions.GameType.Normal;
        };

        m_hardcoreModeCheckBox.onChange += (a) => 
        {
            m_hardcoreModeCheckBox.Value = true;
            m_regularModeCheckBox.Value = !m_hardcoreModeCheckBox.Value;
            m_expertModeCheckBox.Value = !m_hardcoreModeCheckBox.Value;
            Profiles.current.options.gameType = (int)ProfileOptions.GameType.Hardcore;
        };

        m_expertModeCheckBox.onChange += (a) => 
        {
            m_expertModeCheckBox.Value = true;
            m_regularModeCheckBox.Value = !m_expertModeCheckBox.Value;
            m_hardcoreModeCheckBox.Value = !m_expertModeCheckBox.Value;
            Profiles.current.options.gameType = (int)ProfileOptions.GameType.Wings;
        };
    }

    /// <summary>
    /// Plays the sprite's animation once after a random delay of 2 to 4 seconds, hides the sprite,
    /// then schedules itself again, so each smoke sprite keeps looping with random gaps.
    /// </summary>
    private void PlayAnimationRandom(Sprite sprite)
    {
        float time = Randomizer.Float(2, 4);
        AddTimer(time, (callback) =>
        {
            sprite.Show();
            sprite.PlayAnimation(ChangeType.StartToEnd).onFinish = () =>
            {
                sprite.Hide();
                PlayAnimationRandom(sprite);
            };
        });
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        // Escape behaves like Cancel; Close ignores the call if the screen is already closing.
        if (Input.GetKeyUp(KeyCode.Escape))
            OnBtnCancel(null);

        // Catches fullscreen changes that did not come from the checkbox and mirrors them into the
        // profile and the checkbox.
        bool screenState = UnityEngine.Screen.fullScreen;
        if (m_prevFullscreenState != screenState)
        {
            Profiles.current.options.fullScreen = screenState;
            m_fullScreenCheckBox.Value = screenState;
        }

        m_prevFullscreenState = screenState;
    }

    private void PLaySliderSound(ref float p)
    {
    }

    private void CreateText(string idText, float x, float y)
    {
        TextMesh lable = TextMeshExtensions.CreateTextMesh(Localization.GetString(idText), "himalaya", 10, false, 0, string.Empty);
        lable.name = "Text_" + idText;
        lable.transform.parent = transform;
        lable.transform.localPosition = new Vector3(x, y, -200f);
        lable.renderer.sharedMaterial.color = new Color(0.5f, 0.76f, 0.67f, 1);
    }

    private void Close(MouseResponder close)
    {
        // m_fade.ignoreMouse doubles as the closing flag. The first call sets it, so a later OK,
        // Cancel or Escape returns here without popping the screen a second time.
        if (m_fade.ignoreMouse)
            return;

        // The pop is skipped when the screen was not opened through a screen stack.
        if (m_screenStack != null)
            m_screenStack.Pop(this);

        m_fade.ignoreMouse = true;
        m_buttonOK.Disable();
        m_buttonCancel.Disable();
        m_sliderMusicVolume.Disable();
        m_sliderSoundVolume.Disable();
        m_sliderAmbientVolume.Disable();
        m_sliderVoiceVolume.Disable();
        m_fullScreenCheckBox.Disable();
        m_wideScreenCheckBox.Disable();
        m_customCursorCheckBox.Disable();
        m_regularModeCheckBox.Disable();
        m_expertModeCheckBox.Disable();
    }

    private void OnBtnOk(MouseResponder responder)
    {
        // The handlers have already written every change into the profile, so saving it is all OK
        // needs to do to keep them.
        Profiles.current.Save();
        IngamePanel.Reload();
        Close(null);

        // A changed widescreen value only takes effect after a restart, so a message is shown
        // whose callback quits the application.
        if (AppState.widescreen != m_optionValues.widescreen) {
            MessageDialog.DoShow("message_dialog", Localization.GetString("NEED_RESTART"), (m) => {
                Application.Quit();
            });
        }
    }

    private void OnBtnCancel(MouseResponder responder)
    {
        // Every profile field the handlers touched is rolled back to the snapshot, and widescreen
        // is restored in AppState; Profiles.current.Apply() is then called on the restored
        // profile.
        Profiles.current.options.musicVolume  = m_optionValues.music;
        Profiles.current.options.soundVolume  = m_optionValues.sound;
        Profiles.current.options.interNoiseVolume = m_optionValues.interNoise;
        Profiles.current.options.voiceVolume  = m_optionValues.voice;
        Profiles.current.options.fullScreen   = m_optionValues.fullScreen;
        Profiles.current.options.gameType = (int)m_gameType;
        AppState.widescreen = m_optionValues.widescreen;
        Profiles.current.options.customCursor = m_optionValues.customCursor;

        Profiles.current.Apply();

        Close(null);
    }
}
