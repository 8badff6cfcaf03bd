// Stand-in for Unity's UnityEngine.UI.Button (headless; see README).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Takes presses (so they stop here) and raises onClick on a click.
    /// </summary>
    public class Button : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnPointerClick(PointerEventData eventData) => onClick.Invoke();
    }
}
