/*
 * Plays the window-open sound once, through an AudioHost built on this object, when the component
 * starts.
 */
using UnityEngine;

public class WindowBehavior : MonoBehaviour
{
    private AudioHost m_audioHost;

    public virtual void Start()
    {
        m_audioHost = new AudioHost(gameObject);
		m_audioHost.PlaySound("common/open_window", false);
	}
}
