/*
 * Builds a path of Bezier segments between consecutive serialized points. Each segment runs from
 * one point with its right tangent to the next point with its left tangent. The segment list is
 * built on first access and then reused, and Eval maps a point on the path to world space.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UAnimation
{
	public class WayPoints : MonoBehaviour
	{
		[System.Serializable]
		public class Point
		{
			public Vector3 position;
			public Vector3 leftTargent = Vector3.left;
			public Vector3 rightTargent = Vector3.right;
		}

		private BezierList _bezierList;

		public BezierList beziers
		{
			get
			{
				if (_bezierList == null)
				{
					List<Bezier> segments = new List<Bezier>();

					// N points give N − 1 segments; zero or one point leaves the list empty.
					if (_positions.Count > 0)
					{
						for (int i = 0; i < _positions.Count - 1; ++i)
						{
							var p1 = _positions[i];
							var p2 = _positions[i + 1];

							Bezier b = new Bezier(p1.position, p1.rightTargent, p2.position, p2.leftTargent);
							segments.Add(b);
						}
					}

					_bezierList = new BezierList(segments);
				}

				return _bezierList;
			}
		}

		public Vector3 Eval(float t)
		{
			if (_positions.Count == 0)
				return Vector3.zero;

			// A single point makes no segment, so its position alone is mapped to world space.
			if (beziers.Count == 0)
				return transform.localToWorldMatrix.MultiplyPoint3x4(_positions[0].position);

			var pos = beziers.Eval(t);
			return transform.localToWorldMatrix.MultiplyPoint3x4(pos);
		}

		[SerializeField] private List<Point> _positions = new List<Point>();
		public int Count { get { return _positions.Count; } }
		public Vector3 GetPosition(int index)
		{
			return _positions[index].position;
		}
	}
}
