/*
 * Shows one shared tip box next to a pressed target. Get lazily loads the prefab and parents it
 * under the top scene's canvas. Show computes the box position in root canvas space, then maps it
 * back into this transform's local space.
 */
using UnityEngine;
using TMPro;
using XUI;
using Unity.XAssets;

public class DialogTip : MonoBehaviour {

	[SerializeField]
	TextMeshProUGUI _text;

	[SerializeField]
	RectTransform _box;

	public class TipDisplayOptions {
		public string text;
		public RectTransform tipTarget;
	}

	static DialogTip _instance;

	public void Show(TipDisplayOptions options) {
		gameObject.SetActive(true);
		_text.text = options.text;

		var target = options.tipTarget;

		var root = UISceneManager.top.canvas.rootCanvas.transform as RectTransform;

		var rootSize = root.rect.size;
		var targetPosition = target.position;

		// position in root space
		var targetPositionInRoot = root.worldToLocalMatrix.MultiplyPoint3x4(targetPosition);
		
		var targetSize = target.rect.size;

		// The signs of the target's world x and y choose the horizontal shift side and put the box
		// above or below the target.
		float targetOffsetSign = Mathf.Sign(targetPosition.x);

		float tipOffsetSign = Mathf.Sign(targetPosition.y);
		float boxWidth = _box.rect.width;
		// Horizontal correction, applied only when positive. For example, with a target at root x
		// 500 with positive world x, a root width of 1080 and a box width of 300, offsetX is 110,
		// moving the box to 390.
		float offsetX = targetOffsetSign * boxWidth / 2 + targetPositionInRoot.x - rootSize.x / 2;
		if (offsetX < 0) {
			offsetX = 0;
		}

		Vector2 boxPosition = new Vector2(
			targetPositionInRoot.x - targetOffsetSign * offsetX, 
			targetPositionInRoot.y - tipOffsetSign * targetSize.y / 2 - tipOffsetSign * 200);

		var worldPosition = root.localToWorldMatrix.MultiplyPoint3x4(boxPosition);
		var localPosition = transform.worldToLocalMatrix.MultiplyPoint3x4(worldPosition);

		_box.localPosition = localPosition;
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public static DialogTip Get {
		get {
			if (!_instance) {
                var go = XAssets.Load<GameObject>(ResManager.PrefabRoot + "/DialogTip.prefab");
				_instance = GameObject.Instantiate(go).GetComponent<DialogTip>();
				_instance.transform.SetParent(UISceneManager.top.canvas.transform, false);
			}

			return _instance;
		}
	}
}
