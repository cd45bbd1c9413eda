/*
 * Load merges a file's lines into the dictionary without clearing it, and later lines overwrite
 * earlier keys. Save writes every pair back as key=value with CRLF endings, so the comments and
 * sections that Load skipped are not kept.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

// key=value lines (app.ini, links.ini, play.url, ...); blank lines, [sections] and lines starting with ; or # are skipped.
public class StringTable
{
    private Dictionary<string, string> m_strings = new Dictionary<string, string>();

    public Dictionary<string, string>.KeyCollection keys
    {
        get { return m_strings.Keys; }
    }

    public string this[string key]
    {
        get { return GetString(key); }
    }

    public void Load(string path)
    {
        foreach (string line in File.ReadAllLines(path))
        {
            string text = line.Trim();
            int split = text.IndexOf('=');
            // A line without '=' (index -1) or one starting with it (index 0, an empty key) is
            // skipped.
            if (split <= 0 || text.StartsWith(";") || text.StartsWith("#") || text.StartsWith("["))
                continue;
            // Only the first '=' splits the line, so a=b=c stores key a with value b=c.
            m_strings[text.Substring(0, split).Trim()] = text.Substring(split + 1).Trim();
        }
    }

    public void Save(string path, bool createDirectory, Encoding encoding)
    {
        if (createDirectory)
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<string, string> pair in m_strings)
            text.Append(pair.Key).Append('=').Append(pair.Value).Append("\r\n");
        File.WriteAllText(path, text.ToString(), encoding);
    }

    public bool HasString(string key)
    {
        return m_strings.ContainsKey(key);
    }

    // an empty string for a missing key
    public string GetString(string key)
    {
        // The result is also empty for a missing key, so use HasString to tell a missing key from
        // an empty value.
        string value;
        return m_strings.TryGetValue(key, out value) ? value : string.Empty;
    }

    public void SetString(string key, string value)
    {
        m_strings[key] = value;
    }
}
