/*
 * Shows an obtained reward: a character, a tool or a puzzle piece. Each of the three display
 * objects is created on first need, parented under _objectNode, and reused on later entries. Each
 * entry activates only the object matching the reward type and pops it in with an ease-out-back
 * tween. When that tween finishes, a radial glow scales in. Name text, name color and glow color
 * come from the character config for characters and puzzles, and from the tool config for tools.
 */
using TMPro;
using UAnimation;
using CynoVik;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XUI;

public class PageRewardGet : MonoBehaviour, IPagePostEnterHandler
{
	public class EnterData
	{
		public string nameID;

		public AppConfig.RewardType rewardType;
	}

	[SerializeField]
	private Button _mask;

	[SerializeField]
	private Transform _objectNode;

	[SerializeField]
	private GameObject _radial;

	[SerializeField]
	private Image _radialImage;

	[SerializeField]
	private TextMeshProUGUI _name;

	[SerializeField]
	private TextMeshProUGUI _title;

	private Man _man;

	private DropItem _dropItem;

	private PuzzleView _puzzleItem;

	private void Start()
	{
		_mask.onClick.AddListener(delegate
		{
			// Any click on the full-screen mask closes the page.
			this.GetScene().RemovePageAsync(name);
		});
	}

	private void ShowRadial()
	{
		_radial.SetActive(true);
		Tween.Make(_radial).ScaleTo(new Vector3(1f, 1f, 1f)).Duration(0.5f)
			.Go();
	}

	public void OnPagePostEnter(PageTranscationContext ctx)
	{
		EnterData enterData = ctx.userData as EnterData;
		// The glow is hidden and collapsed to zero scale on every entry, so ShowRadial always
		// animates it from nothing.
		_radial.SetActive(false);
		_radial.transform.localScale = new Vector3(0f, 0f, 1f);
		if (enterData.rewardType == AppConfig.RewardType.Character)
		{
			if (!_man)
			{
				_man = ResManager.RequestMan();
				_man.transform.SetParent(_objectNode, worldPositionStays: false);
				_man.transform.localPosition = new Vector3(0f, 0f, 0f);
				_man.transform.localScale = Vector3.one;
				// The sorter is added only when the man is first created, so reusing it does not
				// stack duplicate components.
				_man.gameObject.AddComponent<RendererSorterWithCanvas>();
			}
			_man.gameObject.SetActive(true);
			_man.SetModel(enterData.nameID);
			// The man starts at 9 times scale (3 * 3) and 400 units up, then settles to scale 3 at
			// the origin, a drop-in effect before the glow appears.
			_man.transform.localScale = new Vector3(3f, 3f, 1f) * 3f;
			_man.transform.localPosition = new Vector3(0f, 400f, 0f);
			Tween.Make(_man.gameObject).ScaleTo(Vector3.one * 3f).MoveTo(Vector3.zero)
				.Duration(0.5f)
				.Ease(Tween.EaseFunc.EaseOutBack)
				.Go(delegate
				{
					ShowRadial();
				});
			_title.text = XLocalize.Localize.GetValue("reward_character");
		}
		else if (enterData.rewardType == AppConfig.RewardType.Tool)
		{
			if (_dropItem == null)
			{
				_dropItem = ResManager.RequestDropItem();
				_dropItem.transform.SetParent(_objectNode, worldPositionStays: false);
				_dropItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
			_dropItem.gameObject.SetActive(true);
			_dropItem.Set(enterData.nameID, 1);
			// The tool starts at zero scale so the tween grows it to full size.
			_dropItem.transform.localScale = Vector3.zero;
			Tween.Make(_dropItem.gameObject).ScaleTo(Vector3.one).Duration(0.5f)
				.Ease(Tween.EaseFunc.EaseOutBack)
				.Go(ShowRadial);
			_title.text = XLocalize.Localize.GetValue("reward_tool");
		}
		else if (enterData.rewardType == AppConfig.RewardType.Puzzle)
		{
			if (_puzzleItem == null)
			{
				_puzzleItem = ResManager.RequestPuzzle();
				_puzzleItem.transform.SetParent(_objectNode, worldPositionStays: false);
				_puzzleItem.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
			_puzzleItem.gameObject.SetActive(true);
			_puzzleItem.SetCharaName(enterData.nameID);
			// The puzzle starts at zero scale so the tween grows it to full size.
			_puzzleItem.transform.localScale = Vector3.zero;
			Tween.Make(_puzzleItem.gameObject).ScaleTo(Vector3.one).Duration(0.5f)
				.Ease(Tween.EaseFunc.EaseOutBack)
				.Go(ShowRadial);
			_title.text = XLocalize.Localize.GetValue("reward_puzzle");
		}
		// This hides whichever previously created objects do not match this reward type, since
		// objects from earlier entries stay alive.
		if (_man != null)
		{
			_man.gameObject.SetActive(enterData.rewardType == AppConfig.RewardType.Character);
		}
		if (_dropItem != null)
		{
			_dropItem.gameObject.SetActive(enterData.rewardType == AppConfig.RewardType.Tool);
		}
		if (_puzzleItem != null)
		{
			_puzzleItem.gameObject.SetActive(enterData.rewardType == AppConfig.RewardType.Puzzle);
		}
		switch (enterData.rewardType)
		{
		// Puzzle pieces belong to a character, so they share the character's name and color.
		case AppConfig.RewardType.Puzzle:
		case AppConfig.RewardType.Character:
		{
			AppConfig.CharacterConfig characterConfig = AppConfig.GetCharacterConfig(enterData.nameID);
			_name.text = characterConfig.localizedName;
			_name.color = characterConfig.color;
			_radialImage.color = characterConfig.color;
			break;
		}
		case AppConfig.RewardType.Tool:
		{
			ToolConfig toolConfig = ToolConfigs.FindToolConfig(enterData.nameID);
			_name.text = toolConfig.localizedName;
			_name.color = toolConfig.color;
			_radialImage.color = toolConfig.color;
			break;
		}
		}
	}
}
