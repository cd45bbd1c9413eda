using System;
using System.Collections.Generic;

// A goal of a scene. A task with subtasks completes when all of them are complete.
// While onComplete runs for a task being done now, complete is still false; a handler added to a task that is
// already complete (restored from GameState) is called at once with complete == true, so it can restore the scene.
public class Task
{
    private string m_name;
    private bool m_complete = false;
    private bool m_completing = false;
    private Task m_parent = null;
    private List<Task> m_subTasks = new List<Task>();
    protected Action<Task> m_onComplete;

    public Task(string name)
    {
        m_name = name;
    }

    public string name
    {
        get { return m_name; }
    }

    public bool complete
    {
        // While onComplete runs this reads false, even though m_complete is already true.
        get { return m_complete && !m_completing; }
        set
        {
            // Clearing, or setting true a second time, only stores the value. Handlers and the
            // parent are not called again.
            if (!value || m_complete)
            {
                m_complete = value;
                return;
            }
            // m_complete is set before the handler runs, so a handler that sets complete = true
            // again returns early above.
            m_complete = true;
            m_completing = true;
            try
            {
                if (m_onComplete != null)
                {
                    m_onComplete(this);
                }
            }
            finally
            {
                // This is reset even if a handler throws. The exception then skips the parent
                // notification below.
                m_completing = false;
            }
            if (m_parent != null)
            {
                m_parent.OnSubtaskComplete();
            }
        }
    }

    public Action<Task> onComplete
    {
        get { return m_onComplete; }
        set
        {
            Action<Task> old = m_onComplete;
            m_onComplete = value;
            if (!complete || value == null)
            {
                return;
            }
            Delegate[] oldList = old != null ? old.GetInvocationList() : new Delegate[0];
            foreach (Delegate handler in value.GetInvocationList())
            {
                // Only handlers not already in the old list run at once, so "onComplete += h" on a
                // complete task calls h alone.
                if (Array.IndexOf(oldList, handler) < 0)
                {
                    ((Action<Task>)handler)(this);
                }
            }
        }
    }

    public List<Task> subTasks
    {
        get { return m_subTasks; }
    }

    public void AddSubtask(Task task)
    {
        if (task == null || m_subTasks.Contains(task))
        {
            return;
        }
        m_subTasks.Add(task);
        task.m_parent = this;
        // This is set directly, so it never runs onComplete. Adding an incomplete subtask makes a
        // complete parent incomplete again.
        m_complete = AllSubtasksComplete();
    }

    public void RemoveSubtask(Task task)
    {
        if (task != null && m_subTasks.Remove(task))
        {
            if (task.m_parent == this)
            {
                task.m_parent = null;
            }
            // This goes through the setter. Removing the last incomplete subtask runs onComplete,
            // and removing the last subtask clears complete.
            complete = m_subTasks.Count > 0 && AllSubtasksComplete();
        }
    }

    private bool AllSubtasksComplete()
    {
        foreach (Task task in m_subTasks)
        {
            // This reads m_complete, so a subtask whose handler is still running already counts as
            // complete.
            if (!task.m_complete)
            {
                return false;
            }
        }
        return true;
    }

    private void OnSubtaskComplete()
    {
        if (AllSubtasksComplete())
        {
            complete = true;
        }
    }
}
