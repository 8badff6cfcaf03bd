/*
 * Returns the serialized AnimationCurve's value at t through Ease.
 */
using UnityEngine;

namespace UAnimation
{
	public class EaseCurve : ScriptableObject {
		[SerializeField]
		public AnimationCurve curve = new AnimationCurve();

		public float Ease(float t){
			return curve.Evaluate(t);
		}
	}
}
