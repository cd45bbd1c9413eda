using System;

namespace MGFramework.Tasks
{
    // The composite that Scene.MakeCompositeTask returns, seen through MGFramework's type (a Task converts to it).
    public class CompositeTask
    {
        private Task m_task;

        public CompositeTask(Task task)
        {
            m_task = task;
        }

        public Action<Task> onComplete
        {
            get { return m_task.onComplete; }
            set { m_task.onComplete = value; }
        }

        public static implicit operator CompositeTask(Task task)
        {
            return task != null ? new CompositeTask(task) : null;
        }
    }
}
