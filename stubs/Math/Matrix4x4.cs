// Stand-in for Unity's UnityEngine.Matrix4x4 (headless; see README).
using System;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// A 4x4 transform matrix (column vectors: point' = M * point), kept as System.Numerics' matrix
    /// of row vectors, its transpose: Unity's a * b is Numerics' b * a.
    /// </summary>
    [Serializable]
    public struct Matrix4x4
    {
        N.Matrix4x4 _m;

        public static Matrix4x4 identity
        {
            get { return new Matrix4x4 { _m = N.Matrix4x4.Identity }; }
        }

        /// <summary>
        /// Translation, then rotation, then scale: M = T * R * S.
        /// </summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4 { _m = N.Matrix4x4.CreateScale(s.x, s.y, s.z) * N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(q.x, q.y, q.z, q.w)) * N.Matrix4x4.CreateTranslation(pos.x, pos.y, pos.z) };
        }

        /// <summary>
        /// The inverse (zero when the matrix is singular).
        /// </summary>
        public Matrix4x4 inverse
        {
            get { return new Matrix4x4 { _m = N.Matrix4x4.Invert(_m, out var m) ? m : default }; }
        }

        /// <summary>
        /// Transforms a point by the affine part (no projective divide).
        /// </summary>
        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            var v = N.Vector3.Transform(new N.Vector3(p.x, p.y, p.z), _m);
            return new Vector3(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Transforms a direction (no translation).
        /// </summary>
        public Vector3 MultiplyVector(Vector3 p)
        {
            var v = N.Vector3.TransformNormal(new N.Vector3(p.x, p.y, p.z), _m);
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            return new Matrix4x4 { _m = rhs._m * lhs._m };
        }
    }
}
