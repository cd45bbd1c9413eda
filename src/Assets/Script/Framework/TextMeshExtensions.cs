/*
 * Builds and lays out TextMesh objects. CreateTextMesh loads a font from Resources, gives the mesh
 * its own material and can wrap the text through AlignWords. AlignWords calls Wrap, which turns
 * the estimated character width into a count of characters per line, and it rewraps at a smaller
 * size until the lines fit a given height. The two fades replace any ColorChanger already on the
 * object, so an earlier fade stops. GetObjects filters the text's descendants.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Text helpers. Nothing measures glyphs here, so a character is taken as half a line high,
// a line being fontSize (40 when unset) * characterSize / 10 units, times the object's scale.
public static class TextMeshExtensions
{
    public const string FONTS_PATH = "gui/font/";

    public static TextMesh CreateTextMesh(string text, string fontName, float characterSize, bool bold, float alignWidth, string name)
    {
        GameObject obj = new GameObject(string.IsNullOrEmpty(name) ? "text" : name);
        TextMesh mesh = obj.AddComponent<TextMesh>();
        MeshRenderer renderer = GameObjectExtensions.GetComponent<MeshRenderer>(obj);
        Font font = Resources.Load(FONTS_PATH + fontName) as Font;
        mesh.font = font;
        mesh.characterSize = characterSize;
        mesh.fontStyle = bold ? FontStyle.Bold : FontStyle.Normal;
        // The material is a copy, so a change to this text's material leaves the font's material
        // and other texts alone. A font without a material uses the built-in GUI/Text Shader.
        renderer.sharedMaterial = font != null && font.material != null ? new Material(font.material) : new Material(Shader.Find("GUI/Text Shader"));
        mesh.text = text;
        if (alignWidth > 0)
        {
            mesh.AlignWords(alignWidth);
        }
        return mesh;
    }

    // breaks the text into lines no wider than width; with a height, makes the characters smaller until the lines fit
    public static void AlignWords(this TextMesh mesh, float width, float height = 0)
    {
        // Newlines become spaces, so an earlier wrap is undone and the whole text is wrapped
        // again.
        string text = mesh.text.Replace("\n", " ");
        mesh.text = Wrap(mesh, text, width);
        // Each pass shrinks the characters by 10% and wraps the same text again, stopping at a
        // character size of 0.1. Example: with fontSize 40, characterSize 1, scale 1 and
        // lineSpacing 1, a line is 4 units high, so 3 lines need 12; with height 10 the size drops
        // to 0.9 and the lines are 3.6 high.
        while (height > 0 && mesh.characterSize > 0.1f && mesh.text.Split('\n').Length * LineHeight(mesh) * mesh.lineSpacing > height)
        {
            mesh.characterSize *= 0.9f;
            mesh.text = Wrap(mesh, text, width);
        }
    }

    private static float LineHeight(TextMesh mesh)
    {
        return (mesh.fontSize > 0 ? mesh.fontSize : 40) * mesh.characterSize / 10 * mesh.transform.lossyScale.y;
    }

    private static string Wrap(TextMesh mesh, string text, float width)
    {
        float charWidth = LineHeight(mesh) / 2 * mesh.transform.lossyScale.x / mesh.transform.lossyScale.y;
        // The count is rounded down and is at least 1, and the tiny floor keeps a zero width from
        // dividing by zero. Example: width 20 and character width 1.8 give 11 characters per line.
        int perLine = Mathf.Max(1, (int)(width / Mathf.Max(charWidth, 0.0001f)));
        StringBuilder result = new StringBuilder();
        int lineLength = 0;
        foreach (string word in text.Split(' '))
        {
            // Repeated spaces give empty entries, which are dropped, so the output has single
            // spaces.
            if (word.Length == 0)
            {
                continue;
            }
            // A word longer than perLine is not broken; it starts a new line and overflows that
            // line.
            if (lineLength > 0 && lineLength + 1 + word.Length > perLine)
            {
                result.Append('\n');
                lineLength = 0;
            }
            else if (lineLength > 0)
            {
                result.Append(' ');
                ++lineLength;
            }
            result.Append(word);
            lineLength += word.Length;
        }
        return result.ToString();
    }

    // the text's colour goes from transparent to the given opacity in time seconds
    public static void FadeInOldWay(this TextMesh mesh, float to, float time)
    {
        // Only the alpha is forced to 0; the red, green and blue of the current material are kept.
        Color from = mesh.renderer.sharedMaterial.color;
        from.a = 0;
        Color target = from;
        target.a = to;
        FadeColor(mesh, from, target, time);
    }

    public static void FadeOutOldWay(this TextMesh mesh, float time)
    {
        Color from = mesh.renderer.sharedMaterial.color;
        Color target = from;
        target.a = 0;
        FadeColor(mesh, from, target, time);
    }

    private static void FadeColor(TextMesh mesh, Color from, Color to, float time)
    {
        // DestroyImmediate removes the running changers at once, before the new one is added.
        foreach (ColorChanger running in mesh.GetComponents<ColorChanger>())
        {
            UnityEngine.Object.DestroyImmediate(running);
        }
        mesh.gameObject.AddComponent<ColorChanger>().Change(from, to, 0, time, ChangeType.StartToEnd);
    }

    // the components T of the objects under the text (of all below it if deep)
    public static T[] GetObjects<T>(this TextMesh mesh, bool deep) where T : Component
    {
        List<T> result = new List<T>();
        foreach (T item in mesh.GetComponentsInChildren<T>(true))
        {
            Transform parent = item.transform.parent;
            // GetComponentsInChildren includes the text's own object, which is skipped; without
            // deep, only direct children count.
            if (item.gameObject != mesh.gameObject && (deep || parent == mesh.transform))
            {
                result.Add(item);
            }
        }
        return result.ToArray();
    }
}
