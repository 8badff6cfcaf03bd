// Stand-in for Unity's UnityEngine.Camera (headless, orthographic only; see README).
namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera looking down +z from its transform's position: the screen's height covers
    /// 2 * orthographicSize world units, the screen's centre is the camera's position.
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        public int scaledPixelWidth => Screen.width;
        public int scaledPixelHeight => Screen.height;

        /// <summary>
        /// The first enabled camera tagged "MainCamera", in hierarchy order.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera found = null;
                Engine.Visit((go, level) =>
                {
                    var c = go.GetComponent<Camera>();
                    if (!found && c && c.enabled && go.CompareTag("MainCamera"))
                    {
                        found = c;
                    }
                });
                return found;
            }
        }

        float unit => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unit, p.y + (position.y - Screen.height / 2f) * unit, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3((position.x - p.x) / unit + Screen.width / 2f, (position.y - p.y) / unit + Screen.height / 2f, position.z - p.z);
        }
    }
}
