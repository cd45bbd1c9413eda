// Part of the stand-in for the Unity engine: 3D text and fonts keep their settings; nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }

        public Material material { get; set; }
    }

    public sealed class TextMesh : Component
    {
        string m_text = "";

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}
