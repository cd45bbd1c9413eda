using UnityEngine;

// The zoom of a screen shown bigger on touch screens (the scale of its object); locked, the zoom must not change.
public class ZoomedScreen : MonoBehaviourEx
{
    public float minScale = 1f;

    private bool m_lock = false;

    public bool IsLock
    {
        get { return m_lock; }
    }

    public void Unlock()
    {
        m_lock = false;
    }

    public void ZoomToMinScale()
    {
        transform.localScale = new Vector3(minScale, minScale, 1);
    }

    // back to the smallest scale, locked for waitToUnlock seconds
    public void ZoomToMinScale(float waitToUnlock)
    {
        ZoomToMinScale();
        m_lock = true;
        AddTimer(waitToUnlock, (timer) => Unlock());
    }
}
