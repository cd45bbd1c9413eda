using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The game's texts by table and key, read from an XML file:
// <Localization><table_common><string key="loading">Loading...</string>...</table_common>...</Localization>
public static class Localization
{
    public enum Language
    {
        EN,
        RU,
        KO
    }

    public static Language currentLanguage { get; set; }

    // the Resources folder of the current language (text/en), where subtitles are looked for
    public static string rootDirectory { get; private set; }

    // the external localization file when the game was started with one
    public static XmlDocument extLocKit { get; private set; }

    private static Dictionary<string, Dictionary<string, string>> s_tables = new Dictionary<string, Dictionary<string, string>>();

    // from a text asset in Resources, e.g. "text/en"
    public static void Init(string resourcePath)
    {
        rootDirectory = resourcePath;
        extLocKit = null;
        s_tables.Clear();
        TextAsset asset = Resources.Load(resourcePath) as TextAsset;
        if (asset == null)
        {
            Debug.LogWarning("no localization " + resourcePath);
            return;
        }
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(asset.text);
        ReadTables(doc);
    }

    public static void Init(XmlDocument doc)
    {
        extLocKit = doc;
        s_tables.Clear();
        ReadTables(doc);
    }

    private static void ReadTables(XmlDocument doc)
    {
        foreach (XmlElement table in doc.DocumentElement.SelectNodes("*"))
        {
            if (!table.Name.StartsWith("table_"))
                continue;
            Dictionary<string, string> strings = new Dictionary<string, string>();
            foreach (XmlElement entry in table.SelectNodes("string"))
                strings[entry.GetAttribute("key")] = entry.InnerText;
            s_tables[table.Name.Substring("table_".Length)] = strings;
        }
    }

    public static string GetString(string key)
    {
        return GetString(key, "common");
    }

    // a missing text shows as its key
    public static string GetString(string key, string table)
    {
        Dictionary<string, string> strings;
        string value;
        if (s_tables.TryGetValue(table, out strings) && strings.TryGetValue(key, out value))
            return value;
        return key;
    }

    // null when there is no such table
    public static Dictionary<string, string>.KeyCollection TableKeys(string table)
    {
        Dictionary<string, string> strings;
        return s_tables.TryGetValue(table, out strings) ? strings.Keys : null;
    }
}
