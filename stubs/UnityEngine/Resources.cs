// Part of the stand-in for the Unity engine: Resources.Load reads <dataPath>/Resources/<path>.<ext>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];

        public byte[] bytes { get { return m_bytes; } }

        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }

        internal static TextAsset FromBytes(string name, byte[] data)
        {
            TextAsset t = new TextAsset();
            t.name = name;
            t.m_bytes = data;
            return t;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // the first file <path>.<ext> whose kind fits the type: text and data files are TextAssets, pictures Texture2Ds,
        // fonts Fonts, sounds AudioClips, prefabs GameObjects; null when there is none. As in Unity, the path's case does not matter.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string[] parts = path.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string dir = Path.Combine(Application.dataPath, "Resources");
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
                dir = Array.Find(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0],
                    d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
            if (dir == null || !Directory.Exists(dir)) return null;
            string file = parts[parts.Length - 1];
            foreach (string candidate in Directory.GetFiles(dir))
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(candidate), file, StringComparison.OrdinalIgnoreCase)) continue;
                string ext = Path.GetExtension(candidate).ToLowerInvariant();
                Type kind = KindOf(ext);
                if (kind == null || !systemTypeInstance.IsAssignableFrom(kind)) continue;
                string key = candidate + "|" + kind.Name;
                Object obj;
                if (s_loaded.TryGetValue(key, out obj) && obj) return obj;
                obj = Read(candidate, kind, file);
                s_loaded[key] = obj;
                return obj;
            }
            return null;
        }

        static Type KindOf(string ext)
        {
            switch (ext)
            {
                case ".txt": case ".xml": case ".bytes": case ".json": case ".csv": case ".html": case ".htm": case ".yaml":
                    return typeof(TextAsset);
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".bmp": case ".psd": case ".gif": case ".webp":
                    return typeof(Texture2D);
                case ".ttf": case ".otf": case ".fontsettings":
                    return typeof(Font);
                case ".wav": case ".ogg": case ".mp3":
                    return typeof(AudioClip);
                case ".prefab":
                    return typeof(GameObject);
            }
            return null;
        }

        static Object Read(string file, Type kind, string name)
        {
            byte[] data = File.ReadAllBytes(file);
            if (kind == typeof(TextAsset)) return TextAsset.FromBytes(name, data);
            if (kind == typeof(AudioClip)) return AudioClip.FromBytes(name, data);
            // a prefab: a blank game object outside the scene, that Instantiate copies into it
            if (kind == typeof(GameObject))
            {
                // The prefab file's contents are not read: the result is an empty game object with
                // only the file's name, while Unity loads the prefab's hierarchy and components.
                GameObject prefab = new GameObject(name);
                EngineHost.Unregister(prefab);
                return prefab;
            }
            // The font file's bytes are not used either: the Font gets only its name and a new
            // material.
            if (kind == typeof(Font)) return new Font(name) { material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" } };
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(data);
            tex.name = name;
            return tex;
        }

        // drops the engine's hold on what was loaded: destroyed objects load anew
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Only entries whose objects were destroyed are forgotten, and the returned operation
            // is already done; Unity frees every asset that nothing references, over time.
            List<string> gone = new List<string>();
            foreach (KeyValuePair<string, Object> p in s_loaded)
                if (!p.Value) gone.Add(p.Key);
            foreach (string k in gone) s_loaded.Remove(k);
            return new AsyncOperation { m_isDone = true };
        }

        internal static void Reset() { s_loaded.Clear(); }
    }
}
