// Stand-in for Unity's script life cycle: messages found by name, as Unity does (headless; see README).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Sends Awake, OnEnable, OnDisable, OnDestroy... to scripts as their objects change state.
    /// </summary>
    internal static class Life
    {
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// The message method of that name on the type or its bases, private ones too; null if none.
        /// </summary>
        internal static MethodInfo Find(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var found))
            {
                return found;
            }
            int parameters = name == "OnApplicationPause" ? 1 : 0;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            _methods[(type, name)] = found;
            return found;
        }

        /// <summary>
        /// Calls the message if the script has it; an exception is logged, as Unity does.
        /// </summary>
        internal static void Send(Object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            try
            {
                m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Brings every script of the tree in line with its object's state.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                RefreshComponent(c);
            }
            foreach (var child in go.transform._children.ToArray())
            {
                Refresh(child._gameObject);
            }
        }

        internal static void RefreshComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb._destroyed)
            {
                return;
            }
            var go = mb._gameObject;
            if (!mb._awoken && go.activeInHierarchy)
            {
                mb._awoken = true;
                Send(mb, "Awake");
            }
            bool live = mb._enabled && go.activeInHierarchy;
            if (live && !mb._live)
            {
                mb._live = true;
                Send(mb, "OnEnable");
            }
            else if (!live && mb._live)
            {
                mb._live = false;
                Send(mb, "OnDisable");
            }
            if (!go.activeInHierarchy)
            {
                StopCoroutines(mb);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in Engine._coroutines)
            {
                if (co.owner == mb)
                {
                    co.done = true;
                }
            }
        }

        /// <summary>
        /// Ends the object and its children at once: OnDisable, OnDestroy, then out of the tree.
        /// </summary>
        internal static void DestroyTree(GameObject go)
        {
            var t = go.transform;
            if (t._parent != null)
            {
                t._parent._children.Remove(t);
            }
            else
            {
                Engine._roots.Remove(t);
            }
            End(go);
        }

        static void End(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb._live)
                    {
                        mb._live = false;
                        Send(mb, "OnDisable");
                    }
                    if (mb._awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                    StopCoroutines(mb);
                }
                if (!(c is Transform))
                {
                    c._destroyed = true;
                }
            }
            foreach (var child in go.transform._children.ToArray())
            {
                End(child._gameObject);
            }
            go.transform._destroyed = true;
            go._destroyed = true;
        }
    }
}
