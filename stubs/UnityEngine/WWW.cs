// Part of the stand-in for the Unity engine: WWW for local files (file://), read at once.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW
    {
        byte[] m_bytes = new byte[0];
        string m_error;
        string m_path;

        public WWW(string url)
        {
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                m_error = "Couldn't resolve host: no network here";
                return;
            }
            m_path = Uri.UnescapeDataString(url.Substring("file://".Length));
            try
            {
                m_bytes = File.ReadAllBytes(m_path);
            }
            catch (Exception e)
            {
                m_error = "Couldn't open file " + m_path + ": " + e.Message;
            }
        }

        /// <summary>
        /// Always true, because the constructor reads the file synchronously, whereas Unity's
        /// request finishes asynchronously.
        /// </summary>
        public bool isDone { get { return true; } }
        public string error { get { return m_error; } }
        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }

        // a video of the file (not decoded)
        public MovieTexture movie
        {
            get
            {
                MovieTexture m = new MovieTexture();
                m.name = m_path != null ? Path.GetFileNameWithoutExtension(m_path) : "";
                return m;
            }
        }
    }
}
