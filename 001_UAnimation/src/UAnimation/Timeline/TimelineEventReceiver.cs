/*
 * Keeps a serialized list of action entries keyed by actionID, and lets code attach or detach
 * UnityAction listeners to an entry's OnActive or OnDeactive event and fire them by name.
 * TweenPlayer's tween events reach this class through FireActive. Adding and removing listeners
 * reach every entry with a matching ID. Firing invokes only the first matching entry.
 */
namespace UAnimation.Timeline {
    using UnityEngine;
    using UnityEngine.Events;
    using CynoVik.Action;
    using MS.ULog;
    
    [System.Serializable]
    public class ActionObjectList : BeautifulList<ActionObject> { }

    public class TimelineEventReceiver : MonoBehaviour {
        [SerializeField]
        ActionObjectList _actions;

        /// <summary>
        /// Looked up through ULogSystem on every access instead of being cached in a field.
        /// </summary>
        static ULogSystem.Logger logger {
            get {
                return ULogSystem.GetLogger(typeof(TimelineEventReceiver));
            }
        }

        /// <summary>
        /// Copies each entry's actionID in list order, so duplicate IDs appear once per entry.
        /// </summary>
        public string[] eventNames { 
            get {
                var array = new string[_actions.values.Count];
                for (var i = 0; i < array.Length; i++) {
                    array[i] = _actions.values[i].actionID;
                }
                return array;
            }
        }

        /// <summary>
        /// Attaches call to every entry whose actionID equals eventName, so duplicate IDs each get
        /// it. A name with no entry leaves everything unchanged.
        /// </summary>
        public void AddListener(string eventName, ActionEventType eventType, UnityAction call) {
            foreach (var action in _actions.values) {
                if (action.actionID == eventName) {
                    action.EnsureEvent(eventType).onCall += call;
                }
            }
        }

        public void RemoveListener(string eventName, ActionEventType eventType, UnityAction call) {
            foreach (var action in _actions.values) {
                if (action.actionID == eventName) {
                    action.EnsureEvent(eventType).onCall -= call;
                }
            }
        }

        /// <summary>
        /// Shorthand that uses the OnActive event type.
        /// </summary>
        public void AddListener(string eventName, UnityAction call) {
            AddListener(eventName, ActionEventType.OnActive, call);
        }

        public void RemoveListener(string eventName, UnityAction call) {
            RemoveListener(eventName, ActionEventType.OnActive, call);
        }

        /// <summary>
        /// The message is only built when logging is enabled. Only the first entry with a matching
        /// actionID is invoked, unlike AddListener, which reaches every match.
        /// </summary>
        public void FireActive(string eventName) {
            if (logger.isLogEnable) {
                logger.Log("Active:" + eventName);
            }
            foreach (var action in _actions.values) {
                if (action.actionID == eventName) {
                    action.EnsureEvent(ActionEventType.OnActive).Invoke();
                    return;
                }
            }
        }

        /// <summary>
        /// Uses the same first-match search as FireActive but invokes the OnDeactive event.
        /// </summary>
        public void FireDeactive(string eventName) {
            if (logger.isLogEnable) {
                logger.Log("Deactive:" + eventName);
            }
            foreach (var action in _actions.values) {
                if (action.actionID == eventName) {
                    action.EnsureEvent(ActionEventType.OnDeactive).Invoke();
                    return;
                }
            }
        }
    }
}
