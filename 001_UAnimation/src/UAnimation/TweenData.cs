/*
 * Serializable tween settings and their ease selection. EaseFuncSelector yields an EaseFunction in
 * one of two ways: from an EaseCurve, or from a public static method named as Assembly/Type/Method
 * and found by reflection over the loaded assemblies. It falls back to EaseLinear when the name,
 * the method or the curve is missing. TweenSerialized keeps duration, delay, time scale, mode,
 * serialized actions and timed event senders behind read accessors and list add, get and remove
 * methods. TweenEventSender pairs an event name with a time.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UAnimation {
    [System.Serializable]
    public class EaseFuncSelector {
        public bool codeImplements;
        public EaseCurve curve;
        public string funcLongName;

        /// <summary>
        /// Filled on first access from the app domain's assemblies and never refreshed, so
        /// assemblies loaded after that are not searched.
        /// </summary>
        static Assembly[] _assemblys;

        public static Assembly[] assemblys {
            get {
                if (_assemblys == null) {
                    _assemblys = System.AppDomain.CurrentDomain.GetAssemblies();
                }

                return _assemblys;
            }
        }

        public Tween.EaseFunction func {
            get {
                if (codeImplements) {
                    if (string.IsNullOrEmpty(funcLongName)) {
                        return new Tween.EaseFunction(Tween.EaseFunc.EaseLinear);
                    }

                    // The expected form is the assembly name, the namespace-qualified type name
                    // and the method name, separated by '/'. Fewer than three parts yields linear,
                    // and parts after the third are ignored.
                    string[] names = funcLongName.Split(new char[] { '/' });

                    // Takes the first loaded assembly whose simple name matches, and searches only
                    // public static methods.
                    var method = names.Length < 3 ? null : System.Linq.Enumerable.FirstOrDefault(
                        System.Linq.Enumerable.Where(assemblys, arg => arg.GetName().Name == names[0]))?.GetType(names[1])?.GetMethod(names[2],
                        BindingFlags.Static | BindingFlags.Public
                        );

                    if (method == null) {
                        return new Tween.EaseFunction(Tween.EaseFunc.EaseLinear);
                    }

                    // The method's signature must match EaseFunction; otherwise CreateDelegate
                    // throws instead of falling back.
                    return (Tween.EaseFunction)System.Delegate.CreateDelegate(typeof(Tween.EaseFunction), method);
                }
                else {
                    if (curve == null) {
                        return new Tween.EaseFunction(Tween.EaseFunc.EaseLinear);
                    }
                    return new Tween.EaseFunction(curve.Ease);
                }
            }
        }

        /// <summary>
        /// True when a name is set in code mode, even if it will not resolve, or whenever a curve
        /// is assigned, regardless of codeImplements.
        /// </summary>
        public bool hasFunc {
            get {
                return (codeImplements && !string.IsNullOrEmpty(funcLongName)) || curve != null;
            }
        }
    }

    [System.Serializable]
    public class TweenSerialized {
        [SerializeField]
        float _duration = 1;
        [SerializeField]
        EaseFuncSelector _ease;
        [SerializeField]
        float _delay;
        [SerializeField]
        float _timeScale = 1;
        [SerializeField]
        TweenMode _mode;
        [SerializeField]
        List<TweenPlayer.TweenActionSerialized> _actions = new List<TweenPlayer.TweenActionSerialized>();
        [SerializeField]
        List<TweenEventSender> _events = new List<TweenEventSender>();

        public int actionCount {
            get {
                return _actions.Count;
            }
        }

        public TweenMode tweenMode {
            get {
                return _mode;
            }
        }

        public float duration {
            get {
                return _duration;
            }
        }

        public float delay {
            get {
                return _delay;
            }
        }

        public float timeScale {
            get {
                return _timeScale;
            }
        }
        
        /// <summary>
        /// Each read runs the selection again, including the reflection lookup in code mode.
        /// </summary>
        public Tween.EaseFunction easeFunction {
            get {
                return _ease.func;
            }
        }

        /// <summary>
        /// Removes the first matching entry and reports whether one was found.
        /// </summary>
        public bool RemoveAction(TweenPlayer.TweenActionSerialized ac) {
            return _actions.Remove(ac);
        }

        public TweenPlayer.TweenActionSerialized GetAction(int index) {
            return _actions[index];
        }

        public void AddAction(TweenPlayer.TweenActionSerialized action) {
            _actions.Add(action);
        }

        public int eventSenderCount {
            get {
                return _events.Count;
            }
        }

        public bool RemoveEventSender(TweenEventSender evt) {
            return _events.Remove(evt);
        }

        public void AddEventSender(TweenEventSender evt) {
            _events.Add(evt);
        }

        public TweenEventSender GetEventSender(int index) {
            return _events[index];
        }
    }

    [System.Serializable]
    public class TweenEventSender {
        [SerializeField]
        float _time;
        [SerializeField]
        string _eventName;

        public string eventName {
            get {
                return _eventName;
            }
        }

        public float time {
            get {
                return _time;
            }
            set {
                _time = value;
            }
        }
    }
}
