/*
 * Fills one wheel slot's icon from its reward config. Puzzles show the character icon plus a
 * puzzle overlay tinted in the character's color; tools show the tool icon with the overlay
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinItem : MonoBehaviour
{
	public Image icon;

	public Image puzzleIcon;

	public void SetConfig(WheelConfigs.WheelItem cfg)
	{
		if (cfg.type == AppConfig.RewardType.Puzzle)
		{
			icon.sprite = ResManager.LoadCharacterIcon(cfg.nameID);
			AppConfig.CharacterConfig characterConfig = AppConfig.GetCharacterConfig(cfg.nameID);
			puzzleIcon.gameObject.SetActive(true);
			puzzleIcon.color = characterConfig.color;
		}
		else if (cfg.type == AppConfig.RewardType.Tool)
		{
			icon.sprite = ToolConfigs.LoadToolIcon(cfg.nameID);
			puzzleIcon.gameObject.SetActive(false);
		}
	}
}
