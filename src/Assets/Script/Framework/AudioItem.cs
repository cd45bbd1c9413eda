using System;
using UnityEngine;

// One sound (music, internoise, sound or voice) by name. It plays through an AudioSource on its host object when
// its clip exists; without a clip it still "plays" (for no time, or until stopped when cyclic), silently.
public class AudioItem
{
    private string m_name;
    private AudioClip m_clip;
    private AudioSource m_source;
    private GameObject m_host;
    private Func<float> m_categoryVolume;
    private float m_volume = 1f;
    private float m_time = 0f;
    private bool m_playing = false;
    private bool m_cyclic = false;

    public Action<AudioItem> onFinish;

    // categoryVolume: the volume of the item's kind (AudioSystem.SoundVolume...), applied on top of volume
    public static AudioItem Create(string path, GameObject host, Func<float> categoryVolume)
    {
        return new AudioItem(path, path, host, categoryVolume);
    }

    public AudioItem(string name, string path, GameObject host, Func<float> categoryVolume)
    {
        m_name = name;
        m_clip = AudioSystem.GetClip(path);
        m_host = host;
        m_categoryVolume = categoryVolume;
    }

    public string name
    {
        get { return m_name; }
    }

    public AudioClip clip
    {
        get { return m_clip; }
    }

    public GameObject host
    {
        get { return m_host; }
    }

    public bool cyclic
    {
        get { return m_cyclic; }
        set
        {
            m_cyclic = value;
            if (m_source != null)
                m_source.loop = value;
        }
    }

    public float volume
    {
        get { return m_volume; }
        set
        {
            m_volume = value;
            UpdateVolume();
        }
    }

    public float time
    {
        get { return m_time; }
    }

    public float CurrentTime
    {
        get { return m_time; }
    }

    public float length
    {
        get { return m_clip != null ? m_clip.length : 0f; }
    }

    public bool IsPlaying
    {
        get { return m_playing; }
    }

    // from the start
    public void Play()
    {
        Stop();
        Continue();
    }

    // plays unless it is playing already
    public void Continue()
    {
        if (m_playing || m_host == null)
            return;
        m_playing = true;
        if (m_clip != null)
        {
            if (m_source == null)
                m_source = m_host.AddComponent<AudioSource>();
            m_source.clip = m_clip;
            m_source.loop = m_cyclic;
            m_source.Play();
        }
        UpdateVolume();
        AudioSystem.SetPlaying(this, true);
    }

    public void Stop()
    {
        m_time = 0f;
        if (!m_playing)
            return;
        m_playing = false;
        AudioSystem.SetPlaying(this, false);
        if (m_source != null)
        {
            m_source.Stop();
            UnityEngine.Object.Destroy(m_source);
            m_source = null;
        }
    }

    public void UpdateVolume()
    {
        if (m_source != null)
            m_source.volume = AudioSystem.s_muted ? 0f : m_volume * m_categoryVolume();
    }

    // called by AudioSystem each frame while playing
    public void Update(float timeDelta)
    {
        if (m_host == null)
        {
            // the host object is gone, and its sounds with it
            m_playing = false;
            AudioSystem.SetPlaying(this, false);
            return;
        }
        UpdateVolume();
        m_time += timeDelta;
        if (m_time < length)
            return;
        if (m_cyclic)
        {
            m_time = length > 0f ? m_time % length : 0f;
            return;
        }
        Stop();
        if (onFinish != null)
            onFinish(this);
    }
}
