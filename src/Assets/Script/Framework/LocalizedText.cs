/*
 * Fills a TextMesh from Localization, either through Create or in Start for a key set in the
 * inspector. After the text is set, the mesh's AlignWords wraps it when a positive width is given.
 * Setting alignWords later rewraps at once.
 */
using UnityEngine;

// A text mesh showing the string of a key of a localization table, broken into lines of alignWords width (if set).
public class LocalizedText : GameElement
{
    [SerializeField]
    private string m_key = string.Empty;
    [SerializeField]
    private string m_table = string.Empty;
    [SerializeField]
    private float m_alignWords = 0;

    public static LocalizedText Create(string key, string table)
    {
        GameObject obj = new GameObject(key);
        TextMesh mesh = obj.AddComponent<TextMesh>();
        GameObjectExtensions.GetComponent<MeshRenderer>(obj);
        LocalizedText text = obj.AddComponent<LocalizedText>();
        text.m_key = key;
        text.m_table = table;
        // Create sets the text at once, so it shows before Start runs; Start then repeats the
        // lookup and applies the alignment.
        mesh.text = Localization.GetString(key, table);
        return text;
    }

    private void Start()
    {
        if (!string.IsNullOrEmpty(m_key))
        {
            Text = Localization.GetString(m_key, m_table);
            Autoalign();
        }
    }

    private TextMesh textMesh
    {
        get { return GameObjectExtensions.GetComponent<TextMesh>(gameObject); }
    }

    public string Text
    {
        get { return textMesh.text; }
        set { textMesh.text = value; }
    }

    public float alignWords
    {
        get { return m_alignWords; }
        set
        {
            m_alignWords = value;
            Autoalign();
        }
    }

    public void Autoalign()
    {
        // A zero or negative width leaves the text's lines as given.
        if (m_alignWords > 0)
        {
            textMesh.AlignWords(m_alignWords);
        }
    }
}
