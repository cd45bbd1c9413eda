using System;
using UnityEngine;

// A full screen movie (StandaloneMovie, StandaloneWebMMovie): Play shows it, it finishes after its duration
// or when skipped and then calls onFinish; its subtitles run with it.
public abstract class Movie : MonoBehaviourEx
{
    protected bool m_isPlaying;
    protected Action m_onFinish;
    protected Action m_onStart;
    protected MovieSubtitles m_subtitles;
    protected AudioItem m_audioItem;

    // where the movies' frames are kept among the textures
    public static string moviePath
    {
        get { return "movie"; }
    }

    public Action onFinish
    {
        get { return m_onFinish; }
        set { m_onFinish = value; }
    }

    public abstract void Play();
    public abstract void Stop();
    public abstract bool LoadSubtitles(string fileName);
    public abstract void SetSubtitles(string text);
    public abstract void ClearSubtitles();

    // the sound that goes with the movie
    public virtual void SyncWithAudio(AudioItem audioItem)
    {
        m_audioItem = audioItem;
    }

    // the player skipped the movie: its sound stops with it
    protected void Skipped()
    {
        if (m_audioItem != null)
        {
            m_audioItem.Stop();
        }
    }

    public virtual void Destroy()
    {
        m_isPlaying = false;
        Destroy(gameObject);
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        if (m_isPlaying && m_subtitles != null)
        {
            m_subtitles.Update(timeDelta);
        }
    }
}
