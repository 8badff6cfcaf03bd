// Stand-in for Unity's Instantiate: a deep copy of serialized fields (headless; see README).
using System;
using System.Collections;
using System.Collections.Generic;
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
        /// Instantiate: a GameObject's tree (or a component's object), or a ScriptableObject.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy._name = so._name + "(Clone)";
                copy.Loaded();
                return copy;
            }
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
            Spawn(clone, parent, worldPositionStays);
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
        /// Puts a tree built as an asset into the scene under the parent; its scripts wake if active.
        /// </summary>
        internal static void Spawn(GameObject root, Transform parent, bool worldPositionStays)
        {
            SetAsset(root, false);
            var t = root.transform;
            if (parent == null)
            {
                Engine._roots.Add(t);
            }
            else if (worldPositionStays)
            {
                Engine._roots.Add(t);
                t.SetParent(parent, true);
            }
            else
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            Life.Refresh(root);
        }

        internal static void SetAsset(GameObject go, bool isAsset)
        {
            go._isAsset = isAsset;
            foreach (var c in go.transform._children)
            {
                SetAsset(c._gameObject, isAsset);
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields(from.GetType()))
            {
                var v = Copy(f.GetValue(from), map, 0);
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
        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || depth > 10)
            {
                return depth > 10 ? Skip : value;
            }
            if (value is Delegate)
            {
                return Skip;
            }
            if (type.IsArray)
            {
                var a = (Array)value;
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = Copy(a.GetValue(i), map, depth + 1);
                    if (e == Skip)
                    {
                        return Skip;
                    }
                    copy.SetValue(e, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    var e = Copy(item, map, depth + 1);
                    if (e == Skip)
                    {
                        return Skip;
                    }
                    list.Add(e);
                }
                return list;
            }
            if (type.Assembly != typeof(Object).Assembly && (!type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "System" || type.Namespace?.StartsWith("System.") == true))
            {
                return Skip;
            }
            if (type.IsValueType && SerializedFields(type).TrueForAll(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum))
            {
                return value;
            }
            var target = type.IsValueType ? value : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields(type))
            {
                var v = Copy(f.GetValue(value), map, depth + 1);
                if (v != Skip)
                {
                    f.SetValue(target, v);
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return target;
        }
    }
}
