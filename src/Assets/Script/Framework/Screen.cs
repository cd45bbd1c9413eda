using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A screen of the game (menu, dialog, location...). It goes on App.screenStack when it starts;
// the stack calls OnBecameTop/OnResignTop/OnLeave and freezes the screens under the top one.
public class Screen : GameElement
{
    public const float INPUT_BLOCKER_Z = -1000f;

    public Action onBecameTop;
    public Action onResignTop;

    protected ScreenStack m_screenStack = null;
    // covers the whole view in front of the screen's objects while shown (hidden at start)
    protected ActiveZone m_inputBlocker = null;

    private AudioHost m_audioHost = null;
    private List<MonoBehaviourEx> m_frozenChildren = new List<MonoBehaviourEx>();

    public ScreenStack screenStack
    {
        get { return m_screenStack; }
        internal set { m_screenStack = value; }
    }

    // false: the screen under this one keeps running while this one is on top
    public virtual bool freezesStackOnPush
    {
        get { return true; }
    }

    public AudioHost audioHost
    {
        get
        {
            if (m_audioHost == null)
            {
                m_audioHost = new AudioHost(gameObject);
            }
            return m_audioHost;
        }
    }

    public override void Awake()
    {
        base.Awake();

        GameObject blocker = new GameObject("input_blocker");
        blocker.transform.parent = transform;
        blocker.transform.position = new Vector3(App.ScreenWidth / 2, App.ScreenHeight / 2, transform.position.z + INPUT_BLOCKER_Z);
        blocker.AddComponent<BoxCollider>().size = new Vector3(UI.viewSize.x, UI.viewSize.y, 1);
        m_inputBlocker = blocker.AddComponent<ActiveZone>();
        m_inputBlocker.Hide();
    }

    public virtual void Start()
    {
        if (App.screenStack.Top() == null)
        {
            // the first screen of a level that has loaded: the loading picture goes
            LoadingAnimation.HideLoadingAnim();
        }
        App.screenStack.Push(this);
        NotificationCenter.PostNotification("ScreenStarted", this);
        StartCoroutine(BecomeTop());
    }

    // as in the engine, the behaviours that a screen's Start adds (a zoom's border animation...) start after it:
    // the screen becomes top once they have
    private IEnumerator BecomeTop()
    {
        yield return null;
        if (m_screenStack != null && m_screenStack.Top() == this)
        {
            OnBecameTop();
        }
    }

    public virtual void OnDestroy()
    {
        if (m_screenStack != null)
        {
            m_screenStack.Remove(this);
        }
    }

    public virtual void OnBecameTop()
    {
        if (onBecameTop != null)
        {
            onBecameTop();
        }
    }

    public virtual void OnResignTop()
    {
        if (onResignTop != null)
        {
            onResignTop();
        }
    }

    // the screen leaves its stack (it is destroyed right after)
    public virtual void OnLeave()
    {
    }

    // a frozen screen and the behaviours on it get no updates and answer no clicks
    public override void OnFreeze()
    {
        base.OnFreeze();
        foreach (MonoBehaviourEx child in GetComponentsInChildren<MonoBehaviourEx>(true))
        {
            if (child != this && !child.frozen)
            {
                child.Freeze();
                m_frozenChildren.Add(child);
            }
        }
    }

    public override void OnUnFreeze()
    {
        base.OnUnFreeze();
        foreach (MonoBehaviourEx child in m_frozenChildren)
        {
            if (child != null)
            {
                child.UnFreeze();
            }
        }
        m_frozenChildren.Clear();
    }

    // one sound of a name at a time on this screen
    public AudioItem PlaySound(string name, bool loop = false)
    {
        audioHost.StopSound(name);
        return audioHost.PlaySound(name, loop);
    }

    // the sound again, over the ones still playing
    public AudioItem PlaySoundMultiShot(string name)
    {
        return audioHost.PlaySound(name, false);
    }

    public void PlaySoundAt(string name, float delay)
    {
        AddTimer(delay, (timer) => PlaySound(name));
    }

    public void StopSound(string name)
    {
        audioHost.StopSound(name);
    }

    public AudioItem PlayVoice(string name)
    {
        return audioHost.PlayVoice(name);
    }

    public void StopVoice(string name)
    {
        audioHost.StopVoice(name);
    }

    public void PlayInternoise(string name)
    {
        AudioSystem.PlayInternoise(name);
    }

    // a full screen movie on this screen (it goes with the screen), finishing after duration seconds;
    // movieAlpha is the opacity of the picture, 0..255
    public Movie PlayMovie(string name, float duration = 0, string subtitles = null, float movieAlpha = 255)
    {
        Movie movie;
        if (App.is_video_compressed)
        {
            movie = subtitles != null ? StandaloneWebMMovie.Create(name, duration, subtitles) : StandaloneWebMMovie.Create(name, duration);
        }
        else
        {
            movie = subtitles != null ? StandaloneMovie.Create(name, duration, subtitles) : StandaloneMovie.Create(name, duration);
        }
        movie.transform.parent = transform;
        movie.Play();
        movie.GetComponent<Sprite>().opacity = movieAlpha / 255f;
        return movie;
    }
}
