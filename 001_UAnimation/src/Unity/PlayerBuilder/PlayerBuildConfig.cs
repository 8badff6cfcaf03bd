/*
 * Looks up named string values in two lists, properties and variants. Both come from one config
 * asset that is loaded through Resources on first use and then cached in a static field. Each
 * lookup returns the value of the first entry with that name, or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.PlayerBuilder
{
	/// <summary>
	/// The build's settings: named properties and variants, read from the asset
	/// Resources/PlayerBuildConfig.
	/// </summary>
	public class PlayerBuildConfig : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public string name;
			public string value;
		}

		[SerializeField]
		List<Entry> _properties = new List<Entry>();
		[SerializeField]
		List<Entry> _variants = new List<Entry>();

		static PlayerBuildConfig _instance;
		static PlayerBuildConfig instance
		{
			get
			{
				// Unity's == also treats a destroyed asset as null, so the asset is loaded again
				// in that case.
				if (_instance == null)
				{
					_instance = Resources.Load<PlayerBuildConfig>("PlayerBuildConfig");
				}
				return _instance;
			}
		}

		static string Find(List<Entry> entries, string name)
		{
			var entry = entries.Find(e => e.name == name);
			return entry != null ? entry.value : null;
		}

		/// <summary>
		/// Returns the matching string, typed as object, or null when no entry matches.
		/// </summary>
		public static object GetProperty(string name)
		{
			return Find(instance._properties, name);
		}

		public static string GetVariant(string name)
		{
			return Find(instance._variants, name);
		}
	}
}
