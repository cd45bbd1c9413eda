using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private static string NewSaveFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(path);
        return path;
    }

    [Fact]
    public void FirstStartGoesFromTheLogoToTheMainMenuThatAsksForAName()
    {
        Player player = new Player(NewSaveFolder());
        player.Do("click m_back");
        player.Do("wait 7");
        Assert.Equal(new[] { "main_menu", "newProfile" }, App.screenStack.screens.Select(s => s.name));
    }
}
