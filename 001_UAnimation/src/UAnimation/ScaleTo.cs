/*
 * Scales the tween's transform from a start scale to a target local scale. Both are resolved once
 * in Go and interpolated linearly in Update. Without From, the current scale is the start.
 */
using UnityEngine;

namespace UAnimation
{
	public class ScaleTo : IAction
	{
		private Vector3 _fromScale;
		private Vector3 _toScale;
		private Vector3 _startScale;
		private Vector3 _targetScale;
		private bool _fromCurrent = true;

		public ScaleTo From(Vector3 fromScale)
		{
			_fromScale = fromScale;
			_fromCurrent = false;
			return this;
		}

		public ScaleTo To(Vector3 target)
		{
			_toScale = target;
			return this;
		}

		internal override void Go()
		{
			if (_fromCurrent)
			{
				_startScale = tween.transform.localScale;
			}
			else if (tween.enableMatrix)
			{
				// MultiplyVector applies only the rotation and scale part of the matrix and
				// ignores translation.
				_startScale = tween.matrix.MultiplyVector(_fromScale);
			}
			else
			{
				_startScale = _fromScale;
			}

			_targetScale = _toScale;
			if (tween.enableMatrix)
			{
				_targetScale = tween.matrix.MultiplyVector(_toScale);
			}
		}

		internal override void Update(float t)
		{
			Vector3 current = _startScale + (_targetScale - _startScale) * t;
			tween.transform.localScale = current;
		}
	}
}
