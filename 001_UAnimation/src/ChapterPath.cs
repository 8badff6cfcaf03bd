/*
 * Stretches a path image between two world positions and fills it by progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterPath : MonoBehaviour {
	const int pointSize = 12;

	[SerializeField]
	Image _image;

	[SerializeField] 
	Color _passColor = Color.white;

	public void Setup(int pointCount, float progress, Vector2 fromPosition, Vector2 toPosition) {
		// Trims 130 so the path spans the gap between node edges; nodes 300 apart at scale 1 give
		// width 170.
		float nodeSize = 130;

		float distance = Vector2.Distance(toPosition, fromPosition) - nodeSize;

		var rt = transform as RectTransform;

		// Divides by the lossy scale to turn the world distance into a local width.
		distance = distance / transform.lossyScale.x;

		rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, distance);
		
		float angle = Vector2.SignedAngle(Vector2.right, toPosition - fromPosition);

		rt.position = (fromPosition + toPosition) / 2;
		rt.localEulerAngles = new Vector3(0, 0, angle);

		// 3 passed of 6 levels gives a fill of 0.5.
		_image.fillAmount = progress / pointCount;
	}
}
