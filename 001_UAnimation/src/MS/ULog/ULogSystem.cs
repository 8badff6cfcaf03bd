using System;
using System.Collections.Generic;
using UnityEngine;

namespace MS.ULog
{
	/// <summary>
	/// Loggers by type, writing through Debug with a "[TypeName] " prefix. The config text has one
	/// "Name = Level" line per logger (Name: a type's name, or * for every other logger; Level:
	/// Error, Warn or Log). Before Initialize, and without a * line, loggers log everything.
	/// </summary>
	public static class ULogSystem
	{
		public enum Level
		{
			Error,
			Warn,
			Log,
		}

		public class Logger
		{
			internal string name;
			internal Level level;

			public bool isLogEnable
			{
				get { return level >= Level.Log; }
			}

			public void Log(string message)
			{
				if (isLogEnable) Debug.Log("[" + name + "] " + message);
			}

			public void LogFormat(string format, params object[] args)
			{
				if (isLogEnable) Debug.Log("[" + name + "] " + string.Format(format, args));
			}

			public void WarnFormat(string format, params object[] args)
			{
				if (level >= Level.Warn) Debug.LogWarning("[" + name + "] " + string.Format(format, args));
			}

			public void Error(Exception e)
			{
				Debug.LogError("[" + name + "] " + e);
			}
		}

		static Dictionary<string, Level> _levels = new Dictionary<string, Level>();
		static Level _otherLevel = Level.Log;

		public static void Initialize(string configText)
		{
			foreach (var line in configText.Split('\n'))
			{
				var text = line.Trim();
				if (text.Length == 0)
					continue;
				var pair = text.Split('=');
				var level = (Level)Enum.Parse(typeof(Level), pair[1].Trim());
				if (pair[0].Trim() == "*")
					_otherLevel = level;
				else
					_levels[pair[0].Trim()] = level;
			}
		}

		public static Logger GetLogger(Type type)
		{
			Level level;
			if (!_levels.TryGetValue(type.Name, out level))
				level = _otherLevel;
			return new Logger { name = type.Name, level = level };
		}
	}
}
