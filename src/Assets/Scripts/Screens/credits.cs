/*
 * Builds a credits roll at runtime and scrolls it upward until it has passed the screen, then
 * returns to the main menu. Start stacks the optional logos and one localized text per key of the
 * credits table under a container, tracking the next free height in m_MaxPositionY, and hides the
 * container for half a second. DoUpdate moves the container each frame and checks its height
 * against that total.
 */
using UnityEngine;

public class credits : Screen
{
    [SerializeField]
    private Font MainFont;
    [SerializeField]
    private Texture Logo2;
    [SerializeField]
    private Texture m_gameLogoTextureCE;
    [SerializeField]
    private Texture m_gameLogoTexture;
    [SerializeField]
    private Button m_btnClose;
    [SerializeField]
    private float ScrollSpeed = 30f;
    /// <summary>
    /// Screen size used in the end-of-roll test.
    /// </summary>
    [SerializeField]
    private Vector2 Size = new Vector2(1920f, 1080f);
    private GameObject m_ScrolledObject;
    /// <summary>
    /// Running y of the next item, going more negative downward. It ends as the total height of the
    /// roll.
    /// </summary>
    private float m_MaxPositionY;

    public override void Start()
    {
        base.Start();

        AudioSystem.PlayMusic("sand_man_4");

        if (IngamePanel.instance != null)
        {
            IngamePanel.Hide();
        }

        if (GenericPanel<InventoryPanel>.instance != null)
        {
            GenericPanel<InventoryPanel>.Hide();
        }

        m_btnClose.onMouseClick += (a) =>
        {
            App.LoadLevel("main_menu");                  
        };

        m_ScrolledObject = new GameObject("ScrolledArea");

        m_ScrolledObject.transform.parent = gameObject.transform;
        m_ScrolledObject.transform.localPosition = new Vector3(960f, 100f, -200f);
        m_ScrolledObject.AddComponent<GameElement>();

        m_MaxPositionY = 0;

        if (Logo2 != null)
        {
            var logo2 = Sprite.Create("Logo2", null, Logo2);
            logo2.HotSpotToCenter();
            logo2.AttachTo(m_ScrolledObject);

            logo2.transform.localPosition = new Vector3(0f, m_MaxPositionY, 0f);

            // Advances by the full logo height plus a 10-unit gap.
            m_MaxPositionY -= logo2.renderer.bounds.size.y + 10f;
        }

        if (App.COLLECTORS_EDITION &&
            m_gameLogoTextureCE != null)
        {
            // In the collector's edition, the CE logo replaces the standard one when it is
            // assigned.
            m_gameLogoTexture = m_gameLogoTextureCE;
        }

        if (m_gameLogoTexture != null)
        {
            var gameLogo = Sprite.Create("Logo3", null, m_gameLogoTexture);
            gameLogo.HotSpotToCenter();
            gameLogo.AttachTo(m_ScrolledObject);

            gameLogo.transform.localPosition = new Vector3(0f, m_MaxPositionY, 0f);
            gameLogo.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

            // Only half the scaled logo height is subtracted here.
            m_MaxPositionY -= gameLogo.renderer.bounds.size.y / 2f + 10f;
        }

        m_MaxPositionY -= 25f;

        foreach (var key in Localization.TableKeys("credits"))
        {
            var text = LocalizedText.Create(key, "credits");
            text.AttachTo(m_ScrolledObject);
            text.transform.localScale = new Vector3(15f, 15f, 1f);

            var mesh = text.GetComponent<TextMesh>();
            mesh.font = MainFont;
            mesh.lineSpacing = 1.0f;
            mesh.renderer.sharedMaterial = MainFont.material;
            mesh.AlignWords(367f);
            mesh.alignment = TextAlignment.Center;
            mesh.anchor = TextAnchor.UpperCenter;

            // Keys containing "title" are drawn yellow, with an extra 20-unit gap above.
            if (key.Contains("title"))
            {
                mesh.renderer.material.color = Color.yellow;
                m_MaxPositionY -= 20f;
            }

            text.transform.localPosition = new Vector3(0f, m_MaxPositionY, 0f);
            m_MaxPositionY -= mesh.renderer.bounds.size.y + 10f;
        }

        m_ScrolledObject.SetActive(false);

        AddTimer(0.5f, (t) =>
			{
				m_ScrolledObject.SetActive(true);
			}
            );
    }
    
    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        if (m_ScrolledObject != null)
        {
            m_ScrolledObject.transform.localPosition += new Vector3(0f,
                timeDelta * ScrollSpeed, 0f);
        }

        // The roll ends when y exceeds |maxY - 1.3 * Size.y|. With maxY at -3000 and a height of
        // 1080 that is 4404, about 143 s from the start y of 100 at 30 units per second.
        if (m_ScrolledObject.transform.localPosition.y >
            Mathf.Abs(m_MaxPositionY - Size.y * 1.3f))
        {
            App.LoadLevel("main_menu");
        }
    }
}
