// Stand-in host for Unity's player loop; not Unity API (headless; see README).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The engine host that the start and the tests drive: frames, keys, pause, quit, the scene's objects.
    /// </summary>
    public static partial class Engine
    {
        internal static List<Transform> _roots = new List<Transform>();
        internal static List<Coroutine> _coroutines = new List<Coroutine>();
        internal static List<Object> _pendingDestroy = new List<Object>();
        internal static List<AsyncOperation> _pendingOperations = new List<AsyncOperation>();
        internal static HashSet<KeyCode> _keysNext = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        static string _assetsRoot;

        /// <summary>
        /// The repo's Assets/ folder: the first folder up from the working directory, then from the program, holding Assets/.
        /// </summary>
        public static string assetsRoot
        {
            get
            {
                if (_assetsRoot == null)
                {
                    _assetsRoot = FindAssets(Environment.CurrentDirectory) ?? FindAssets(AppContext.BaseDirectory);
                }
                return _assetsRoot;
            }
        }

        static string FindAssets(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
                {
                    return Path.Combine(d.FullName, "Assets");
                }
            }
            return null;
        }

        /// <summary>
        /// Time.deltaTime: a fixed step per frame.
        /// </summary>
        public static float frameTime = 1f / 30f;

        /// <summary>
        /// Set by Application.Quit().
        /// </summary>
        public static bool quitRequested;

        /// <summary>
        /// Raised at the end of each frame, before deferred destroys are carried out.
        /// </summary>
        public static event Action frameEnded;

        /// <summary>
        /// One frame: async operations done, Start, Update, coroutines, LateUpdate, frameEnded, destroys.
        /// </summary>
        public static void Step()
        {
            Time._time += frameTime;
            Time._frameCount++;
            _keysDown = _keysNext;
            _keysNext = new HashSet<KeyCode>();
            var operations = _pendingOperations.ToArray();
            _pendingOperations.Clear();
            foreach (var op in operations)
            {
                Guard(op.Finish);
            }
            var live = LiveBehaviours();
            foreach (var b in live)
            {
                if (b._live && !b._started)
                {
                    b._started = true;
                    Life.Send(b, "Start");
                }
            }
            foreach (var b in live)
            {
                if (b._live && b._started)
                {
                    Life.Send(b, "Update");
                }
            }
            ResumeCoroutines();
            foreach (var b in LiveBehaviours())
            {
                if (b._live && b._started)
                {
                    Life.Send(b, "LateUpdate");
                }
            }
            if (frameEnded != null)
            {
                Guard(frameEnded);
            }
            while (_pendingDestroy.Count > 0)
            {
                var list = _pendingDestroy.ToArray();
                _pendingDestroy.Clear();
                foreach (var o in list)
                {
                    Object.DestroyImmediate(o);
                }
            }
        }

        /// <summary>
        /// Runs a callback; an exception is logged and the frame goes on, as in Unity.
        /// </summary>
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void ResumeCoroutines()
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co.Ready())
                {
                    co.Resume();
                }
            }
            _coroutines.RemoveAll(c => c.done);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Step();
            }
        }

        public static void RunSeconds(float s)
        {
            RunFrames(Mathf.CeilToInt(s / frameTime - 0.001f));
        }

        /// <summary>
        /// The key is down during the next Step only.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            _keysNext.Add(key);
        }

        /// <summary>
        /// OnApplicationPause(paused) on every active script.
        /// </summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in LiveBehaviours())
            {
                Life.Send(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>
        /// The live scene root objects in hierarchy order (DontDestroyOnLoad ones too).
        /// </summary>
        public static IEnumerable<GameObject> roots
        {
            get
            {
                foreach (var t in _roots.ToArray())
                {
                    yield return t._gameObject;
                }
            }
        }

        /// <summary>
        /// Every scene object, depth first in hierarchy order.
        /// </summary>
        internal static List<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            foreach (var t in _roots)
            {
                Collect(t, list);
            }
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t._gameObject);
            foreach (var c in t._children)
            {
                Collect(c, list);
            }
        }

        /// <summary>
        /// Scripts enabled on active objects, in hierarchy order.
        /// </summary>
        internal static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in AllObjects())
            {
                foreach (var c in go._components)
                {
                    if (c is MonoBehaviour mb && mb._live)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The path of an object from its root, "Root/A/B".
        /// </summary>
        internal static string PathOf(GameObject go)
        {
            var t = go.transform;
            return t._parent == null ? go._name : PathOf(t._parent._gameObject) + "/" + go._name;
        }

        /// <summary>
        /// The active object named so, or whose path ends with "A/B/C"; the last in hierarchy order when several match.
        /// </summary>
        public static GameObject FindActive(string nameOrPath)
        {
            GameObject found = null;
            foreach (var go in AllObjects())
            {
                if (go.activeInHierarchy && (go._name == nameOrPath || ("/" + PathOf(go)).EndsWith("/" + nameOrPath)))
                {
                    found = go;
                }
            }
            return found;
        }

        /// <summary>
        /// Destroys every scene object at once and clears the engine's state for a fresh run.
        /// </summary>
        public static void Reset()
        {
            foreach (var t in _roots.ToArray())
            {
                Object.DestroyImmediate(t._gameObject);
            }
            _roots.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _pendingOperations.Clear();
            _keysNext.Clear();
            _keysDown.Clear();
            Time._time = 0;
            Time._frameCount = 0;
            quitRequested = false;
            Assets.Clear();
            Application.Reset();
            PlayerPrefs.Reload();
        }
    }
}
