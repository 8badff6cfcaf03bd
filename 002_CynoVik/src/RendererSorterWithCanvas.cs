using UnityEngine;

namespace CynoVik
{
    /// <summary>
    /// Keeps the Renderers of its object (and its children) drawn just above the Canvas it sits in.
    /// Views set: nothing (added by code or put on the object that holds the renderers).
    /// </summary>
    public class RendererSorterWithCanvas : MonoBehaviour
    {
        void LateUpdate()
        {
            var canvas = GetComponentInParent<Canvas>();
            foreach (var r in GetComponentsInChildren<Renderer>())
            {
                r.sortingOrder = canvas.sortingOrder + 1;
            }
        }
    }
}
