/*
 * Plays a video sprite with an optional skip button, subtitles and an auto-hiding cursor. Awake
 * arms an optional duration timer, builds the skip button, hides the cursor and starts the video.
 * FinishMovie can be reached from the timer, the skip button or a subclass; it pauses the video
 * and calls m_onFinish only once. Mouse movement shows the cursor and skip button and re-arms a
 * 0.5 s hide timer. LoadSubtitles sets up callbacks that show and hide a TextMesh as DoUpdate
 * advances the subtitles.
 */
using System;


using UnityEngine;
using Object = UnityEngine.Object;

public class MovieScreen : Screen
{
    [SerializeField]
    protected Sprite m_video = null;

    private MovieSubtitles m_subtitles = null;
    private TextMesh m_subtitleTextObject = null;
    protected Font      m_subtitleFont = null;
    private bool        m_finishing = false;
    protected Action    m_onFinish = null;
    private Timer       m_cursorHideTimer = null;

    private void OnAwake()
    {
        m_subtitleFont = (Font)Resources.Load("gui/font/LucidaBrightItalic");

        // Replaces the field's initial size of 20.
        m_subtitleFontSize = 15.2f;

        m_skipButton = Button.Create("button_skip", null, WebPTexturesCache.GetTextureEx("gui/common/button_skip"), new Vector2(74, 52));
        m_skipButton.transform.parent = transform;
        m_skipButton.transform.localPosition = new Vector3(975.0f, 736.0f, -400.0f);
    }

    public override void Awake()
    {
        base.Awake();
        
        // The default is 0, so no timer is armed unless m_duration is positive when Awake runs.
        // The movie then ends through skip or a subclass.
        if (m_duration > 0.0f)
        {
            AddTimer(m_duration, delegate (Timer timer)
            {
                FinishMovie();
            });
        }

        // Must come before the skip button is wired up below, because OnAwake creates it.
        OnAwake();

        if ( m_skipButton != null )
        {
            m_skipButton.onMouseClick += FinishMovie;
            m_skipButton.onMouseEnter += delegate ( MouseResponder a )
            {
                // Hovering the skip button restores the cursor.
                if ( m_autohideCursor ) { App.OverrideCursor(); }
            };
        }
        
        if ( m_autohideCursor )
        {
            App.OverrideCursor( Cursor.Type.None );
        }

        if ( m_video != null )
        {
            m_video.ignoreMouse = true;
            m_video.StopVideo();
            m_video.PlayVideo(false);
        }
        else
        {
            // Without a video sprite only a message is logged, and the screen still works.
            DebugUtils.Log( "MovieScreen::Awake : video sprite not assigned." );
        }
    }

    protected void FinishMovie( MouseResponder trigger = null )
    {
        // m_finishing is never cleared, so the pause and m_onFinish happen once.
        if (m_finishing)
            return;

        if (m_video != null)
            m_video.PauseVideo();


        m_finishing = true;

        if ( m_onFinish != null )
        {
            m_onFinish();
        }
    }

    public override void MouseMoved(Vector2 mp)
    {
        base.MouseMoved(mp);
        AutohideCursor();
    }

    public override void MouseEntered(Vector2 mp)
    {
        base.MouseEntered(mp);
        AutohideCursor();
    }

    private void AutohideCursor()
    {
        if ( m_autohideCursor )
        {
            App.OverrideCursor();

            if ( m_skipButton != null )
            {
                m_skipButton.Show();
            }

            // Unity's object bool test also treats a destroyed timer as missing. If the callback
            // returns early, the field keeps the timer, so later moves reset it instead of adding
            // another.
            if ( !m_cursorHideTimer )
            {
                m_cursorHideTimer = gameObject.AddComponent<Timer>();
                m_cursorHideTimer.Init( 0.5f, delegate ( Timer timer )
                {
                    if ( m_finishing || (m_skipButton != null && m_skipButton.mouseOver ) )
                    {
                        return;
                    }

                    m_cursorHideTimer = null;
                    App.OverrideCursor( Cursor.Type.None );

                }, false );
            }
            else
            {
                // Each mouse move pushes the hide back to 0.5 s from now.
                m_cursorHideTimer.timeToFire = 0.5f;
            }
        }
    }

    protected void LoadSubtitles(string fileName)
    {
        if (m_subtitles == null)
        {
            m_subtitles = new MovieSubtitles();
        }

        // Loads the asset from Resources under Localization.rootDirectory + "/" + fileName.
        TextAsset subtitleAsset = Resources.Load(Localization.rootDirectory + "/" + fileName) as TextAsset;


        if (subtitleAsset != null && m_subtitles.Load(subtitleAsset.bytes))
        {
            // The text object is only created when the asset exists and parses.
            CreateSubtitleTextObject();
        }
        else
        {
            Debug.Log("cannot parse subtitles : " + fileName);
        }

        m_subtitles.Prepare();

        m_subtitles.onSubtitleHide = ( MovieSubtitles.Subtitle sub ) =>
        {
            m_subtitleTextObject.renderer.enabled = false ;
        };

        m_subtitles.onSubtitleShow = ( MovieSubtitles.Subtitle sub ) =>
        {
            m_subtitleTextObject.renderer.enabled = true;
            m_subtitleTextObject.text = sub.text;
            // Wraps the text to the screen width minus 100.
            m_subtitleTextObject.AlignWords( (float) App.ScreenWidth - 100.0f );
        };
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        if (m_subtitles != null)
        {
            // Subtitles advance only through the timeDelta that DoUpdate receives.
            m_subtitles.Update(timeDelta);
        }
    }

    private void CreateSubtitleTextObject()
    {
        if (m_subtitleTextObject == null)
        {
            GameObject go = new GameObject();
            go.name = "Subtitle text";
            m_subtitleTextObject = go.AddComponent<TextMesh>();
            m_subtitleTextObject.transform.parent = transform;
            // m_subtitleTextPos is at screen-centre x, 33 up, z -250.
            m_subtitleTextObject.transform.position = m_subtitleTextPos;

            var renderer = GameObjectExtensions.GetComponent<MeshRenderer>(go);
            renderer.castShadows = false;
            renderer.receiveShadows = false;

            if (m_subtitleFont != null)
            {
                m_subtitleTextObject.font = m_subtitleFont;
            }

            // Uses the material of whichever font the TextMesh ends up with: the loaded one, or
            // the one it already had.
            renderer.material = m_subtitleTextObject.font.material;

            m_subtitleTextObject.characterSize = m_subtitleFontSize;
            // The upper-centre anchor makes the text hang down from its position.
            m_subtitleTextObject.anchor = TextAnchor.UpperCenter;
            m_subtitleTextObject.alignment = TextAlignment.Center;
        }
    }

    public override void FadeOut()
    {
        base.FadeOut();

        if (m_subtitleTextObject != null)
        {
            // The subtitle text fades over 0.25 s along with the screen.
            m_subtitleTextObject.FadeOutOldWay(0.25f);
        }
    }

    /// <summary>
    /// Field initializers run at construction, so this reads App.ScreenWidth then.
    /// </summary>
    protected Vector3   m_subtitleTextPos = new Vector3(App.ScreenWidth / 2, 33.0f, -250.0f);
    private float       m_subtitleFontSize = 20;

    protected bool      m_autohideCursor = true;
    protected Button    m_skipButton = null;
    protected float     m_duration = 0.0f;
}
