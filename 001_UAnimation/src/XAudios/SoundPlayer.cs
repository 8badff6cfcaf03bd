using System;
using System.Collections.Generic;
using UnityEngine;

namespace XAudios
{
	public class SoundPlayerConfig
	{
		/// <summary> Folder of the clips; a clip is loaded from rootPath + "/" + name. </summary>
		public string rootPath;
		public Func<string, AudioClip> loader;
	}

	/// <summary>
	/// Plays clips on the AudioSources of an object kept across scenes (made on first use): one
	/// for one-shots and one per channel.
	/// </summary>
	public class SoundPlayer
	{
		static List<SoundPlayer> _players = new List<SoundPlayer>();
		static bool _muteAll;

		/// <summary> Mutes every player. </summary>
		public static bool muteAll
		{
			set
			{
				_muteAll = value;
				foreach (var player in _players)
				{
					foreach (var source in player._sources.Values)
					{
						source.mute = value;
					}
				}
			}
		}

		SoundPlayerConfig _config;
		GameObject _host;
		Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();

		public SoundPlayer(SoundPlayerConfig config)
		{
			_config = config;
			_players.Add(this);
		}

		AudioSource GetSource(string channel)
		{
			if (!_host)
			{
				_host = new GameObject("SoundPlayer");
				GameObject.DontDestroyOnLoad(_host);
				_sources.Clear();
			}
			AudioSource source;
			if (!_sources.TryGetValue(channel, out source))
			{
				source = _host.AddComponent<AudioSource>();
				source.mute = _muteAll;
				_sources.Add(channel, source);
			}
			return source;
		}

		AudioClip GetClip(string clipName)
		{
			return _config.loader(_config.rootPath + "/" + clipName);
		}

		/// <summary> Plays the clip once, over whatever else plays. </summary>
		public void Play(string clipName)
		{
			GetSource("").PlayOneShot(GetClip(clipName));
		}

		/// <summary> Plays the clip on the channel's source, replacing what it played. </summary>
		public void Play(string clipName, string channel)
		{
			var source = GetSource(channel);
			source.clip = GetClip(clipName);
			source.Play();
		}

		public void Stop(string channel)
		{
			AudioSource source;
			if (_sources.TryGetValue(channel, out source))
			{
				source.Stop();
			}
		}
	}
}
