/*
 * Maps the members of an enum to callback lists. EnumableUnityEvents<T> keeps a serialized list of
 * entries keyed by each enum member's name from ToString, so lookup, creation and invocation all
 * match by that text. Renaming a member leaves its saved entry unreachable. Each entry runs its
 * serialized persistent functions first and its runtime listeners second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CynoVik
{
    [Serializable]
    public class EnumableUnityEventsBase
    {
        /// <summary>
        /// Holds the enum type passed up by the generic subclass. It is not marked for Unity
        /// serialization, so it is set only by the constructor.
        /// </summary>
        private Type _enumType;

        internal EnumableUnityEventsBase(Type enumType)
        {
            _enumType = enumType;
        }

        public Type enumType
        {
            get { return _enumType; }
        }
    }

    [Serializable]
    public class EnumableUnityEventEntry
    {
        [SerializeField]
        private string _enumName;

        [SerializeField]
        private Action.FunctionGroupPersistent _evt;

        /// <summary>
        /// Kept only in memory and not in the serialized data, so these listeners must be added
        /// again from code.
        /// </summary>
        private UnityEngine.Events.UnityAction _runtimeListeners;

        /// <summary>
        /// Stores only the member's name, for example "Jump" for an enum value Jump, so the entry
        /// matches by text and not by numeric value.
        /// </summary>
        public EnumableUnityEventEntry(Enum enumValue)
        {
            _enumName = enumValue.ToString();
        }

        public string enumName
        {
            get
            {
                return _enumName;
            }
        }

        private Action.FunctionGroupPersistent evt
        {
            get
            {
                if (_evt == null)
                {
                    _evt = new Action.FunctionGroupPersistent();
                }
                return _evt;
            }
        }

        /// <summary>
        /// Persistent functions run before runtime listeners. Checking the field rather than the
        /// lazy property keeps invoking from creating an empty group.
        /// </summary>
        public void Invoke()
        {
            if (_evt != null)
            {
                _evt.Invoke();
            }

            if (_runtimeListeners != null)
            {
                _runtimeListeners.Invoke();
            }
        }

        public void AddListener(UnityEngine.Events.UnityAction action)
        {
            _runtimeListeners += action;
        }

        public void RemoveListener(UnityEngine.Events.UnityAction action)
        {
            _runtimeListeners -= action;
        }
    }

    [Serializable]
    public class EnumableUnityEvents<T> : EnumableUnityEventsBase, ISerializationCallbackReceiver where T : struct, IConvertible
    {
        [SerializeField]
        protected List<EnumableUnityEventEntry> _entrys = new List<EnumableUnityEventEntry>();

        public EnumableUnityEvents() : base(typeof(T))
        {
            
        }

        public void OnAfterDeserialize()
        {
        }

        public void OnBeforeSerialize()
        {
        }

        public void Clear()
        {
            _entrys.Clear();
        }

        public int eventCount
        {
            get
            {
                return _entrys.Count;
            }
        }

        /// <summary>
        /// Check whether an event entry exists for the given type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool Contains(T type)
        {
            var count = _entrys.Count;
            for (int i = 0; i < count; i++)
            {
                if (_entrys[i].enumName == type.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the event entry by EventType
        /// </summary>
        /// <param name="eventType"></param>
        /// <returns></returns>
        public EnumableUnityEventEntry GetEntry(T eventType)
        {
            // Returns the first entry whose name equals T's ToString text, or null if none does.
            // With duplicate names, only the first entry is reachable.
            var count = _entrys.Count;
            for (int i = 0; i < count; i++)
            {
                if (_entrys[i].enumName == eventType.ToString())
                {
                    return _entrys[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Get or create the event entry by EventType
        /// </summary>
        /// <param name="eventType"></param>
        /// <returns></returns>
        public EnumableUnityEventEntry EnsureEntry(T eventType)
        {
            var entry = GetEntry(eventType);

            if (entry == null)
            {
                // The value is boxed to Enum so the entry can record its name. A newly created
                // entry has no functions or listeners.
                entry = new EnumableUnityEventEntry((Enum)Convert.ChangeType(eventType, typeof(Enum)));
                _entrys.Add(entry);
            }

            return entry;
        }

        /// <summary>
        /// A missing entry only logs a warning instead of throwing, so invoking an enum member that
        /// has no entry does nothing else.
        /// </summary>
        public void InvokeEvent(T type)
        {
            var eventEntry = GetEntry(type);
            if (eventEntry == null)
            {
                Debug.LogWarning("Can not find event by type = " + type);
                return;
            }

            eventEntry.Invoke();
        }
    }
}
