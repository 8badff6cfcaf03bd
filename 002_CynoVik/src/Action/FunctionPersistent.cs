/*
 * Stores method calls as data so they survive serialization and can be run later by reflection.
 * FunctionGroupPersistent runs its FunctionPersistent entries in list order. Each entry names a
 * target object, a method name and a list of FuncParamPersistent arguments. Each argument keeps
 * its type as an assembly-qualified name, and its value as text, a UnityEngine.Object reference or
 * JsonUtility JSON, converting between them in the serialization callbacks. TypeInternalUtil
 * resolves the type names through a shared cache and builds default values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CynoVik.Action
{
    [System.Serializable]
    public class FunctionGroupPersistent
    {
        public void Invoke()
        {
            // The count is read once, so functions added to the list during invocation are not run
            // in this pass. An exception from one entry stops the remaining ones.
            int count = _actions.Count;
            for (int i = 0; i < count; i++)
            {
                _actions[i].Invoke();
            }
        }

        public int Count { get { return _actions.Count; } }

        public void Add(FunctionPersistent func)
        {
            _actions.Add(func);
        }

        public void Clear()
        {
            _actions.Clear();
        }

        public FunctionPersistent Get(int index)
        {
            return _actions[index];
        }

        [SerializeField]
        private List<FunctionPersistent> _actions = new List<FunctionPersistent>();
    }

    [System.Serializable]
    public class FunctionPersistent
    {
        [SerializeField]
        private UnityEngine.Object _target;
        [SerializeField]
        private string _funcName;
        [SerializeField]
        private List<FuncParamPersistent> _paramsPersistent;

        /// <summary>
        /// Not serialized: built from _paramsPersistent on the first Invoke and reused afterwards,
        /// so argument changes made after that call do not reach the invocation.
        /// </summary>
        private object[] _paramsRaw;
        private Type[] _paramsType;

        public void Invoke()
        {
            if (_paramsRaw == null)
            {
                _paramsRaw = _paramsPersistent.Select(arg => arg.value).ToArray();
                _paramsType = _paramsPersistent.Select(arg => arg.type).ToArray();
            }

            try
            {
                // The parameter types select the overload by exact signature among public methods.
                // Any failure, including GetMethod returning null because no method matches, is
                // logged with the method name and rethrown.
                _target.GetType().GetMethod(_funcName, _paramsType).Invoke(_target, _paramsRaw);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                Debug.LogError("Invoke method failed:" + _funcName);
                throw ex;
            }
        }
    }

    [System.Serializable]
    public class FuncParamPersistent : ISerializationCallbackReceiver
    {
        [SerializeField]
        private string _typename;

        [SerializeField]
        private string _json;

        [SerializeField]
        private UnityEngine.Object _refValue;

        /// <summary>
        /// Rebuilds value from whichever field matches the type. If the type name cannot be
        /// resolved, value is left as it is.
        /// </summary>
        public void OnAfterDeserialize()
        {
            Type t = TypeInternalUtil.GetType(_typename);

            if (t == null)
            {
                return;
            }

            if (t.IsPrimitive)
            {
                // Primitives are parsed from culture-invariant text; for example, "42" with Int32
                // gives 42, and unparsable text gives the default, 0.
                try
                {
                    value = Convert.ChangeType(_json, t, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    value = TypeInternalUtil.GetDefaultValue(t);
                }
            }
            else
            {
                if (t == typeof(string))
                {
                    value = _json;
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(t))
                {
                    value = _refValue;
                }
                else
                {
                    // Any other type, such as a serializable struct or class, is read back from
                    // JSON through JsonUtility.
                    value = JsonUtility.FromJson(_json, t);
                }
            }
        }

        /// <summary>
        /// Mirrors OnAfterDeserialize but checks UnityEngine.Object before string. A null type
        /// clears _json and keeps the other fields.
        /// </summary>
        public void OnBeforeSerialize()
        {
            Type t = type;
            if (t == null)
            {
                Debug.LogWarning("type is null");
                _json = null;
                return;
            }

            if (t.IsPrimitive)
            {
                // A null primitive is replaced by its default so it can be written; for example,
                // false is written as "False", which is read back. Floating-point values are
                // written in round-trip form, all of them culture-invariant.
                if (value == null)
                {
                    value = TypeInternalUtil.GetDefaultValue(t);
                }
                _json = value is float || value is double ? ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(t))
            {
                _refValue = (UnityEngine.Object)value;
            }
            else if (t == typeof(string))
            {
                _json = (string)value;
            }
            else
            {
                _json = JsonUtility.ToJson(value);
            }
        }

        public object value
        {
            get;
            set;
        }

        /// <summary>
        /// The setter stores the assembly-qualified name so Type.GetType can find types outside the
        /// calling assembly. It also resets value to that type's default, discarding any previous
        /// value.
        /// </summary>
        public Type type
        {
            get
            {
                return TypeInternalUtil.GetType(_typename);
            }
            set
            {
                _typename = value.AssemblyQualifiedName;
                this.value = TypeInternalUtil.GetDefaultValue(value);
            }
        }
    }

    public static class TypeInternalUtil
    {
        static Dictionary<string, Type> _cache = new Dictionary<string, Type>();
        /// <summary>
        /// Results are cached per name, including null for names that cannot be resolved, so a
        /// failed lookup is not retried. Null or empty names return null without touching the
        /// cache.
        /// </summary>
        public static Type GetType(string typename)
        {
            if (string.IsNullOrEmpty(typename))
            {
                return null;
            }
            if (_cache.ContainsKey(typename))
            {
                return _cache[typename];
            }

            Type t = Type.GetType(typename);
            _cache.Add(typename, t);
            return t;
        }

        /// <summary>
        /// Value types and types with a public parameterless constructor get a new instance, for
        /// example 0 for Int32. Other types, such as string, get null.
        /// </summary>
        public static object GetDefaultValue(Type type)
        {
            object val = null;
            ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
            if (type.IsValueType || constructor != null)
            {
                val = Activator.CreateInstance(type);
            }
            return val;
        }
    }
}
