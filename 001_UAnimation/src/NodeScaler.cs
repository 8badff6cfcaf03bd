/*
 * Scales the sprite once at Start so its pixel size covers the camera's scaled pixel size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NodeScaler : MonoBehaviour {

	public Camera worldCamera;

	void Start () {
		int width = worldCamera.scaledPixelWidth;
		int height = worldCamera.scaledPixelHeight;

		var spriteRenderer = GetComponent<SpriteRenderer>();
		var spriteSize = spriteRenderer.sprite.rect.size;

		// A 540-wide sprite on a 1080-wide camera gets an x scale of 2.
		transform.localScale = new Vector2(width / spriteSize.x, height / spriteSize.y);
	}
}
