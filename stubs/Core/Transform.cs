// Stand-in for Unity's UnityEngine.Transform and RectTransform (headless; see README).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale of an object, and its place in the tree.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        static List<Transform> Siblings(Transform t)
        {
            return t._parent != null ? t._parent._children : Engine._roots;
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        /// <summary>
        /// Sets the rotation from Euler angles in degrees (the callers only set it).
        /// </summary>
        public Vector3 localEulerAngles
        {
            // Only a setter here, while Unity's localEulerAngles can also be read back as angles
            // in degrees.
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // This multiplies the scales axis by axis and ignores rotation. Unity's lossyScale
            // comes from the world matrix, so the two differ under a rotated parent with
            // non-uniform scale.
            get { return _parent == null ? _localScale : Mul(_parent.lossyScale, _localScale); }
        }

        static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return _parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            return localToWorldMatrix.MultiplyPoint3x4(position);
        }

        public Transform parent
        {
            get { return _parent; }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(_children).GetEnumerator();
        }

        /// <summary>
        /// The descendant at the path "A/B" (inactive ones too), or null.
        /// </summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t._children.Find(c => c._gameObject._name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent)
            {
                return;
            }
            var go = _gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPosition = default, scale = default;
            Quaternion worldRotation = default;
            if (worldPositionStays)
            {
                worldPosition = position;
                worldRotation = rotation;
                scale = lossyScale;
            }
            Siblings(this).Remove(this);
            _parent = parent;
            Siblings(this).Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy)
            {
                Life.Refresh(go);
            }
        }

        static float Div(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        public int GetSiblingIndex()
        {
            return Siblings(this).IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            var s = Siblings(this);
            s.Remove(this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }
    }

    /// <summary>
    /// A UI Transform kept plain: anchoredPosition is the local x/y, rect is sizeDelta around the pivot.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // The anchors play no part here. In Unity, anchoredPosition is measured from the
            // anchors' reference point, so it equals the local x/y only when that point lies on
            // the parent's pivot.
            get { return new Vector2(_localPosition.x, _localPosition.y); }
            set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var size = sizeDelta;
                // The size is sizeDelta alone, while Unity adds the parent's size times (anchorMax
                // - anchorMin), so the two agree only when the anchors meet in a point. Example:
                // size 100x50 with pivot (0.5, 0.5) gives x -50, y -25.
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var s = sizeDelta;
            if (axis == Axis.Horizontal)
            {
                s.x = size;
            }
            else
            {
                s.y = size;
            }
            sizeDelta = s;
        }
    }
}
