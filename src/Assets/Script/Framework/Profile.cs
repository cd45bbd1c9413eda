/*
 * Holds one player's data in memory. Save hands it to Profiles, which writes the document from
 * ToXml, and FromXml builds a new Profile from such a document. Apply pushes the options out to
 * AudioSystem, the screen mode and App's cursor choice. Numbers are written and read with the
 * invariant culture, so a file reads back the same on any locale. GlobalHintData is not part of
 * the XML.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

// One player: options, progress (GameState), journal and last location; saved in one file (see Profiles).
public class Profile
{
    public string name;
    public string lastLevel = string.Empty;
    public ProfileOptions options = new ProfileOptions();
    public Journal journal = new Journal();
    public Dictionary<string, object> states = new Dictionary<string, object>();

    private GlobalHintData m_globalHintData = new GlobalHintData();
    public GlobalHintData GlobalHintData
    {
        get { return m_globalHintData; }
    }

    public Profile(string name)
    {
        this.name = name;
    }

    public void Save()
    {
        Profiles.Save(this);
    }

    public void Apply()
    {
        AudioSystem.MusicVolume = options.musicVolume;
        AudioSystem.SoundVolume = options.soundVolume;
        AudioSystem.InternoiseVolume = options.interNoiseVolume;
        AudioSystem.VoiceVolume = options.voiceVolume;
        UnityEngine.Screen.fullScreen = options.fullScreen;
        // A custom cursor in the options means App does not use the system cursor, hence the
        // negation.
        App.useSystemCursor = !options.customCursor;
    }

    public XmlDocument ToXml()
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("profile");
        doc.AppendChild(root);
        root.SetAttribute("name", name);
        root.SetAttribute("lastLevel", lastLevel);

        XmlElement element = doc.CreateElement("options");
        element.SetAttribute("gameType", options.gameType.ToString(CultureInfo.InvariantCulture));
        // The "R" format writes a float that float.Parse in FromXml turns back into the same
        // value.
        element.SetAttribute("musicVolume", options.musicVolume.ToString("R", CultureInfo.InvariantCulture));
        element.SetAttribute("soundVolume", options.soundVolume.ToString("R", CultureInfo.InvariantCulture));
        element.SetAttribute("interNoiseVolume", options.interNoiseVolume.ToString("R", CultureInfo.InvariantCulture));
        element.SetAttribute("voiceVolume", options.voiceVolume.ToString("R", CultureInfo.InvariantCulture));
        // bool.Parse in FromXml accepts these two strings.
        element.SetAttribute("fullScreen", options.fullScreen ? "true" : "false");
        element.SetAttribute("customCursor", options.customCursor ? "true" : "false");
        root.AppendChild(element);

        element = doc.CreateElement("states");
        // The states go through GameState.Write here and come back through GameState.Read in
        // FromXml.
        GameState.Write(element, states);
        root.AppendChild(element);

        element = doc.CreateElement("journal");
        // Pages and goals are separate child elements in list order; FromXml selects each kind by
        // path, so the order within each kind is kept.
        foreach (string page in journal.pages)
            element.AppendChild(doc.CreateElement("page")).InnerText = page;
        foreach (string goal in journal.goals)
            element.AppendChild(doc.CreateElement("goal")).InnerText = goal;
        root.AppendChild(element);
        return doc;
    }

    // throws on a damaged file
    public static Profile FromXml(XmlDocument doc)
    {
        XmlElement root = doc.DocumentElement;
        // The name must not be empty, because Profiles keys both the file name and the
        // current-profile lookup on it.
        if (root.Name != "profile" || root.GetAttribute("name").Length == 0)
            throw new XmlException("not a profile");
        Profile profile = new Profile(root.GetAttribute("name"));
        profile.lastLevel = root.GetAttribute("lastLevel");

        // With no options element the cast gives null and GetAttribute throws; a missing attribute
        // reads as empty, and Parse throws on it. These exceptions are the damaged-file case that
        // Profiles.Load catches.
        XmlElement element = (XmlElement)root.SelectSingleNode("options");
        ProfileOptions options = profile.options;
        // gameType is stored as the plain int, so -1 (not chosen yet) survives a save and load.
        options.gameType = int.Parse(element.GetAttribute("gameType"), CultureInfo.InvariantCulture);
        options.musicVolume = float.Parse(element.GetAttribute("musicVolume"), CultureInfo.InvariantCulture);
        options.soundVolume = float.Parse(element.GetAttribute("soundVolume"), CultureInfo.InvariantCulture);
        options.interNoiseVolume = float.Parse(element.GetAttribute("interNoiseVolume"), CultureInfo.InvariantCulture);
        options.voiceVolume = float.Parse(element.GetAttribute("voiceVolume"), CultureInfo.InvariantCulture);
        options.fullScreen = bool.Parse(element.GetAttribute("fullScreen"));
        options.customCursor = bool.Parse(element.GetAttribute("customCursor"));

        GameState.Read((XmlElement)root.SelectSingleNode("states"), profile.states);

        foreach (XmlElement page in root.SelectNodes("journal/page"))
            profile.journal.pages.Add(page.InnerText);
        foreach (XmlElement goal in root.SelectNodes("journal/goal"))
            profile.journal.goals.Add(goal.InnerText);
        return profile;
    }
}
