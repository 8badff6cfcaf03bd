using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MS.Tutorial
{
    /// <summary>
    /// The full-screen graphic that dims the screen, with cut-outs as its children. A tap on it is the
    /// view's onMaskClick.
    /// Views set: color (the dim); RectTransform full-screen, inside a TutorialView.
    /// </summary>
    public class TutorialMask : MaskableGraphic, IPointerClickHandler
    {
        private List<GameObject> _culls = new List<GameObject>();

        /// <summary>
        /// Takes go as a cut-out, under the mask.
        /// </summary>
        public void AddCull(GameObject go)
        {
            go.transform.SetParent(transform, false);
            _culls.Add(go);
        }

        /// <summary>
        /// A cut-out of the sprite's shape, of that size at that position in the mask's space.
        /// </summary>
        public void AddCull(Sprite sprite, Vector2 position, Vector2 size)
        {
            var go = new GameObject("Cull", typeof(RectTransform));
            var image = go.AddComponent<Image>();
            image.sprite = sprite;
            image.raycastTarget = false;
            image.rectTransform.sizeDelta = size;
            AddCull(go);
            go.transform.localPosition = position;
        }

        public void ClearCulls()
        {
            foreach (var go in _culls)
            {
                Destroy(go);
            }
            _culls.Clear();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            GetComponentInParent<TutorialView>().onMaskClick.Invoke();
        }
    }
}
