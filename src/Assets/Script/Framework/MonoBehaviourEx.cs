using System;
using System.Collections.Generic;
using UnityEngine;

// Base of the game's behaviours: DoUpdate(timeDelta) each frame unless frozen, timers, actions, child lookup.
public class MonoBehaviourEx : MonoBehaviour
{
    private bool m_frozen = false;

    public bool frozen
    {
        get { return m_frozen; }
    }

    public virtual void Awake()
    {
    }

    private void Update()
    {
        if (!m_frozen)
        {
            DoUpdate(Time.deltaTime);
        }
    }

    public virtual void DoUpdate(float timeDelta)
    {
    }

    // A frozen behaviour gets no DoUpdate; its timers and actions wait until UnFreeze.
    public void Freeze()
    {
        if (m_frozen)
        {
            return;
        }
        m_frozen = true;
        Actions.ActionManager manager = actionManager;
        if (manager != null)
        {
            manager.enabled = false;
        }
        OnFreeze();
    }

    public void UnFreeze()
    {
        if (!m_frozen)
        {
            return;
        }
        m_frozen = false;
        Actions.ActionManager manager = actionManager;
        if (manager != null)
        {
            manager.enabled = true;
        }
        OnUnFreeze();
    }

    public virtual void OnFreeze()
    {
    }

    public virtual void OnUnFreeze()
    {
    }

    // Calls onFire after time seconds (again every time seconds if repeat); the timer goes away when done.
    public Timer AddTimer(float time, Action<Timer> onFire, bool repeat = false)
    {
        Timer timer = gameObject.AddComponent<Timer>();
        timer.Init(time, onFire, repeat);
        timer.owner = this;
        return timer;
    }

    public Actions.ActionManager actionManager
    {
        get { return GetComponent<Actions.ActionManager>(); }
    }

    // Runs the action on this game object (through its ActionManager, added when missing).
    public void RunAction(Actions.Action action)
    {
        Actions.ActionManager manager = actionManager;
        if (manager == null)
        {
            manager = gameObject.AddComponent<Actions.ActionManager>();
            manager.enabled = !m_frozen;
        }
        manager.AddAction(action);
    }

    public GameObject GetChild(string name, bool deep = false)
    {
        return GameObjectExtensions.GetChild(this, name, deep);
    }

    public T GetComponentInChild<T>(string name) where T : Component
    {
        GameObject child = GameObjectExtensions.GetChild(this, name, true);
        return child != null ? child.GetComponent<T>() : null;
    }

    // The first child (any depth if deep) carrying T whose name is name (any name if empty).
    public T GetObject<T>(string name, bool deep = true) where T : Component
    {
        foreach (T item in GetObjects<T>(deep))
        {
            if (string.IsNullOrEmpty(name) || item.name == name)
            {
                return item;
            }
        }
        return null;
    }

    // The components T of the children (of all descendants if deep), not of this object itself.
    public List<T> GetObjects<T>(bool deep = true) where T : Component
    {
        List<T> result = new List<T>();
        CollectObjects(transform, deep, result);
        return result;
    }

    private static void CollectObjects<T>(Transform parent, bool deep, List<T> result) where T : Component
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            result.AddRange(child.GetComponents<T>());
            if (deep)
            {
                CollectObjects(child, true, result);
            }
        }
    }
}
