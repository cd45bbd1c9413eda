/*
 * Shows the strategy guide: chapters and pages are parsed from a localization XML node list when
 * one exists, or by an SGXmlParser otherwise, into a chapter map and a page list. Only the page
 * views around the current index (at most three) are kept alive; moving with the arrows rebuilds
 * that window and cross-fades between pages. The page index goes into GameState under
 * "sg_page_index" when the screen closes on a page, and Start reopens that page; the Home button
 * removes it. The static Load records the scene to return to and must run before the level loads
 * additively, because Start copies that value.
 */
using System.Collections.Generic;
using UnityEngine;

public class StrategyGuideScreen : Scene
{
    /// <summary>
    /// Set by Load and copied into m_returnLocationID in Start; stays empty when FindMainSceneName
    /// finds no plain Scene on the stack.
    /// </summary>
    private static string s_returnLevelId = string.Empty;
    [SerializeField] private ArrowsSwitcher m_arrowsSwitcher;
    [SerializeField] private TextMesh m_pageIndexText;
    [SerializeField] private Button m_btnHome;
    [SerializeField] private Button m_btnClose;
    [SerializeField] private SGChapters m_chapters;

    /// <summary>
    /// Keyed by page index and holds only the window built by LoadPages, plus the page being faded
    /// out.
    /// </summary>
    private Dictionary<int, SGPageView> m_pages = new Dictionary<int, SGPageView>();
    private readonly Vector3 PAGE_POS = new Vector3(App.ScreenWidth * 0.5f, App.ScreenHeight * 0.5f, -200f);

    private List<SGPageInfo> m_pagesInfo = new List<SGPageInfo>();
    private Dictionary<string, int> m_chaptersInfo = new Dictionary<string, int>();
    private SGXmlParser m_parser;

    /// <summary>
    /// Static so other code can read it; in demo builds it is 1, so the arrows only reach the first
    /// page.
    /// </summary>
    public static int PAGE_COUNT;

    public override void Awake()
    {
        base.Awake();

        if (Localization.extLocKit != null)
        {
            SGXmlParser.Parse(Localization.extLocKit.SelectNodes("Localization/strategy_guide/chapter"), m_chaptersInfo, m_pagesInfo);
        }
        else
        {
            m_parser = new SGXmlParser();
            m_parser.Parse(m_chaptersInfo, m_pagesInfo);
        }

        PAGE_COUNT = App.DEMO ? 1 : m_pagesInfo.Count;
    }

    public override void Start()
    {
        base.Start();

        scrolled = false;
        m_returnLocationID = s_returnLevelId;

        IngamePanel.Hide();

        m_arrowsSwitcher.cycledScroll = true;
        m_chapters.Init(m_chaptersInfo);
        m_arrowsSwitcher.itemsCount = PAGE_COUNT;

        // With cycled scroll, stepping from the last page N-1 to 0 lands outside the loaded window
        // (N-2..N-1), so the window is rebuilt around newIndex while the old page is kept for the
        // fade.
        m_arrowsSwitcher.onToggle += (oldIndex, newIndex) =>
        {
            if (!m_pages.ContainsKey(newIndex))
            {
                LoadPages(newIndex, oldIndex);
            }

            SwitchPages(m_pages[newIndex], m_pages[oldIndex]);

            m_pageIndexText.text = (newIndex + 1).ToString();
        };

        m_btnHome.onMouseClick += a =>
        {
            GameState.Remove("sg_page_index");

            m_chapters.Show();
            HideCurrentPage();
        };

        m_btnClose.onMouseClick += a =>
        {
            // The index is saved only while a page is showing; on the chapter list nothing is
            // written.
            if (!m_chapters.isShowd)
            {
                GameState.Set("sg_page_index", (float)m_arrowsSwitcher.currIndex);
            }

            PlaySound("common/sg_close");

            if (m_screenStack != null)
            {
               IngamePanel.Show();
               m_screenStack.Pop(this);
            } 
        };
		
		// GameState stores the index as a float, so it is unboxed as float before the int cast; -1
		// means no saved page.
		var pageIndex = (int)(float)GameState.Get("sg_page_index", -1f);
		if (pageIndex != -1)
		{
            LoadPages(pageIndex);
            ShowPage(pageIndex);

            m_chapters.Hide();
		}
        else
        {
            HideCurrentPage();
        }
    }

    public void ShowPage(int index)
    {
        // oldIndex -1 matches no key, so every loaded page is destroyed and the window is rebuilt.
        LoadPages(index, -1);

        var page = m_pages[index];
        page.opacity = 1f; 
        page.Show();
        // Paired with the +1 in HideCurrentPage so repeated show and hide leave z unchanged.
        page.z -=  1f;

        m_pageIndexText.renderer.enabled = true;
        m_pageIndexText.text = (index + 1).ToString();

        m_arrowsSwitcher.Show();
        PlaySound("common/sg_click_button");
    }

    private void HideCurrentPage()
    {
        SGPageView page;
        // Does nothing to pages when the current index has no view, for example on a first open
        // with no saved index.
        if (m_pages.TryGetValue(m_arrowsSwitcher.currIndex, out page))
        {
            page.Hide();
            page.z += 1f;
        }

        m_arrowsSwitcher.Hide();
        m_pageIndexText.renderer.enabled = false;
    }

    private SGPageView LoadPage(string text, string[] imageNames)
    {
        var go = new GameObject("page");
        var pageView = go.AddComponent<SGPageView>();
        pageView.transform.parent = transform;
        pageView.transform.localPosition = PAGE_POS;
        pageView.LoadResources(text, imageNames);
        pageView.Init();
        pageView.Hide();

        return pageView;
    }

    private void LoadPages(int index, int oldIndex)
    {
        SGPageView oldPage;
        // oldPage stays null when oldIndex is absent, and then no page survives the clear.
        m_pages.TryGetValue(oldIndex, out oldPage);

        foreach (var page in m_pages.Values)
        {
            if (page != oldPage)
            {
                Destroy(page.gameObject);
            }
        }
        m_pages.Clear();
        
        if (oldPage != null) 
        {
            m_pages.Add(oldIndex, oldPage);
        }

        LoadPages(index);
    }

    private void LoadPages(int index)
    {
        // Loads index-1..index+1, clamped to the list. With 5 pages, index 0 loads 0 and 1 and
        // index 4 loads 3 and 4, because the loop breaks at the first index past the end.
        var rightIndex = index + 1;
        var leftIndex = index - 1;

        if (leftIndex < 0)
            leftIndex = 0;

        for (int i = leftIndex; i <= rightIndex; i++)
        {
            if (i < m_pagesInfo.Count)
            {
                if (!m_pages.ContainsKey(i))
                {
                    m_pages.Add(i, LoadPage(m_pagesInfo[i].text, m_pagesInfo[i].imageNames.ToArray()));
                }
            }
            else
            {
                break;
            }
        }
		
		m_arrowsSwitcher.currIndex = index;
    }

    private void SwitchPages(SGPageView toShow, SGPageView toHide)
    {
        // The incoming page moves 10 units nearer and the outgoing page 10 units back, so the new
        // page draws in front during the cross-fade.
        toShow.z -= 10f;
        toHide.z += 10f;
        toShow.Show();
        toShow.FadeIn();
        toHide.FadeOut();
        AddTimer(0.3f, _ =>
        {
            // After 0.3 s the old page is hidden only if it still exists, has no OpacityChanger
            // attached, and is not the current page again.
            if (toHide != null && toHide.GetComponent<OpacityChanger>() == null && m_arrowsSwitcher.currIndex < m_pages.Count && m_pages[m_arrowsSwitcher.currIndex] != toHide)
            {
                toHide.Hide();
            }
        });
    }

    public override void FadeIn(float to)
    {
        base.FadeIn(to);
        foreach (var page in m_pages.Values)
        {
            page.FadeIn(to);
        }
    }

    public override void FadeOut()
    {
        base.FadeOut();
        foreach (var page in m_pages.Values)
        {
            page.FadeOut();
        }

        // A TextMesh fetched from the arrows switcher, if present, is faded out separately in 0.25
        // s along with the pages.
        var text = m_arrowsSwitcher.GetObject<TextMesh>(string.Empty, false);
        if (text != null)
        {
            text.FadeOutOldWay(0.25f);
        }
    }

	public static void Load()
	{
		s_returnLevelId = FindMainSceneName();
		Application.LoadLevelAdditive(App.GetLevelName("strategy_guide"));
	}

    private static string FindMainSceneName()
    {
        // Recursively pops every top entry that is not a Scene or is a ZoomScene, so those entries
        // are removed from the stack. It returns the first plain Scene's name, or empty when the
        // stack runs out.
        var s = App.screenStack.Top();
        if (s != null)
        {
            var scene = s as Scene;
            if (scene != null && !(scene is ZoomScene))
            {
                return s.name;
            }
            else
            {
                App.screenStack.Pop();
                return FindMainSceneName();    
            }
        }
        return string.Empty;
    }
}
