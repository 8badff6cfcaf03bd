/*
 * Fades the alpha of a UI graphic on the tween's transform: Go sets the start alpha, then Update
 * interpolates linearly between the From and To values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UAnimation
{
	public class Fade : IAction
	{
		private float _from;
		private float _to;

		public void From(float from)
		{
			_from = from;
		}

		public void To(float to)
		{
			_to = to;
		}

		void SetAlphaTo(float alpha)
		{
			var graphic = this.tween.transform.GetComponent<MaskableGraphic>();

			if (graphic != null)
			{
				graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha);
			}
			else
			{
				Debug.LogError("graphic is null:" + tween.gameObject.name);
			}
		}

		internal override void Go()
		{
			SetAlphaTo(_from);
		}

		internal override void Update(float t)
		{
			// With t = 0.25, from 0 and to 1 give alpha 0.25.
			float alpha = _from + (_to - _from) * t;
			SetAlphaTo(alpha);
		}
	}
}
