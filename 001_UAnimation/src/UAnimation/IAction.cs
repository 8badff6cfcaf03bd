/*
 * Base for tween actions: OnInit binds the tween, Go prepares start values, and Update applies
 * progress t.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UAnimation
{
	/// <summary>
	/// Base action interface.
	/// </summary>
	public abstract class IAction
	{
		public Tween tween { get; private set; }

		internal virtual void OnInit(Tween tween)
		{
			this.tween = tween;
		}

		internal virtual void Go() { }

		internal virtual void Update(float t) { }

	}
}
