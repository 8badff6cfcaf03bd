/*
 * Fluent extension methods on Tween. Each one fetches an action of a given type through
 * tween.GetAction<T>(), configures it through that action's builder methods and returns the same
 * tween, so calls chain. GroupAlphaTo has a different shape: it makes sure a CanvasGroup exists,
 * sets its alpha at once and drives it through a ValueTo callback instead of a dedicated action.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace UAnimation {

    public static class TweenExt {

        /// <summary>
        /// Move to position
        /// </summary>
        public static Tween MoveTo(this Tween tween, Vector3 pos) {
            MoveTo moveTo = tween.GetAction<MoveTo>();
            moveTo.To(pos);
            return tween;
        }

        /// <summary>
        /// Move from position to position
        /// </summary>
        public static Tween MoveTo(this Tween tween, Vector3 from, Vector3 to) {
            MoveTo moveTo = tween.GetAction<MoveTo>();
            // Relies on From returning the action, so To can follow in the chain.
            moveTo.From(from).To(to);
            return tween;
        }

        /// <summary>
        /// Scale to target
        /// </summary>
        public static Tween ScaleTo(this Tween tween, Vector3 scale) {
            ScaleTo scaleTo = tween.GetAction<ScaleTo>();
            scaleTo.To(scale);
            return tween;
        }

        /// <summary>
        /// Scale from target to target
        /// </summary>
        public static Tween ScaleTo(this Tween tween, Vector3 from, Vector3 to) {
            ScaleTo scaleTo = tween.GetAction<ScaleTo>();
            scaleTo.From(from).To(to);
            return tween;
        }

        public static Tween RotateTo(this Tween tween, Vector3 rotation) {
            var rotateTo = tween.GetAction<RotateTo>();
            // Without From, the start rotation is read from the local rotation when the tween
            // starts.
            rotateTo.To(rotation);
            return tween;
        }

        public static Tween RotateTo(this Tween tween, Vector3 from, Vector3 to) {
            var rotateTo = tween.GetAction<RotateTo>();
            rotateTo.From(from).To(to);
            return tween;
        }

        public static Tween RotateBy(this Tween tween, Vector3 delta) {
            var rotateBy = tween.GetAction<RotateBy>();
            // The delta is in Euler degrees, applied about local axes and scaled by progress.
            rotateBy.Delta(delta);
            return tween;
        }

        public static Tween ValueTo(this Tween tween, float from, float to, Action<float> onValueUpdate) {
            var valueTo = tween.GetAction<ValueTo>();
            valueTo.Setup(from, to, onValueUpdate);
            return tween;
        }

        public static Tween ValueTo(this Tween tween, float from, float to) {
            var valueTo = tween.GetAction<ValueTo>();
            // No callback is passed, so the interpolated value is not delivered anywhere.
            valueTo.Setup(from, to, null);
            return tween;
        }

        public static Tween Move(this Tween tween, Vector3 delta) {
            var move = tween.GetAction<Move>();
            // Relative move: the delta is added to the local position captured at start, going
            // through the tween's matrix when that is enabled.
            move.To(delta);
            return tween;
        }

        public static Tween GraphicColorTo(this Tween tween, Color color) {
            var colorTo = tween.GetAction<GraphicColorTo>();
            // The start colour comes from the Graphic when the tween starts, since From is not
            // called.
            colorTo.To(color);
            return tween;
        }

        public static Tween GroupFadeTo(this Tween tween, float from, float to) {
            // From writes the alpha immediately, and adds a CanvasGroup if the object has none.
            tween.GetAction<GroupFadeTo>().From(from).To(to);
            return tween;
        }

        public static Tween GroupAlphaTo(this Tween tween, float from, float to) {
            // The group is resolved here, before the tween runs, and captured by the callback
            // below.
            CanvasGroup group = tween.gameObject.GetComponent<CanvasGroup>();
            if (group == null) {
                group = tween.gameObject.AddComponent<CanvasGroup>();
            }
            // Sets the start alpha at once, so the object shows it before the first update.
            group.alpha = from;
            ValueTo(tween, from, to, (alpha) => {
                group.alpha = alpha;
            });
            return tween;
        }

        public static Tween AlphaTo(this Tween tween, float from, float to) {
            // Fade is configured with separate From and To calls rather than a chain.
            var fade = tween.GetAction<Fade>();
            fade.From(from);
            fade.To(to);
            return tween;
        }

        public static Tween PathTo(this Tween tween, Func<float, Vector3> pathFunc) {
            var pathTo = tween.GetAction<PathTo>();
            // The anchor stays at its default, the local origin, so the path's values become the
            // local position directly.
            pathTo.SetPathFunc(pathFunc);
            return tween;
        }

        public static Tween ImageFill(this Tween tween, float from, float to) {
            var imageFill = tween.GetAction<ImageFill>();
            // Sets the fill amount to from immediately.
            imageFill.From(from);
            imageFill.To(to);
            return tween;
        }

        public static Tween Circle(this Tween tween, Vector2 center, float radius, float fromDegree, float toDegree) {
            // Angles are in degrees, and the object moves in the local XY plane.
            var circle = tween.GetAction<Circle>();
            circle.SetCenter(center);
            circle.SetRadius(radius);
            circle.From(fromDegree);
            circle.To(toDegree);
            return tween;
        }

        public static Tween RectSize(this Tween tween, Vector2 toSize) {
            // The restriction stays at its default None, so both width and height change.
            var rectSize = tween.GetAction<RectTransformSize>();
            rectSize.To(toSize);
            return tween;
        }

        public static Tween AnchorTo(this Tween tween, Vector2 to) {

            // The start is the current anchoredPosition, and only the target passes through the
            // tween's matrix when that is enabled.
            var anchorTo = tween.GetAction<AnchorTo>();
            anchorTo.To(to);
            return tween;
        }

        public static Tween WayMove(this Tween tween, WayPoints way) {
            var wayMove = tween.GetAction<WayPointsMove>();
            // Moves in world space along the waypoints.
            wayMove.SetWayPoints(way);
            return tween;
        }

        public static Tween RawImageUVOffset(this Tween tween, Rect from, Rect to) {
            var uvOffset = tween.GetAction<RawImageUVOffset>();
            // Each Rect is split into position and size for the action.
            uvOffset.From(from.position, from.size);
            uvOffset.To(to.position, to.size);

            return tween;
        }
    }
}
