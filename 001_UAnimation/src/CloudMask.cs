/*
 * Positions the cloud overlay and extends its white filler below it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CloudMask : MonoBehaviour {

	[SerializeField]
	RectTransform _restWhite;

	[SerializeField]
	TextMeshProUGUI _moreLevels;

	public RectTransform rectTransform {
		get { return transform as RectTransform; }
	}

	public bool showMoreLevels {
		set {
			_moreLevels.gameObject.SetActive(value);
		}
	}

	public float height {
		set {
			// Extra length beyond the mask's own height goes to the filler: 2420 against 2000
			// gives 420; nothing changes if not positive.
			float restHeight = value - rectTransform.rect.height;

			if (restHeight > 0) {
				_restWhite.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, restHeight);
			}
		}
	}

	public float offset {
		set {
			rectTransform.anchoredPosition = new Vector2(0, value);
		}
	}
}
