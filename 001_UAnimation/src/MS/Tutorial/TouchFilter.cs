using System.Collections.Generic;
using MS.UGUIExt;
using UnityEngine;

namespace MS.Tutorial
{
    /// <summary>
    /// On the mask: lets a tap through the mask, to what lies under it, inside any of its pass rects.
    /// Views set: nothing; it sits on the mask's object.
    /// </summary>
    public class TouchFilter : MonoBehaviour, ICanvasRaycastFilter
    {
        private List<TouchPassRect> _passObjects = new List<TouchPassRect>();

        public IEnumerable<TouchPassRect> passObjects
        {
            get { return _passObjects; }
        }

        public void AddPassObject(TouchPassRect passObject)
        {
            _passObjects.Add(passObject);
        }

        public void ClearPassObjects()
        {
            _passObjects.Clear();
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, sp, eventCamera, out local);
            var world = transform.TransformPoint(local);
            return !_passObjects.Exists(passObject => passObject.Contains(world));
        }
    }
}
