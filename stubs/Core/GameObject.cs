// Stand-in for Unity's UnityEngine.GameObject (headless; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A node of the scene tree holding a Transform and components.
    /// </summary>
    public class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroy;
        Transform _transform;

        public GameObject(string name) : this(name, false, false)
        {
        }

        /// <summary>
        /// A new object with a RectTransform when asked (the callers ask for nothing else).
        /// </summary>
        public GameObject(string name, params Type[] components) : this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
        }

        internal GameObject(string name, bool isAsset, bool rect)
        {
            _name = name;
            _isAsset = isAsset;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (!isAsset)
            {
                Engine._roots.Add(_transform);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        /// <summary>
        /// Any string can be set as the tag here, while Unity throws for a tag that is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_isAsset || _destroyed)
                {
                    return false;
                }
                for (var t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Life.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // RequireComponent attributes are ignored in this stub, unlike Unity, which adds the
            // required components first.
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            Life.RefreshComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && c)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            CollectComponents(typeof(T), list, false, false);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectComponents(typeof(T), list, true, includeInactive);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectComponents(typeof(T), list, true, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (t._gameObject.activeInHierarchy || t._gameObject._isAsset)
                {
                    var c = t._gameObject.GetComponent(typeof(T));
                    if (c)
                    {
                        return (T)(object)c;
                    }
                }
            }
            return default;
        }

        internal void CollectComponents<T>(Type type, List<T> list, bool children, bool includeInactive)
        {
            if (children && !includeInactive && !(_isAsset ? _activeSelf : activeInHierarchy))
            {
                return;
            }
            foreach (var c in _components)
            {
                if (type.IsInstanceOfType(c) && c)
                {
                    list.Add((T)(object)c);
                }
            }
            if (children)
            {
                foreach (var child in _transform._children)
                {
                    child._gameObject.CollectComponents(type, list, true, includeInactive);
                }
            }
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (var go in Engine.AllObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
