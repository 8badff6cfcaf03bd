// Stand-in for Unity's UnityEngine.Vector4 (headless; see README).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A four-component vector: a vertex's UV.
    /// </summary>
    [Serializable]
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static implicit operator Vector4(Vector2 v) { return new Vector4 { x = v.x, y = v.y }; }
    }
}
