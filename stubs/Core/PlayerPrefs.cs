// Stand-in for Unity's UnityEngine.PlayerPrefs and JsonUtility (headless; see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Keyed values kept as JSON in persistentDataPath/PlayerPrefs.json, written on each change.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;

        static string file
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    if (File.Exists(file))
                    {
                        foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
                        {
                            _values[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : (object)(string)p.Value;
                        }
                    }
                }
                return _values;
            }
        }

        internal static void Reload()
        {
            _values = null;
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            // The whole file is rewritten on every set in this stub, unlike Unity, which writes to
            // disk on PlayerPrefs.Save or when the application quits.
            File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        static T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }
    }

    /// <summary>
    /// JSON of an object's serialized fields (public or [SerializeField]), handed on to Newtonsoft.Json.
    /// </summary>
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Cloner.SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, _settings);
        }

        public static object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, _settings);
        }
    }
}
