/*
 * Each test starts the player from a first start in its own save folder, adds its own commands and
 * then checks the screen stacks printed after those commands. Some tests also check the whole
 * printout or the saved profile file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The main menu's and the in-game menu's jobs, played from a first start as a user does.
public class MenuTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh, empty save folder.
    /// </summary>
    private readonly string m_save = GameRun.NewSaveFolder();
    /// <summary>
    /// Keeps the whole printout of the last Play, so tests can check text beyond the stacks.
    /// </summary>
    private string m_output;

    // the stacks printed after each of the commands given after the first start
    private List<string> Play(params string[] commands)
    {
        m_output = GameRun.Play(m_save, BootTests.FirstStart.Concat(commands).ToArray());
        // One stack is printed at the start and one after each command, so skipping 1 +
        // FirstStart.Length leaves one stack for each command passed here.
        return GameRun.Stacks(m_output).Skip(1 + BootTests.FirstStart.Length).ToList();
    }

    [Fact]
    public void PlayAsksTheModeThenPlaysTheIntroOverThePanelsAndGoesOnToTheFirstRoom()
    {
        // Four commands give four stacks: clicking the checkbox leaves the mode dialog open, and
        // skipping the intro lands in 01_room.
        Assert.Equal(new[] { "main_menu > mode_select", "main_menu > mode_select", "00_intro", "01_room" },
            Play("click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "click skip_button"));
        Assert.Contains("ingame_panel_ssd_webp inventory_panel_ssd_webp 00_intro_ssd_webp", m_output);
        Assert.DoesNotContain("Exception", m_output);
    }

    [Fact]
    public void OptionsOpenAndCloseAndAChangedOptionIsKeptInTheProfile()
    {
        // Cancel closes the options without keeping anything; the second round changes one
        // checkbox and keeps it with OK.
        Assert.Equal(new[] { "main_menu > options", "main_menu", "main_menu > options", "main_menu > options", "main_menu" },
            Play("click m_optionsButton", "click m_buttonCancel", "click m_optionsButton", "click m_customCursorCheckBox", "click m_buttonOK"));
        Assert.Contains("customCursor=\"false\"", File.ReadAllText(Path.Combine(m_save, "profiles", "bob.xml")));
    }

    [Fact]
    public void ExitAsksAndStaysOnNoAndQuitsOnYes()
    {
        // Four commands but only three stacks: Yes ends the player, so nothing is printed after
        // it.
        Assert.Equal(new[] { "main_menu > yesno_dialog", "main_menu", "main_menu > yesno_dialog" },
            Play("click m_exitButton", "click m_buttonNo", "click m_exitButton", "click m_buttonYes"));
        Assert.EndsWith("\nquit\n", m_output);
    }

    [Fact]
    public void LosingTheFocusShowsThePauseScreenUntilItComesBack()
    {
        Assert.Equal(new[] { "main_menu > pause_screen", "main_menu" }, Play("focus off", "focus on"));
    }

    [Fact]
    public void EscapeInALevelOpensTheIngameMenuWhoseButtonsWork()
    {
        List<string> stacks = Play("click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "click skip_button",
            "wait 2", "click m_buttonNo", "key Escape", "click m_btnContinue", "key Escape", "click m_btnOptions",
            "click m_buttonCancel", "click m_btnMainMenu", "click m_buttonYes");
        // The first four stacks are the same as in the intro test, so Skip(4) leaves the nine that
        // follow "wait 2" onwards. During the wait a yes/no dialog comes up over the room.
        Assert.Equal(new[] { "01_room > yesno_dialog", "01_room", "01_room > ingame_menu", "01_room", "01_room > ingame_menu",
            "01_room > ingame_menu > options", "01_room > ingame_menu", "01_room > ingame_menu > yesno_dialog", "main_menu" }, stacks.Skip(4));
    }

    [Fact]
    public void TheProfilesScreenAddsChoosesAndDeletesPlayers()
    {
        Assert.Equal(new[] { "main_menu > profiles", "main_menu > profiles > newProfile", "main_menu > profiles > newProfile", "main_menu > profiles",
            "main_menu > profiles", "main_menu > profiles > yesno_dialog", "main_menu > profiles", "main_menu" },
            Play("click m_btnProfile", "click m_buttonNew", "type ann", "click m_buttonOK", "click bob", "click m_buttonDelete", "click m_buttonYes", "click m_buttonClose"));
        // The name was typed as "ann" and is shown as "ANN" after the last command.
        Assert.Contains("text m_playerName: \"ANN\"", GameRun.Last(m_output));
        Assert.False(File.Exists(Path.Combine(m_save, "profiles", "bob.xml")));
    }

    [Fact]
    public void TheHelpFromTheIngameMenuTurnsToItsNextFrameAndClosesBackToTheLevel()
    {
        List<string> stacks = Play("click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "click skip_button",
            "wait 2", "click m_buttonNo", "click m_menuButton", "wait 1", "click m_btnHelp", "wait 1", "click m_btnNext", "click m_btnClose");
        // Help is checked through the last two stacks only: it takes the whole stack instead of
        // sitting on top of the room.
        Assert.Equal(new[] { "global_help", "01_room" }, stacks.Skip(stacks.Count - 2));
        Assert.Contains("text m_textNumber: \"2\"\n  text description_0: \"frame_2_descr_1\"", m_output);
        Assert.DoesNotContain("Exception", m_output);
    }
}
