/*
 * Maps an ease name to an ease function, loading the EaseCurve once through the replaceable loader
 * and caching it by name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UAnimation
{
	public static class CustomEase
	{
		public static System.Func<string, EaseCurve> loader = Resources.Load<EaseCurve>;

		private static Dictionary<string, EaseCurve> _curveMap = new Dictionary<string, EaseCurve>();


		public static Tween.EaseFunction GetEaseFunc(string name)
		{
			// Failed loads stay uncached, so each call retries the loader and returns linear
			// easing.
			if (!_curveMap.ContainsKey(name))
			{
				var curve = loader.Invoke(name);

				if (curve != null)
				{
					_curveMap.Add(name, curve);
				}
				else
				{
					Debug.LogErrorFormat("Can not find a curve named: {0} at path:{1} ", name, name);
					return Tween.EaseFunc.EaseLinear;
				}
			}

			return _curveMap[name].Ease;
		}

	}
}
