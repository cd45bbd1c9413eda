using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

// The subtitles of a movie in SubRip (.srt) form: blocks of a number, "00:00:01,500 --> 00:00:04,000" and text lines.
// Update(timeDelta) runs them with the movie: onSubtitleShow when one's start time comes, onSubtitleHide at its end.
public class MovieSubtitles
{
    public class Subtitle
    {
        public float start;
        public float end;
        public string text;
    }

    public Action<Subtitle> onSubtitleShow;
    public Action<Subtitle> onSubtitleHide;

    List<Subtitle> m_subtitles = new List<Subtitle>();
    float m_time;
    int m_next;             // the next subtitle to show
    Subtitle m_shown;

    public bool Load(byte[] data)
    {
        return Parse(Encoding.UTF8.GetString(data));
    }

    // a node of the localization file (table_<name>) whose text is the .srt
    public bool Load(XmlNode node)
    {
        return node != null && Parse(node.InnerText);
    }

    bool Parse(string srt)
    {
        m_subtitles.Clear();
        string[] lines = srt.Trim('\uFEFF').Replace("\r", "").Split('\n');
        for (int i = 0; i < lines.Length; ++i)
        {
            int arrow = lines[i].IndexOf("-->");
            if (arrow < 0)
            {
                continue;
            }
            Subtitle sub = new Subtitle();
            sub.start = ParseTime(lines[i].Substring(0, arrow));
            sub.end = ParseTime(lines[i].Substring(arrow + 3));
            List<string> text = new List<string>();
            while (i + 1 < lines.Length && lines[i + 1].Trim() != string.Empty)
            {
                text.Add(lines[++i].Trim());
            }
            sub.text = string.Join("\n", text.ToArray());
            m_subtitles.Add(sub);
        }
        return m_subtitles.Count > 0;
    }

    // "hh:mm:ss,mmm" (or fewer parts) in seconds
    static float ParseTime(string time)
    {
        float seconds = 0;
        foreach (string part in time.Trim().Replace(',', '.').Split(':'))
        {
            seconds = seconds * 60 + float.Parse(part, CultureInfo.InvariantCulture);
        }
        return seconds;
    }

    // in order of time, from the movie's start
    public void Prepare()
    {
        m_subtitles.Sort((a, b) => a.start.CompareTo(b.start));
        m_time = 0;
        m_next = 0;
        m_shown = null;
    }

    public void Update(float timeDelta)
    {
        m_time += timeDelta;
        if (m_shown != null && m_time >= m_shown.end)
        {
            Hide();
        }
        while (m_next < m_subtitles.Count && m_time >= m_subtitles[m_next].start)
        {
            Subtitle sub = m_subtitles[m_next++];
            if (m_time >= sub.end)
            {
                continue;   // over before it could be shown
            }
            if (m_shown != null)
            {
                Hide();
            }
            m_shown = sub;
            if (onSubtitleShow != null)
            {
                onSubtitleShow(sub);
            }
        }
    }

    void Hide()
    {
        Subtitle sub = m_shown;
        m_shown = null;
        if (onSubtitleHide != null)
        {
            onSubtitleHide(sub);
        }
    }
}
