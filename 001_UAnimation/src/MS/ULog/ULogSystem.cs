using System;
using System.Collections.Generic;
using UnityEngine;

namespace MS.ULog
{
	/// <summary>
	/// Loggers by type, writing through Debug with a "[TypeName] " prefix. The config text has one
	/// "Name = Level" line per logger (Name: a type's name, or * for every other logger; Level: Off,
	/// Error, Warn or Log) and # comment lines. Without a * line the others log warnings and errors;
	/// before Initialize every logger logs everything.
	/// </summary>
	public static class ULogSystem
	{
		public enum Level
		{
			Off,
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
				if (level >= Level.Error) Debug.LogError("[" + name + "] " + e);
			}
		}

		static Dictionary<Type, Logger> _loggers = new Dictionary<Type, Logger>();
		static Dictionary<string, Level> _levels = new Dictionary<string, Level>();
		static Level _otherLevel = Level.Log;

		public static void Initialize(string configText)
		{
			_levels.Clear();
			_otherLevel = Level.Warn;
			foreach (var line in configText.Split('\n'))
			{
				var text = line.Trim();
				if (text.Length == 0 || text[0] == '#')
					continue;
				var pair = text.Split('=');
				var level = (Level)Enum.Parse(typeof(Level), pair[1].Trim());
				if (pair[0].Trim() == "*")
					_otherLevel = level;
				else
					_levels[pair[0].Trim()] = level;
			}
			foreach (var logger in _loggers.Values)
			{
				logger.level = LevelOf(logger.name);
			}
		}

		static Level LevelOf(string name)
		{
			Level level;
			return _levels.TryGetValue(name, out level) ? level : _otherLevel;
		}

		public static Logger GetLogger(Type type)
		{
			Logger logger;
			if (!_loggers.TryGetValue(type, out logger))
			{
				logger = new Logger { name = type.Name, level = LevelOf(type.Name) };
				_loggers.Add(type, logger);
			}
			return logger;
		}
	}
}
