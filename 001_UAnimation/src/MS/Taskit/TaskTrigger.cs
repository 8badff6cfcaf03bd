using System.Collections.Generic;

namespace MS.Taskit
{
    /// <summary>
    /// A condition a task waits on; a task the trigger knows nothing of is not held back.
    /// </summary>
    public abstract class TaskTrigger
    {
        internal TaskSystem system;

        public abstract bool IsSatisfied(int taskId);
    }

    /// <summary>
    /// Holds once the task's prerequisite is completed or closed.
    /// </summary>
    public class TaskDependencisTrigger : TaskTrigger
    {
        private Dictionary<int, int> _preTasks = new Dictionary<int, int>();

        public TaskDependencisTrigger(TaskSystem system)
        {
            this.system = system;
        }

        public void ConfigDependencies(int taskId, int preTaskId)
        {
            _preTasks[taskId] = preTaskId;
        }

        public override bool IsSatisfied(int taskId)
        {
            int preTaskId;
            if (!_preTasks.TryGetValue(taskId, out preTaskId))
            {
                return true;
            }
            var status = system.GetTaskStatus(preTaskId);
            return status == TaskStatus.Completed || status == TaskStatus.Closed;
        }
    }

    /// <summary>
    /// Holds while all the task's required states are active; states are switched from outside.
    /// </summary>
    public class TaskStateTrigger : TaskTrigger
    {
        private Dictionary<int, string[]> _requiredStates = new Dictionary<int, string[]>();
        private HashSet<string> _activeStates = new HashSet<string>();

        public void ConfigRequireStates(int taskId, string[] states)
        {
            _requiredStates[taskId] = states;
        }

        public void SetStateActive(string stateId, bool active)
        {
            if (active ? _activeStates.Add(stateId) : _activeStates.Remove(stateId))
            {
                system.Evaluate();
            }
        }

        public override bool IsSatisfied(int taskId)
        {
            string[] states;
            return !_requiredStates.TryGetValue(taskId, out states) || _activeStates.IsSupersetOf(states);
        }
    }
}
