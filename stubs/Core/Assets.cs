// Stand-in for Unity's asset types, Resources and AssetBundle over the Assets/ folder (headless; see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The text of a .txt, .json or .csv file.
    /// </summary>
    public class TextAsset : Object
    {
        internal string _text;

        public string text
        {
            get { return _text; }
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    /// <summary>
    /// A blank 100x100 sprite: one quad around its centre.
    /// </summary>
    public class Sprite : Object
    {
        internal Texture2D _texture;

        public Rect rect
        {
            get { return new Rect(0, 0, 100, 100); }
        }

        public Texture texture
        {
            get { return _texture; }
        }

        public Vector2[] vertices
        {
            get { return new[] { new Vector2(-50, -50), new Vector2(-50, 50), new Vector2(50, 50), new Vector2(50, -50) }; }
        }

        public Vector2[] uv
        {
            get { return new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) }; }
        }

        public ushort[] triangles
        {
            get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; }
        }
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Loads from Assets/Resources.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// "Assets/Resources/path" with any extension that exists.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var assetPath = "Assets/Resources/" + path;
            var full = Assets.FullPath(assetPath);
            var dir = Path.GetDirectoryName(full);
            if (Directory.Exists(dir))
            {
                var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault();
                if (file != null)
                {
                    assetPath += Path.GetExtension(file);
                }
            }
            return (T)Assets.Load(assetPath, typeof(T));
        }
    }

    /// <summary>
    /// A bundle file written by BuildPipeline: the paths of its assets, loaded through the asset reader.
    /// </summary>
    public class AssetBundle : Object
    {
        internal List<string> _paths = new List<string>();

        /// <summary>
        /// Read at once, done on a later frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var bundle = new AssetBundle { _name = Path.GetFileName(path) };
            foreach (var a in JObject.Parse(File.ReadAllText(path))["assets"])
            {
                bundle._paths.Add((string)a["path"]);
            }
            var request = new AssetBundleCreateRequest { assetBundle = bundle };
            Engine._pendingOperations.Add(request);
            return request;
        }

        string Find(string name)
        {
            return _paths.Find(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        public Object LoadAsset(string name, Type type)
        {
            var path = Find(name);
            return path == null ? null : Assets.Load(path, type);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            _destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>
    /// The asset reader: text files, views, and blank placeholders for art, audio and the like.
    /// </summary>
    internal static class Assets
    {
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        static readonly string[] _textExtensions = { ".txt", ".json", ".csv" };

        internal static string FullPath(string assetPath)
        {
            return Path.Combine(Path.GetDirectoryName(Engine.assetsRoot), assetPath);
        }

        internal static void Clear()
        {
            _loaded.Clear();
        }

        /// <summary>
        /// The asset at "Assets/..." as the asked type; the same instance for the same path.
        /// </summary>
        internal static Object Load(string path, Type type)
        {
            var ext = Path.GetExtension(path).ToLowerInvariant();
            var full = FullPath(path);
            bool text = _textExtensions.Contains(ext), view = ext == ".prefab" || ext == ".asset" || ext == ".playable";
            if ((text || view) && !File.Exists(full))
            {
                return null;
            }
            if (text)
            {
                return Cached(path, () => new TextAsset { _name = Path.GetFileNameWithoutExtension(path), _text = File.ReadAllText(full) }, type);
            }
            if (ext == ".prefab")
            {
                var root = (GameObject)Cached(path, () => ViewLoader.LoadPrefab(path), typeof(GameObject));
                return type.IsInstanceOfType(root) ? root : root.GetComponent(type);
            }
            if (view)
            {
                return Cached(path, () => ViewLoader.LoadScriptable(path), type);
            }
            return Cached(path + "|" + type.Name, () =>
            {
                var o = (Object)Activator.CreateInstance(type, true);
                o._name = path;
                if (o is Sprite s)
                {
                    s._texture = (Texture2D)Load(path, typeof(Texture2D));
                }
                return o;
            }, type);
        }

        static Object Cached(string key, Func<Object> make, Type type)
        {
            if (!_loaded.TryGetValue(key, out var o) || !o)
            {
                o = make();
                _loaded[key] = o;
            }
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        /// <summary>
        /// Registers an asset before its fields are read, so that views referring to each other load once.
        /// </summary>
        internal static void Register(string path, Object asset)
        {
            _loaded[path] = asset;
        }
    }
}
