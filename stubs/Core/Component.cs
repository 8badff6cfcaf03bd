// Stand-in for Unity's UnityEngine.Component, Behaviour, MonoBehaviour, ScriptableObject and yield instructions (headless; see README).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A part attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        internal override string GetName()
        {
            return _gameObject._name;
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }
    }

    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Life.RefreshComponent(this);
                }
            }
        }
    }

    /// <summary>
    /// Base of scripts; its messages (Awake, Start, Update...) are found by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _live;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine._coroutines.Add(co);
            co.Resume();
            return co;
        }
    }

    /// <summary>
    /// A data asset not attached to a GameObject.
    /// </summary>
    public class ScriptableObject : Object
    {
        internal void Loaded()
        {
            Life.Send(this, "Awake");
            Life.Send(this, "OnEnable");
        }
    }

    /// <summary>
    /// Resumes the coroutine after the given seconds of game time.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// An operation finished on a later frame, raising completed then.
    /// </summary>
    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            completed?.Invoke(this);
        }
    }
}
