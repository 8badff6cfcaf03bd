// Stand-in for Unity's Instantiate: a deep copy of serialized fields (headless; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects as Unity's serialization does, and says which fields are serialized.
    /// </summary>
    internal static class Cloner
    {
        static readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();
        static readonly object Skip = new object();

        /// <summary>
        /// The fields Unity serializes: public (not readonly, not [NonSerialized]) or [SerializeField], base classes' too.
        /// The stand-in's own classes (this assembly) keep all their instance fields.
        /// </summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (_fields.TryGetValue(type, out var list))
            {
                return list;
            }
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Transform); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (own ? !typeof(Delegate).IsAssignableFrom(f.FieldType) : (f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(System.NonSerializedAttribute), false)) || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
            }
            _fields[type] = list;
            return list;
        }

        /// <summary>
        /// Instantiate: a copy of the GameObject's tree (or a component's object) under the parent,
        /// placed as worldPositionStays false does (the callers pass false); the copy of original.
        /// </summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CopyTree(go, map);
            clone._name = go._name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            ClearAsset(clone);
            if (parent == null)
            {
                Engine._roots.Add(clone.transform);
            }
            else
            {
                clone.transform._parent = parent;
                parent._children.Add(clone.transform);
            }
            Life.Refresh(clone);
            return map[original];
        }

        static GameObject CopyTree(GameObject go, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(go._name, true, go.transform is RectTransform);
            copy._activeSelf = go._activeSelf;
            copy.tag = go.tag;
            map[go] = copy;
            map[go.transform] = copy.transform;
            foreach (var c in go._components)
            {
                if (!(c is Transform))
                {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc._gameObject = copy;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)cc)._enabled = b._enabled;
                    }
                    copy._components.Add(cc);
                    map[c] = cc;
                }
            }
            var t = go.transform;
            var ct = copy.transform;
            ct._localPosition = t._localPosition;
            ct._localRotation = t._localRotation;
            ct._localScale = t._localScale;
            if (t is RectTransform rt)
            {
                var crt = (RectTransform)ct;
                crt.sizeDelta = rt.sizeDelta;
                crt.pivot = rt.pivot;
                crt.anchorMin = rt.anchorMin;
                crt.anchorMax = rt.anchorMax;
            }
            foreach (var child in t._children)
            {
                var cc = CopyTree(child._gameObject, map);
                cc.transform._parent = ct;
                ct._children.Add(cc.transform);
            }
            return copy;
        }

        /// <summary>
        /// Makes a tree built as an asset a scene tree (its scripts may then wake).
        /// </summary>
        internal static void ClearAsset(GameObject go)
        {
            go._isAsset = false;
            foreach (var c in go.transform._children)
            {
                ClearAsset(c._gameObject);
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields(from.GetType()))
            {
                var v = Copy(f.GetValue(from), map);
                if (v != Skip)
                {
                    f.SetValue(to, v);
                }
            }
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        /// <summary>
        /// A deep copy of a serialized value; Skip for what Unity does not serialize.
        /// </summary>
        static object Copy(object value, Dictionary<Object, Object> map)
        {
            var type = value?.GetType();
            if (value == null || value is string || type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            var e = ElementType(type);
            if (e != null)
            {
                var items = ((IList)value).Cast<object>().Select(x => Copy(x, map)).ToList();
                return items.Contains(Skip) ? Skip : Sequence(type, e, items);
            }
            if (value is Delegate || type.Assembly != typeof(Object).Assembly && (!type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "System" || type.Namespace?.StartsWith("System.") == true))
            {
                return Skip;
            }
            var target = type.IsValueType ? value : New(type);
            CopyFields(value, target, map);
            return target;
        }

        /// <summary>
        /// The element type of an array or List&lt;&gt; type; null for other types.
        /// </summary>
        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        /// <summary>
        /// An array or List&lt;&gt; of type t (elements of type e) holding the items.
        /// </summary>
        internal static object Sequence(Type t, Type e, IEnumerable<object> items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
            foreach (var item in items)
            {
                list.Add(item);
            }
            if (!t.IsArray)
            {
                return list;
            }
            var array = Array.CreateInstance(e, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// A new instance of a serialized type: by its parameterless constructor, else uninitialized.
        /// </summary>
        internal static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
