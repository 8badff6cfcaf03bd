/*
 * Moves the tween's transform in local space. The From and To setters only record targets. Go
 * resolves them into local start and end positions, converting object targets with the parent's
 * world-to-local matrix and plain vectors with the tween's matrix when it is enabled. Update then
 * interpolates linearly between them.
 */
using UnityEngine;

namespace UAnimation
{
	/// <summary>
	/// Movement Action. 
	/// </summary>
	public class MoveTo : IAction
	{
		private Vector3 _from;
		private Vector3 _to;
		private Vector3 _fromPos;
		private Vector3 _toPos;
		private Transform _toObject;
		private Transform _fromObject;
		/// <summary>
		/// Stays true until From or FromObject is called, so by default the move starts at the
		/// current local position.
		/// </summary>
		private bool _fromCurrent = true;

		public MoveTo From(Vector3 fromPos)
		{
			_from = fromPos;
			_fromCurrent = false;
			return this;
		}

		public MoveTo To(Vector3 targetPos)
		{
			_to = targetPos;
			return this;
		}

		public MoveTo ToX(float x)
		{
			// Reads the current local position when called, so the action must already be bound to
			// a tween; the other two axes keep those values.
			var pos = tween.transform.localPosition;
			_to = new Vector3(x, pos.y, pos.z);
			return this;
		}

		public MoveTo FromX(float x)
		{
			var pos = tween.transform.localPosition;
			From(new Vector3(x, pos.y, pos.z));
			return this;
		}

		public MoveTo ToY(float y)
		{
			var pos = tween.transform.localPosition;
			_to = new Vector3(pos.x, y, pos.z);
			return this;
		}

		public MoveTo FromY(float y)
		{
			var pos = tween.transform.localPosition;
			From(new Vector3(pos.x, y, pos.z));
			return this;
		}

		public MoveTo ToObject(Transform target)
		{
			_toObject = target;
			return this;
		}

		public MoveTo FromObject(Transform obj)
		{
			_fromObject = obj;
			_fromCurrent = false;
			return this;
		}

		internal override void Go()
		{
			CalculateFromPosition();

			// An object target wins over To; its world position is read once here, so later
			// movement of that object is not followed.
			if (_toObject)
			{
				_toPos = worldToLocalMatrix.MultiplyPoint3x4(_toObject.position);
			}
			else
			{
				_toPos = _to;
				if (tween.enableMatrix)
				{
					_toPos = tween.matrix.MultiplyPoint3x4(_to);
				}
			}
		}

		private Matrix4x4 worldToLocalMatrix
		{
			get
			{
				return tween.transform.parent == null ? Matrix4x4.identity : tween.transform.parent.worldToLocalMatrix;
			}
		}

		private void CalculateFromPosition()
		{
			if (_fromCurrent)
			{
				_fromPos = tween.transform.localPosition;
			}
			else if (_fromObject)
			{
				_fromPos = worldToLocalMatrix.MultiplyPoint3x4(_fromObject.position);
			}
			else if (tween.enableMatrix)
			{
				_fromPos = tween.matrix.MultiplyPoint3x4(_from);
			}
			else
			{
				_fromPos = _from;
			}
		}

		internal override void Update(float t)
		{
			Transform thisTransform = tween.transform;
			Vector3 targetPos = _fromPos + (_toPos - _fromPos) * t;

			thisTransform.localPosition = targetPos;
		}
	}
}
