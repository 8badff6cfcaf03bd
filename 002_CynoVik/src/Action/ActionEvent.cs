/*
 * Groups saved and runtime callbacks for action events. An ActionObject holds an ID and a list of
 * ActionEvents, found by their ActionEventType. Each ActionEvent and AdvancedEventRegister runs
 * its persistent FunctionGroupPersistent calls first and its C# delegate listeners second. Saved
 * callbacks therefore fire before ones added in code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CynoVik.Action
{
    public enum ActionEventType
    {
        OnActive,
        OnDeactive
    }

    [Serializable]
    public class ActionObject
    {
        [SerializeField]
        protected string _actionID;

        [SerializeField]
        protected List<ActionEvent> _events = new List<ActionEvent>();

        public string actionID
        {
            get
            {
                return _actionID;
            }
        }

        /// <summary>
        /// Linear search that returns the first event with the given type, or null when none
        /// matches. If the serialized list holds two events of one type, the later ones are never
        /// found here.
        /// </summary>
        public ActionEvent GetEvent(ActionEventType type)
        {
            var count = _events.Count;
            for (int i = 0; i < count; i++)
            {
                if (_events[i].type == type)
                {
                    return _events[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the existing event for the type or appends a new one, so repeated calls for the
        /// same type yield the same instance.
        /// </summary>
        public ActionEvent EnsureEvent(ActionEventType type)
        {
            var actionEvent = GetEvent(type);
            if (actionEvent == null)
            {
                actionEvent = new ActionEvent(type);
                _events.Add(actionEvent);
            }
            return actionEvent;
        }
    }

    [Serializable]
    public class ActionEvent
    {
        [SerializeField]
        private ActionEventType _eventType;

        [SerializeField]
        private FunctionGroupPersistent _persistentCalls;

        public event UnityAction onCall;

        public ActionEvent(ActionEventType type)
        {
            _eventType = type;
        }

        public ActionEventType type
        {
            get
            {
                return _eventType;
            }
        }

        /// <summary>
        /// Creates the group on first read, so callers can add functions without a null check.
        /// </summary>
        public FunctionGroupPersistent persistentCalls
        {
            get
            {
                if (_persistentCalls == null)
                {
                    _persistentCalls = new FunctionGroupPersistent();
                }
                return _persistentCalls;
            }
        }

        public void Invoke()
        {
            // Reads the field rather than the property, so invoking never allocates an empty
            // group.
            if (_persistentCalls != null)
            {
                _persistentCalls.Invoke();
            }

            // invoke runtime calls
            if (onCall != null)
            {
                onCall();
            }
        }
    }

    /// <summary>
    /// AdvancedEvent is similar with UnityEvent, it have both persestent calls and runtime calls
    /// </summary>
    [Serializable]
    public class AdvancedEventRegister
    {
        [SerializeField]
        private FunctionGroupPersistent _persistentCalls;

        // runtime calls
        private event UnityEngine.Events.UnityAction _runtimeCalls;

        /// <summary>
        /// Delegate combination: adding the same action twice makes it run twice, and removing an
        /// action that was never added leaves the listeners unchanged.
        /// </summary>
        public void AddListener(UnityEngine.Events.UnityAction action)
        {
            _runtimeCalls = _runtimeCalls + action;
        }

        public void RemoveListener(UnityEngine.Events.UnityAction action)
        {
            _runtimeCalls = _runtimeCalls - action;
        }

        public void Invoke()
        {
            if (_persistentCalls != null)
            {
                _persistentCalls.Invoke();
            }

            // invoke runtime calls
            if (_runtimeCalls != null)
            {
                _runtimeCalls();
            }
        }
    }
}
