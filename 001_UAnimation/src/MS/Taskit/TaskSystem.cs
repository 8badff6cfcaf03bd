using System.Collections.Generic;

namespace MS.Taskit
{
    public enum TaskStatus
    {
        /// <summary>
        /// Waiting for its triggers (once listened).
        /// </summary>
        Listening,
        Active,
        Completed,
        Closed,
    }

    /// <summary>
    /// Tasks by id. A task waits in Listening until Listen(id); it becomes Active, raising
    /// TaskEventType.Active once, as soon as every trigger holds for it. CompleteTask and CloseTask end
    /// it; an ended task never becomes active again.
    /// </summary>
    public class TaskSystem
    {
        private Dictionary<int, TaskStatus> _status = new Dictionary<int, TaskStatus>();
        private List<int> _listened = new List<int>();
        private List<TaskTrigger> _triggers = new List<TaskTrigger>();
        private TaskEventBus _eventbus = new TaskEventBus();

        public TaskEventBus eventbus
        {
            get { return _eventbus; }
        }

        public void AddTrigger(TaskTrigger trigger)
        {
            trigger.system = this;
            _triggers.Add(trigger);
        }

        public TaskStatus GetTaskStatus(int taskId)
        {
            TaskStatus status;
            _status.TryGetValue(taskId, out status);
            return status;
        }

        public void Listen(int taskId)
        {
            _listened.Add(taskId);
            Evaluate();
        }

        public void CompleteTask(int taskId)
        {
            End(taskId, TaskStatus.Completed, TaskEventType.Completed);
        }

        public void CloseTask(int taskId)
        {
            End(taskId, TaskStatus.Closed, TaskEventType.Closed);
        }

        private void End(int taskId, TaskStatus status, TaskEventType type)
        {
            var current = GetTaskStatus(taskId);
            if (current == TaskStatus.Completed || current == TaskStatus.Closed)
            {
                return;
            }
            _status[taskId] = status;
            _eventbus.Emit(type, new TaskEvent(taskId, this));
            Evaluate();
        }

        /// <summary>
        /// Activates the listened tasks whose triggers all hold.
        /// </summary>
        internal void Evaluate()
        {
            foreach (var taskId in _listened)
            {
                if (GetTaskStatus(taskId) == TaskStatus.Listening && _triggers.TrueForAll(t => t.IsSatisfied(taskId)))
                {
                    _status[taskId] = TaskStatus.Active;
                    _eventbus.Emit(TaskEventType.Active, new TaskEvent(taskId, this));
                }
            }
        }
    }
}
