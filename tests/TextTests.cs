/*
 * Checks StringTable, which reads and writes key=value .ini files, and Localization, which fills
 * its text tables from resources or from an XML document. Each test instance gets a new folder
 * that is created up front, because one test writes its input file straight into it. Lookups that
 * miss are expected to fall back to an empty string, the key itself or null, depending on the
 * call.
 */
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using Xunit;

// StringTable (the .ini files) and Localization (the game's texts).
public class TextTests
{
    private readonly string m_save = Path.Combine(Path.GetTempPath(), "rules-text-" + Path.GetRandomFileName());

    public TextTests()
    {
        EngineHost.Reset(null, m_save);
        Directory.CreateDirectory(m_save);
    }

    [Fact]
    public void AnIniFileGivesItsKeysTrimmedAndSkipsCommentsAndSections()
    {
        string path = Path.Combine(m_save, "app.ini");
        // The input has a section header, ';' and '#' comments, a padded pair, a blank line, a
        // value holding '=', a line with no key and a line with no '='. Only "language" and "URL"
        // are expected to survive, with their keys in file order.
        File.WriteAllText(path, "[game]\r\n; language=RU\r\n# CheckControl=1\r\n  language = KO \r\n\r\nURL=http://x.org/?a=b\r\n=orphan\r\nno value line\n");
        StringTable table = new StringTable();
        table.Load(path);

        Assert.Equal("KO", table.GetString("language"));
        // Only the first '=' splits the line, so the rest of the URL stays in the value.
        Assert.Equal("http://x.org/?a=b", table["URL"]);
        Assert.False(table.HasString("CheckControl"));
        Assert.False(table.HasString("; language"));
        // A missing key gives an empty string, not null.
        Assert.Equal(string.Empty, table.GetString("GameVersion"));
        Assert.Equal(new[] { "language", "URL" }, table.keys);
    }

    [Fact]
    public void ASavedTableLoadsBackIntoANewFolder()
    {
        StringTable table = new StringTable();
        table.SetString("current_scr", "forest.ogv");
        table.SetString("current", "Ann / Bob");
        // The "new" folder does not exist yet, so Save has to create it.
        string path = Path.Combine(m_save, "new", "app.config");
        table.Save(path, true, Encoding.ASCII);

        StringTable loaded = new StringTable();
        loaded.Load(path);
        Assert.Equal("forest.ogv", loaded.GetString("current_scr"));
        Assert.Equal("Ann / Bob", loaded.GetString("current"));
    }

    [Fact]
    public void TextsFromResourcesFallBackToTheirKey()
    {
        Localization.Init("text/en");

        Assert.Equal("Loading...", Localization.GetString("loading"));
        // The second argument names the table, "tips" here; without it the lookup goes to
        // "common".
        Assert.Equal("Some pieces of this item are still missing.", Localization.GetString("incomplete_tool", "tips"));
        Assert.Equal("incomplete_tool", Localization.GetString("incomplete_tool"));    // in tips, not in common
        // A key missing from the named table comes back as the key itself.
        Assert.Equal("loading", Localization.GetString("loading", "credits"));
        // An unknown table gives null instead of an empty list.
        Assert.Null(Localization.TableKeys("mpx"));
        Assert.Contains("want_tutorial", Localization.TableKeys("tutorial"));
        Assert.Equal("text/en", Localization.rootDirectory);
        Assert.Null(Localization.extLocKit);

        Localization.Init("text/xx");
        // An unknown root logs a warning and leaves no tables, so even "loading" falls back to its
        // key.
        Assert.Equal("loading", Localization.GetString("loading"));
        Assert.Contains("Warning: no localization text/xx", EngineHost.log);
    }

    [Fact]
    public void AnExternalLocalizationFileReplacesTheTablesAndIsKeptForSubtitlesAndGuide()
    {
        Localization.Init("text/en");
        XmlDocument doc = new XmlDocument();
        // Each table is an element named "table_" plus the table's name. The strategy_guide
        // element is not a table, but it stays reachable through the document that is kept.
        doc.LoadXml("<Localization><table_common><string key=\"window_title_se\">Iron Lord</string></table_common>"
            + "<strategy_guide><chapter /></strategy_guide><table_credits><string key=\"a\">A</string><string key=\"b\">B</string></table_credits></Localization>");
        Localization.Init(doc);

        // The document is kept by reference, not copied.
        Assert.Same(doc, Localization.extLocKit);
        Assert.Equal("Iron Lord", Localization.GetString("window_title_se"));
        Assert.Equal("loading", Localization.GetString("loading"));     // the old tables are gone
        Assert.Equal(new[] { "a", "b" }, Localization.TableKeys("credits"));
    }
}
