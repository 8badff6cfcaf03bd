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
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
        Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18,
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

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// From LC_ALL, then LANG: "zh_CN" ChineseSimplified, "zh_TW"/"zh_HK" ChineseTraditional, "fr" French...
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
                if (lang.StartsWith("zh"))
                {
                    return lang.StartsWith("zh_TW") || lang.StartsWith("zh_HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                string[] codes = { "fr", "de", "ja", "ko", "es", "it", "pt", "ru", "nl", "pl", "tr", "sv", "th", "vi", "ar", "id" };
                SystemLanguage[] languages = { SystemLanguage.French, SystemLanguage.German, SystemLanguage.Japanese, SystemLanguage.Korean, SystemLanguage.Spanish, SystemLanguage.Italian, SystemLanguage.Portuguese, SystemLanguage.Russian, SystemLanguage.Dutch, SystemLanguage.Polish, SystemLanguage.Turkish, SystemLanguage.Swedish, SystemLanguage.Thai, SystemLanguage.Vietnamese, SystemLanguage.Arabic, SystemLanguage.Indonesian };
                for (int i = 0; i < codes.Length; i++)
                {
                    if (lang.StartsWith(codes[i]))
                    {
                        return languages[i];
                    }
                }
                return SystemLanguage.English;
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

        public static float time
        {
            get { return (float)_time; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)_time; }
        }
    }

    /// <summary>
    /// A phone screen in portrait, 1080x1920.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public enum KeyCode
    {
        None = 0,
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
