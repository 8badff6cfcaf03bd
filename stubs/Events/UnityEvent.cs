// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent; headless; see README).
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>
    /// A zero argument event: runtime listeners called in the order added. Listeners are not
    /// serialized, so a copy made by Instantiate starts with none.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        UnityAction _calls;

        public void AddListener(UnityAction call) => _calls += call;

        public void Invoke() => _calls?.Invoke();
    }

    /// <summary>
    /// A one argument event.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized]
        UnityAction<T0> _calls;

        public void AddListener(UnityAction<T0> call) => _calls += call;

        public void Invoke(T0 arg0) => _calls?.Invoke(arg0);
    }
}
