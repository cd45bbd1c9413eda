using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The first location (01_room) as a user plays it: a tool found into the inventory, used in a close-up, a wrong
// tool, the hint.
public class LocationTests
{
    // from a first start into the room, its first visit done (the master, whom the room sends the player to first)
    private static readonly string[] s_toRoom = BootTests.FirstStart.Concat(new[] { "click m_playButton", "click m_checkBoxRegular",
        "click m_buttonOK", "click skip_button", "wait 2", "click m_buttonNo", "click m_zoomMaster", "wait 1", "click m_zonePortalBack", "wait 1" }).ToArray();
    // the umbrella closed, taken and flown to the inventory
    private static readonly string[] s_umbrellaFound = { "click m_zoneCloseUmbrella", "click m_zoneTakeUmbrella", "click m_closeButton", "wait 2" };

    private readonly string m_save = GameRun.NewSaveFolder();

    // what the player printed after each command given after the way to the room (and the umbrella found)
    private List<string> Play(params string[] commands)
    {
        string output = GameRun.Play(m_save, s_toRoom.Concat(s_umbrellaFound).Concat(commands).ToArray());
        Assert.DoesNotContain("Exception", output);
        return Printouts(output).Skip(s_toRoom.Length).ToList();
    }

    // what the player printed after each command, without the command
    private static List<string> Printouts(string output)
    {
        return output.Split(new[] { "\n> " }, StringSplitOptions.None).Skip(1).Select(p => p.Substring(p.IndexOf('\n') + 1)).ToList();
    }

    [Fact]
    public void AFoundToolFliesFromTheToolFoundScreenIntoASlotOfTheInventory()
    {
        List<string> after = Play();
        Assert.Contains("m_zoneTakeUmbrella", after[0]);
        Assert.Contains("stack: 01_room > tool_found_screen", after[1]);
        Assert.Contains("text m_toolNameTitle: \"Umbrella\"", after[1]);
        Assert.DoesNotContain("[tool_01_umbrella]", after[1]);
        Assert.Matches(@"\n  m_slotsEx_0 @ \d+ \d+ \[tool_01_umbrella\]\n", after[3]);
        Assert.DoesNotContain("m_zoneTakeUmbrella", after[3]);
    }

    [Fact]
    public void TheRightToolUsedInAZoomDoesItsTaskWhichStaysDoneAfterLeavingAndAfterARestart()
    {
        List<string> after = Play("click m_zoomCabinetOiler", "click m_slotsEx_0", "click m_zoneApplyUmbrella", "click close_button",
            "click m_zoomCabinetOiler", "quit");
        Assert.Contains("stack: 01_room > 01_zoom_cabinet_oiler\n", after[4]);
        Assert.Contains("in hand: tool_01_umbrella", after[5]);
        Assert.DoesNotContain("m_zoneApplyUmbrella", after[6]);
        Assert.Contains("m_zonePullUmbrella", after[6]);
        Assert.DoesNotContain("tool_01_umbrella", after[6]);             // used up
        Assert.Contains("stack: 01_room\n", after[7]);                   // the zoom closes back to its room
        Assert.Contains("m_layerCellarCabinetUmbrella", after[7]);       // which shows the umbrella put in
        Assert.Contains("m_zonePullUmbrella", after[8]);
        Assert.DoesNotContain("m_zoneApplyUmbrella", after[8]);

        List<string> again = Printouts(GameRun.Play(m_save, "click m_back", "wait 7", "click m_playButton", "wait 1", "click m_zoomCabinetOiler"));
        Assert.Contains("stack: 01_room\n", again[2]);
        Assert.Contains("m_layerCellarCabinetUmbrella", again[2]);
        Assert.DoesNotContain("m_zoneTakeUmbrella", again[2]);
        Assert.Contains("m_zonePullUmbrella", again[4]);
        Assert.DoesNotContain("m_zoneApplyUmbrella", again[4]);
    }

    [Fact]
    public void AWrongToolShowsTheWrongToolTipAndGoesBackToItsSlot()
    {
        string last = Play("click m_zoomMaster", "click m_slotsEx_0", "click m_zoneApplyOiler").Last();
        Assert.Contains("text m_tipText: \"That won't work here.\"", last);
        Assert.Matches(@"\n  m_slotsEx_0 @ \d+ \d+ \[tool_01_umbrella\]\n", last);
        Assert.Contains("m_zoneApplyOiler", last);
    }

    [Fact]
    public void TheHintShowsWhereTheToolInTheInventoryCanBeUsed()
    {
        List<string> after = Play("click m_zoomCabinetOiler", "click m_hintButton");
        string zone = Regex.Match(after[4], @"\n  m_zoneApplyUmbrella @ (\d+ \d+)").Groups[1].Value;
        Assert.NotEmpty(zone);
        Assert.Contains("\n  m_hintCircle @ " + zone + "\n", after[5]);
    }

    // level 30: the pipe cleared with the crowbar, the crowbar taken back for later, the level entered again
    [Fact]
    public void TheClearedPipeKeepsItsExitWhenTheCrowbarIsTakenBackAndTheLevelIsEnteredAgain()
    {
        string save = GameRun.SavedGameAt("30_pipe", "<float name=\"tool_state(29_chisel)\">1</float><float name=\"tool_state(29_crowbar)\">1</float>" +
            "<string name=\"tools\">29_chisel,29_crowbar</string><bool name=\"29_pump_in_work\">true</bool>");
        string played = GameRun.Play(save, GameRun.Continue.Concat(new[] { "click m_slotsEx_1", "click m_zoneApplyChisel", "wait 2", "click m_zoneTakeIron",
            "wait 2", "click m_closeButton", "wait 2", "click m_slotsEx_0", "click m_zoneLever", "wait 3", "click m_zoneTakeCrowbar", "wait 2", "click m_closeButton", "quit" }).ToArray());
        string again = GameRun.Play(save, GameRun.Continue);
        Assert.DoesNotContain("Exception", played + again);
        Assert.Contains("stack: 30_pipe\n", GameRun.Last(again));
        Assert.Contains("m_portal31 @", GameRun.Last(again));
        Assert.DoesNotContain("m_animationSmoke @", GameRun.Last(again));
    }

    // the return button after a fluzzie has flown leaves the swamp, which disables it; the next level shows it again and it must work
    [Fact]
    public void TheReturnButtonThatTheSwampDisabledLeadsBackAgainFromTheNextLevel()
    {
        string save = GameRun.SavedGameAt("19_zoom_swamp", "");
        string output = GameRun.Play(save, GameRun.Continue.Concat(new[] { "click m_zoneGetFluzzie16", "wait 2", "click m_returnButton", "wait 4",
            "click m_returnButton", "wait 3" }).ToArray());
        Assert.Contains("19_tree_roots", GameRun.Stacks(output));
        Assert.Equal("16_dais", GameRun.Stacks(output).Last());
    }

    [Fact]
    public void TheCapsuleOpenedInTheMailZoomLetsItsTetrisPieceBeZoomedIntoOnceItHasOpened()
    {
        string save = GameRun.SavedGameAt("12_hangar", "<float name=\"tool_state(12_sand)\">1</float><string name=\"tools\">12_sand</string>");
        string output = GameRun.Play(save, GameRun.Continue.Concat(new[] { "click skip_button", "wait 2", "click zone_scrolled_left", "wait 3",
            "click m_zoneZoomMail", "wait 2", "click m_zoneOpenCover", "wait 3", "click m_slotsEx_0", "click m_zoneApplySand", "wait 5",
            "click m_zoneTurnClock", "wait 10", "click m_zoneOpenColbWithTetris", "wait 5", "click m_zoneZoomTetris", "wait 2" }).ToArray());
        Assert.Equal("12_hangar > 12_zoom_mail > 12_zoom_colb_with_teris", GameRun.Stacks(output).Last());
    }
}
