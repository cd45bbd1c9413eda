using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// A minigame of the first location, reached as a user reaches it.
public class MinigameTests
{
    // the way to the scope with both halves of the crystal, in a new game
    private static readonly string[] s_toTheScope = BootTests.FirstStart.Concat(new[] {
            "click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "click skip_button", "wait 2", "click m_buttonNo",
            "click m_zoomMaster", "wait 1", "click m_zonePortalBack", "wait 1",
            // the two halves of the crystal: box 3 (with the bolt), then the drawer that the bolt opens
            "click m_zoneBox3", "click m_zoneZoomBox3", "click m_zoneTakeBolt", "click m_closeButton", "wait 2",
            "click m_zoneTakeCrystal", "click m_closeButton", "wait 3",
            "click m_zoomDrawer", "click m_zoneApplyHandle", "wait 1", "click m_slotsEx_0", "click m_zoneApplyBolt", "wait 3",
            "click m_zonePushHandle", "wait 3", "click m_zoneTakeCrystal", "click m_closeButton", "wait 3", "click close_button", "wait 2",
            // the scope: its bracket taken and the crystal applied, the skip button loads after its cool-down
            "click m_portalMgScope", "wait 1", "click m_zoneTakeBracket", "click m_closeButton", "wait 3",
            "click item_slot_ex", "click m_zoneApplyCrystal" }).ToArray();

    [Fact]
    public void TheScopeMinigameSkippedFromItsPanelReturnsToTheRoomAndStaysComplete()
    {
        string save = GameRun.NewSaveFolder();
        string[] commands = s_toTheScope.Concat(new[] { "wait 60", "click m_skipButton", "click m_buttonYes", "wait 5" }).ToArray();

        string output = GameRun.Play(save, commands);

        List<string> stacks = GameRun.Stacks(output);
        Assert.Equal(new[] { "01_mg_mysleskop", "01_mg_mysleskop > yesno_dialog", "01_mg_mysleskop", "01_room" }, stacks.Skip(stacks.Count - 4));
        Assert.Contains("  m_portalMgScope @", output);
        Assert.DoesNotContain("  m_portalMgScope @", GameRun.Last(output));
        Assert.Contains("<bool name=\"01_mg_mysleskop_complete\">true</bool>", File.ReadAllText(Path.Combine(save, "profiles", "bob.xml")));
    }

    [Fact]
    public void TheScopeMinigameSolvedPartByPartInStepOrderReturnsToTheRoomComplete()
    {
        string save = GameRun.NewSaveFolder();
        // the second part before the first, and the second crystal on the slot the first took, fly back
        string[] commands = s_toTheScope.Concat(new[] { "wait 1",
            "drag m_parts_1 1160 820", "show", "drag m_parts_0 760 820", "drag m_parts_1 1160 820",
            "drag m_layerCrystal1 760 960", "drag m_layerCrystal2 760 960", "show", "drag m_layerCrystal2 1160 960", "wait 4" }).ToArray();

        string output = GameRun.Play(save, commands);

        string[] shown = output.Split(new[] { "\n> " }, System.StringSplitOptions.None);
        Assert.Contains("  m_parts_1 @ 300 940", shown.First(part => part.StartsWith("show")));
        Assert.Contains("  m_layerCrystal2 @ 1600 940", shown.Last(part => part.StartsWith("show")));
        Assert.Equal("01_room", GameRun.Stacks(output).Last());
        string profile = File.ReadAllText(Path.Combine(save, "profiles", "bob.xml"));
        Assert.Contains("<bool name=\"01_mg_mysleskop_complete\">true</bool>", profile);
        Assert.DoesNotContain("Exception", output);
    }
}
