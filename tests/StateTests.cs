/*
 * Checks how per-profile game states, profile options and installation settings are saved and read
 * back from a save folder that is new for each test instance. The constructor points the engine
 * host at that folder and loads from it before anything is stored, so every test starts with no
 * profiles, no current profile and no app settings. Each test then adds profiles or settings,
 * saves, loads again as the next start would, and asserts on the values, on which profile is
 * current, and on how damaged files are reported.
 */
using System.IO;
using UnityEngine;
using Xunit;

// GameState, Profiles (saved progress and options) and AppState (installation settings).
public class StateTests
{
    /// <summary>
    /// A random name keeps each test instance's save folder apart, because xUnit builds a new
    /// instance for every test.
    /// </summary>
    private readonly string m_save = Path.Combine(Path.GetTempPath(), "rules-state-" + Path.GetRandomFileName());

    public StateTests()
    {
        // The host must point at the new folder first, so that the loads below read this folder
        // and find nothing in it.
        EngineHost.Reset(null, m_save);
        Profiles.Load();    // nothing saved yet: no profiles, none current
        GameState.Reset();  // the states kept while no profile is current
        AppState.Load();
    }

    [Fact]
    public void ProgressAndOptionsSavedWithTheProfileAreThereAfterTheNextStart()
    {
        // The name holds '/' and '?', which cannot appear in a Windows file name, and the
        // assertions after loading check that it comes back unchanged.
        Profile profile = Profiles.AddProfile("Ann / Bob?", true);
        GameState.Set("door_open");
        // The float, string and bool states set here are compared after reloading, so each one
        // must keep its type as well as its value.
        GameState.Set("lever", 0.1f);
        GameState.Set("stage", "pie_layer");
        GameState.Set("hinted", false);
        profile.lastLevel = "13_meadow";
        profile.options.gameType = (int)ProfileOptions.GameType.Hardcore;
        profile.options.musicVolume = 0.3f;
        profile.options.customCursor = false;
        profile.journal.pages.Add("Chapter_01/Story_01_01");
        Profiles.Save();

        Assert.True(Profiles.Load());
        Profile loaded = Profiles.current;
        Assert.Equal("Ann / Bob?", loaded.name);
        Assert.Equal(true, GameState.Get("door_open"));
        Assert.Equal(0.1f, GameState.Get("lever"));
        Assert.Equal("pie_layer", GameState.Get("stage"));
        Assert.Equal(false, GameState.Get("hinted"));
        Assert.Equal("13_meadow", loaded.lastLevel);
        // The loaded option is an int, and this test expects Hardcore to be stored as 2.
        Assert.Equal(2, loaded.options.gameType);
        Assert.Equal(0.3f, loaded.options.musicVolume);
        Assert.False(loaded.options.customCursor);
        Assert.Equal(new[] { "Chapter_01/Story_01_01" }, loaded.journal.pages);
        Assert.Empty(Profiles.corruptProfiles);

        Profiles.ApplyCurrent();    // as App.Init does
        Assert.Equal(0.3f, AudioSystem.MusicVolume);
        // customCursor was set to false, so applying the profile turns it into the system cursor;
        // the flag is inverted on the way.
        Assert.True(App.useSystemCursor);
    }

    [Fact]
    public void EachProfileKeepsItsOwnStatesAndTheLastCurrentOneIsChosenAtTheNextStart()
    {
        Profiles.AddProfile("amy", true);
        GameState.Set("amy_state");
        Profiles.AddProfile("ben", false);      // added, not chosen: amy stays current
        Assert.Equal("amy", Profiles.current.name);
        Profiles.Save();

        Profiles.AddProfile("zoë", true);
        // Making zoë current swaps in her own empty states, so amy's state is no longer visible.
        Assert.False(GameState.Has("amy_state"));
        GameState.Set("zoe_state");
        // Saving only zoë's profile is enough for her to be current at the next load, as the
        // assertion below shows.
        Profiles.current.Save();

        Assert.True(Profiles.Load());
        Assert.Equal("zoë", Profiles.current.name);     // not the first one by name
        Assert.True(GameState.Has("zoe_state"));
        Assert.False(GameState.Has("amy_state"));
    }

    [Fact]
    public void SetIfNotRemoveAndResetChangeOnlyTheCurrentProfilesStates()
    {
        Profile first = Profiles.AddProfile("first", true);
        GameState.Set("shared", 1f);
        Profiles.AddProfile("second", true);

        Assert.True(GameState.SetIfNot("picked"));
        Assert.False(GameState.SetIfNot("picked", false));
        Assert.Equal(true, GameState.Get("picked"));
        // The second profile has no "shared" state of its own, so this returns true even though
        // "first" already holds 1f.
        Assert.True(GameState.SetIfNot("shared", 2f));
        Assert.False(GameState.SetIfNot("shared", 3f));
        Assert.Equal(2f, GameState.Get<float>("shared", 0f));
        // The typed getter returns the given default when the stored value has another type.
        Assert.Equal(5f, GameState.Get<float>("picked", 5f));     // a bool is not a float
        Assert.Null(GameState.Get("never_set"));

        GameState.Remove("picked");
        Assert.False(GameState.Has("picked"));
        GameState.Reset();
        Assert.Empty(GameState.GetAll());
        // Reset cleared only the current profile, so the first profile still holds its own 1f.
        Assert.Equal(1f, first.states["shared"]);
    }

    [Fact]
    public void ADamagedProfileIsReportedWhileTheOthersLoad()
    {
        Profiles.AddProfile("good", true);
        Profiles.AddProfile("cut", false);
        Profiles.Save();
        string dir = Path.Combine(m_save, "profiles");
        string cut = File.ReadAllText(Path.Combine(dir, "cut.xml"));
        // Cutting the file in half leaves invalid XML, and the next file has no options element.
        // The test expects both to be reported as corrupt.
        File.WriteAllText(Path.Combine(dir, "cut.xml"), cut.Substring(0, cut.Length / 2));
        File.WriteAllText(Path.Combine(dir, "no options.xml"), "<profile name=\"no options\"><states /></profile>");
        File.WriteAllText(Path.Combine(m_save, "profiles.ini"), "current=cut\r\n");

        Assert.True(Profiles.Load());
        // The recorded current profile is damaged, so loading falls back to the one that still
        // reads.
        Assert.Equal("good", Profiles.current.name);
        Assert.Equal(new[] { "cut", "no options" }, Profiles.corruptProfiles);

        File.Delete(Path.Combine(dir, "good.xml"));
        Assert.False(Profiles.Load());      // only damaged ones: the main menu asks for a new name
        Assert.Null(Profiles.current);
        Assert.Equal(2, Profiles.corruptProfiles.Count);
    }

    [Fact]
    public void AppStateIsSavedAtOnceAndKeepsItsTypesAtTheNextStart()
    {
        Assert.False(AppState.Has("widescreen"));
        Assert.True(AppState.widescreen);       // the default before App.Init decides
        // Nothing is saved explicitly after this, so the Load below shows that the setter writes
        // the file at once.
        AppState.widescreen = false;
        AppState.Set("solvelix_trial_time", 90f);
        AppState.Set("note", "x=1");

        AppState.Load();
        Assert.False(AppState.widescreen);
        // 90 seconds read back as a float and divided by 60 gives 1.5.
        Assert.Equal(1.5f, (float)AppState.Get("solvelix_trial_time", 0f) / 60);
        Assert.Equal("x=1", AppState.Get("note", null));

        AppState.Reset();
        AppState.Load();
        Assert.False(AppState.Has("widescreen"));
    }

    [Fact]
    public void ADamagedAppStateFileLeavesTheDefaults()
    {
        AppState.widescreen = false;
        // The root element is never closed and "maybe" is not a bool. The assertions below expect
        // the whole file to be dropped, with a warning in the log.
        File.WriteAllText(Path.Combine(m_save, "app_state.xml"), "<app_state><bool name=\"widescreen\">maybe</bool>");

        AppState.Load();
        Assert.False(AppState.Has("widescreen"));
        Assert.True(AppState.widescreen);
        Assert.Contains(EngineHost.log, line => line.StartsWith("Warning: cannot read"));
    }
}
