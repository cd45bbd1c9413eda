using System.IO;
using System.Linq;
using Xunit;

// Chapter 6 played through the robot assistant, continued from a saved game.
public class RobotTests
{
    [Fact]
    public void TheRobotBringsTheSafeKeyIntoItsOwnSlotWhichTheProfileKeeps()
    {
        // the babin already put into the camera, whose turning shows the key
        string save = GameRun.SavedGameAt("06_zoom_chs", "<string name=\"tools\">06_babin</string><bool name=\"apl(06_zoom_chs)(06_babin)(m_zoneApplyBabin)\">true</bool>");

        // The saved game is continued first, then the robot is used.
        string output = GameRun.Play(save, GameRun.Continue.Concat(new[] {
            "click m_zoneCam", "wait 5", "click m_zonePickedKey", "wait 2", "click m_closeButton", "wait 3", "quit" }).ToArray());

        Assert.DoesNotContain("Exception", output);
        // Only the last slot line printed is the state at quit, because earlier ones may come
        // before the key arrives.
        Assert.EndsWith(" [tool_06_key_safe]", output.Split('\n').Last(line => line.StartsWith("  robot_item_slot @")));
        // The slot's tool must also be written to the profile when the game quits.
        Assert.Contains("<string name=\"robot_inventory_tool\">06_key_safe</string>", File.ReadAllText(Path.Combine(save, "profiles", "bob.xml")));
    }
}
