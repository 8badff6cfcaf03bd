using System;
using System.Collections.Generic;
using UnityEngine;

namespace UAnimation
{
	/// <summary>
	/// A tween on one object: its actions get t = ease(elapsed / duration) every frame once the
	/// delay has passed. Made by Tween.Make and run by the object's TweenRunner.
	/// </summary>
	public class Tween
	{
		public delegate float EaseFunction(float t);

		public static class EaseFunc
		{
			public static float EaseLinear(float t)
			{
				return t;
			}

			public static float EaseOutBack(float t)
			{
				const float c1 = 1.70158f;
				t -= 1;
				return 1 + (c1 + 1) * t * t * t + c1 * t * t;
			}

			public static float EaseInCubic(float t)
			{
				return t * t * t;
			}

			public static float EaseInOutQuad(float t)
			{
				return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
			}
		}

		GameObject _gameObject;
		TweenRunner _runner;
		List<IAction> _actions = new List<IAction>();
		internal List<TweenEvent> events = new List<TweenEvent>();
		float _duration = 1;
		float _delay;
		float _elapsed;
		internal float timeScale = 1;
		EaseFunction _ease = EaseFunc.EaseLinear;
		TweenMode _mode;
		Action _onComplete;
		bool _running;
		bool _begun;

		/// <summary>
		/// Creates a tween on go, adding a TweenRunner when missing. With removeOthers, go's
		/// earlier tweens are stopped first.
		/// </summary>
		public static Tween Make(GameObject go, bool removeOthers = false)
		{
			if (removeOthers)
			{
				RemoveAllAnimations(go);
			}
			var runner = go.GetComponent<TweenRunner>();
			if (!runner)
			{
				runner = go.AddComponent<TweenRunner>();
			}
			var tween = new Tween { _gameObject = go, _runner = runner };
			runner.Add(tween);
			return tween;
		}

		public static void RemoveAllAnimations(GameObject go)
		{
			var runner = go.GetComponent<TweenRunner>();
			if (runner)
			{
				foreach (var tween in runner.tweens)
				{
					tween.Stop();
				}
			}
		}

		/// <summary> Applied to explicitly set From/To values when enableMatrix is on. </summary>
		public Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public bool enableMatrix { get; set; }

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject.transform; }
		}

		public RectTransform rectTransform
		{
			get { return _gameObject.transform as RectTransform; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		/// <summary>
		/// The tween's action of type T, created (and initialized) on the first request.
		/// </summary>
		public T GetAction<T>() where T : IAction, new()
		{
			foreach (var action in _actions)
			{
				if (action is T)
					return (T)action;
			}
			var created = new T();
			created.OnInit(this);
			_actions.Add(created);
			return created;
		}

		public Tween Duration(float duration)
		{
			_duration = duration;
			return this;
		}

		public Tween Delay(float delay)
		{
			_delay = delay;
			return this;
		}

		public Tween Ease(EaseFunction ease)
		{
			_ease = ease;
			return this;
		}

		public Tween Mode(TweenMode mode)
		{
			_mode = mode;
			return this;
		}

		/// <summary>
		/// Starts the tween; onComplete runs when a Once tween reaches its end.
		/// </summary>
		public Tween Go(Action onComplete = null)
		{
			_onComplete = onComplete;
			_elapsed = 0;
			_begun = false;
			_running = true;
			return this;
		}

		/// <summary>
		/// Lets the actions take their start values; done once the delay has passed.
		/// </summary>
		internal void Begin()
		{
			_begun = true;
			foreach (var evt in events)
			{
				evt.Reset();
			}
			foreach (var action in _actions)
			{
				action.Go();
			}
		}

		/// <summary>
		/// Applies the point p (in durations from the start) through the mode and the ease, and
		/// fires the events it reached. True when a Once tween got to its end.
		/// </summary>
		internal bool Apply(float p)
		{
			bool end = false;
			if (_mode == TweenMode.Once && p >= 1)
			{
				p = 1;
				end = true;
			}
			else if (_mode == TweenMode.Loop)
			{
				p %= 1;
			}
			else if (_mode == TweenMode.PingPong)
			{
				p %= 2;
				if (p > 1) p = 2 - p;
			}
			else if (_mode == TweenMode.Clamp && p > 1)
			{
				p = 1;
			}

			float t = _ease(p);
			foreach (var action in _actions)
			{
				action.Update(t);
			}
			foreach (var evt in events)
			{
				if (p >= evt.time)
					evt.Invoke();
			}
			return end;
		}

		internal void Stop()
		{
			_running = false;
			_runner.Remove(this);
		}

		/// <summary>
		/// The object went inactive: the tween stops, and one that has an end (Once, Clamp) is
		/// put at its end first, so that nothing stays half way.
		/// </summary>
		internal void OnDisable()
		{
			bool running = _running;
			Stop();
			if (!running || _mode == TweenMode.Loop || _mode == TweenMode.PingPong || _mode == TweenMode.Infinity)
				return;
			if (!_begun)
			{
				Begin();
			}
			Apply(1);
			if (_mode == TweenMode.Once && _onComplete != null) _onComplete();
		}

		internal void Destroy()
		{
			Stop();
		}

		internal void Update()
		{
			if (!_running)
				return;
			_elapsed += Time.deltaTime * timeScale;
			if (_elapsed < _delay)
				return;
			if (!_begun)
			{
				Begin();
			}
			if (Apply((_elapsed - _delay) / _duration))
			{
				Stop();
				if (_onComplete != null) _onComplete();
			}
		}
	}

	public static class TweenGameObjectExt
	{
		/// <summary> Same as Tween.Make(go, removeOthers). </summary>
		public static Tween Make(this GameObject go, bool removeOthers = false)
		{
			return Tween.Make(go, removeOthers);
		}
	}
}
