// Stand-in for Unity's UnityEditor.AssetDatabase and BuildPipeline (headless; see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;

namespace UnityEditor
{
    /// <summary>
    /// Loads assets by their path "Assets/..." through the stand-in's asset reader.
    /// </summary>
    public static class AssetDatabase
    {
        public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object
        {
            return (T)LoadAssetAtPath(assetPath, typeof(T));
        }

        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type)
        {
            return Assets.Load(assetPath, type);
        }
    }

    /// <summary>
    /// One bundle to build: its name and the paths of its assets.
    /// </summary>
    public struct AssetBundleBuild
    {
        public string assetBundleName;
        public string[] assetNames;
    }

    /// <summary>
    /// Writes each bundle as JSON: {"assets":[{"path":..., "hash":...}]} (hash: SHA1 of the file, "" for art with no file).
    /// </summary>
    public static class BuildPipeline
    {
        public static void BuildAssetBundles(string outputPath, AssetBundleBuild[] builds)
        {
            Directory.CreateDirectory(outputPath);
            foreach (var build in builds)
            {
                var assets = new List<object>();
                foreach (var path in build.assetNames)
                {
                    var full = Assets.FullPath(path);
                    var hash = File.Exists(full) ? Convert.ToHexString(SHA1.HashData(File.ReadAllBytes(full))).ToLowerInvariant() : "";
                    assets.Add(new { path, hash });
                }
                File.WriteAllText(Path.Combine(outputPath, build.assetBundleName), JsonConvert.SerializeObject(new { assets }, Formatting.Indented));
            }
        }
    }
}
