/*
 * Builds a pool of possible wheel rewards once: one puzzle item per character and one tool item
 * per tool, each with its configured drop weight. GenerateWheelItems adds the pool to a RandomPie
 * by weight and draws the requested number of slots. It leaves out puzzles for characters the
 * player already owns.
 */
using System.Collections.Generic;
using MS.CommonUtils;

public class WheelConfigs
{
	public class WheelItem
	{
		public AppConfig.RewardType type;

		public string nameID;

		public float weight = 1f;
	}

	private static List<WheelItem> _items;

	/// <summary>
	/// The static constructor runs once, before first use, so config changes after that are not
	/// seen.
	/// </summary>
	static WheelConfigs()
	{
		_items = new List<WheelItem>();
		for (int i = 0; i < AppConfig.characterCount; i++)
		{
			AppConfig.CharacterConfig characterConfig = AppConfig.GetCharacterConfig(i);
			_items.Add(new WheelItem
			{
				type = AppConfig.RewardType.Puzzle,
				nameID = characterConfig.name,
				weight = characterConfig.puzzleDropWeight
			});
		}
		for (int j = 0; j < ToolConfigs.Count; j++)
		{
			ToolConfig config = ToolConfigs.GetConfig(j);
			_items.Add(new WheelItem
			{
				type = AppConfig.RewardType.Tool,
				nameID = config.toolName,
				weight = config.dropWeight
			});
		}
	}

	public static List<WheelItem> GenerateWheelItems(int count)
	{
		RandomPie<WheelItem> randomPie = new RandomPie<WheelItem>();
		foreach (WheelItem item in _items)
		{
			if (item.type == AppConfig.RewardType.Puzzle)
			{
				// Puzzles for owned characters are skipped; tools are always eligible.
				if (!AppData.IsOwnCharacter(item.nameID))
				{
					randomPie.Add(item, item.weight);
				}
			}
			else
			{
				randomPie.Add(item, item.weight);
			}
		}
		List<WheelItem> list = new List<WheelItem>();
		// Each draw is independent, and drawn items are not removed from the pie by this loop, so
		// a slot list can repeat a reward.
		for (int i = 0; i < count; i++)
		{
			list.Add(randomPie.Random());
		}
		return list;
	}
}
