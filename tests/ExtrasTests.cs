/*
 * Checks the journal screen, the main menu's achievements and credits, the intro movie, the
 * journal's page lists, movie subtitles and the strategy guide parser. The screen tests play the
 * whole game from a fresh save using text commands such as click, wait, type and show. They then
 * read what it prints after each command, such as its screen stack and texts. The other tests call
 * Journal, MovieSubtitles and SGXmlParser directly. The constructor resets the engine host with a
 * random save folder for the test that drives a Player itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The journal, the extras of the main menu and the movies.
public class ExtrasTests
{
    private readonly string m_save = Path.Combine(Path.GetTempPath(), "extras-" + Path.GetRandomFileName());

    public ExtrasTests()
    {
        EngineHost.Reset(null, m_save);
    }

    /// <summary>
    /// The commands the journal test uses to reach 01_room: the first start, play with the regular
    /// choice, skip the intro movie, wait, then answer no.
    /// </summary>
    private static readonly string[] s_toFirstRoom = BootTests.FirstStart.Concat(new[] {
        "click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "click skip_button", "wait 2", "click m_buttonNo" }).ToArray();

    // what the player printed after each command, by the command (the last of equal commands)
    private static Dictionary<string, string> PlayByCommand(params string[] commands)
    {
        string output = GameRun.Play(GameRun.NewSaveFolder(), commands);
        Dictionary<string, string> shown = new Dictionary<string, string>();
        // Each echoed command begins a line with "> ", so splitting on a newline plus "> " gives
        // one part per command, after skipping what was printed before the first. A part's first
        // line is the command and the rest is what followed it; for example, "\n> wait 1\nstack:
        // credits\n" maps "wait 1" to "stack: credits\n".
        foreach (string part in output.Split(new[] { "\n> " }, StringSplitOptions.None).Skip(1))
        {
            int end = part.IndexOf('\n');
            shown[part.Substring(0, end)] = part.Substring(end + 1);
        }
        return shown;
    }

    [Fact]
    public void TheDiaryButtonOpensTheJournalOnTheLastStoryPageWhichTurnsAndSwitchesToGoalsAndCloses()
    {
        // The Player is driven here one command at a time, so the running scene can be looked into
        // with GameObject.Find between commands.
        Player player = new Player(m_save);
        foreach (string command in s_toFirstRoom)
        {
            player.Do(command);
        }
        // the page shown: the blank placeholder of its prefab, under the journal's page layer
        Func<string, string> pageAfter = command =>
        {
            // Each command must print no error. With one page under the layer its name is
            // returned; with several, their names are joined by commas, so a leftover page shows
            // in the failure.
            Assert.DoesNotContain("log Error", player.Do(command));
            Transform layer = GameObject.Find("m_parentLayer").transform;
            return layer.childCount == 1 ? layer.GetChild(0).name : string.Join(",", Enumerable.Range(0, layer.childCount).Select(i => layer.GetChild(i).name));
        };

        // The diary opens on the last story page, 01_02. Left and right turn the page, goals
        // switch to the wiki pages viki_07 and viki_08, and story returns to 01_02.
        Assert.Equal("Story_01_02(Clone)", pageAfter("click m_buttonDiary"));
        Assert.Equal("Story_01_01(Clone)", pageAfter("click m_buttonLeft"));
        Assert.Equal("Story_01_02(Clone)", pageAfter("click m_buttonRight"));
        Assert.Equal("viki_07(Clone)", pageAfter("click m_buttonGoals"));
        Assert.Equal("viki_08(Clone)", pageAfter("click m_buttonRight"));
        Assert.Equal("Story_01_02(Clone)", pageAfter("click m_buttonStory"));
        // Closing the journal and waiting 2 s leaves 01_room on the stack.
        player.Do("click m_buttonClose");
        Assert.Contains("stack: 01_room\n", player.Do("wait 2"));
    }

    [Fact]
    public void AchievementsNameAPartUnderTheMouseAndCloseBackToTheMainMenu()
    {
        Dictionary<string, string> shown = PlayByCommand(BootTests.FirstStart.Concat(new[] {
            "click m_btnAchivments", "click m_achivmentZones_3", "click m_buttonClose" }).ToArray());

        // Clicking an achievement zone puts that zone's name into the message text.
        Assert.Contains("stack: achievements_screen\n", shown["click m_btnAchivments"]);
        Assert.Contains("text message: \"m_achivmentZones_3\"", shown["click m_achivmentZones_3"]);
        Assert.Contains("stack: main_menu\n", shown["click m_buttonClose"]);
        Assert.DoesNotContain("Exception", string.Concat(shown.Values));
    }

    [Fact]
    public void CreditsShowTheirTextsAndGoBackToTheMainMenuByTheCloseButtonOrAtTheirEnd()
    {
        Dictionary<string, string> shown = PlayByCommand(BootTests.FirstStart.Concat(new[] {
            "click m_creditsButton", "wait 1", "click m_btnClose", "show", "click m_creditsButton", "wait 60" }).ToArray());

        // One second into the credits their title shows. After m_btnClose, the show command prints
        // the main menu. Opened again, the credits reach their end within 60 s and go back to the
        // main menu.
        Assert.Contains("stack: credits\n", shown["wait 1"]);
        Assert.Contains("text title_game: \"Namariel Legends: Iron Lord\"", shown["wait 1"]);
        Assert.Contains("stack: main_menu\n", shown["show"]);
        Assert.Contains("stack: main_menu\n", shown["wait 60"]);
    }

    [Fact]
    public void TheIntroMoviePlaysItsTwoMinutesThenTheFirstRoomLoads()
    {
        Dictionary<string, string> shown = PlayByCommand(BootTests.FirstStart.Concat(new[] {
            "click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "wait 110", "wait 10" }).ToArray());

        // Without skip_button the intro is still up at 110 s and 01_room is up by 120 s, so the
        // movie ends between the two.
        Assert.Contains("stack: 00_intro\n", shown["wait 110"]);
        Assert.Contains("stack: 01_room\n", shown["wait 10"]);
    }

    [Fact]
    public void TheJournalKeepsEachPageOnceInStoryOrderAndOpensOnTheOneAddedLast()
    {
        Journal journal = new Journal();
        journal.AddPage("Chapter_01/Story_01_02");
        journal.AddPage("Chapter_01/Story_01_01");
        journal.AddPage("Chapter_01/Story_01_02");     // a scene adds its pages on every visit
        journal.GoalsAdd("wiki/viki_09");
        journal.GoalsAdd("wiki/viki_07");
        journal.GoalsAdd("wiki/viki_09");

        // The repeated page and goal are kept once, and the lists come out as 01_01, 01_02 and
        // viki_07, viki_09. lastAddedPage is 0 because the third AddPage repeats a page already
        // there, so the last new page is Story_01_01, at index 0 after sorting.
        journal.SortPages();
        Assert.Equal(new[] { "Chapter_01/Story_01_01", "Chapter_01/Story_01_02" }, journal.pages);
        Assert.Equal(new[] { "wiki/viki_07", "wiki/viki_09" }, journal.goals);
        Assert.Equal(0, journal.lastAddedPage);

        // From page 0, Prev fails, Next moves to page 1, the last one, and Next then fails.
        journal.GoToPage(journal.lastAddedPage);
        Assert.False(journal.Prev());
        Assert.True(journal.Next());
        Assert.False(journal.Next());
        Assert.Equal(1, journal.currentPage);
    }

    [Fact]
    public void SubtitlesShowFromTheirStartToTheirEndInTimeOrder()
    {
        // The text begins with a byte order mark, lists entry 2 before entry 1, has a two-line
        // entry, and ends with a 0.1 s entry.
        string srt = "\uFEFF2\r\n00:00:03,000 --> 00:00:04,000\r\nSecond\r\n\r\n"
            + "1\r\n00:00:01,500 --> 00:00:02,500\r\nFirst line\r\nand more\r\n\r\n"
            + "3\r\n00:00:04,100 --> 00:00:04,200\r\nToo short\r\n";
        MovieSubtitles subtitles = new MovieSubtitles();
        Assert.True(subtitles.Load(Encoding.UTF8.GetBytes(srt)));
        subtitles.Prepare();
        List<string> seen = new List<string>();
        subtitles.onSubtitleShow = sub => seen.Add("show " + sub.text);
        subtitles.onSubtitleHide = sub => seen.Add("hide " + sub.text);

        // Each Update adds its argument to the clock. At 1.0 nothing has begun; at 2.0 the 1.5–2.5
        // entry shows, with its CRLF line break read as \n.
        subtitles.Update(1f);
        Assert.Empty(seen);
        subtitles.Update(1f);       // 2.0
        Assert.Equal(new[] { "show First line\nand more" }, seen);
        subtitles.Update(1f);       // 3.0
        // At 3.0 the first entry hides, since it ended at 2.5, before the second entry, which
        // starts exactly at 3.0, shows.
        Assert.Equal(new[] { "show First line\nand more", "hide First line\nand more", "show Second" }, seen);
        subtitles.Update(2f);       // 5.0: the third began and ended within the step
        // The 4.1–4.2 entry fell wholly inside the step from 3 to 5, and the test expects no show
        // or hide for it, so there are four events in all.
        Assert.Equal("hide Second", seen[seen.Count - 1]);
        Assert.Equal(4, seen.Count);

        // Text without any subtitle entry fails to load.
        Assert.False(new MovieSubtitles().Load(Encoding.UTF8.GetBytes("no subtitles here")));
    }

    [Fact]
    public void TheShippedStrategyGuideNumbersItsPagesThroughAllChapters()
    {
        Localization.Init("text/en");
        Dictionary<string, int> chapters = new Dictionary<string, int>();
        List<SGPageInfo> pages = new List<SGPageInfo>();

        // Parse fills chapters with each title and the index of its first page, and fills pages in
        // order. Chapter 1 holds pages 0 to 2 and chapter 2 pages 3 and 4 of the 5.
        new SGXmlParser().Parse(chapters, pages);

        Assert.Equal(new[] { "Chapter 1: The Station", "Chapter 2: The Catacomb" }, chapters.Keys);
        Assert.Equal(new[] { 0, 3 }, chapters.Values);
        Assert.Equal(5, pages.Count);
        Assert.Equal(new[] { "gui/strategy_guide/02_01" }, pages[3].imageNames);
        Assert.StartsWith("Go down into the catacomb", pages[3].text);
    }
}
