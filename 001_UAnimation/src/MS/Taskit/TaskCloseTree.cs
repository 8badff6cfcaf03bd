/*
 * Records which tasks end when another task ends, and closes them through the TaskSystem once that
 * task completes or closes.
 */
using System.Collections.Generic;

namespace MS.Taskit
{
    /// <summary>
    /// Closes tasks when the task they are closed by completes or closes.
    /// </summary>
    public class TaskCloseTree
    {
        private TaskSystem _system;
        /// <summary>
        /// The key is the task whose end triggers the closing; the value lists the tasks it closes,
        /// duplicates kept.
        /// </summary>
        private Dictionary<int, List<int>> _closes = new Dictionary<int, List<int>>();

        public TaskCloseTree(TaskSystem system)
        {
            _system = system;
        }

        public void AddCloseBy(int taskId, int closeByTaskId)
        {
            if (!_closes.ContainsKey(closeByTaskId))
            {
                _closes.Add(closeByTaskId, new List<int>());
            }
            _closes[closeByTaskId].Add(taskId);
        }

        /// <summary>
        /// Call once after setup, since each call adds the handler again.
        /// </summary>
        public void StartListen()
        {
            _system.eventbus.On(TaskEventType.Completed, OnTaskEnd);
            _system.eventbus.On(TaskEventType.Closed, OnTaskEnd);
        }

        private void OnTaskEnd(TaskEvent evt)
        {
            List<int> taskIds;
            if (_closes.TryGetValue(evt.taskID, out taskIds))
            {
                foreach (var taskId in taskIds)
                {
                    // CloseTask emits Closed, which comes back here, so closing cascades down
                    // chains; TaskSystem skips tasks that have already ended, so cycles stop.
                    _system.CloseTask(taskId);
                }
            }
        }
    }
}
