/*
 * Keeps named progress flags and values in a dictionary and converts them to and from XML. Every
 * read and write goes through states, which picks the current profile's dictionary or else a
 * fallback. Values set while no profile is current stay in the fallback and are not seen once a
 * profile is current. Write and Read take the dictionary as an argument, so the caller chooses
 * which one is saved or filled.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

// The player's progress: named bool/float/string values kept with the current profile and saved with it.
public static class GameState
{
    // used while no profile is current
    private static Dictionary<string, object> s_states = new Dictionary<string, object>();

    private static Dictionary<string, object> states
    {
        // Switching the current profile switches which dictionary every method below sees.
        get { return Profiles.current != null ? Profiles.current.states : s_states; }
    }

    public static bool Has(string name)
    {
        return states.ContainsKey(name);
    }

    // null when the state was never set
    public static object Get(string name)
    {
        object value;
        return states.TryGetValue(name, out value) ? value : null;
    }

    public static T Get<T>(string name, T defaultValue)
    {
        object value;
        // The stored type must match T exactly: after Set("x", 0.5f), Get<int>("x", 3) returns 3,
        // not 0.
        return states.TryGetValue(name, out value) && value is T ? (T)value : defaultValue;
    }

    public static void Set(string name)
    {
        Set(name, true);
    }

    public static void Set(string name, bool value)
    {
        // Overwrites whatever value, of whatever type, was stored under that name.
        states[name] = value;
    }

    public static void Set(string name, float value)
    {
        states[name] = value;
    }

    public static void Set(string name, string value)
    {
        states[name] = value;
    }

    // true when the state was not set before and is set now
    public static bool SetIfNot(string name)
    {
        return SetIfNot(name, true);
    }

    public static bool SetIfNot(string name, bool value)
    {
        if (Has(name))
            return false;
        // When the name already exists nothing is changed, even if the stored value differs from
        // the one given.
        Set(name, value);
        return true;
    }

    public static bool SetIfNot(string name, float value)
    {
        if (Has(name))
            return false;
        Set(name, value);
        return true;
    }

    public static void Remove(string name)
    {
        states.Remove(name);
    }

    public static void Reset()
    {
        // Clears only the dictionary current at the time; the fallback or other profiles keep
        // their values.
        states.Clear();
    }

    public static Dictionary<string, object> GetAll()
    {
        // This returns the live dictionary, not a copy, so changes made through it change the
        // state.
        return states;
    }

    // <bool name="...">true</bool>, <float name="...">0.5</float>, <string name="...">text</string>
    public static void Write(XmlElement parent, Dictionary<string, object> values)
    {
        foreach (KeyValuePair<string, object> pair in values)
        {
            // Anything that is neither bool nor float gets the string tag and is cast to string
            // for its text.
            XmlElement element = parent.OwnerDocument.CreateElement(pair.Value is bool ? "bool" : pair.Value is float ? "float" : "string");
            element.SetAttribute("name", pair.Key);
            // The "R" format with the invariant culture lets a float read back to the same value.
            // The decimal separator is always a point, whatever the system locale.
            element.InnerText = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
                : pair.Value is bool ? ((bool)pair.Value ? "true" : "false") : (string)pair.Value;
            parent.AppendChild(element);
        }
    }

    public static void Read(XmlElement parent, Dictionary<string, object> values)
    {
        // The "*" query picks only element children, so text and comments between them are
        // skipped. Values are added to the dictionary without clearing it first.
        foreach (XmlElement element in parent.SelectNodes("*"))
        {
            string text = element.InnerText;
            switch (element.Name)
            {
                // bool.Parse takes "true" or "false" in any letter case and throws FormatException
                // for other text.
                case "bool": values[element.GetAttribute("name")] = bool.Parse(text); break;
                case "float": values[element.GetAttribute("name")] = float.Parse(text, CultureInfo.InvariantCulture); break;
                case "string": values[element.GetAttribute("name")] = text; break;
                // An unknown tag stops the read, and the entries read before it stay in the
                // dictionary.
                default: throw new XmlException("unknown state type " + element.Name);
            }
        }
    }
}
