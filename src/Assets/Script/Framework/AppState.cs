/*
 * Keeps installation-wide settings in a static name-to-value map and writes the whole map to an
 * XML file in the persistent data folder after every Set or Reset. Get returns only defaults until
 * Load has run. Turning the map into XML and back is left to GameState.Read and Write.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

// Settings of the installation (not of a profile), saved at once in <persistentDataPath>/app_state.xml.
public static class AppState
{
    private static Dictionary<string, object> s_states = new Dictionary<string, object>();

    private static string path
    {
        get { return Path.Combine(Application.persistentDataPath, "app_state.xml"); }
    }

    public static bool widescreen
    {
        // True until set; the cast needs the stored value to be a bool.
        get { return (bool)Get("widescreen", true); }
        set { Set("widescreen", value); }
    }

    public static void Load()
    {
        s_states.Clear();
        // No file means every setting keeps its default.
        if (!File.Exists(path))
            return;
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            GameState.Read(doc.DocumentElement, s_states);
        }
        catch (System.Exception e)
        {
            // A file that fails to parse is dropped as a whole, so defaults apply rather than a
            // half-read map.
            s_states.Clear();
            Debug.LogWarning("cannot read " + path + ": " + e.Message);
        }
    }

    private static void Save()
    {
        XmlDocument doc = new XmlDocument();
        doc.AppendChild(doc.CreateElement("app_state"));
        GameState.Write(doc.DocumentElement, s_states);
        // Creates the folder if it does not exist yet, so the first save can write.
        Directory.CreateDirectory(Application.persistentDataPath);
        doc.Save(path);
    }

    public static bool Has(string name)
    {
        return s_states.ContainsKey(name);
    }

    public static object Get(string name, object defaultValue)
    {
        object value;
        return s_states.TryGetValue(name, out value) ? value : defaultValue;
    }

    public static void Set(string name, bool value)
    {
        s_states[name] = value;
        Save();
    }

    public static void Set(string name, float value)
    {
        s_states[name] = value;
        Save();
    }

    public static void Set(string name, string value)
    {
        s_states[name] = value;
        Save();
    }

    public static void Reset()
    {
        s_states.Clear();
        Save();
    }
}
