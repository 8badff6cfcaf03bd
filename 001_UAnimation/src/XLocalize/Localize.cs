/*
 * Loads per-language string tables from text assets and answers key lookups through an ordered
 * chain of languages. Config stores the loader, asset directory, format name and the language
 * order, with the main language first. Load or ReloadLanguage reads each language's file through
 * that loader, decodes it with the decoder registered for the format and caches the resulting
 * Collection by language. GetValue and GetValueFormat then search the cached tables in language
 * order and return the first entry found. The CSV parser also exists as a time-sliced coroutine,
 * which LocalizeMono can run on a GameObject that survives scene loads.
 */
using System.IO;
using System;
using MS.ULog;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace XLocalize
{

    /// <summary>
    /// Static decoders that each turn a whole document string into a Collection; Localize registers
    /// them by format name.
    /// </summary>
    public class DecoderImpl
    {

        public static Collection JsonDecode(string content)
        {
            // LitJson builds the Collection by reflection from the JSON text; unlike the CSV path,
            // nothing here checks for a language entry.
            return LitJson.JsonMapper.ToObject<Collection>(content);
        }

        /// <summary>
        /// Expects the first row to hold metadata as alternating key and value cells, e.g.
        /// "language,en,k2,v2". Every later row holds a key in its first cell and its value in the
        /// second.
        /// </summary>
        public static Collection CSVDecode(string content)
        {
            var lineWords = new List<string>();
            // The same lineWords list is passed to every ReadLineNoAlloc call, so each row's cells
            // replace those of the previous row.
            var decoder = new CSVDecoder(content);
            // decode key and value pair at begining of csv document
            var metaInfo = new Dictionary<string, string>();
            decoder.ReadLineNoAlloc(lineWords);
            // Only Count / 2 whole pairs are read, so an odd trailing cell without a value is
            // ignored. A blank key ends the metadata early and skips every pair after it.
            for (int i = 0; i < lineWords.Count / 2; i++)
            {
                string key = lineWords[2 * i];
                if (string.IsNullOrEmpty(key.Trim()))
                {
                    break;
                }

                string value = lineWords[2 * i + 1];
                // The key is trimmed only for the blank test and is stored untrimmed, so a cell "
                // language" would not satisfy the check below.
                if (metaInfo.ContainsKey(key))
                {
                    throw new Exception("duplicate key:" + key);
                }
                metaInfo.Add(key, value);
            }

            // language is the only required metadata key; all other metadata pairs are parsed and
            // then discarded.
            if (!metaInfo.ContainsKey("language"))
            {
                throw new Exception("language mush be set in localize files!");
            }

            string language = metaInfo["language"];

            // decode key and value pair
            var strings = new Dictionary<string, string>();
            // Stops at the end of input or at the first row whose trimmed key is blank, so rows
            // after a blank-key row are never read.
            while (decoder.ReadLineNoAlloc(lineWords))
            {
                string key = lineWords[0].Trim();
                if (string.IsNullOrEmpty(key))
                {
                    break;
                }

                if (strings.ContainsKey(key))
                {
                    throw new Exception("duplicate key:" + key);
                }

                // A key with no second cell aborts the whole decode. Otherwise the value is the
                // untrimmed second cell, and any further cells are ignored.
                if (lineWords.Count < 2)
                {
                    throw new Exception("No Value found for key = " + key);
                }

                strings.Add(key, lineWords[1]);
            }

            return new Collection(strings) { language = language };
        }

        /// <summary>
        /// Parses exactly as CSVDecode but as a coroutine: after each added entry it checks the
        /// elapsed time and, once 0.05 seconds have passed, yields a frame. The result goes to
        /// onDone instead of being returned. An exception surfaces from MoveNext in whatever drives
        /// the iterator, and onDone is then never called.
        /// </summary>
        public static System.Collections.IEnumerator CSVDecodeAsync(string content, Action<float> onProgress, Action<Collection> onDone)
        {
            var lineWords = new List<string>();
            var decoder = new CSVDecoder(content);
            // decode key and value pair at begining of csv document
            var metaInfo = new Dictionary<string, string>();
            decoder.ReadLineNoAlloc(lineWords);
            for (int i = 0; i < lineWords.Count / 2; i++)
            {
                string key = lineWords[2 * i];
                if (string.IsNullOrEmpty(key.Trim()))
                {
                    break;
                }

                string value = lineWords[2 * i + 1];
                if (metaInfo.ContainsKey(key))
                {
                    throw new Exception("duplicate key:" + key);
                }
                metaInfo.Add(key, value);
            }

            if (!metaInfo.ContainsKey("language"))
            {
                throw new Exception("language mush be set in localize files!");
            }

            string language = metaInfo["language"];

            // decode key and value pair
            var strings = new Dictionary<string, string>();
            // Marks when the current time slice began; the check below measures elapsed time from
            // it and resets it after each yield.
            var nextCheckTime = DateTime.Now;
            while (decoder.ReadLineNoAlloc(lineWords))
            {
                string key = lineWords[0].Trim();
                if (string.IsNullOrEmpty(key))
                {
                    break;
                }

                if (strings.ContainsKey(key))
                {
                    throw new Exception("duplicate key:" + key);
                }

                if (lineWords.Count < 2)
                {
                    throw new Exception("No Value found for key = " + key);
                }

                strings.Add(key, lineWords[1]);
                // time slice
                if ((DateTime.Now - nextCheckTime).TotalSeconds >= 0.05)
                {
                    yield return null;
                    nextCheckTime = DateTime.Now;
                    // Progress is reported only after resuming, so onProgress runs on the frame
                    // after the yield, at most once per slice.
                    onProgress(decoder.progress);
                }
            }
            // Reached only when the row loop ends without throwing.
            onDone(new Collection(strings) { language = language });
        }
    }

    /// <summary>
    /// Holds all state statically, so every caller shares one configuration and one set of loaded
    /// tables. Config must run before Load, ReloadLanguage, GetValue or keys can return anything.
    /// </summary>
    public static class Localize
    {
        /// <summary>
        /// Maps a format name such as "csv" to its synchronous decoder; filled by the static
        /// constructor.
        /// </summary>
        private static Dictionary<string, Decoder> _decoderMap = new Dictionary<string, Decoder>();
        private static Dictionary<string, DecoderAsync> _asyncDecoderMap = new Dictionary<string, DecoderAsync>();
        private const string _defaultFileName = @"string.csv";
        private static MS.ULog.ULogSystem.Logger logger { get { return ULogSystem.GetLogger(typeof(Localize)); } }
        private static Loader _loader;
        /// <summary>
        /// Lookup order for GetValue; index 0 is the main language, which keys also reads.
        /// </summary>
        private static List<string> _fallbackLanguages = new List<string>();

        private static string _assetDir;
        private static string _format;
        /// <summary>
        /// Lists only the synchronous decoder names, "json" and "csv".
        /// </summary>
        public static string[] supportFormats
        {
            get
            {
                return _decoderMap.Keys.ToArray();
            }
        }

        static Localize()
        {
            _decoderMap.Add("json", new Decoder(DecoderImpl.JsonDecode));
            _decoderMap.Add("csv", new Decoder(DecoderImpl.CSVDecode));
            _asyncDecoderMap.Add("csv", new DecoderAsync(DecoderImpl.CSVDecodeAsync));
        }

        /// <summary>
        /// Returns null if no language has the key, or if string.Format throws, e.g. a "{2}"
        /// placeholder given two arguments; that error is logged.
        /// </summary>
        public static string GetValueFormat(string key, params object[] ps)
        {
            string format = GetValue(key);
            if (format != null)
            {
                try
                {
                    return string.Format(format, ps);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            }
            return null;
        }

        private static Dictionary<string, Collection> _languageToStrings = new Dictionary<string, Collection>();

        public static string GetValue(string key)
        {
            // Example: main language "fr" with fallback "en". A key absent from the fr table but
            // present in en returns the en text. Languages that were never loaded are skipped.
            foreach (var language in _fallbackLanguages)
            {
                Collection collection;
                if (_languageToStrings.TryGetValue(language, out collection))
                {
                    string v = collection[key];
                    if (v != null)
                    {
                        return v;
                    }
                }
            }
            logger.WarnFormat("Can not get value by key = {0}", key);
            return null;
        }

        /// <summary>
        /// Replaces the loader, paths, format and language order. Tables already in
        /// _languageToStrings stay cached until they are reloaded.
        /// </summary>
        public static void Config(LocalizeConfig config)
        {
            logger.LogFormat("Localize.Config, mainLanguage = {0}", config.mainLanguage);
            _loader = config.loader;
            _fallbackLanguages.Clear();
            _fallbackLanguages.Add(config.mainLanguage);
            // With no fallbacks configured, only the main language is searched.
            if (config.fallbackLanguages != null)
            {
                _fallbackLanguages.AddRange(config.fallbackLanguages);
            }
            _assetDir = config.assetsDir;
            _format = config.format;
        }

        /// <summary>
        /// An unknown format throws even when the asset is null. A null asset yields a null
        /// collection.
        /// </summary>
        private static Collection Load(TextAsset asset, string format, string language)
        {
            if (!_decoderMap.ContainsKey(format))
            {
                throw new Exception("unknow format:" + format);
            }
            var decoder = _decoderMap[format];
            if (asset != null)
            {
                return decoder(asset.text);
            }
            return null;
        }

        public static void ReloadLanguage(string language)
        {
            // Example: assetsDir "Localize" and language "en" give "Localize/en/string.csv". The
            // file name stays fixed whatever _format is.
            string path = _assetDir + "/" + language + "/" + _defaultFileName;
            var asset = _loader(path);
            // Uses Unity's Object-to-bool conversion, which is false for null or destroyed assets.
            // On failure a warning is logged, and any earlier table for this language stays in the
            // cache.
            if (!asset)
            {
                logger.WarnFormat("Load failed with language = {0},path = {1}", language, path);
                return;
            }
            Collection collection = Load(asset, _format, language);
            // Overwrites an existing entry, so a reload replaces that language's table in place.
            if (_languageToStrings.ContainsKey(language))
            {
                _languageToStrings[language] = collection;
            }
            else
            {
                _languageToStrings.Add(language, collection);
            }
        }

        /// <summary>
        /// Reloads every configured language in lookup order; each language that fails is logged
        /// separately and does not stop the others.
        /// </summary>
        public static void Load()
        {
            foreach (var language in _fallbackLanguages)
            {
                ReloadLanguage(language);
            }
        }

        public static string[] keys
        {
            get
            {
                // Throws if Config has not run, because the list is empty. The dictionary indexer
                // also throws KeyNotFoundException if the main language is not loaded.
                var collection = _languageToStrings[_fallbackLanguages[0]];
                return collection.GetAllKeys();
            }
        }

        /// <summary>
        /// Matches the loader's shape of path in, TextAsset out. Resources.Load wants a path
        /// without extension, so "Localize/en/string.csv" becomes "Localize/en/string".
        /// </summary>
        public static TextAsset ResourcesLoader(string path)
        {
            path = Path.GetDirectoryName(path) + @"/" + Path.GetFileNameWithoutExtension(path);
            return Resources.Load<TextAsset>(path);
        }
    }

    /// <summary>
    /// Settings read by Config. format must be one of supportFormats, or Load throws when a
    /// language is read.
    /// </summary>
    public class LocalizeConfig
    {
        public Loader loader;
        public string assetsDir;
        public string format;
        public string mainLanguage;
        public string[] fallbackLanguages;
    }

    /// <summary>
    /// One language's key-to-text table; language is set by the decoders.
    /// </summary>
    public class Collection
    {
        public string language;
        private Dictionary<string, string> _strings;
        public Collection()
        {
            _strings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Keeps the given dictionary itself instead of copying it.
        /// </summary>
        public Collection(Dictionary<string, string> strings)
        {
            _strings = strings;
        }

        public bool ContainsKey(string key)
        {
            return _strings.ContainsKey(key);
        }

        public string[] GetAllKeys()
        {
            return _strings.Keys.ToArray();
        }
        /// <summary>
        /// Returns null for a missing key instead of throwing; GetValue relies on this to move on
        /// to the next language.
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (_strings.ContainsKey(key))
                {
                    return _strings[key];
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Created on first access to Instance and kept across scene loads with DontDestroyOnLoad, so
    /// coroutines started through Run, such as one from CSVDecodeAsync, are not stopped by scene
    /// changes.
    /// </summary>
    public class LocalizeMono : MonoBehaviour
    {
        static LocalizeMono _instance;
        public static LocalizeMono Instance
        {
            get
            {
                // Unity's == null is also true once the object has been destroyed, so a fresh host
                // is created then.
                if (_instance == null)
                {
                    var go = new GameObject("LocalizeMono");
                    _instance = go.AddComponent<LocalizeMono>();
                    GameObject.DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public static Coroutine Run(System.Collections.IEnumerator it)
        {
            return Instance.StartCoroutine(it);
        }
    }
}
