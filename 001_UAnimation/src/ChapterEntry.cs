/*
 * Drives one chapter button on the map. Set or Refresh chooses the locked or unlocked look, the
 * chapter label, the star fill and the pooled "new" sticker. A click on a locked entry raises the
 * static onClickLockedChapter event. A click on an unlocked entry clears a pending "new" sticker
 * and marks the chapter dirty, then opens PageLevel for this chapter. PlayUnlockAnimation switches
 * to the unlocked look with tweens in place of SetUIUnlockState.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using XUI;
using UnityEngine.Events;
using UAnimation;

public class ChapterEntry : MonoBehaviour {

	[SerializeField]
	TextMeshProUGUI _text;

	[SerializeField]
	Sprite spriteLock;

	[SerializeField]
	Sprite spriteBlue;

	[SerializeField]
	GameObject _starNode;

	[SerializeField]
	Image _progressStar;

	int _chapterIndex;
	bool _unlock;

	RectTransform _stickerNew;

	public static event UnityAction<ChapterEntry> onClickLockedChapter;

	void Start() {
		GetComponent<Button>().onClick.AddListener(() => {
			if (!_unlock) {
				if (onClickLockedChapter != null) {
					onClickLockedChapter(this);
				}
				return;
			}
			else {
				// A visible sticker means this is the unlocking chapter. Clearing
				// unlockingChapterIndex and marking the chapter dirty keeps the sticker from
				// coming back when the entries refresh.
				if (_stickerNew) {
					AppData.unlockingChapterIndex = -1;
					PageChapter.MarkChapterDirty(_chapterIndex);
					ReleaseStickerNew();
				}
			}

			this.GetScene().ToPageAsync(new PageTransactionOptions {
				toPageName = "PageLevel",
				userData = new PageLevel.EnterConfig {
					chapterIndex = _chapterIndex
				}
			});
		});
	}

	public void Set(int chapterIndex, bool unlock) {
		_chapterIndex = chapterIndex;
		SetUIUnlockState(unlock);
	}

	public void Refresh() {
		// Unlocked when the index does not exceed chapterProgress: with progress 4, chapters 0 to
		// 4 are open.
		SetUIUnlockState(_chapterIndex <= AppData.chapterProgress);
	}

	void SetUIUnlockState(bool unlock) {
		_unlock = unlock;

		var image = GetComponent<Image>();
		if (unlock) {
			image.sprite = spriteBlue;
			// Label is one-based, so index 0 shows "C1".
			_text.text = "C" + (chapterIndex + 1);
		}
		else {
			image.sprite = spriteLock;
		}

		_text.gameObject.SetActive(unlock);
		_starNode.SetActive(unlock);
		
		// Released on every state change so repeated Set or Refresh calls never stack stickers.
		ReleaseStickerNew();

		if (unlock) {
			
			var starCountInfo = AppData.CalculateTotalStar(chapterIndex);
			// Fill is the share of earned stars in the chapter: 6 of 12 gives 0.5.
			_progressStar.fillAmount = starCountInfo.star * 1f / starCountInfo.totalStar;
			
			ShowStickNewIfNeed();
		}
	}

	void ReleaseStickerNew() {
		if (_stickerNew) {
			ResManager.ReleaseStickerNew(_stickerNew);
			_stickerNew = null;
		}
	}

	void ShowStickNewIfNeed() {
		if (_chapterIndex == AppData.unlockingChapterIndex) {
			// The sticker comes from the ResManager pool and sits 75 units above the entry's
			// centre; ReleaseStickerNew returns it.
			_stickerNew = ResManager.RequestStickerNew();
			_stickerNew.SetParent(transform, false);
			_stickerNew.anchoredPosition = new Vector2(0, 75);
		}
	}

	/// <summary>
	/// Shows the unlocked look with 0.5s scale tweens: text from 0 and star from 3, and unlocks the
	/// entry (a chapter unlocked by passing the one before is not refreshed, being not dirty).
	/// </summary>
	public void PlayUnlockAnimation() {

		GetComponent<Image>().sprite = spriteBlue;
		_unlock = true;
		_text.text = "C" + (chapterIndex + 1);
		
		_text.gameObject.SetActive(true);
		
		_text.transform.localScale = new Vector3(0, 0, 1);
		Tween.Make(_text.gameObject, true).ScaleTo(new Vector3(1, 1, 1)).Duration(0.5f).Ease(Tween.EaseFunc.EaseOutBack).Go();

		_starNode.SetActive(true);

		_progressStar.transform.localScale = new Vector3(3, 3, 1);
		Tween.Make(_progressStar.gameObject, true).ScaleTo(Vector3.one).Duration(0.5f).Ease(Tween.EaseFunc.EaseOutBack).Go();

		// The "new" sticker appears here as well when this is the unlocking chapter.
		ShowStickNewIfNeed();
		Debug.LogWarning("PlayUnlockAnimation");
	}

	public void OnRelease() {
        
	}

	public int chapterIndex {
		get { return _chapterIndex; }
	}
}
