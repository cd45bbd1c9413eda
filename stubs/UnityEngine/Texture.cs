// Part of the stand-in for the Unity engine: textures keep size, settings and pixels; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }

    public class Texture : Object
    {
        internal int m_width, m_height;

        public virtual int width { get { return m_width; } }
        public virtual int height { get { return m_height; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        /// <summary>
        /// The format and mipmap arguments are ignored, unlike Unity, which builds the texture in
        /// that format with or without a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_width = Math.Max(width, 0);
            m_height = Math.Max(height, 0);
            m_pixels = NewPixels(m_width * m_height, s_blank);
        }

        // as in Unity, a new texture is a light grey, partly transparent
        static readonly Color s_blank = new Color32(205, 205, 205, 205);

        static Color[] NewPixels(int count, Color c)
        {
            Color[] pixels = new Color[count];
            for (int i = 0; i < count; i++) pixels[i] = c;
            return pixels;
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)MemberwiseClone();
            copy.m_pixels = (Color[])m_pixels.Clone();
            return copy;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_width == 0 || m_height == 0) return Color.clear;
            // Out-of-range coordinates are always clamped; Unity clamps or repeats them according
            // to the texture's wrapMode.
            x = Mathf.Clamp(x, 0, m_width - 1);
            y = Mathf.Clamp(y, 0, m_height - 1);
            return m_pixels[y * m_width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color;
        }

        // u, v in 0..1 (repeating), interpolated between the four nearest pixels
        public Color GetPixelBilinear(float u, float v)
        {
            if (m_width == 0 || m_height == 0) return Color.clear;
            float fx = (u - Mathf.Floor(u)) * m_width - 0.5f, fy = (v - Mathf.Floor(v)) * m_height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }

        /// <summary>
        /// Empty: nothing is uploaded to the graphics card as in Unity, and GetPixel already reads
        /// the array that SetPixel writes.
        /// </summary>
        public void Apply() { }

        // takes the size of a PNG or JPEG; the picture itself is not decoded: its pixels read as opaque white
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (data == null || !ImageSize(data, out w, out h)) return false;
            m_width = w;
            m_height = h;
            m_pixels = NewPixels(w * h, Color.white);
            return true;
        }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            // The depth and format arguments are ignored; Unity creates the buffers they describe.
            m_width = width;
            m_height = height;
        }

        public static RenderTexture active { get; set; }
    }

    // a video texture: plays for its duration (unknown here: 0, so it ends at once unless it loops), silently and undrawn
    public class MovieTexture : Texture
    {
        float m_startTime;
        float m_pausedAt = -1f;
        bool m_playing;

        public bool loop { get; set; }
        float m_duration = 0f;

        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_pausedAt >= 0f) return false;
                if (!loop && Time.time - m_startTime >= m_duration) m_playing = false;
                return m_playing;
            }
        }

        public void Play()
        {
            if (m_pausedAt >= 0f) m_startTime = Time.time - m_pausedAt;
            else if (!m_playing) m_startTime = Time.time;
            m_pausedAt = -1f;
            m_playing = true;
        }

        public void Pause() { if (isPlaying) m_pausedAt = Time.time - m_startTime; }
        public void Stop() { m_playing = false; m_pausedAt = -1f; }
    }
}
