using UnityEngine;

namespace MS.UGUIExt
{
    /// <summary>
    /// A rect of size around this object's position (world units) that lets taps through a tutorial
    /// mask. Until size is set it takes its RectTransform's, if any.
    /// Views set: nothing.
    /// </summary>
    public class TouchPassRect : MonoBehaviour
    {
        private Vector2 _size;

        public Vector2 size
        {
            set { _size = value; }
        }

        void Awake()
        {
            var rt = transform as RectTransform;
            if (rt)
            {
                _size = rt.rect.size;
            }
        }

        internal bool Contains(Vector3 worldPoint)
        {
            var d = worldPoint - transform.position;
            return Mathf.Abs(d.x) <= _size.x / 2f && Mathf.Abs(d.y) <= _size.y / 2f;
        }
    }
}
