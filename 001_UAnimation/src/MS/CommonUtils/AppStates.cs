using System;
using System.Collections.Generic;
using UnityEngine;

namespace MS.CommonUtils
{
	public enum KeyboardEventType
	{
		KeyDown,
	}

	/// <summary>
	/// Key callbacks, called when Input.GetKeyDown sees their key.
	/// </summary>
	public static class AppInputRegister
	{
		public static void RegisterKeyEvent(KeyCode key, KeyboardEventType type, Action callback)
		{
			AppRunner.instance.keyEvents.Add(new KeyValuePair<KeyCode, Action>(key, callback));
		}

		public static void UnregisterKeyEvent(KeyCode key, KeyboardEventType type, Action callback)
		{
			AppRunner.instance.keyEvents.Remove(new KeyValuePair<KeyCode, Action>(key, callback));
		}
	}

	public static class AppStates
	{
		/// <summary> Raised by OnApplicationPause: true when the app goes to the background. </summary>
		public static event Action<bool> onPause
		{
			add { AppRunner.instance.onPause += value; }
			remove { AppRunner.instance.onPause -= value; }
		}
	}

	/// <summary>
	/// Lazily created host that survives scene loads: key events, pause and coroutines of static code.
	/// </summary>
	internal class AppRunner : MonoBehaviour
	{
		static AppRunner _instance;
		internal static AppRunner instance
		{
			get
			{
				if (_instance == null)
				{
					var go = new GameObject("AppRunner");
					_instance = go.AddComponent<AppRunner>();
					DontDestroyOnLoad(go);
				}
				return _instance;
			}
		}

		internal List<KeyValuePair<KeyCode, Action>> keyEvents = new List<KeyValuePair<KeyCode, Action>>();
		internal Action<bool> onPause;

		void Update()
		{
			foreach (var keyEvent in keyEvents.ToArray())
			{
				if (Input.GetKeyDown(keyEvent.Key))
					keyEvent.Value();
			}
		}

		void OnApplicationPause(bool paused)
		{
			if (onPause != null) onPause(paused);
		}
	}
}
