using UnityEngine;

namespace XPathfinding
{
	/// <summary>
	/// A width x height grid of cells; a cell's id is y * width + x.
	/// </summary>
	public abstract class BaseGridMap
	{
		internal int width;
		internal int height;

		protected BaseGridMap(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public abstract bool CanWalk(Vector2Int position);

		public int PositionToID(Vector2Int position)
		{
			return position.y * width + position.x;
		}

		public Vector2Int IDToPosition(int id)
		{
			return new Vector2Int(id % width, id / width);
		}
	}
}
