using System.Collections.Generic;

namespace MS.CommonUtils
{
	/// <summary>
	/// Reuses lists: Request gives an empty list, Release clears it and keeps it for later.
	/// </summary>
	public static class ListPool<T>
	{
		static Stack<List<T>> _pool = new Stack<List<T>>();

		public static List<T> Request()
		{
			return _pool.Count > 0 ? _pool.Pop() : new List<T>();
		}

		public static void Release(List<T> list)
		{
			list.Clear();
			_pool.Push(list);
		}
	}
}
