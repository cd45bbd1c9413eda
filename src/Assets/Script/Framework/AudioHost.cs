using UnityEngine;

// Plays sounds and voices on one object (a screen, a window); they stop when the object is destroyed.
public class AudioHost
{
    private GameObject m_host;

    public AudioHost(GameObject host)
    {
        m_host = host;
    }

    public AudioItem PlaySound(string name, bool loop = false)
    {
        AudioItem item = new AudioItem(name, "sounds/" + name, m_host, () => AudioSystem.SoundVolume);
        item.cyclic = loop;
        item.Play();
        return item;
    }

    public void StopSound(string name)
    {
        AudioSystem.Stop(name, m_host);
    }

    // a voice item ready to Play
    public AudioItem GetVoiceItem(string name)
    {
        return new AudioItem(name, "voices/" + name, m_host, () => AudioSystem.VoiceVolume);
    }

    public AudioItem PlayVoice(string name)
    {
        AudioItem item = GetVoiceItem(name);
        item.Play();
        return item;
    }

    public void StopVoice(string name)
    {
        AudioSystem.Stop(name, m_host);
    }
}
