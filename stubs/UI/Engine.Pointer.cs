// Stand-in engine host (not Unity API): the pointer, as Unity's input module drives the EventSystem (headless; see README).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Engine
    {
        static PointerEventData _press;

        /// <summary>
        /// A tap at a screen point: pointer down, then up and click.
        /// </summary>
        public static void Tap(Vector2 screenPoint)
        {
            PointerDown(screenPoint);
            PointerUp(screenPoint);
        }

        static GameObject RaycastTop(PointerEventData data)
        {
            var hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, hits);
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        /// <summary>
        /// Presses at the point: pointer down goes to the first object up from the top hit that handles it;
        /// the pressed object is that one, or else the first up from the hit that handles a click.
        /// </summary>
        public static void PointerDown(Vector2 p)
        {
            var data = new PointerEventData { position = p };
            var hit = RaycastTop(data);
            var pressed = ExecuteEvents.ExecuteHierarchy(hit, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
            _press = data;
        }

        /// <summary>
        /// Releases at the point: pointer up goes to the pressed object; a click too when the first object up
        /// from the hit that handles a click is the pressed one.
        /// </summary>
        public static void PointerUp(Vector2 p)
        {
            var data = _press;
            _press = null;
            if (data == null)
            {
                return;
            }
            data.position = p;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(RaycastTop(data)))
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
        }
    }
}
