/*
 * Keeps two id lists without duplicates, a page cursor over the story list only, and a marker for
 * the newest story page. Adding an id posts a notification with the journal as sender, one name
 * for pages and another for goals. Goals have no paging of their own here.
 */
using System.Collections.Generic;

// The player's diary: story pages and goals (wiki pages), each a resource id under "journal/".
// pages and goals are plain lists of ids, saved with the profile.
public class Journal
{
    public enum TabType
    {
        Story,
        Goals
    }

    public List<string> pages = new List<string>();
    public List<string> goals = new List<string>();

    private int m_currentPage = 0;
    private TabType m_currentTab = TabType.Story;
    private string m_lastAdded = null;

    public int pagesCount
    {
        get { return pages.Count; }
    }

    public int goalsCount
    {
        get { return goals.Count; }
    }

    public int currentPage
    {
        get { return m_currentPage; }
    }

    public TabType currentTab
    {
        get { return m_currentTab; }
        set { m_currentTab = value; }
    }

    // index of the story page added last and not shown yet, -1 if none
    public int lastAddedPage
    {
        // The marker holds the id, not an index, so after SortPages the getter finds the same page
        // at its new place, e.g. an id moved from index 3 to 0 reads 0.
        get { return m_lastAdded != null ? pages.IndexOf(m_lastAdded) : -1; }
        // Any index outside 0..pagesCount-1, such as -1, clears the marker.
        set { m_lastAdded = value >= 0 && value < pages.Count ? pages[value] : null; }
    }

    public void AddPage(string pageID)
    {
        if (pages.Contains(pageID))
        {
            return;
        }
        pages.Add(pageID);
        m_lastAdded = pageID;
        NotificationCenter.PostNotification("JournalAddPage", this);
    }

    public void GoalsAdd(string pageID)
    {
        if (goals.Contains(pageID))
        {
            return;
        }
        goals.Add(pageID);
        NotificationCenter.PostNotification("JournalAddGoal", this);
    }

    public void SortPages()
    {
        // Ordinal order compares character codes, independent of culture; the cursor keeps its
        // index, so after sorting it may point at another page.
        pages.Sort(string.CompareOrdinal);
        goals.Sort(string.CompareOrdinal);
    }

    public void GoToPage(int page)
    {
        if (page >= 0 && page < pages.Count)
        {
            m_currentPage = page;
        }
    }

    public bool Prev()
    {
        if (m_currentPage <= 0)
        {
            return false;
        }
        m_currentPage--;
        return true;
    }

    public bool Next()
    {
        // With no pages, Count - 1 is -1, so 0 >= -1 holds and Next returns false.
        if (m_currentPage >= pages.Count - 1)
        {
            return false;
        }
        m_currentPage++;
        return true;
    }
}
