using System;
using UnityEngine;

namespace UAnimation
{
	/// <summary>
	/// Plays a serialized tween on its target, by itself (Prepare(true)) or through normalizedTime
	/// (a TweenTrackAsset's clips). Its events are fired as active events of the
	/// TimelineEventReceiver on this object, if any.
	/// Views set: _target (the animated object; this object when empty), _tween (a TweenSerialized:
	/// _duration, _ease (give it, e.g. {"codeImplements":true,"funcLongName":""} for linear), _delay,
	/// _timeScale, _mode, _actions (TweenActionSerialized: type, from, to), _events).
	/// </summary>
	public class TweenPlayer : MonoBehaviour
	{
		/// <summary>
		/// One action: its class name in UAnimation (e.g. "MoveTo", "ScaleTo", "Fade", "RotateBy")
		/// and the values of its From (none: from the current state) and To (or Delta) calls, as
		/// many as their parameters take: a float takes 1, a Vector2 2, a Vector3 3, a Color 4.
		/// </summary>
		[Serializable]
		public class TweenActionSerialized
		{
			public string type;
			public float[] from;
			public float[] to;

			internal void AddTo(Tween tween)
			{
				var actionType = Type.GetType("UAnimation." + type);
				var action = typeof(Tween).GetMethod("GetAction").MakeGenericMethod(actionType).Invoke(tween, null);
				if (from != null && from.Length > 0)
				{
					Call(action, "From", from);
				}
				Call(action, actionType.GetMethod("To") != null ? "To" : "Delta", to);
			}

			static void Call(object action, string name, float[] v)
			{
				var method = action.GetType().GetMethod(name);
				var ps = method.GetParameters();
				var args = new object[ps.Length];
				int i = 0;
				for (int k = 0; k < ps.Length; k++)
				{
					var t = ps[k].ParameterType;
					if (t == typeof(float))
						args[k] = v[i++];
					else if (t == typeof(Vector2))
						args[k] = new Vector2(v[i++], v[i++]);
					else if (t == typeof(Vector3))
						args[k] = new Vector3(v[i++], v[i++], v[i++]);
					else
						args[k] = new Color(v[i++], v[i++], v[i++], v[i++]);
				}
				method.Invoke(action, args);
			}
		}

		[SerializeField]
		GameObject _target;
		[SerializeField]
		TweenSerialized _tween = new TweenSerialized();

		Tween _player;
		float _normalizedTime;

		public GameObject target
		{
			get { return _target ? _target : gameObject; }
		}

		/// <summary>
		/// Builds the tween from the data, its actions taking their start values now; it runs by
		/// itself only when play is true.
		/// </summary>
		public void Prepare(bool play)
		{
			if (_player != null)
			{
				_player.Stop();
			}
			_player = Tween.Make(target).Duration(_tween.duration).Delay(_tween.delay)
				.Ease(_tween.easeFunction).Mode(_tween.tweenMode);
			_player.timeScale = _tween.timeScale;
			for (int i = 0; i < _tween.actionCount; i++)
			{
				_tween.GetAction(i).AddTo(_player);
			}
			var receiver = GetComponent<Timeline.TimelineEventReceiver>();
			for (int i = 0; i < _tween.eventSenderCount && receiver; i++)
			{
				var name = _tween.GetEventSender(i).eventName;
				_player.events.Add(new TweenEvent(_tween.GetEventSender(i).time, () => receiver.FireActive(name)));
			}
			if (play)
			{
				_player.Go();
			}
			else
			{
				_player.Begin();
			}
		}

		/// <summary>
		/// The point of the tween, 0 to 1 over its duration; setting it applies the actions there.
		/// </summary>
		public float normalizedTime
		{
			get { return _normalizedTime; }
			set
			{
				if (_player == null)
				{
					Prepare(false);
				}
				_normalizedTime = value;
				_player.Apply(value);
			}
		}
	}
}
