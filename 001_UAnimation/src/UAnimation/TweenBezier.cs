/*
 * Cubic Bezier segments, and a list that chains them under one 0..1 parameter, giving each segment
 * an equal share of t.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UAnimation {
    public class Bezier {
        Vector3 _from;
        Vector3 _fromTargent;
        Vector3 _to;
        Vector3 _toTargent;

        public Bezier(Vector3 from, Vector3 fromTargent, Vector3 to, Vector3 toTargent) {
            _from = from;
            _fromTargent = fromTargent;
            _to = to;
            _toTargent = toTargent;
        }

        public Vector3 Eval(float t) {
            if (t > 1) t = 1;
            if (t < 0) t = 0;
            // t is clamped first; the curve passes through from and to, pulled toward the two
            // tangent points.
            return _from * Mathf.Pow(1 - t, 3) + 3 * _fromTargent * t * (1 - t) * (1 - t) + 3 * _toTargent * t * t * (1 - t) + _to * t * t * t;
        }
    }

    public class BezierList {
        List<Bezier> _beziers;

        public BezierList(List<Bezier> beziers) {
            // Copies the given list, so later changes to the caller's list do not affect this
            // path.
            _beziers = new List<Bezier>(beziers);
        }

        public int Count {
            get {
                return _beziers.Count;
            }
        }

        public Vector3 Eval(float t) {
            if (_beziers.Count == 0) return Vector3.zero;

            var singleT = 1f / _beziers.Count;
            var index = (int)(t / singleT);
            Bezier bezier = null;
            // Example with 4 segments: t = 0.6 gives index 2 and local f = 0.1 × 4 = 0.4. At t = 1
            // the index is 4, past the end, so the last segment is evaluated at 1.
            float f = (t % singleT * Count);            
            if (index > Count - 1) {
                bezier = _beziers[_beziers.Count - 1];
                f = 1;
            }
            else {
                bezier = _beziers[index];                
            }

            return bezier.Eval(f);
        }
    }
}
