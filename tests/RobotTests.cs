using System.IO;
using System.Linq;
using Xunit;

// Chapter 6 played through the robot assistant, continued from a saved game.
public class RobotTests
{
    [Fact]
    public void TheRobotBringsTheSafeKeyIntoItsOwnSlotWhichTheProfileKeeps()
    {
        string save = GameRun.NewSaveFolder();
        GameRun.Play(save, BootTests.FirstStart.Concat(new[] { "quit" }).ToArray());
        // the babin already put into the camera, whose turning shows the key
        string profile = Path.Combine(save, "profiles", "bob.xml");
        File.WriteAllText(profile, File.ReadAllText(profile).Replace("lastLevel=\"\"", "lastLevel=\"06_zoom_chs\"").Replace("<states />",
            "<states><string name=\"tools\">06_babin</string><bool name=\"apl(06_zoom_chs)(06_babin)(m_zoneApplyBabin)\">true</bool></states>"));

        string output = GameRun.Play(save, "click m_back", "wait 7", "click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "wait 3",
            "click m_zoneCam", "wait 5", "click m_zonePickedKey", "wait 2", "click m_closeButton", "wait 3", "quit");

        Assert.DoesNotContain("Exception", output);
        Assert.EndsWith(" [tool_06_key_safe]", output.Split('\n').Last(line => line.StartsWith("  robot_item_slot @")));
        Assert.Contains("<string name=\"robot_inventory_tool\">06_key_safe</string>", File.ReadAllText(profile));
    }
}
