// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (headless; see README).
namespace UnityEngine
{
    /// <summary>
    /// Root of a UI tree. The root canvas' worldCamera maps its objects to the screen (none: the
    /// screen's centre is the world origin, one unit a pixel); a higher sortingOrder is drawn and hit on top.
    /// </summary>
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;

        /// <summary>
        /// The top-most canvas among this one and its parents.
        /// </summary>
        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c)
                    {
                        root = c;
                    }
                }
                return root;
            }
        }
    }

    /// <summary>
    /// Alpha and blocksRaycasts for a UI subtree; blocksRaycasts false lets taps through the subtree's graphics.
    /// </summary>
    public class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
    }
}
