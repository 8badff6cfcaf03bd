// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents (headless; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Sends an event to the handlers on an object, or on the first object up the hierarchy that has one.
    /// Handlers are the components implementing the handler interface, active and enabled; an exception
    /// in a handler is logged.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Only the pointer down, up and click functions are given here, while Unity's
        /// ExecuteEvents also has them for drag, scroll, select, submit and other events.
        /// </summary>
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

        static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var handlers = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return handlers;
            }
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || b.enabled))
                {
                    handlers.Add(h);
                }
            }
            return handlers;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = GetHandlers<T>(target);
            foreach (var h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
            {
                if (GetHandlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
