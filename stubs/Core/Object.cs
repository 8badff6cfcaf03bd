// Stand-in for Unity's UnityEngine.Object (headless; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Flags that keep an object out of saving or the hierarchy; stored only.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        DontSave = 52,
    }

    /// <summary>
    /// Base of everything Unity references; a destroyed object equals null.
    /// </summary>
    public class Object
    {
        internal bool _destroyed;
        internal string _name = "";

        /// <summary>
        /// The object's name; a component's is its GameObject's (the callers set it on GameObjects).
        /// </summary>
        public string name
        {
            get { return GetName(); }
            set { _name = value; }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetName()
        {
            return _name;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other == null ? !this : other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists._destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = x, yAlive = y;
            if (!xAlive || !yAlive)
            {
                return !xAlive && !yAlive;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        /// <summary>
        /// A copy of the object's tree under the parent, placed as worldPositionStays false does (the
        /// callers pass false).
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        /// <summary>
        /// Destroys the object at the end of the current frame (the callers destroy GameObjects).
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine._pendingDestroy.Add(obj);
        }

        /// <summary>
        /// Ends a GameObject and its children at once, unless already destroyed.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                Life.DestroyTree((GameObject)obj);
            }
        }

        /// <summary>
        /// Keeps the root of the object's tree across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).transform.root.gameObject._dontDestroy = true;
        }
    }
}
