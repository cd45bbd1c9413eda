using System.Collections.Generic;
using UnityEngine;

// Music, ambient noise ("internoise"), sounds and voices by name, with a volume for each kind.
// Clips come from Resources: music/<name>, sounds/<name> (sounds and internoise), voices/<name>.
// Lives on App's object (App.instance.GetComponent<AudioSystem>()), where it is added on first use.
public class AudioSystem : MonoBehaviour
{
    private static AudioSystem s_instance = null;
    private static Dictionary<string, AudioClip> s_clips = new Dictionary<string, AudioClip>();
    private static float s_musicVolume = 1f;
    private static float s_soundVolume = 1f;
    private static float s_internoiseVolume = 1f;
    private static float s_voiceVolume = 1f;

    // items now playing, updated each frame
    private static List<AudioItem> s_playing = new List<AudioItem>();
    internal static bool s_muted = false;

    private AudioItem m_currentMusic = null;
    private AudioItem m_currentInternoise = null;

    public static AudioSystem Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject host = App.instance != null ? App.instance.gameObject : new GameObject("audio_system");
                s_instance = host.AddComponent<AudioSystem>();
            }
            return s_instance;
        }
    }

    // the stand-in engine always has an output device
    // false when the engine found no sound device to play through
    public static bool AudioEnabled
    {
        get { return AudioSettings.outputSampleRate > 0; }
    }

    public AudioItem currentMusic
    {
        get { return m_currentMusic; }
    }

    public AudioItem currentInternoise
    {
        get { return m_currentInternoise; }
    }

    public static float MusicVolume
    {
        get { return s_musicVolume; }
        set { s_musicVolume = value; UpdateVolumes(); }
    }

    public static float SoundVolume
    {
        get { return s_soundVolume; }
        set { s_soundVolume = value; UpdateVolumes(); }
    }

    public static float InternoiseVolume
    {
        get { return s_internoiseVolume; }
        set { s_internoiseVolume = value; UpdateVolumes(); }
    }

    public static float VoiceVolume
    {
        get { return s_voiceVolume; }
        set { s_voiceVolume = value; UpdateVolumes(); }
    }

    private static void UpdateVolumes()
    {
        foreach (AudioItem item in s_playing)
            item.UpdateVolume();
    }

    public virtual void Awake()
    {
        s_instance = this;
    }

    public virtual void Update()
    {
        foreach (AudioItem item in s_playing.ToArray())
            item.Update(Time.deltaTime);
    }

    public static void SetPlaying(AudioItem item, bool playing)
    {
        s_playing.Remove(item);
        if (playing && Instance != null)    // Instance (made on first use) updates the items each frame
            s_playing.Add(item);
    }

    // null (and nothing logged) when there is no such clip
    public static AudioClip GetClip(string path)
    {
        AudioClip clip;
        if (!s_clips.TryGetValue(path, out clip))
        {
            clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
            s_clips[path] = clip;
        }
        return clip;
    }

    public static AudioItem PlaySound(string name, bool loop = false)
    {
        AudioItem item = new AudioItem(name, "sounds/" + name, Instance.gameObject, () => s_soundVolume);
        item.cyclic = loop;
        item.Play();
        return item;
    }

    public static void StopSound(string name)
    {
        Stop(name, null);
    }

    // stops the items of that name (of that host object unless host is null)
    public static void Stop(string name, GameObject host)
    {
        foreach (AudioItem item in s_playing.ToArray())
        {
            if (item.name == name && (host == null || item.host == host))
                item.Stop();
        }
    }

    public static void PlayMusic(string name)
    {
        Instance.m_currentMusic = Replace(Instance.m_currentMusic, name, name.StartsWith("music/") ? name : "music/" + name, () => s_musicVolume);
    }

    public static void StopMusic()
    {
        if (Instance.m_currentMusic != null)
            Instance.m_currentMusic.Stop();
        Instance.m_currentMusic = null;
    }

    public static void PlayInternoise(string name)
    {
        Instance.m_currentInternoise = Replace(Instance.m_currentInternoise, name, "sounds/" + name, () => s_internoiseVolume);
    }

    public static void StopInternoise()
    {
        if (Instance.m_currentInternoise != null)
            Instance.m_currentInternoise.Stop();
        Instance.m_currentInternoise = null;
    }

    // keeps the current looped item when it has that name, else starts a new one in its place
    private static AudioItem Replace(AudioItem current, string name, string path, System.Func<float> volume)
    {
        if (current != null && current.name == name && current.IsPlaying)
            return current;
        if (current != null)
            current.Stop();
        AudioItem item = new AudioItem(name, path, Instance.gameObject, volume);
        item.cyclic = true;
        item.Play();
        return item;
    }

    public static void Mute()
    {
        s_muted = true;
        UpdateVolumes();
    }

    public static void UnMute()
    {
        s_muted = false;
        UpdateVolumes();
    }

    // forgets the clips that no playing item uses
    public static void UnloadUnusedData()
    {
        List<string> unused = new List<string>();
        foreach (KeyValuePair<string, AudioClip> pair in s_clips)
        {
            if (!s_playing.Exists(item => item.clip == pair.Value))
                unused.Add(pair.Key);
        }
        foreach (string path in unused)
            s_clips.Remove(path);
    }
}
