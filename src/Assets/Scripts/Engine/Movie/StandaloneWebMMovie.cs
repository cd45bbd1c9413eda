/*
 * Plays a full-screen movie decoded by a WebMPlayer from a .shv file, with a skip button, optional
 * subtitles and optional sync to an audio item. Create(string, float) opens the player, wraps its
 * texture in a screen-sized sprite and attaches the component. Attaching it adds the skip button,
 * whose setup also fixes the subtitle font, size and position, so the three-argument Create loads
 * subtitles only afterwards. Play hides the in-game panel, stops the music, starts the player and
 * arms a timer for the duration. Each frame, DoUpdate advances the player either by the frame
 * delta or by following the audio item's clock. The timer, Stop and the skip button end playback
 * through StopAndHide, and Destroy releases the player.
 */
using System;
using UnityEngine;

public class StandaloneWebMMovie : Movie
{
    /// <summary>
    /// Armed by Play. Stop and Destroy remove it and null it so its callback is not left pending
    /// after playback has ended.
    /// </summary>
    private Timer m_timerFinish;
    private Button m_buttonSkip;      // Кнопка пропуска фильма
    /// <summary>
    /// This sprite shows the player's texture and owns this component, so the skip button and
    /// subtitle objects end up parented under it.
    /// </summary>
    private Sprite m_videoMovie;

    //for subtitles
    private TextMesh m_subtitleTextShadow;
    private TextMesh m_subtitleTextObject;
    protected Font m_subtitleFont;

    private float m_movieDuration;

    /// <summary>
    /// The decoder is started by ShowAndPlay, driven each frame by DoUpdate and released by
    /// Destroy. It is assigned only in the private Create.
    /// </summary>
    private WebMPlayer m_player;

    /// <summary>
    /// Set by SyncWithAudio. While this item is playing, DoUpdate seeks the player to the item's
    /// time instead of stepping by the frame delta.
    /// </summary>
    private AudioItem m_audio_item;

    /// <summary>
    /// These are only defaults. AddSkipButton overwrites the position, font and size before any
    /// subtitle text is created.
    /// </summary>
    protected Vector3 m_subtitleTextPos = new Vector3(512, 25, -5100); // position on screen
    protected Color m_subtitleColor = Color.white;

    private float m_subtitleFontSize = 20;

    public StandaloneWebMMovie()
    {
    }

    /// <summary>
    /// Because this is static, the music name saved by HideGUI is shared by every instance of this
    /// class and kept between movies. ShowGUI replays it whenever it is non-empty.
    /// </summary>
    static string m_currentMusicName = string.Empty;

    static Point m_offset = new Point(70, 60); // отступ для скип-кнопки

    /// <summary>
    /// Добавляет кнопку пропуска фильма
    /// </summary>
    private void AddSkipButton()
    {
        // Add SKIP button
        var button = TextButton.Create("skip_button", Shader.Find("evnodor/Sprites/Normal"), WebPTexturesCache.GetTextureEx("gui/common/button_skip"), new Vector2(208, 52.5f));
        button.transform.parent = m_videoMovie.transform;

        // This offsets the button from the centre toward the top-right corner. With screenSize and
        // viewSize both (1024, 768), it gives (512 + 512 - 70, 384 + 384 - 60) = (954, 708).
        Point skipSize = App.screenSize / 2f + UI.viewSize / 2f - m_offset;  // отступ от краев
        button.transform.localPosition = new Vector3(skipSize.x, skipSize.y, -5100);

        var buttonName = button.GetComponentInChild<TextMesh>("name");

        buttonName.anchor = TextAnchor.LowerRight;
        // The label is anchored at its lower-right corner and placed in world space, 10 units in
        // from the right side and from the top of the screen.
        buttonName.transform.position = new Vector3(UI.rightSide, App.ScreenHeight, buttonName.transform.position.z) + (Vector3)(Vector2.one * -10);
        button.MouseEnterSound = "common/button_enter";
        button.MouseClickSound = "common/button_click";
        button.m_text.font = (Font)Resources.Load("gui/font/mvboli_40");
        button.m_text.renderer.material = button.m_text.font.material;
        button.m_text.text = Localization.GetString("btn_skip");
        button.m_text.characterSize = 11;
        button.m_defaultColor = new Color(0.7490196f, 0.7607843f, 0.6117647f);
        button.m_overColor = new Color(0.8862745f, 0.89411765f, 0.7882353f);
        button.m_pressedColor = new Color(0.4509804f, 0.45882353f, 0.37254903f);
        button.m_disableColor = new Color(0.4509804f, 0.45882353f, 0.37254903f);
        button.m_text.renderer.sharedMaterial.color = button.m_defaultColor;

        // These subtitle settings are a side effect of adding the button, so LoadSubtitles has to
        // run after Create for the subtitle text to use them.
        m_subtitleFont = (Font)Resources.Load("gui/font/mvboli_40");
        m_subtitleFontSize = 9.2f;
        m_subtitleTextPos = new Vector3(960, 40, -3100);

        m_buttonSkip = button;

        //shadow
        GameObject shadow = new GameObject("skipShadow");
        // This builds a black copy of the label, offset 3 right, 3 down and 1 unit further along
        // z. It gets its own material with the GUI text shader, so the button's text material
        // keeps its colours.
        TextMesh shadowText = shadow.AddComponent<TextMesh>();
        shadow.transform.parent = button.transform;
        shadow.transform.position = buttonName.transform.position + new Vector3(3, -3, 1);
        shadowText.text = Localization.GetString("btn_skip");
        shadowText.font = (Font)Resources.Load("gui/font/mvboli_40");
        shadowText.anchor = TextAnchor.LowerRight;
        shadowText.characterSize = 11;
        shadowText.transform.localRotation = Quaternion.identity;
        MeshRenderer shadowRenderer = shadow.AddComponent<MeshRenderer>();
        shadowRenderer.castShadows = false;
        shadowRenderer.receiveShadows = false;
        shadowRenderer.sharedMaterial = new Material(shadowText.font.material);
        shadowRenderer.sharedMaterial.shader = Shader.Find("GUI/Text Shader");
        shadowRenderer.sharedMaterial.color = new Color(0, 0, 0, 1);
    }

    private void HideGUI()
    {
        IngamePanel.HideDynamically();

        IngamePanel.HideTip();

        if (IngamePanel.instance != null)
        {
            IngamePanel.instance.HideHint();
        }

        if (AudioSystem.Instance != null && AudioSystem.Instance.currentMusic != null)
        {
            // The name is saved before StopMusic so that ShowGUI can restart the same track
            // afterwards.
            m_currentMusicName = AudioSystem.Instance.currentMusic.name;
        }

        AudioSystem.StopMusic();
    }

    private void ShowGUI()
    {
        IngamePanel.ShowDynamically();

        if (m_currentMusicName != string.Empty)
        {
            AudioSystem.PlayMusic(m_currentMusicName);
        }
    }

    /// <summary>
    /// Sets whether or not to use the shadow
    /// </summary>
    /// <param name="flag">Flag.</param>
    private void NeededShadow(ref bool flag) { flag = true; }

    public override void Stop()
    {
        m_isPlaying = false;

        if (m_timerFinish != null)
        {
            Destroy(m_timerFinish);
            m_timerFinish = null;
        }

        // StopAndHide still runs on a manual stop, so the GUI and music come back and the finish
        // callback fires.
        StopAndHide();
    }

    private TextMesh CreateSubtitleText(bool isShadow = false)
    {
        // create game object with textmesh
        GameObject text_object = new GameObject();
        text_object.name = isShadow ? "Subtitle shadow" : "Subtitle text";
        var tm = text_object.AddComponent<TextMesh>();
        tm.transform.parent = transform;
        // The shadow copy sits 3 units right, 3 down and 1 unit further along z than the main
        // text.
        tm.transform.localPosition = isShadow ?
            new Vector3(m_subtitleTextPos.x + 3, m_subtitleTextPos.y - 3, m_subtitleTextPos.z + 1) :
            m_subtitleTextPos;
        var renderer = GameObjectExtensions.GetComponent<MeshRenderer>(text_object);

        renderer.castShadows = false;
        renderer.receiveShadows = false;

        // set font
        if (m_subtitleFont != null)
        {
            tm.font = m_subtitleFont;
        }
        // set material
        renderer.material = tm.font.material;
        // set font size
        tm.characterSize = m_subtitleFontSize;
        // set position, it must be in center, bottom
        tm.anchor = TextAnchor.LowerCenter;
        tm.alignment = TextAlignment.Center;
        // Reading renderer.material gives this renderer its own material instance, so the black
        // shadow tint does not affect the main text.
        renderer.material.color = isShadow ? Color.black : m_subtitleColor;
        return tm;
    }

    public override void SetSubtitles(string text)
    {
        if (m_subtitleTextShadow != null)
        {
            m_subtitleTextShadow.renderer.enabled = true;
            m_subtitleTextShadow.text = text;

            // AlignWords receives the view width less 100, for example 924 for a 1024-wide view.
            m_subtitleTextShadow.AlignWords(UI.viewSize.x - 100);
        }

        // The text object exists only when LoadSubtitles successfully loaded a subtitle file.
        m_subtitleTextObject.renderer.enabled = true;
        m_subtitleTextObject.text = text;

        m_subtitleTextObject.AlignWords(UI.viewSize.x - 100);
    }

    public override void ClearSubtitles()
    {
        m_subtitleTextObject.renderer.enabled = false;

        if (m_subtitleTextShadow != null)
        {
            m_subtitleTextShadow.renderer.enabled = false;
        }
    }

    public override bool LoadSubtitles(string fileName)
    {
        // try to load subtitles
        bool ok = false;
        if (m_subtitles == null) m_subtitles = new MovieSubtitles();

        if (Localization.extLocKit != null)
        {
            // With an external localization kit, subtitles come from the XML node
            // Localization/table_<fileName>. Otherwise they come from a TextAsset at
            // <rootDirectory>/<fileName>, and a missing asset leaves ok false.
            ok = m_subtitles.Load(Localization.extLocKit.SelectSingleNode("Localization/table_" + fileName));
        }
        else
        {
            var textsAsset = Resources.Load(Localization.rootDirectory + "/" + fileName) as TextAsset;
            ok = textsAsset != null && m_subtitles.Load(textsAsset.bytes);
        }
        if (ok)
        {
            bool flag = false;
            // NeededShadow always sets the flag, so a successful load creates both the text and
            // its shadow.
            NeededShadow(ref flag);
            m_subtitleTextObject = CreateSubtitleText();
            if (flag) m_subtitleTextShadow = CreateSubtitleText(true);

        }

        // Prepare and the show and hide callbacks are set up whether or not the load succeeded.
        // They drive SetSubtitles and ClearSubtitles from the subtitle timing.
        m_subtitles.Prepare();

        m_subtitles.onSubtitleHide = (sub) =>
        {
            ClearSubtitles();
        };

        m_subtitles.onSubtitleShow = (sub) =>
        {
            SetSubtitles(sub.text);
        };

        return true;
    }

    public override void Destroy()
    {
        base.Destroy();

        // This frees the decoder. The timer and subtitle references below are nulled after being
        // destroyed, so repeated calls skip them.
        m_player.destroy();

        if (m_timerFinish != null)
        {
            Destroy(m_timerFinish);
            m_timerFinish = null;
        }

        if (m_subtitleTextObject != null)
        {
            Destroy(m_subtitleTextObject);
            m_subtitleTextObject = null;
        }

        if (m_subtitleTextShadow != null)
        {
            Destroy(m_subtitleTextShadow);
            m_subtitleTextShadow = null;
        }
    }

    private static StandaloneWebMMovie Create(WebMPlayer video_player, Sprite video, float duration, Action onFinish)
    {
        // The component is added to the video sprite's GameObject, so its transform is the
        // sprite's transform.
        StandaloneWebMMovie movie = video.gameObject.AddComponent<StandaloneWebMMovie>();

        movie.m_videoMovie = video;
        movie.m_player = video_player;

        if (onFinish != null)
        {
            // A null callback leaves any m_onFinish already held unchanged.
            movie.m_onFinish = onFinish;
        }

        movie.AddSkipButton();

        if (movie.m_buttonSkip != null)
        {
            // Assigning with = replaces any click handlers already on the button. The click stops
            // and hides the movie, destroys it, then clears the WebP texture cache before
            // unloading unused assets.
            movie.m_buttonSkip.onMouseClick = (a) =>
            {
                movie.StopAndHide();
                movie.Destroy();

                WebPTexturesCache.CleanupCache();
                Resources.UnloadUnusedAssets();
            };
        }

        movie.m_movieDuration = duration;

        return movie;
    }


    /// <summary>
    /// Creates the specified movie.
    /// </summary>
    /// <returns>The movie.</returns>
    /// <param name="movieName">Movie name.</param>
    /// <param name="duration">Duration.</param>
    public static StandaloneWebMMovie Create(string movieName, float duration)
    {
        WebMPlayer webm_player = new WebMPlayer();

        string full_path = string.Empty;

        // No directory is added, so the player receives only <movieName>.shv.
        full_path += movieName + ".shv";

        webm_player.create(full_path);

        // The sprite displays the player's texture, so the frames the player decodes appear on it.
        var video_sprite = Sprite.Create(movieName, Shader.Find("evnodor/Sprites/Normal"), webm_player.texture, Vector2.zero, new Vector2(App.ScreenWidth, App.ScreenHeight));

        video_sprite.z = -3000;

        return StandaloneWebMMovie.Create(webm_player, video_sprite, duration, null);
    }

    /// <summary>
    /// Creates the specified movie.
    /// </summary>
    /// <returns>The standalone moive.</returns>
    /// <param name="movieName">Movie name.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="subtitles">Subtitles.</param>
    public static StandaloneWebMMovie Create(string movieName, float duration, string subtitles)
    {
        StandaloneWebMMovie movie = Create(movieName, duration);

        movie.LoadSubtitles(subtitles);

        return movie;
    }

    /// <summary>
    /// Play the Standalone movie
    /// </summary>
    public override void Play()
    {
        ShowAndPlay();
        m_isPlaying = true;

        // When the timer fires after m_movieDuration seconds, playback ends as it does on a skip,
        // except that the texture cache is cleared only if a finish callback is set.
        m_timerFinish = this.AddTimer(m_movieDuration, (t) =>
        {
            StopAndHide();
            Destroy();
        });
    }

    /// <summary>
    /// Shows the and play.
    /// </summary>
    private void ShowAndPlay()
    {
        m_videoMovie.Show();
        // Opacity stays at 0 while the GUI is hidden and the player starts, and is then set to 1.
        m_videoMovie.opacity = 0;

        HideGUI();

        m_player.play();

        m_videoMovie.opacity = 1;
    }

    /// <summary>
    /// Stops the and hide.
    /// </summary>
    private void StopAndHide()
    {
        if (m_buttonSkip != null)
            m_buttonSkip.Hide();

        // Here the sprite only fades out. The player itself is released later, in Destroy.
        m_videoMovie.FadeOutAndHide();

        ShowGUI();

        // Cache cleanup and asset unloading run only when a finish callback is set.
        if (m_onFinish != null)
        {
            m_onFinish();

            WebPTexturesCache.CleanupCache();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Syncs the with audio.
    /// </summary>
    /// <param name="audio_item">Audio item.</param>
    public override void SyncWithAudio(AudioItem audio_item)
    {
        // Passing null returns DoUpdate to stepping the player by the frame delta.
        m_audio_item = audio_item;
    }

    /// <summary>
    /// Dos the update.
    /// </summary>
    /// <param name="timeDelta">Time delta.</param>
    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        // Nothing is advanced while the player reports that it is not playing.
        if(m_player.is_playing())
        {
            if (m_audio_item != null && m_audio_item.IsPlaying)
            {
                // The player follows the audio clock. With the audio at 12.5 s, the player is set
                // to 12.5 s, whatever the frame timing.
                m_player.set_time(m_audio_item.CurrentTime);
            }
            else
            {
                // Without a playing audio item, the player advances by the frame delta, for
                // example 0.016 s at 60 frames per second.
                m_player.update(timeDelta);
            }
        }
    }
}
