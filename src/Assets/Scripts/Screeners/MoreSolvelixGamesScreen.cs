/*
 * Screen listing other games. Hovering a link zone pops up a localized title and description, and
 * each zone gets its link from the ini file next to the build. Awake picks the OS-specific icon
 * layer, adjusts the layout for Korean and shows either the Russian or the English title. In
 * Start, each zone's enter and leave handlers call ShowGameDescription and HideGameDescription.
 * The zone's game index comes from the last character of its name and is used both for text keys
 * and for the ini link key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Render = System.Collections.Generic.Dictionary<UnityEngine.GameObject, int>;

using Type = System.Type;

public class MoreSolvelixGamesScreen : Screen 
{
    private string SOLVELIX_INI_FILE_NAME = "mpx.ini";

    [SerializeField] Button m_buttonClose;
    const int c_gameDescriptionWidth = 330;

    [SerializeField] LinkZone[] m_zonesGames;
    [SerializeField] Sprite  m_gameDescription;
    [SerializeField] TextMesh   m_gameTitle;
    [SerializeField] TextMesh   m_gameText;
    [SerializeField] Sprite m_layerIcons;
    [SerializeField] Sprite m_layerIconsMac;
    [SerializeField] Sprite m_layerTextMore;
    [SerializeField] LocalizedText m_logoText;
    [SerializeField] GameContainer m_mpxTitleEn;
    [SerializeField] GameContainer m_mpxTitleRu;
    
    /// <summary>
    /// True for the OS X player types and the OS X editor; it selects the mac icon layer and the
    /// mac text variants.
    /// </summary>
    bool IsOSX
    {
        get
        {
            return Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXWebPlayer ||
                Application.platform == RuntimePlatform.OSXDashboardPlayer ||
                Application.platform == RuntimePlatform.OSXEditor;
        }
    }

    public override void Awake()
    {
        base.Awake();

        // Only one of the two icon layers stays visible.
        if (IsOSX) {
            m_layerIcons.Hide();
        } else {
            m_layerIconsMac.Hide();
        }

        // Korean gets its own positions for the text layer and the logo, and its own word-wrap
        // width for the logo.
        if (Localization.currentLanguage == Localization.Language.KO)
        {
            m_layerTextMore.x = 765f;
            m_logoText.transform.SetX(879f);
            m_logoText.alignWords = 398f;
        }

        m_mpxTitleEn.Hide();
        m_mpxTitleRu.Hide();
        // Russian gets its own title; English and every other language use the English title.
        switch(Localization.currentLanguage)
        {
            case Localization.Language.EN:
                m_mpxTitleEn.Show();
                break;
            case Localization.Language.RU:
                m_mpxTitleRu.Show();
                break;
            default:
                m_mpxTitleEn.Show();
                break;
        }
    }

	public override void Start()
	{
		base.Start();
        
        HideGameDescription();

        m_buttonClose.onMouseClick += (mrsp) => {
            App.LoadLevel("main_menu");
        };

        foreach (LinkZone lz in m_zonesGames) 
        {
            lz.onMouseEnter += (mrsp) => 
            {
                // Zones whose y is below half the screen height get the popup 250 units above
                // them. Other zones get it 250 units below, mirrored with a y scale of -1, and the
                // title and text use offsets adjusted for the flipped panel.
                if (mrsp.transform.position.y < App.ScreenHeight / 2) 
                {
                    // The index is the zone name's last character, so a zone name ending in 3
                    // shows game 3. This allows only the single digits 0 to 9, and int.Parse
                    // throws on a name that does not end in a digit.
                    ShowGameDescription(int.Parse(mrsp.name.Substring(mrsp.name.Length - 1)));
                    m_gameDescription.transform.position = mrsp.transform.position + new Vector3(0, 250, 0);
                    m_gameDescription.transform.localScale = Vector3.one;

                    m_gameTitle.transform.position = m_gameDescription.transform.position + new Vector3(0, 100,  -10);
                    m_gameTitle.transform.localScale = Vector3.one;
                    m_gameText.transform.position = m_gameDescription.transform.position + new Vector3(-160, 70, -10);
                    m_gameText.transform.localScale = Vector3.one;                    
                }
                else
                {
                    ShowGameDescription(int.Parse(mrsp.name.Substring(mrsp.name.Length - 1)));
                    m_gameDescription.transform.position = mrsp.transform.position + new Vector3(0, -250, 0);
                    m_gameDescription.transform.localScale = new Vector3(1, -1, 1);

                    m_gameTitle.transform.localScale = new Vector3(1, -1, 1);
                    m_gameTitle.transform.position = m_gameDescription.transform.position + new Vector3(0, 65,  -10);                    
                    m_gameText.transform.localScale = new Vector3(1, -1, 1);
                    m_gameText.transform.position = m_gameDescription.transform.position + new Vector3(-160, 35, -10);
                }      
            };

            lz.onMouseLeave += (mrsp) =>
            {
                HideGameDescription();
            };
        }

        // Links are filled only when the ini file exists; without it, the zones keep the link they
        // already have.
        string solvelixINIFile = !Application.isEditor
            ? Application.dataPath + "/../"
            : System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "build" + (App.COLLECTORS_EDITION ? "_CE" : string.Empty));
        solvelixINIFile = System.IO.Path.Combine(solvelixINIFile, SOLVELIX_INI_FILE_NAME);

        if (System.IO.File.Exists(solvelixINIFile))
        {
            StringTable st = new StringTable();
            st.Load(solvelixINIFile);

            foreach (LinkZone lz in m_zonesGames)
            {
                int index = int.Parse(lz.name.Substring(lz.name.Length - 1));
                // Zone index 3, for example, reads key Game3Link. Only zones with a non-empty link
                // get the animated hand cursor.
                lz.link = st.GetString("Game" + index + "Link");

                if (lz.link != null && lz.link.Length > 0)
                    lz.cursor = Cursor.Type.HandAnimated;
            }
        }
    }

    void ShowGameDescription(int index)
    {
        m_gameDescription.Show();
        m_gameDescription.ignoreMouse = true;
        m_gameTitle.renderer.enabled = true;
        m_gameText.renderer.enabled = true;

        // Keys take the form game<N>title and game<N>text. On OS X the mac variant, such as
        // game2titlemac, is used only when the table has it; otherwise the plain key is used.
        string titleKey = "game" + index + "title";
        titleKey += IsOSX && HasKey(titleKey + "mac") ? "mac" : string.Empty;
        string textKey = "game" + index + "text";
        textKey += IsOSX && HasKey(textKey + "mac") ? "mac" : string.Empty;

        m_gameTitle.text = Localization.GetString(titleKey, "mpx");
        m_gameText.text = Localization.GetString(textKey, "mpx");
        // Text wraps at 330 units. A title wider than that is squeezed horizontally; a 440-wide
        // title, for example, gets an x scale of 330/440 = 0.75.
        m_gameText.AlignWords(c_gameDescriptionWidth);

        // The scale is reset first so the width check measures the unscaled title.
        m_gameTitle.transform.localScale = Vector3.one;
        if (m_gameTitle.renderer.bounds.size.x > c_gameDescriptionWidth)
        {
            m_gameTitle.transform.localScale = new Vector3(c_gameDescriptionWidth / m_gameTitle.renderer.bounds.size.x, 1, 1);
        }
    }

    /// <summary>
    /// Linear search over the table's keys; a missing table gives false.
    /// </summary>
    bool HasKey(string key)
    {
        Dictionary<string, string>.KeyCollection keys = Localization.TableKeys("mpx");
        if (keys == null) {
            return false;
        }

        foreach(var k in keys) {
            if (k == key) {
                return true;
            }
        }

        return false;
    }

    void HideGameDescription()
    {
        m_gameDescription.Hide();
        m_gameTitle.renderer.enabled = false;
        m_gameText.renderer.enabled = false;
    }
}
