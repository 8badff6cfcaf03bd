/*
 * Defines the task lifecycle events and a bus that calls handlers by event type, with each
 * TaskEvent naming the task id and the system that raised it.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace MS.Taskit
{
    public enum TaskEventType
    {
        Active,
        Completed,
        Closed,
    }

    public class TaskEvent
    {
        public TaskEvent(int taskID, TaskSystem system)
        {
            this.taskID = taskID;
            this.system = system;
        }

        public int taskID { get; private set; }
        public TaskSystem system { get; private set; }
    }

    /// <summary>
    /// Task events by type.
    /// </summary>
    public class TaskEventBus
    {
        /// <summary>
        /// Handlers per type, kept in registration order; a type with no list yet has no handlers.
        /// </summary>
        private Dictionary<TaskEventType, List<UnityAction<TaskEvent>>> _handlers = new Dictionary<TaskEventType, List<UnityAction<TaskEvent>>>();

        public void On(TaskEventType type, UnityAction<TaskEvent> handler)
        {
            if (!_handlers.ContainsKey(type))
            {
                _handlers.Add(type, new List<UnityAction<TaskEvent>>());
            }
            _handlers[type].Add(handler);
        }

        /// <summary>
        /// Internal, so only code in this assembly, such as TaskSystem, raises events; a type with
        /// no registered handlers is ignored.
        /// </summary>
        internal void Emit(TaskEventType type, TaskEvent evt)
        {
            List<UnityAction<TaskEvent>> handlers;
            if (_handlers.TryGetValue(type, out handlers))
            {
                // The list is enumerated directly, so a handler must not register another handler
                // for the same type while it runs.
                foreach (var handler in handlers)
                {
                    handler(evt);
                }
            }
        }
    }
}
