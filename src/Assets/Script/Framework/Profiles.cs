/*
 * Keeps the profiles and the current one in static fields. Load rebuilds both from disk, and the
 * other calls change them in memory and write files. AddProfile writes nothing itself, so a caller
 * must Save afterwards, as ProfilesScreen does. SetCurrent and DeleteProfile rewrite the index at
 * once. Names are unique in the list, because AddProfile drops a profile that has the same name.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

// The players' profiles. Files under GetSavePath() (= Application.persistentDataPath):
//   profiles.ini               current=<name of the current profile>
//   profiles/<name>.xml        one profile (name escaped as in a URI), see Profile.ToXml
public static class Profiles
{
    private static List<Profile> s_profiles = new List<Profile>();
    private static Profile s_current = null;

    // names of profiles whose files could not be read by Load
    private static List<string> s_corruptProfiles = new List<string>();
    public static List<string> corruptProfiles
    {
        get { return s_corruptProfiles; }
    }

    public static Profile current
    {
        get { return s_current; }
    }

    public static List<Profile> profiles
    {
        // Callers get a copy of the list, so they cannot add or remove profiles behind this class;
        // the Profile objects themselves are shared.
        get { return new List<Profile>(s_profiles); }
    }

    public static string GetSavePath()
    {
        return Application.persistentDataPath;
    }

    private static string profilesPath
    {
        get { return Path.Combine(GetSavePath(), "profiles"); }
    }

    private static string indexPath
    {
        get { return Path.Combine(GetSavePath(), "profiles.ini"); }
    }

    private static string GetProfilePath(string name)
    {
        // Escaping keeps any name a valid file name: "a/b" becomes "a%2Fb.xml".
        return Path.Combine(profilesPath, System.Uri.EscapeDataString(name) + ".xml");
    }

    // true when a current profile was found
    public static bool Load()
    {
        s_profiles.Clear();
        s_corruptProfiles.Clear();
        s_current = null;
        if (!Directory.Exists(profilesPath))
            return false;

        string[] files = Directory.GetFiles(profilesPath, "*.xml");
        // GetFiles does not promise an order, so the ordinal sort makes the list order, and the
        // fallback current profile, the same on every run.
        System.Array.Sort(files, System.StringComparer.Ordinal);
        foreach (string file in files)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading fetches no external DTDs or entities.
                doc.XmlResolver = null;
                doc.LoadXml(File.ReadAllText(file));    // Load(file) would take the escaped name as a URI
                s_profiles.Add(Profile.FromXml(doc));
            }
            catch (System.Exception e)
            {
                // The name reported is taken from the file name, because the file's contents could
                // not be read.
                string name = System.Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(file));
                s_corruptProfiles.Add(name);
                Debug.LogWarning("profile " + name + " is corrupt: " + e.Message);
            }
        }

        string currentName = null;
        if (File.Exists(indexPath))
        {
            StringTable index = new StringTable();
            index.Load(indexPath);
            currentName = index.GetString("current");
        }
        // A missing index leaves currentName null, which matches no profile, because FromXml turns
        // down empty names; the first profile is then used.
        s_current = s_profiles.Find(p => p.name == currentName);
        if (s_current == null && s_profiles.Count > 0)
            s_current = s_profiles[0];
        return s_current != null;
    }

    public static void Save()
    {
        foreach (Profile profile in s_profiles)
            WriteProfile(profile);
        WriteIndex();
    }

    public static void Save(Profile profile)
    {
        WriteProfile(profile);
        WriteIndex();
    }

    private static void WriteProfile(Profile profile)
    {
        // CreateDirectory does nothing if the directory exists, and Save overwrites an older file
        // of the same name.
        Directory.CreateDirectory(profilesPath);
        profile.ToXml().Save(GetProfilePath(profile.name));
    }

    private static void WriteIndex()
    {
        StringTable index = new StringTable();
        // With no current profile, the index holds an empty name, which Load matches to no
        // profile.
        index.SetString("current", s_current != null ? s_current.name : string.Empty);
        index.Save(indexPath, true, Encoding.UTF8);
    }

    public static Profile AddProfile(string name, bool makeCurrent)
    {
        s_profiles.RemoveAll(p => p.name == name);
        Profile profile = new Profile(name);
        // The new profile takes the present screen mode, so Apply does not switch between full
        // screen and windowed.
        profile.options.fullScreen = UnityEngine.Screen.fullScreen;
        s_profiles.Add(profile);
        if (makeCurrent)
        {
            s_current = profile;
            // Only the in-memory current changes here; the index is written on the next Save.
            profile.Apply();
        }
        return profile;
    }

    public static void SetCurrent(Profile profile)
    {
        s_current = profile;
        profile.Apply();
        WriteIndex();
    }

    // the profile and its file go; the first one left (if any) becomes the current one
    public static void DeleteProfile(Profile profile)
    {
        s_profiles.Remove(profile);
        File.Delete(GetProfilePath(profile.name));
        if (s_current == profile)
        {
            // The first remaining profile in list order takes over and its options are applied;
            // with none left, current is null and nothing is applied.
            s_current = s_profiles.Count > 0 ? s_profiles[0] : null;
            ApplyCurrent();
        }
        WriteIndex();
    }

    public static void ApplyCurrent()
    {
        if (s_current != null)
            s_current.Apply();
    }
}
