using System.Collections.Generic;
using UnityEngine;

namespace XPathfinding
{
	/// <summary>
	/// Shortest paths over a grid map's walkable cells, moving in 4 directions.
	/// </summary>
	public class AStar
	{
		static readonly int[] _dx = { 1, -1, 0, 0 };
		static readonly int[] _dy = { 0, 0, 1, -1 };

		BaseGridMap _map;

		public static AStar Create(BaseGridMap map)
		{
			return new AStar { _map = map };
		}

		/// <summary>
		/// Fills ids with a shortest path from fromId to toId, both included; false when the target
		/// can't be reached.
		/// </summary>
		public bool FindPath(int fromId, int toId, List<int> ids)
		{
			ids.Clear();
			var to = _map.IDToPosition(toId);
			var cameFrom = new Dictionary<int, int> { { fromId, fromId } };
			var cost = new Dictionary<int, int> { { fromId, 0 } };
			var open = new PriorityQueue<int, int>();
			open.Enqueue(fromId, 0);
			int id, priority;
			while (open.TryDequeue(out id, out priority))
			{
				if (id == toId)
				{
					for (; id != fromId; id = cameFrom[id])
					{
						ids.Add(id);
					}
					ids.Add(fromId);
					ids.Reverse();
					return true;
				}
				var p = _map.IDToPosition(id);
				for (int d = 0; d < 4; d++)
				{
					var n = new Vector2Int(p.x + _dx[d], p.y + _dy[d]);
					if (n.x < 0 || n.y < 0 || n.x >= _map.width || n.y >= _map.height || !_map.CanWalk(n))
						continue;
					int nid = _map.PositionToID(n), c = cost[id] + 1, old;
					if (cost.TryGetValue(nid, out old) && old <= c)
						continue;
					cost[nid] = c;
					cameFrom[nid] = id;
					// Manhattan distance to the target as the estimate of the rest.
					open.Enqueue(nid, c + Mathf.Abs(to.x - n.x) + Mathf.Abs(to.y - n.y));
				}
			}
			return false;
		}
	}
}
