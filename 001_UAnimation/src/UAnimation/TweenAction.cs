/*
 * Concrete IAction subclasses, each driving one property of the object behind its tween. They
 * share one pattern: builder methods such as From, To, Delta or Set store the endpoints, Go
 * captures a starting value from the transform or component, and Update(t) writes the value for
 * progress t. Many use LerpUnclamped or plain linear formulas, so a t outside 0..1 from an
 * overshooting ease carries past the endpoints. ImageFill, RectTransformSize and RawImageUVOffset
 * use clamped Lerp instead. The From methods of GroupFadeTo and ImageFill write the starting value
 * to the component at once instead of waiting for Go.
 */
using System;
using System.Linq;
using UAnimation;
using UnityEngine;
using UnityEngine.UI;

namespace UAnimation {
    /// <summary>
    /// Tween进行旋转, 最终朝向目标旋转
    /// </summary>
    public class RotateTo : IAction {
        Quaternion _targetRotation;
        Quaternion _startRotation;
        /// <summary>
        /// While true, Go reads the start from the current local rotation; From switches this off
        /// and uses the stored rotation.
        /// </summary>
        bool _fromCurrentRotation = true;

        /// <summary>
        /// 指定起始旋转
        /// </summary>
        public RotateTo From(Vector3 rotation) {
            _startRotation = Quaternion.Euler(rotation);
            _fromCurrentRotation = false;
            return this;
        }

        /// <summary>
        /// 最终朝向旋转到该方向
        /// </summary>
        /// <param name="rotation">目标朝向</param>
        public Tween To(Vector3 rotation) {
            _targetRotation = Quaternion.Euler(rotation);
            // Returns the owning tween rather than this action, so a From(...).To(...) chain ends
            // back on the tween.
            return tween;
        }

        internal override void Go() {
            if (_fromCurrentRotation) {
                _startRotation = tween.transform.localRotation;
            }
        }

        internal override void Update(float t) {
            // Interpolates the two quaternions rather than the Euler angles passed in, so the path
            // depends only on the start and target orientations.
            Quaternion rotation = Quaternion.LerpUnclamped(_startRotation, _targetRotation, t);
            tween.transform.localRotation = rotation;
        }
    }

    /// <summary>
    /// Tween旋转
    /// </summary>
    public class RotateBy : IAction {
        Quaternion _startRotation;
        /// <summary>
        /// Euler angles to add over the whole tween; unlike RotateTo, they are scaled by progress
        /// before conversion to a quaternion.
        /// </summary>
        Vector3 _deltaAngle;

        public void Delta(Vector3 deltaAngle) {
            _deltaAngle = deltaAngle;
        }

        internal override void Go() {
            _startRotation = tween.transform.localRotation;
        }

        internal override void Update(float t) {
            // The scaled delta is applied on the right of the start, so about local axes. Example:
            // delta (0, 90, 0) at t = 0.5 gives start times Euler(0, 45, 0). Because the angle is
            // scaled first, a 720-degree delta makes two full turns.
            Quaternion rotation = _startRotation * Quaternion.Euler(_deltaAngle * t);
            tween.transform.localRotation = rotation;
        }
    }

    public class Move : IAction {
        Vector3 _delta;
        Vector3 _fromPos;
        Vector3 _toPos;

        internal override void OnInit(Tween tween) {
            base.OnInit(tween);
        }

        public Tween To(Vector3 delta) {
            _delta = delta;
            return tween;
        }

        internal override void Go() {
            var delta = _delta;
            // With the matrix enabled, the delta is transformed as a direction, so the matrix's
            // translation has no effect.
            if (tween.enableMatrix) {
                delta = tween.matrix.MultiplyVector(_delta);
            }

            _fromPos = tween.transform.localPosition;
            // Both endpoints are fixed at Go. With local position (5, 0, 0) and delta (10, 0, 0),
            // the move runs from (5, 0, 0) to (15, 0, 0), whatever moves the object afterwards.
            _toPos = tween.transform.localPosition + delta;
        }

        internal override void Update(float t) {
            base.Update(t);
            tween.transform.localPosition = Vector3.LerpUnclamped(_fromPos, _toPos, t);
        }
    }

    public class ValueTo : IAction {
        float _from = 0;
        float _to = 1;
        Action<float> _onValueUpdate;

        public void Setup(float from, float to, Action<float> onValueUpdate) {
            _from = from;
            _to = to;
            _onValueUpdate = onValueUpdate;
        }

        public void FromTo(float from, float to) {
            Setup(from, to, null);
        }

        internal override void Update(float t) {
            base.Update(t);
            // Example: from 2 to 6 at t = 0.25 gives 3. With no callback, as after FromTo, the
            // value is computed and dropped.
            float value = _from + t * (_to - _from);
            if (_onValueUpdate != null) {
                _onValueUpdate(value);
            }
        }
    }

    public class GraphicColorTo : IAction {
        Color _toColor = Color.white;
        Color _fromColor;

        Graphic _graphic;
        bool _customFromColor;

        /// <summary>
        /// Fetched on first use with GetComponent&lt;Graphic&gt;() and cached for later reads.
        /// </summary>
        public Graphic graphic {
            get {
                if (_graphic == null) {
                    _graphic = tween.GetComponent<Graphic>();
                }
                return _graphic;
            }
        }

        public void From(Color fromColor) {
            _customFromColor = true;
            _fromColor = fromColor;
        }

        public void To(Color color) {
            _toColor = color;
        }

        internal override void Go() {
            // Unless From was called, the start colour is whatever the graphic shows when the
            // tween starts; the target defaults to white.
            if (!_customFromColor) {
                _fromColor = graphic.color;
            }
        }

        internal override void Update(float t) {
            graphic.color = Color.LerpUnclamped(_fromColor, _toColor, t);
        }
    }

    public class GroupFadeTo : IAction {
        float _from = 1;
        float _to = 1;

        CanvasGroup _group;

        /// <summary>
        /// Reading this property adds a CanvasGroup to the object if it has none, so even calling
        /// From adds the component.
        /// </summary>
        public CanvasGroup group {
            get {
                if (_group == null) {
                    _group = tween.GetComponent<CanvasGroup>();
                    if (_group == null) {
                        _group = tween.gameObject.AddComponent<CanvasGroup>();
                    }
                }
                return _group;
            }
        }

        public GroupFadeTo From(float from) {
            // Writes the start alpha at once, so the object shows it before Go runs.
            group.alpha = from;
            _from = from;
            return this;
        }

        public GroupFadeTo To(float to) {
            _to = to;
            return this;
        }

        /// <summary>
        /// Nothing is captured at start: without From, the fade begins at 1, the field default, not
        /// at the group's current alpha.
        /// </summary>
        internal override void Go() {
        }

        internal override void Update(float t) {
            group.alpha = _from + (_to - _from) * t;
        }
    }

    public class PathTo : IAction {
        Func<float, Vector3> _pathFunc;
        Vector3 _anchor = new Vector3(0, 0, 0);

        public PathTo SetPathFunc(Func<float, Vector3> pathFunc) {
            _pathFunc = pathFunc;
            return this;
        }

        public void SetAnchor(Vector3 anchor) {
            _anchor = anchor;
        }


        internal override void Go() {
            base.Go();
        }

        internal override void Update(float t) {
            // The path function yields an offset for progress t, placed relative to the anchor,
            // which defaults to the local origin.
            Vector3 localPosition = _pathFunc(t);
            tween.transform.localPosition = _anchor + localPosition;
        }
    }

    public class ImageFill : IAction {
        Image _image;
        float _from;
        float _to = 1;

        Image image {
            get {
                if (_image == null) {
                    _image = tween.GetComponent<Image>();
                }
                return _image;
            }
        }

        public ImageFill From(float value) {
            _from = value;
            // Sets the fill right away, before the tween starts.
            image.fillAmount = value;
            return this;
        }

        public ImageFill To(float value) {
            _to = value;
            return this;
        }

        internal override void Update(float t) {
            // Mathf.Lerp clamps t to 0..1, so overshooting eases stop at the endpoints here.
            image.fillAmount = Mathf.Lerp(_from, _to, t);
        }
    }

    public class Circle : IAction {
        Vector2 _center;
        float _radius = 100;
        float _fromDegree = 0;
        float _toDegree = 360;

        public Circle SetCenter(Vector2 center) {
            _center = center;
            return this;
        }

        public Circle SetRadius(float radius) {
            _radius = radius;
            return this;
        }

        public Circle From(float fromDegree) {
            _fromDegree = fromDegree;
            return this;
        }

        public Circle To(float to) {
            _toDegree = to;
            return this;
        }

        internal override void Update(float t) {
            var angle = Mathf.LerpUnclamped(_fromDegree * Mathf.Deg2Rad, _toDegree * Mathf.Deg2Rad, t);
            var x = Mathf.Cos(angle);
            var y = Mathf.Sin(angle);
            // Degrees become radians before interpolating. Example: center (0, 0), radius 100, 0
            // to 360 degrees at t = 0.25 gives angle π/2 and position (0, 100). The Vector2 result
            // sets local z to 0.
            var pos = _center + new Vector2(x, y) * _radius;
            tween.transform.localPosition = pos;
        }
    }

    public class RectTransformSize : IAction {
        /// <summary>
        /// Names the axis held fixed: Height keeps the start height so only the width changes, and
        /// Width keeps the start width.
        /// </summary>
        public enum Restriction {
            None,
            Height,
            Width,
        }

        Vector2 _fromSize;
        Vector2 _toSize;

        Restriction _restriction;

        public void To(Vector2 sizeDelta) {
            _toSize = sizeDelta;
        }

        public void SetResctriction(Restriction mode) {
            _restriction = mode;
        }

        internal override void Go() {
            // The start size is captured at Go, which requires the transform to be a
            // RectTransform.
            _fromSize = (tween.transform as RectTransform).sizeDelta;
            base.Go();
        }

        internal override void Update(float t) {
            var rect = (tween.transform as RectTransform);
            // Clamped Lerp, after which the restricted axis is reset to its start value.
            var size = Vector2.Lerp(_fromSize, _toSize, t);
            if (_restriction == Restriction.Height) {
                size.y = _fromSize.y;
            }
            else if (_restriction == Restriction.Width) {
                size.x = _fromSize.x;
            }
            rect.sizeDelta = size;
        }
    }

    public class AnchorTo : IAction {
        bool _fromCurrent = true;
        Vector2 _from;
        Vector2 _to;
        Vector2 _fromPos;
        Vector2 _toPos;

        public AnchorTo From(Vector2 fromPos) {
            _from = fromPos;
            _fromCurrent = false;
            return this;
        }

        public AnchorTo To(Vector2 targetPos) {
            _to = targetPos;
            return this;
        }

        /// <summary>
        /// A start taken from the current anchoredPosition is used as is, while an explicit From
        /// value goes through the matrix just like the target.
        /// </summary>
        private void CalculateFromPosition() {
            if (_fromCurrent) {
                _fromPos = tween.rectTransform.anchoredPosition;
                return;
            }

            _fromPos = _from;
            if (tween.enableMatrix) {
                // MultiplyPoint3x4 applies the matrix's translation too. The Vector2 is widened
                // with z = 0, and the result's z is dropped.
                _fromPos = tween.matrix.MultiplyPoint3x4(_from);
            }
        }

        internal override void Go() {

            CalculateFromPosition();

            _toPos = _to;
            if (tween.enableMatrix) {
                _toPos = tween.matrix.MultiplyPoint3x4(_to);
            }
        }

        internal override void Update(float t) {
            var rect = tween.rectTransform;
            var pos = _fromPos + (_toPos - _fromPos) * t;

            rect.anchoredPosition = pos;
        }
    }

    public class AnchorBy : IAction {
        Vector2 _startPosition;
        Vector2 _delta;

        public void Delta(Vector2 delta) {
            _delta = delta;
        }


        internal override void Go() {
            var rect = (tween.transform as RectTransform);
            _startPosition = rect.anchoredPosition;
        }

        /// <summary>
        /// Adds the delta scaled by t to the position captured at Go, with no clamp: delta (0, 50)
        /// at t = 0.5 adds (0, 25).
        /// </summary>
        internal override void Update(float t) {
            (tween.transform as RectTransform).anchoredPosition = _startPosition + _delta * t;
        }
    }

    public class BezierMove : IAction {
        BezierList _beziers;

        public void SetBezierList(BezierList beziers) {
            _beziers = beziers;
        }

        internal override void Go() {
            base.Go();
        }

        internal override void Update(float t) {
            if (_beziers == null) return;

            // Sets the world position, not the anchored or local one; with no list set, the object
            // is left alone.
            tween.rectTransform.position = _beziers.Eval(t);
        }
    }

    public class WayPointsMove : IAction {
        WayPoints _wayPoints;

        public void SetWayPoints(WayPoints wayPoints) {
            _wayPoints = wayPoints;
        }

        internal override void Go() {
            base.Go();
        }

        internal override void Update(float t) {
            if (_wayPoints == null) return;

            // Also writes the world position, taken from the waypoint path at t.
            tween.transform.position = _wayPoints.Eval(t);
        }
    }

    public class RawImageUVOffset : IAction {
        Rect _fromUV;
        Rect _toUV;
        RawImage _image;

        public void From(Vector2 position, Vector2 size) {
            _fromUV = new Rect(position, size);
        }

        public void To(Vector2 position, Vector2 size) {
            _toUV = new Rect(position, size);
        }

        internal override void Go() {
            base.Go();
            // The RawImage is looked up at Go; without one, Update does nothing.
            _image = tween.GetComponent<RawImage>();
        }

        internal override void Update(float t) {
            if (_image == null) return;
            // Position and size are interpolated separately with clamped Lerp.
            _image.uvRect = new Rect(Vector2.Lerp(_fromUV.position, _toUV.position, t), Vector2.Lerp(_fromUV.size, _toUV.size, t));
        }
    }
}
