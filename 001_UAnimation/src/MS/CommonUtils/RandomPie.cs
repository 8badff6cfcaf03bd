using System.Collections.Generic;

namespace MS.CommonUtils
{
	/// <summary>
	/// Picks an element at random by weight; an element of weight 0 is never picked.
	/// </summary>
	public class RandomPie<T>
	{
		List<T> _elements = new List<T>();
		List<float> _weights = new List<float>();
		float _total;

		public void Add(T element, float weight)
		{
			_elements.Add(element);
			_weights.Add(weight);
			_total += weight;
		}

		public T Random()
		{
			float r = UnityEngine.Random.value * _total;
			T picked = default(T);
			for (int i = 0; i < _elements.Count; i++)
			{
				if (_weights[i] <= 0)
					continue;
				picked = _elements[i];
				r -= _weights[i];
				if (r < 0)
					break;
			}
			return picked;
		}
	}
}
