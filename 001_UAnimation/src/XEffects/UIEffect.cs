using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace XEffects
{
	/// <summary>
	/// Effects on the Graphics of its object and its children: enableGrey turns their colours grey
	/// (the luminance, alpha kept) and back to the colours they had.
	/// Views set: nothing (add it to the object whose Graphics go grey).
	/// </summary>
	public class UIEffect : MonoBehaviour
	{
		Dictionary<Graphic, Color> _colors = new Dictionary<Graphic, Color>();

		public bool enableGrey
		{
			set
			{
				if (value)
				{
					foreach (var graphic in GetComponentsInChildren<Graphic>(true))
					{
						if (!_colors.ContainsKey(graphic))
						{
							var c = graphic.color;
							_colors.Add(graphic, c);
							float l = 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;
							graphic.color = new Color(l, l, l, c.a);
						}
					}
				}
				else
				{
					foreach (var pair in _colors)
					{
						pair.Key.color = pair.Value;
					}
					_colors.Clear();
				}
			}
		}
	}
}
