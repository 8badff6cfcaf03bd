// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (headless; see README).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Raycasts a screen point against the UI: the active, enabled Graphics with raycastTarget under a
    /// Canvas whose rect holds the point through the root canvas' camera and whose ICanvasRaycastFilters
    /// (CanvasGroups too) let it through. The top comes first: higher root canvas sortingOrder, then
    /// later in the hierarchy. Created on demand; the pointer itself is driven by Engine.Tap.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;

        public static EventSystem current
        {
            get
            {
                if (!_current)
                {
                    _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return _current;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var p = eventData.position;
            int depth = 0;
            Engine.Visit((go, level) =>
            {
                depth++;
                foreach (var g in go.GetComponents<Graphic>())
                {
                    var canvas = g.canvas;
                    if (!g.enabled || !g.raycastTarget || !canvas || !g.rectTransform)
                    {
                        continue;
                    }
                    var root = canvas.rootCanvas;
                    if (RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, p, root.worldCamera) && g.Raycast(p, root.worldCamera))
                    {
                        raycastResults.Add(new RaycastResult { gameObject = go, depth = depth, sortingOrder = root.sortingOrder });
                    }
                }
            });
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
        }
    }
}
