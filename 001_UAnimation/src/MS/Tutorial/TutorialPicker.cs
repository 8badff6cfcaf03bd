using System.Collections.Generic;
using UnityEngine;

namespace MS.Tutorial
{
    /// <summary>
    /// Lifts objects above the mask, at the same place on screen, and puts them back. An object lifted
    /// with a dummy stays over the dummy, which layouts may move.
    /// Views set: nothing; a full-screen RectTransform after the mask.
    /// </summary>
    public class TutorialPicker : MonoBehaviour
    {
        private class Picked
        {
            public GameObject go;
            public Transform parent;
            public int index;
            public GameObject dummy;
        }

        private List<Picked> _picked = new List<Picked>();

        public GameObject PickUpWithTag(string tag)
        {
            var go = GameObject.FindWithTag(tag);
            PickUp(go, false);
            return go;
        }

        /// <summary>
        /// Lifts go; with leaveDummy an empty object of its size keeps its place (for layouts).
        /// </summary>
        public void PickUp(GameObject go, bool leaveDummy)
        {
            var t = go.transform;
            var picked = new Picked { go = go, parent = t.parent, index = t.GetSiblingIndex() };
            if (leaveDummy)
            {
                var from = t as RectTransform;
                picked.dummy = new GameObject(go.name, typeof(RectTransform));
                var dummy = picked.dummy.transform as RectTransform;
                dummy.SetParent(t.parent, false);
                dummy.SetSiblingIndex(picked.index);
                dummy.anchorMin = from.anchorMin;
                dummy.anchorMax = from.anchorMax;
                dummy.pivot = from.pivot;
                dummy.sizeDelta = from.sizeDelta;
                dummy.localPosition = from.localPosition;
                dummy.localScale = from.localScale;
            }
            t.SetParent(transform, true);
            _picked.Add(picked);
        }

        void LateUpdate()
        {
            foreach (var picked in _picked)
            {
                if (picked.dummy)
                {
                    picked.go.transform.position = picked.dummy.transform.position;
                }
            }
        }

        /// <summary>
        /// Puts the lifted objects back where they were.
        /// </summary>
        internal void PutBack()
        {
            for (int i = _picked.Count - 1; i >= 0; i--)
            {
                var picked = _picked[i];
                if (picked.go)
                {
                    picked.go.transform.SetParent(picked.parent, true);
                    picked.go.transform.SetSiblingIndex(picked.index);
                }
                if (picked.dummy)
                {
                    Destroy(picked.dummy);
                }
            }
            _picked.Clear();
        }
    }
}
