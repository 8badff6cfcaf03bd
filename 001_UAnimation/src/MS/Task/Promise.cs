using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MS.Task
{
	/// <summary>
	/// A value that comes later. The executor gets a Resolver; callbacks added by Then run when it
	/// is resolved, or at once when it already is.
	/// </summary>
	public class Promise
	{
		public class Resolver
		{
			Promise _promise;

			internal Resolver(Promise promise)
			{
				_promise = promise;
			}

			public void Resolve(object value)
			{
				_promise.Fulfill(value);
			}
		}

		bool _resolved;
		object _value;
		List<Action<object>> _callbacks = new List<Action<object>>();

		public Promise(Action<Resolver> executor)
		{
			executor(new Resolver(this));
		}

		void Fulfill(object value)
		{
			if (_resolved)
				return;
			_resolved = true;
			_value = value;
			foreach (var callback in _callbacks)
			{
				callback(value);
			}
		}

		void OnResolved(Action<object> callback)
		{
			if (_resolved)
				callback(_value);
			else
				_callbacks.Add(callback);
		}

		/// <summary>
		/// A promise resolved with onFulfilled's result, or, when that is a Promise, with its result.
		/// </summary>
		public Promise Then(Func<object, object> onFulfilled)
		{
			return new Promise(resolver => OnResolved(value =>
			{
				var result = onFulfilled(value);
				var promise = result as Promise;
				if (promise != null)
					promise.OnResolved(resolver.Resolve);
				else
					resolver.Resolve(result);
			}));
		}

		/// <summary>
		/// Resolves after that many seconds of frames (at the earliest on the next frame).
		/// </summary>
		public static Promise WaitSeconds(float seconds)
		{
			return new Promise(resolver => CommonUtils.AppRunner.instance.StartCoroutine(Wait(seconds, resolver)));
		}

		static IEnumerator Wait(float seconds, Resolver resolver)
		{
			yield return new WaitForSeconds(seconds);
			resolver.Resolve(null);
		}
	}
}
