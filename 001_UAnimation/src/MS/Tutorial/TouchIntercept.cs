using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MS.Tutorial
{
    /// <summary>
    /// A transparent full-screen graphic on top of the view: it sees every tap, reports it with what
    /// gets it (the mask included), and hands the tap on to what lies beneath.
    /// Views set: color (transparent, e.g. [0,0,0,0]); RectTransform full-screen, the view's last child.
    /// </summary>
    public class TouchIntercept : MaskableGraphic, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        private static List<RaycastResult> _results = new List<RaycastResult>();

        public event UnityAction<GameObject, PointerEventData> onClickIntercept;

        private GameObject Beneath(PointerEventData eventData)
        {
            EventSystem.current.RaycastAll(eventData, _results);
            return _results.Find(r => r.gameObject != gameObject).gameObject;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            ExecuteEvents.ExecuteHierarchy(Beneath(eventData), eventData, ExecuteEvents.pointerDownHandler);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ExecuteEvents.ExecuteHierarchy(Beneath(eventData), eventData, ExecuteEvents.pointerUpHandler);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            var hit = Beneath(eventData);
            var handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
            onClickIntercept?.Invoke(handler ? handler : hit, eventData);
            ExecuteEvents.ExecuteHierarchy(hit, eventData, ExecuteEvents.pointerClickHandler);
        }
    }
}
