using UnityEngine;

// A zone that opens its web link when clicked.
public class LinkZone : ActiveZone
{
    [SerializeField]
    private string m_link = string.Empty;

    public string link
    {
        get { return m_link; }
        set { m_link = value; }
    }

    public override void LeftMouseClick(Vector2 mp)
    {
        base.LeftMouseClick(mp);
        if (!string.IsNullOrEmpty(m_link))
        {
            Application.OpenURL(m_link);
        }
    }
}
