/*
 * Maps a level-set name and an index within it to a level ID, using an ordering table that Load
 * reads from a JSON asset; unknown sets or out-of-range indexes fall through unchanged.
 */
using System.Collections.Generic;
using LitJson;
using Unity.XAssets;
using UnityEngine;

public class LevelOrders
{
	private static Dictionary<string, List<int>> _orders = new Dictionary<string, List<int>>();

	public static void Load()
	{
		_orders = JsonMapper.ToObject<Dictionary<string, List<int>>>(XAssets.Load<TextAsset>("Assets/Game/Configs/LevelOrders.json").text);
	}

	public static int GetLevelID(string levelSet, int levelIndex)
	{
		if (_orders.ContainsKey(levelSet))
		{
			List<int> list = _orders[levelSet];
			// Any index outside 0..Count-1 maps to itself. For example, with list [5, 3, 8], index
			// 1 gives 3, while index 3 or -1 returns 3 or -1.
			if (levelIndex < 0 || levelIndex > list.Count - 1)
			{
				return levelIndex;
			}
			return list[levelIndex];
		}
		return levelIndex;
	}
}
