using System;
using UnityEngine;

namespace UAnimation
{
	/// <summary>
	/// A event which would be fired when tween's value is up to the specified time.
	/// </summary>
	public class TweenEvent
	{
		/// <summary> [0, 1] </summary>
		float _t;
		Action _action;

		public TweenEvent(float t, Action action)
		{
			_t = t;
			_action = action;
		}

		bool _fired;

		/// <summary>
		/// Allows the event to fire again, e.g. when a tween restarts.
		/// </summary>
		public void Reset()
		{
			_fired = false;
		}

		/// <summary>
		/// Check and invoke this event.
		/// </summary>
		public bool Invoke()
		{
			if (_fired) return false;
			_fired = true;
			_action();
			return true;
		}

		/// <summary>
		/// The time of this event will fire.
		/// </summary>
		/// <value>The time.</value>
		public float time
		{
			get { return _t; }
		}

		public bool fired
		{
			get { return _fired; }
		}
	}
}
