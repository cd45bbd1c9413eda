using System.Collections.Generic;
using UnityEngine;

namespace Actions
{
/** @brief Component that runs the actions started on its game object (MonoBehaviourEx.RunAction adds it),
    stepping each one a frame until it is done. Destroying it drops all of them. */
public class ActionManager : MonoBehaviour
{
    List<Action> m_actions = new List<Action>();

    public void AddAction(Action action)
    {
        m_actions.Remove(action);
        action.StartWithTarget(gameObject);
        m_actions.Add(action);
    }

    public void RemoveAction(Action action)
    {
        if (m_actions.Remove(action))
        {
            action.Stop();
        }
    }

    void Update()
    {
        float dt = Time.deltaTime;
        foreach (Action action in m_actions.ToArray())
        {
            if (!m_actions.Contains(action))
            {
                continue;   // removed by an action stepped before it
            }
            action.Step(dt);
            if (action.isDone && m_actions.Remove(action))
            {
                action.Stop();
            }
        }
    }
}
}
