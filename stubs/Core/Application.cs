// Stand-in for Unity's UnityEngine.Application, Debug, Time, Screen, Input and Random (headless; see README).
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34,
        ChineseSimplified = 40, ChineseTraditional = 41,
    }

    /// <summary>
    /// The running player: data path, language, log and quit events.
    /// </summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event Action quitting;

        static string _persistentDataPath;

        /// <summary>
        /// PERSISTENT_DATA_PATH, or the checkout's .save folder; created on first use.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    _persistentDataPath = string.IsNullOrEmpty(p) ? Path.Combine(Path.GetDirectoryName(Engine.assetsRoot), ".save") : Path.GetFullPath(p);
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
        }

        /// <summary>
        /// The Assets/ folder.
        /// </summary>
        public static string dataPath
        {
            get { return Engine.assetsRoot; }
        }

        /// <summary>
        /// From LC_ALL, then LANG: "zh_CN" ChineseSimplified, "zh_TW"/"zh_HK" ChineseTraditional, "fr" French,
        /// "de" German, "ja" Japanese, "ko" Korean, "es" Spanish; anything else English.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(lang))
                {
                    lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                }
                lang = lang.Replace('-', '_');
                switch (lang.Length < 2 ? lang : lang.Substring(0, 2))
                {
                    case "zh": return lang.StartsWith("zh_TW") || lang.StartsWith("zh_HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "es": return SystemLanguage.Spanish;
                    default: return SystemLanguage.English;
                }
            }
        }

        /// <summary>
        /// Sends OnApplicationQuit to the scripts, raises quitting, and ends the start's loop.
        /// </summary>
        public static void Quit()
        {
            foreach (var b in Engine.LiveBehaviours())
            {
                Life.Send(b, "OnApplicationQuit");
            }
            quitting?.Invoke();
            Engine.quitRequested = true;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            quitting = null;
            _persistentDataPath = null;
        }
    }

    /// <summary>
    /// Prints to standard output and raises Application.logMessageReceived.
    /// </summary>
    public static class Debug
    {
        static void Write(string prefix, string message, string stackTrace, LogType type)
        {
            Console.WriteLine(prefix + message);
            Application.Log(message, stackTrace, type);
        }

        public static void Log(object message)
        {
            Write("", message?.ToString() ?? "Null", "", LogType.Log);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message?.ToString() ?? "Null", "", LogType.Warning);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write("Error: ", message?.ToString() ?? "Null", "", LogType.Error);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            // The context object is ignored in this stub; Unity uses it to tie the logged
            // exception to that object in the Editor.
            LogException(exception);
        }
    }

    /// <summary>
    /// Frame time: a fixed step per frame, not the wall clock.
    /// </summary>
    public static class Time
    {
        internal static double _time;
        internal static int _frameCount;

        public static float deltaTime
        {
            get { return Engine.frameTime; }
        }
    }

    /// <summary>
    /// A phone screen in portrait, 1080x1920.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            // Width and height are fixed in this stub, whatever the display, unlike Unity, which
            // reports the actual screen or window size in pixels.
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    /// <summary>
    /// Keys typed through Engine.PressKey, down for one frame.
    /// </summary>
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine._keysDown.Contains(key);
        }
    }

    /// <summary>
    /// Random numbers over System.Random.
    /// </summary>
    public static class Random
    {
        static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
        }

        public static float value
        {
            get { return (float)_random.NextDouble(); }
        }
    }
}
