// Part of the stand-in for the Unity engine: audio plays silently, for the clip's length as time advances.
using System.Collections.Generic;

namespace UnityEngine
{
    // the sound device: the stand-in plays silently through one at 44.1 kHz
    public static class AudioSettings
    {
        /// <summary>
        /// The rate is fixed in this stub; Unity reports the output device's actual rate.
        /// </summary>
        public static int outputSampleRate { get { return 44100; } }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }

        // WAV: the length from its header; other kinds are kept with length 0
        internal static AudioClip FromBytes(string name, byte[] d)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            if (d.Length >= 44 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F')
            {
                int byteRate = d[28] | (d[29] << 8) | (d[30] << 16) | (d[31] << 24);
                for (int i = 12; i + 8 <= d.Length;)
                {
                    int size = d[i + 4] | (d[i + 5] << 8) | (d[i + 6] << 16) | (d[i + 7] << 24);
                    if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a')
                    {
                        if (byteRate > 0) clip.length = (float)size / byteRate;
                        break;
                    }
                    i += 8 + size + (size & 1);
                }
            }
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_playing = new List<AudioSource>();

        float m_time;
        bool m_playing;
        bool m_paused;

        public AudioClip clip { get; set; }
        /// <summary>
        /// Any value is kept here, unlike Unity, which clamps volume to 0..1.
        /// </summary>
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get { return m_playing && !m_paused; } }

        public float time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public void Play()
        {
            if (clip == null) return;
            if (!m_paused) m_time = 0f;
            m_paused = false;
            m_playing = true;
            if (!s_playing.Contains(this)) s_playing.Add(this);
        }

        public void Pause() { if (m_playing) m_paused = true; }

        public void Stop()
        {
            m_playing = m_paused = false;
            m_time = 0f;
            s_playing.Remove(this);
        }

        internal static void AdvanceAll(float dt)
        {
            foreach (AudioSource s in s_playing.ToArray())
            {
                if (!s || s.clip == null) { s_playing.Remove(s); continue; }
                if (s.m_paused || !s.m_gameObject.activeInHierarchy) continue;
                s.m_time += dt;
                if (s.m_time < s.clip.length) continue;
                if (s.loop && s.clip.length > 0f) s.m_time %= s.clip.length;
                else s.Stop();
            }
        }

        internal static void Reset() { s_playing.Clear(); }
    }
}
