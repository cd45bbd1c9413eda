using UnityEngine;

/// <summary>
/// This class muste be configured properly with all image paths and some other parameters.
/// After that it could be easily assigned to the scene's component.
/// Notice that all animation stuff is not muste be done here, because this is just automation of showing and hiding images.
/// If you want to attach some animations to the image's rendering routine, you may override ActivateImage and DeactivateImage methods.
/// </summary>
public class ImageViewer : MonoBehaviourEx
{
    [SerializeField]
    private CompositionSequence m_btnLeftClick;

    [SerializeField]
    private CompositionSequence m_btnRightClick;

    [SerializeField]
    private CompositionSequence m_btnLeftSelect;

    [SerializeField]
    private CompositionSequence m_btnRightSelect;

    /// <summary>
    /// The active zone which will be hidden in case the current image is the first.
    /// </summary>
    [SerializeField]
    private ActiveZone m_zoneLeft;

    /// <summary>
    /// The active zone which will be hidden in case the current image is the last.
    /// </summary>
    [SerializeField]
    private ActiveZone m_zoneRight;

    [SerializeField]
    private string m_resourcesPath = string.Empty;
    [SerializeField]
    private Vector2 m_imageSize = Vector2.zero;

    /// <summary>
    /// The position of each image. Should be the same for all of them.
    /// </summary>
    [SerializeField]
    private Vector3 m_imagePos = Vector3.zero;

    [SerializeField]
    string m_texturesNamePrefix = string.Empty;

    [SerializeField]
    int m_imageCount = 0;

    /// <summary>
    /// A flag which means that the images are created in accordance of the configuring parameters.
    /// </summary>
    bool m_resourcesInitialized = false;

    /// <summary>
    /// One slot per image; only the current image and, until its timer fires, the one just faded
    /// out are loaded. Every other slot stays null.
    /// </summary>
    Sprite[] m_images = null;

    /// <summary>
    /// The index of the current image.
    /// </summary>
    int m_index = 0;

    /// <summary>
    /// Gets the current image. If the array of images is null this property return null too.
    /// </summary>
    /// <value>The current image.</value>
    public Sprite CurrentImage
    {
        get 
        { 
            // Also returns null when the current slot has not been loaded yet.
            return m_images!=null && m_index<m_images.Length ? m_images[m_index]:null; 
        }
    }

    /// <summary>
    /// Start this instance. Attach event handlers and make some other early pre-rendering preparation.
    /// </summary>
    protected virtual void Start()
    {
        m_btnLeftClick.StopAndHide();
        m_btnRightClick.StopAndHide();
        
        m_btnLeftSelect.StopAndHide();
        m_btnRightSelect.StopAndHide();

        // Initialize has to run before CastVisibleCondition. Otherwise m_images is still null and
        // the zones are never re-shown.
        Initialize();

        // Both zones start hidden, and CastVisibleCondition re-shows only those the current index
        // allows.
        m_zoneLeft.Hide();
        m_zoneRight.Hide();

        CastVisibleCondition();

        m_zoneLeft.onMouseEnter += (MouseResponder responder) => 
        {
            m_btnLeftSelect.Play();
        };

        m_zoneRight.onMouseEnter += (MouseResponder responder) => 
        {
            m_btnRightSelect.Play();
        };

        m_zoneLeft.onMouseLeave += (MouseResponder responder) => 
        {
            m_btnLeftSelect.Rewind(false);
        };

        m_zoneRight.onMouseLeave += (MouseResponder responder) => 
        {
            m_btnRightSelect.Rewind(false);
        };

        m_zoneLeft.onMouseClick += (MouseResponder a)=> 
        {
            // The clicked zone stays hidden while the click animation plays and comes back when it
            // finishes.
            m_zoneLeft.Hide();
            m_btnLeftSelect.StopAndHide();
            m_btnLeftClick.ShowAndPlay();

            // When the animation ends the zone returns, unless the viewer now shows the first
            // image.
            m_btnLeftClick.onFinish += (CompositionSequence sequence) =>
            {
                m_btnLeftClick.StopAndHide();

                m_zoneLeft.Show();
                m_btnLeftSelect.Show();

                if (m_index == 0)
                {
                    m_zoneLeft.Hide();

                    m_btnLeftSelect.StopAndHide();
                }
            };

            if (m_index > 0)
            {
                m_zoneRight.Show();
                m_btnRightSelect.Show();

                m_index--;

                // Texture names are 1-based, so slot m_index loads prefix + (m_index + 1). With
                // path "gallery", prefix "img" and m_index 2, this loads "gallery/img3".
                string sprPath = m_resourcesPath + "/" + m_texturesNamePrefix + (m_index+1);

                m_images[m_index] = LoadSprite(sprPath);

                SwitchSprites(m_images[m_index], m_images[m_index+1]);

                // Index and sprite are captured now, so the timer removes the image that faded out
                // even if m_index changes before it fires.
                int hiddenIndex = m_index + 1;
                Sprite hiddenSprite = m_images[hiddenIndex];
                // Destruction is deferred so the outgoing sprite can fade before its object is
                // destroyed.
                AddTimer(0.26f, (Timer t)=>
                {
                    DestroySprite(hiddenSprite, hiddenIndex);
                });
            }
        };

        m_zoneRight.onMouseClick += (MouseResponder a) =>
        {
            m_zoneRight.Hide();
            m_btnRightSelect.StopAndHide();
            m_btnRightClick.ShowAndPlay();

            m_btnRightClick.onFinish += (CompositionSequence sequence) =>
            {
                m_btnRightClick.StopAndHide();

                m_zoneRight.Show();
                m_btnRightSelect.Show();

                if (m_index == m_images.Length - 1)
                {
                    m_zoneRight.Hide();

                    m_btnRightSelect.StopAndHide();
                }
            };

            // Moves right only while a later slot exists; the last index is Length - 1.
            if (m_index < m_images.Length - 1)
            {
                m_zoneLeft.Show();
                m_btnLeftSelect.Show();

                m_index++;

                string sprPath = m_resourcesPath + "/" + m_texturesNamePrefix + (m_index + 1);

                m_images[m_index] = LoadSprite(sprPath);

                SwitchSprites(m_images[m_index], m_images[m_index - 1]);

                int hiddenIndex = m_index - 1;
                Sprite hiddenSprite = m_images[hiddenIndex];
                AddTimer(0.26f, (Timer t) =>
                {
                    DestroySprite(hiddenSprite, hiddenIndex);
                });
            }
        };
    }

    Sprite LoadSprite(string spritePath)
    {
        // The texture cache is tried first, and Resources.Load is the fallback for the same path.
        var texture = WebPTexturesCache.GetTextureEx(spritePath);

        if (texture == null)
        {
            texture = (Texture)Resources.Load(spritePath);
        }

        var sprite = CreateImage(texture);

        return sprite;
    }

    /// <summary>
    /// Destroys the image's object and clears its slot.
    /// </summary>
    void DestroySprite(Sprite sp, int index)
    {
        if (sp != null && sp.gameObject != null)
        {
            Destroy(sp.gameObject);
            // A quick re-click may already have reloaded this slot with a new sprite. That one
            // must stay, so the slot is cleared only if it still holds the destroyed sprite.
            if (m_images[index] == sp)
            {
                m_images[index] = null;
            }
        }
    }

    protected virtual void SwitchSprites(Sprite forShow, Sprite forHide)
    {
        forShow.FadeIn();
        forHide.FadeOut();
    }

    protected virtual void ActivateImage(Sprite image)
    {
        image.opacity = 1f;
    }

    protected virtual void DeactivateImage(Sprite image)
    {
        image.opacity = 0f;
    }

    /// <summary>
    /// Brings zones, select buttons and image visibility in line with m_index. Does nothing until
    /// Initialize has run.
    /// </summary>
    void CastVisibleCondition()
    {
        if (m_images == null || !m_resourcesInitialized)
            return;

        m_zoneLeft.Show();
        m_zoneRight.Show();

        m_btnLeftSelect.Show();
        m_btnRightSelect.Show();

        // Uses >= and <=, so with a single image both zones are hidden.
        if (m_index >= m_images.Length - 1)
        {
            m_zoneRight.Hide();
            m_btnRightSelect.Hide();
        }

        if (m_index <= 0)
        {
            m_zoneLeft.Hide();
            m_btnLeftSelect.Hide();
        }

        if (m_images.Length > 0)
        {
            // Every loaded image is deactivated before the current one is activated, so overrides
            // see all but one image switched off.
            for (int i = 0; i < m_images.Length; ++i)
            {
                if (m_images[i] != null)
                {
                    DeactivateImage(m_images[i]);
                }
            }

            // Unity's bool conversion is false for a null or destroyed sprite.
            if (m_images[m_index])
            {
                ActivateImage(m_images[m_index]);
            }
        }
    }

    void Initialize()
    {
        if (!m_resourcesInitialized)
        {
            m_images = new Sprite[m_imageCount];
            // m_imageCount must be at least 1, because slot 0 is filled here. Later images load
            // only on navigation.
            m_images[0] = LoadSprite(m_resourcesPath + "/" + m_texturesNamePrefix + 1);
            m_resourcesInitialized = true;
        }
    }

    /// <summary>
    /// Every image gets the same size and local position and is parented to this viewer, so all of
    /// them overlap.
    /// </summary>
    Sprite CreateImage(Texture texture)
    {
        Sprite image = Sprite.Create(texture.name, Shader.Find("vexillum/Sprites/Normal"), texture, m_imageSize);
        image.transform.parent = transform;
        image.transform.localScale = Vector3.one;
        image.HotSpotToCenter();
        image.transform.localPosition = m_imagePos;
        image.Resize();
        return image;
    }

    /// <summary>
    /// Hide this instance. If you just want to hide this widget, you have to call this method instead of even set activity status of its game object.
    /// </summary>
    public void Hide()
    {
        m_zoneLeft.Hide();
        m_zoneRight.Hide();

        m_btnLeftSelect.StopAndHide();
        m_btnRightSelect.StopAndHide();

        m_btnLeftClick.StopAndHide();
        m_btnRightClick.StopAndHide();

        // Null when no image is loaded in the current slot.
        if (CurrentImage != null)
        {
            CurrentImage.Hide();
        }
    }

    /// <summary>
    /// Show this instance. The only way to show this widget is call this method. In other hand, you may want to call this method instead of activating the underlaying game object, 
    /// because this method embrace some additional work like an appropriate image visualization and processing the active zones correctly.
    /// </summary>
    public void Show()
    {
        m_zoneLeft.Show();
        m_zoneRight.Show();
        m_btnLeftSelect.Show();
        m_btnRightSelect.Show();

        // All zones are shown first, and CastVisibleCondition then hides the ones out of range for
        // the current index.
        CastVisibleCondition();

        if (CurrentImage != null)
        {
            CurrentImage.Show();
        }
    }
}
