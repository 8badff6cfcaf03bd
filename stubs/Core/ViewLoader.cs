// Stand-in for Unity's reading of prefabs, scenes and ScriptableObject assets: plain JSON views (headless; see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Reads the JSON views (README, "Views") into objects built as assets: no life cycle until spawned.
    /// </summary>
    internal static class ViewLoader
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static List<Type> _all;

        /// <summary>
        /// The type with that full or simple name in UnityEngine or Assembly-CSharp.
        /// </summary>
        internal static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out var type))
            {
                return type;
            }
            _all = _all ?? typeof(Object).Assembly.GetTypes().Concat(Assembly.Load("Assembly-CSharp").GetTypes()).ToList();
            type = _all.Find(t => t.FullName == name) ?? _all.Find(t => t.Name == name);
            if (type == null)
            {
                Debug.LogError("View: no type named " + name);
            }
            _types[name] = type;
            return type;
        }

        /// <summary>
        /// What a file's references resolve against: its objects (by path) and the components whose fields wait to be set.
        /// </summary>
        sealed class Context
        {
            public string path;
            public List<GameObject> roots = new List<GameObject>();
            public List<KeyValuePair<object, JObject>> pending = new List<KeyValuePair<object, JObject>>();
        }

        static JObject Read(string path)
        {
            return JObject.Parse(File.ReadAllText(Assets.FullPath(path)));
        }

        internal static GameObject LoadPrefab(string path)
        {
            var ctx = new Context { path = path };
            var root = Build(Read(path), null, ctx, Path.GetFileNameWithoutExtension(path));
            ctx.roots.Add(root);
            Assets.Register(path, root);
            SetPending(ctx);
            return root;
        }

        /// <summary>
        /// The scene's root objects, built as assets (the caller spawns them).
        /// </summary>
        internal static List<GameObject> LoadScene(string path)
        {
            var ctx = new Context { path = path };
            foreach (JObject o in Read(path)["roots"])
            {
                ctx.roots.Add(Build(o, null, ctx, "GameObject"));
            }
            SetPending(ctx);
            return ctx.roots;
        }

        internal static ScriptableObject LoadScriptable(string path)
        {
            var ctx = new Context { path = path };
            var so = Scriptable(Read(path), ctx, path);
            SetPending(ctx);
            return so;
        }

        /// <summary>
        /// A ScriptableObject of the JSON's "type"; its fields are set with the file's pending ones.
        /// </summary>
        static ScriptableObject Scriptable(JObject json, Context ctx, string path)
        {
            var so = (ScriptableObject)Activator.CreateInstance(FindType((string)json["type"]), true);
            so._name = (string)json["name"] ?? (path == null ? "" : Path.GetFileNameWithoutExtension(path));
            if (path != null)
            {
                Assets.Register(path, so);
            }
            ctx.pending.Add(new KeyValuePair<object, JObject>(so, json));
            return so;
        }

        static GameObject Build(JObject json, Transform parent, Context ctx, string defaultName)
        {
            var components = (json["components"] as JArray)?.Cast<JObject>().ToList() ?? new List<JObject>();
            bool rect = components.Any(c => (string)c["type"] == "RectTransform");
            var go = new GameObject((string)json["name"] ?? defaultName, true, rect);
            go._activeSelf = (bool?)json["active"] ?? true;
            go.tag = (string)json["tag"] ?? go.tag;
            if (parent != null)
            {
                go.transform._parent = parent;
                parent._children.Add(go.transform);
            }
            foreach (var c in components)
            {
                var name = (string)c["type"];
                Component component;
                if (name == "Transform" || name == "RectTransform")
                {
                    component = go.transform;
                }
                else
                {
                    var type = FindType(name);
                    if (type == null)
                    {
                        continue;
                    }
                    component = go.AddComponent(type);
                }
                ctx.pending.Add(new KeyValuePair<object, JObject>(component, c));
            }
            foreach (JObject child in (json["children"] as JArray) ?? new JArray())
            {
                Build(child, go.transform, ctx, "GameObject");
            }
            return go;
        }

        /// <summary>
        /// Sets the fields once every object of the file exists, so references may point forward.
        /// </summary>
        static void SetPending(Context ctx)
        {
            for (int i = 0; i < ctx.pending.Count; i++)
            {
                var target = ctx.pending[i].Key;
                SetFields(target, ctx.pending[i].Value, ctx);
                (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                if (target is ScriptableObject so)
                {
                    so.Loaded();
                }
            }
        }

        static void SetFields(object target, JObject json, Context ctx)
        {
            var type = target.GetType();
            foreach (var p in json.Properties())
            {
                if (p.Name == "type" && target is Object)
                {
                    continue;
                }
                var field = Cloner.SerializedFields(type).Find(f => f.Name == p.Name);
                if (field != null)
                {
                    field.SetValue(target, Convert(p.Value, field.FieldType, ctx));
                    continue;
                }
                // Unity's serializer fills only serialized fields. Here a key with no such field
                // also sets a writable property of that name, public or not.
                var property = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == p.Name && x.CanWrite);
                if (property != null)
                {
                    property.SetValue(target, Convert(p.Value, property.PropertyType, ctx));
                }
                else
                {
                    Debug.LogWarning("View " + ctx.path + ": " + type.Name + " has no field " + p.Name);
                }
            }
        }

        static float F(JToken a, int i)
        {
            return a is JArray array && i < array.Count ? (float)array[i] : 0;
        }

        /// <summary>
        /// A JSON value as the field's type: numbers, strings, enums, vectors, colours, lists, references, inline objects.
        /// </summary>
        static object Convert(JToken v, Type t, Context ctx)
        {
            if (v.Type == JTokenType.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return v is JObject o ? Scriptable(o, ctx, null) : Reference((string)v, t, ctx);
            }
            if (t.IsEnum)
            {
                return Enum.Parse(t, (string)v);
            }
            if (t == typeof(Vector2))
            {
                return new Vector2(F(v, 0), F(v, 1));
            }
            if (t == typeof(Vector3))
            {
                return new Vector3(F(v, 0), F(v, 1), F(v, 2));
            }
            if (t == typeof(Color))
            {
                if (v.Type == JTokenType.String)
                {
                    ColorUtility.TryParseHtmlString((string)v, out var c);
                    return c;
                }
                return new Color(F(v, 0), F(v, 1), F(v, 2), ((JArray)v).Count > 3 ? F(v, 3) : 1);
            }
            var e = Cloner.ElementType(t);
            if (e != null)
            {
                return Cloner.Sequence(t, e, v.Select(x => Convert(x, e, ctx)));
            }
            if (v is JObject json)
            {
                var target = Cloner.New(t);
                SetFields(target, json, ctx);
                (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                return target;
            }
            return v.ToObject(t);
        }

        /// <summary>
        /// "Assets/..." is an asset; anything else a path in the same file ("" the root; "A/B:Type" picks a component).
        /// </summary>
        static Object Reference(string path, Type t, Context ctx)
        {
            if (path.StartsWith("Assets/"))
            {
                var asset = Assets.Load(path, t);
                if (asset == null)
                {
                    Debug.LogWarning("View " + ctx.path + ": no asset " + path);
                }
                return asset;
            }
            int colon = path.LastIndexOf(':');
            if (colon >= 0)
            {
                t = FindType(path.Substring(colon + 1));
                path = path.Substring(0, colon);
            }
            Transform found;
            if (ctx.path.EndsWith(".unity"))
            {
                var parts = path.Split(new[] { '/' }, 2);
                found = ctx.roots.Find(r => r._name == parts[0])?.transform;
                if (found != null && parts.Length > 1)
                {
                    found = found.Find(parts[1]);
                }
            }
            else
            {
                found = path == "" ? ctx.roots[0].transform : ctx.roots[0].transform.Find(path);
            }
            if (found == null)
            {
                Debug.LogWarning("View " + ctx.path + ": no object at " + path);
                return null;
            }
            if (t == null || t == typeof(GameObject) || t == typeof(Object))
            {
                return found._gameObject;
            }
            var component = found._gameObject.GetComponent(t);
            if (component == null)
            {
                Debug.LogWarning("View " + ctx.path + ": no " + t.Name + " on " + path);
            }
            return component;
        }
    }
}
