using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The start: publisher logo, loading screen, main menu, and the player's profile kept from one start to the next.
public class BootTests
{
    // a first start up to the main menu with the player "bob"
    public static readonly string[] FirstStart = { "click m_back", "wait 7", "type bob", "click m_buttonOK" };

    [Fact]
    public void FirstStartGoesThroughLoadingToTheMainMenuThatAsksForANameAndSavesIt()
    {
        string save = GameRun.NewSaveFolder();
        string output = GameRun.Play(save, FirstStart);
        Assert.StartsWith("scenes: loading_ssd_webp\n", output);
        // There is one stack at the start and one after each of the four commands, and typing
        // keeps the name dialog open.
        Assert.Equal(new[] { "loading", "loading", "main_menu > newProfile", "main_menu > newProfile", "main_menu" }, GameRun.Stacks(output));
        // The name typed as "bob" is shown in capitals.
        Assert.Contains("text m_playerName: \"BOB\"", GameRun.Last(output));
        Assert.True(File.Exists(Path.Combine(save, "profiles", "bob.xml")));
    }

    [Fact]
    public void SecondStartKeepsTheProfileAndPlayContinuesAtItsLastLevel()
    {
        string save = GameRun.NewSaveFolder();
        // The run quits in the first room so the profile records a last level to continue from.
        GameRun.Play(save, FirstStart.Concat(new[] { "click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "click skip_button", "quit" }).ToArray());

        string output = GameRun.Play(save, "click m_back", "wait 7", "click m_playButton");
        // With the profile kept, no name is asked and Play goes straight to the saved level
        // without the mode dialog.
        Assert.Equal(new[] { "loading", "loading", "main_menu", "01_room" }, GameRun.Stacks(output));
        Assert.Contains("text m_playerName: \"BOB\"", output);
    }
}
