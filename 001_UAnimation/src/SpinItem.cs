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
			Sprite sprite = ResManager.LoadCharacterIcon(cfg.nameID);
			icon.sprite = sprite;
			AppConfig.CharacterConfig characterConfig = AppConfig.GetCharacterConfig(cfg.nameID);
			puzzleIcon.gameObject.SetActive(value: true);
			puzzleIcon.color = characterConfig.color;
		}
		else if (cfg.type == AppConfig.RewardType.Tool)
		{
			Sprite sprite2 = ToolConfigs.LoadToolIcon(cfg.nameID);
			icon.sprite = sprite2;
			puzzleIcon.gameObject.SetActive(value: false);
		}
	}
}
