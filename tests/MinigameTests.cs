/*
 * Each test plays the game through GameRun with a scripted list of click, drag, wait, key and show
 * commands, starting either from a new save folder along the shared s_toTheScope path or from a
 * save placed at a given level with preset profile values. The assertions then read the printed
 * output: the scene stacks from GameRun.Stacks, the last printout from GameRun.Last, and object
 * positions from lines of the form "  name @ x y". Some tests also read the saved profile file
 * profiles/bob.xml inside the save folder.
 */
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
        // wait 60 lets the skip button's cool-down pass before it is clicked; m_buttonYes then
        // confirms the dialog the skip opens.
        string[] commands = s_toTheScope.Concat(new[] { "wait 60", "click m_skipButton", "click m_buttonYes", "wait 5" }).ToArray();

        string output = GameRun.Play(save, commands);

        List<string> stacks = GameRun.Stacks(output);
        // only the last four stacks are compared: the minigame, the yes/no dialog over it, the
        // minigame again after Yes, then the room.
        Assert.Equal(new[] { "01_mg_mysleskop", "01_mg_mysleskop > yesno_dialog", "01_mg_mysleskop", "01_room" }, stacks.Skip(stacks.Count - 4));
        Assert.Contains("  m_portalMgScope @", output);
        // the portal shows somewhere in the output but not in the final printout, so the completed
        // minigame no longer offers its portal in the room.
        Assert.DoesNotContain("  m_portalMgScope @", GameRun.Last(output));
        // completion must reach the profile file, not only the running game.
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

        // each part after a split on "\n> " begins with its command text, so parts starting with
        // "show" are what the two show commands printed.
        string[] shown = output.Split(new[] { "\n> " }, System.StringSplitOptions.None);
        // the first show follows m_parts_1 dragged before m_parts_0, so it must be back at 300 940
        // instead of the 1160 820 it was dropped on.
        Assert.Contains("  m_parts_1 @ 300 940", shown.First(part => part.StartsWith("show")));
        // the second crystal was dropped on 760 960, which the first crystal already took, so it
        // must have flown back to 1600 940.
        Assert.Contains("  m_layerCrystal2 @ 1600 940", shown.Last(part => part.StartsWith("show")));
        Assert.Equal("01_room", GameRun.Stacks(output).Last());
        string profile = File.ReadAllText(Path.Combine(save, "profiles", "bob.xml"));
        Assert.Contains("<bool name=\"01_mg_mysleskop_complete\">true</bool>", profile);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void APlanetDroppedOffItsPlaceIsTakenAgainAndTheFourPlanetsInPlaceShowTheRecipe()
    {
        // the save starts at 18_observatory with 14_glass_sun as the only tool, in slot 0, and the
        // telescope flags already true.
        string save = GameRun.SavedGameAt("18_observatory", "<float name=\"tool_state(14_glass_sun)\">1</float><string name=\"tools\">14_glass_sun</string>" +
            "<bool name=\"18_zoom_telescope_opened\">true</bool><bool name=\"18_zoom_telescope_alredy_open\">true</bool>" +
            "<bool name=\"18_mg_telescope_complete\">true</bool><bool name=\"18_observatoryinput_blocker_trg\">true</bool><bool name=\"18_beany_up\">true</bool>");
        // planet 1 dropped between its orbit's ends stops on the orbit, then goes to its place
        string[] commands = GameRun.Continue.Concat(new[] { "click m_zoneMGPlanets", "wait 2", "click m_slotsEx_0", "click m_zoneApplySun", "wait 2",
            "drag 840 814 960 700", "wait 2", "show", "drag m_layerPlanet1 1080 814", "wait 1",
            "drag 750 854 1170 854", "wait 1", "drag 660 894 1260 894", "wait 1", "drag 570 934 1350 934", "wait 8" }).ToArray();

        string output = GameRun.Play(save, commands);

        // the search starts at the first "\n> show", so only positions printed from that command
        // on count; the planet dropped at 960 700 must sit at 870 821, on its orbit.
        Assert.Contains("  m_layerPlanet1 @ 870 821", output.Substring(output.IndexOf("\n> show", System.StringComparison.Ordinal)));
        // the recipe zone appears only in the last printout's check, after all four planets are
        // dragged to their places.
        Assert.Contains("  m_zoneTakeRecipt @", GameRun.Last(output));
    }

    [Fact]
    public void TheClockTheaterSkippedAfterTheSwordIsTakenStillOpensItsDoor()
    {
        // an empty profile fragment starts the save at the minigame with no extra state.
        string save = GameRun.SavedGameAt("15_mg_clock_theater", "");
        string[] commands = GameRun.Continue.Concat(new[] { "click m_zone_shakeArrow", "wait 1", "drag m_zone_shakeArrow 700 700", "wait 1",
            "drag m_zone_shakeArrow m_zone_insertArrow", "wait 1", "click m_zone_makeMetal", "wait 1", "drag m_zone_takeMetal m_zone_insertMetal", "wait 1",
            "drag m_zone_insertMetal m_zone_shakeArrow", "wait 60", "click m_skipButton", "click m_buttonYes", "wait 3",
            "click m_zone_openDoor", "wait 1", "click m_zone_takeNeedle", "wait 2", "click m_closeButton", "wait 3" }).ToArray();

        string output = GameRun.Play(save, commands);

        // the needle taken behind the door ends the run in the prophet's room.
        Assert.Equal("15_room_prophet", GameRun.Stacks(output).Last());
    }

    [Fact]
    public void TheRatRaceMouseThatRunsOffTheFieldIsBackOnItsStartToBeSentAgain()
    {
        string save = GameRun.SavedGameAt("32_mg_rat_race", "");
        // a way cap turning it right sends the mouse back out of its start
        string[] commands = GameRun.Continue.Concat(new[] { "drag m_wayCaps_1 760 880", "click m_mouse", "wait 6" }).ToArray();

        string output = GameRun.Play(save, commands);

        // after the mouse runs off the field, the last printout must show it back at 1240 880, its
        // start.
        Assert.Contains("  m_mouse @ 1240 880", GameRun.Last(output));
    }

    [Fact]
    public void TheWatergatePlugDroppedOffTheBoardGoesBackAndTheWaterFlowsOnToTheEnd()
    {
        // m_plugins_2 is dragged twice, first to m_cells_1 and then m_cells_2; m_plugins_0 then
        // goes to 1700 300, off the board.
        string save = GameRun.SavedGameAt("24_mg_watergate", "");
        // the last swap lays the way; the plug taken up and dropped off the board stops the water until it is back
        string[] commands = GameRun.Continue.Concat(new[] { "wait 2", "drag m_plugins_2 m_cells_1", "wait 2", "drag m_plugins_2 m_cells_2",
            "drag m_plugins_0 1700 300", "wait 8" }).ToArray();

        string output = GameRun.Play(save, commands);

        // the stack ending at 24_heart_tree shows the water reached the end despite the dropped
        // plug.
        Assert.Equal("24_heart_tree", GameRun.Stacks(output).Last());
    }

    [Fact]
    public void TheScopeWithOnlyItsFirstPartInPlaceStillLetsItsReturnButtonLeaveAfterTheIngameMenu()
    {
        // tool_pieces 2 gives the crystal with both halves, so m_zoneApplyCrystal can be used at
        // once.
        string save = GameRun.SavedGameAt("01_mg_mysleskop", "<float name=\"tool_state(01_crystal)\">1</float><float name=\"tool_pieces(01_crystal)\">2</float><string name=\"tools\">01_crystal</string>");
        // key Escape opens the ingame menu and m_btnContinue closes it before the return button is
        // clicked.
        string[] commands = GameRun.Continue.Concat(new[] { "click m_zoneTakeBracket", "click m_closeButton", "wait 3", "click m_slotsEx_0",
            "click m_zoneApplyCrystal", "wait 1", "drag m_parts_0 760 820", "wait 1", "key Escape", "click m_btnContinue", "click m_returnButton", "wait 3" }).ToArray();

        string output = GameRun.Play(save, commands);

        Assert.Contains("01_room", GameRun.Stacks(output).Last());
        // with only m_parts_0 placed, the profile must not record the minigame as solved.
        Assert.DoesNotContain("01_mg_mysleskop_solved", File.ReadAllText(Path.Combine(save, "profiles", "bob.xml")));
    }

    [Fact]
    public void TheSnakeResetOnItsStartCellCanStillBeDraggedToItsEnd()
    {
        string save = GameRun.SavedGameAt("10_station", "<bool name=\"10_station_active_state_state_visit\">true</bool><bool name=\"10_station_active_state_state_ladder\">true</bool>");
        // each letter maps to a 160-pixel drag from 1000 600; for example 'L' drags to 840 600 and
        // 'D' to 1000 760.
        var drags = new Dictionary<char, string> { { 'L', "drag 1000 600 840 600" }, { 'U', "drag 1000 600 1000 440" }, { 'D', "drag 1000 600 1000 760" }, { 'R', "drag 1000 600 1160 600" } };
        // the 20-letter path becomes 20 drags, all run after the reset.
        string[] commands = GameRun.Continue.Concat(new[] { "click m_zoneMgSnake", "wait 2", "click m_resetButton", "wait 1" })
            .Concat("LUUUULLDDRDLLLUURULU".Select(step => drags[step])).Concat(new[] { "wait 3" }).ToArray();

        string output = GameRun.Play(save, commands);

        // the run must end back on 10_station once the snake reaches its end.
        Assert.Equal("10_station", GameRun.Stacks(output).Last());
    }
}
