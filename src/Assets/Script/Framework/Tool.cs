using UnityEngine;

// An inventory item, registered once by App._RegisterTools. Its state and found pieces live in GameState
// (so they are saved with the profile); state 0 means used up, any other state means it is in the inventory.
public class Tool
{
    public static class State
    {
        public const int Found = 1;
        public const int New = 2;
        // the robot's tool once shown to its place (RobotInventoryPanel.RemoveTool): used up
        public const int Shown = 0;
    }

    private string m_name;
    private string m_iconPath;
    private string m_imagePath;
    private Texture m_icon;
    private Texture m_image;
    /// <summary>
    /// Defaults to one piece. The count found so far is kept separately in GameState.
    /// </summary>
    private int m_pieces = 1;
    private string m_localizedName;
    private bool m_flying = false;

    public Tool(string name, string iconPath, string imagePath)
    {
        m_name = name;
        m_iconPath = iconPath;
        m_imagePath = imagePath;
    }

    public string name
    {
        get { return m_name; }
    }

    public Texture icon
    {
        get
        {
            // Loaded on first use. A null result is requested again on the next access.
            if (m_icon == null)
            {
                m_icon = WebPTexturesCache.GetTextureEx(m_iconPath);
            }
            return m_icon;
        }
    }

    public Texture image
    {
        get
        {
            if (m_image == null)
            {
                m_image = WebPTexturesCache.GetTextureEx(m_imagePath);
            }
            return m_image;
        }
    }

    public string localizedName
    {
        get { return m_localizedName; }
        set { m_localizedName = value; }
    }

    // on its way to the inventory panel (shown by ToolFoundScreen, not in a slot yet)
    public bool flying
    {
        get { return m_flying; }
        set { m_flying = value; }
    }

    public int pieces
    {
        get { return m_pieces; }
        set { m_pieces = value; }
    }

    public int piecesFound
    {
        // Stored in GameState as a float and truncated to int. The key looks like
        // "tool_pieces(01_umbrella)", and it reads 0 when missing.
        get { return (int)GameState.Get<float>("tool_pieces(" + m_name + ")", 0f); }
        set { GameState.Set("tool_pieces(" + m_name + ")", value); }
    }

    public int state
    {
        // A missing key reads 0, which is State.Shown.
        get { return (int)GameState.Get<float>("tool_state(" + m_name + ")", 0f); }
        set { GameState.Set("tool_state(" + m_name + ")", value); }
    }
}
