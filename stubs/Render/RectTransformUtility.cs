// Stand-in for Unity's UnityEngine.RectTransformUtility and ICanvasRaycastFilter (headless; see README).
namespace UnityEngine
{
    /// <summary>
    /// A component that may refuse a raycast at a screen point (asked for the graphic's object and its parents).
    /// </summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    /// <summary>
    /// Screen to world and back through a camera; with no camera the screen's centre is the world
    /// origin and one unit is a pixel (as the main camera: orthographicSize 960 at the origin).
    /// </summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x + Screen.width / 2f, worldPoint.y + Screen.height / 2f);
        }

        static Vector3 ScreenToWorld(Camera cam, Vector2 screenPoint)
        {
            return cam ? cam.ScreenToWorldPoint(screenPoint) : new Vector3(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f, 0f);
        }

        /// <summary>
        /// Where the camera's ray through the screen point meets the rect's plane, in the rect's local space.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var m = rect.worldToLocalMatrix;
            var origin = ScreenToWorld(cam, screenPoint);
            var a = m.MultiplyPoint3x4(origin);
            var d = m.MultiplyPoint3x4(origin + Vector3.forward) - a;
            localPoint = Vector2.zero;
            if (Mathf.Abs(d.z) < 1e-6f)
            {
                return false;
            }
            localPoint = a - d * (a.z / d.z);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
        }
    }
}
