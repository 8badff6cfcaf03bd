/*
 * Shows the shared tip while this element is pressed and hides it on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class Tipped : MonoBehaviour, 
	IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	string _contentLocalieKey;	

	public string overrideContent {
		get; set;
	}

	public string contentLocalizeKey {
		set { _contentLocalieKey = value; }
	}

	public void OnPointerDown(PointerEventData eventData) {
		// A non-null override wins, even an empty one; otherwise the localized value of the key is
		// used.
		var content = overrideContent ?? XLocalize.Localize.GetValue(_contentLocalieKey);

		DialogTip.Get.Show(new DialogTip.TipDisplayOptions {
			text = content,
			tipTarget = transform as RectTransform
		});
	}

	public void OnPointerUp(PointerEventData eventData) {
		DialogTip.Get.Hide();
	}
}
