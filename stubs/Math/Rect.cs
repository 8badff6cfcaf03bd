// Stand-in for Unity's UnityEngine.Rect (headless; see README).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D rectangle from its minimum corner (x, y) and its size.
    /// </summary>
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public Vector2 position { get { return new Vector2(x, y); } }
        public Vector2 size { get { return new Vector2(width, height); } }
        public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } }
        /// <summary>
        /// With a negative width or height these give the smaller and larger of the two edges, so
        /// Contains also accepts points in such a rect; in Unity xMin is x itself, xMax is x +
        /// width, and each of these properties has a setter.
        /// </summary>
        public float xMin { get { return Mathf.Min(x, x + width); } }
        public float yMin { get { return Mathf.Min(y, y + height); } }
        public float xMax { get { return Mathf.Max(x, x + width); } }
        public float yMax { get { return Mathf.Max(y, y + height); } }

        /// <summary>
        /// True when the point lies inside (min edges included, max edges excluded).
        /// </summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }
}
