using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MS.Task;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Unity.XAssets
{
	public enum AssetSimulateMode
	{
		Editor,
		AssetBundle,
	}

	public static class XAssetsSetting
	{
		/// <summary>
		/// AssetBundle, as in a player build, unless the setting XASSETS_MODE chooses Editor
		/// (assets loaded straight from the asset database).
		/// </summary>
		public static AssetSimulateMode simulateMode
		{
			get { return Environment.GetEnvironmentVariable("XASSETS_MODE") == "Editor" ? AssetSimulateMode.Editor : AssetSimulateMode.AssetBundle; }
		}
	}

	public static class XAssets
	{
		/// <summary> The loaded bundle of each group, by group name. </summary>
		internal static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

		internal static string bundlesPath
		{
			get { return Application.persistentDataPath + "/Bundles"; }
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		/// <summary>
		/// Editor mode: from the asset database. AssetBundle mode: from the loaded bundle that holds
		/// path; a path under a group's folder that no bundle holds (art with no file) comes from the
		/// asset database as in Editor mode.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			if (XAssetsSetting.simulateMode == AssetSimulateMode.Editor)
				return AssetDatabase.LoadAssetAtPath(path, type);
			foreach (var pair in bundles)
			{
				if (pair.Value.Contains(path))
					return pair.Value.LoadAsset(path, type);
				if (path.StartsWith("Assets/" + pair.Key + "/"))
					return AssetDatabase.LoadAssetAtPath(path, type);
			}
			return null;
		}

		public static AssetsGroup CreateGroup(string name)
		{
			return new AssetsGroup(name);
		}
	}

	/// <summary>
	/// The assets under Assets/&lt;name&gt;, built into one bundle named after the group.
	/// </summary>
	public class AssetsGroup
	{
		string _name;
		bool _dirty;

		internal AssetsGroup(string name)
		{
			_name = name;
		}

		string bundleFile
		{
			get { return XAssets.bundlesPath + "/" + _name.ToLower(); }
		}

		/// <summary>
		/// Builds the bundle on the next frame; it is dirty when it changed since the last build or
		/// is not loaded yet.
		/// </summary>
		public Promise Build()
		{
			return Promise.WaitSeconds(0).Then(_ =>
			{
				Directory.CreateDirectory(XAssets.bundlesPath);
				var before = File.Exists(bundleFile) ? File.ReadAllText(bundleFile) : null;
				var assets = Directory.GetFiles(Application.dataPath + "/" + _name, "*", SearchOption.AllDirectories)
					.Select(f => "Assets" + f.Substring(Application.dataPath.Length))
					.OrderBy(f => f, StringComparer.Ordinal).ToArray();
				BuildPipeline.BuildAssetBundles(XAssets.bundlesPath, new[] { new AssetBundleBuild { assetBundleName = _name.ToLower(), assetNames = assets } });
				_dirty = File.ReadAllText(bundleFile) != before || !XAssets.bundles.ContainsKey(_name);
				return null;
			});
		}

		/// <summary>
		/// (Re)loads the bundle when dirty; resolves once it is loaded, on a later frame.
		/// </summary>
		public Promise ReloadAllDirtyBundles()
		{
			if (!_dirty)
				return Promise.WaitSeconds(0);
			return new Promise(resolver =>
			{
				AssetBundle old;
				if (XAssets.bundles.TryGetValue(_name, out old))
					old.Unload(false);
				AssetBundle.LoadFromFileAsync(bundleFile).completed += operation =>
				{
					XAssets.bundles[_name] = ((AssetBundleCreateRequest)operation).assetBundle;
					_dirty = false;
					resolver.Resolve(null);
				};
			});
		}
	}
}
