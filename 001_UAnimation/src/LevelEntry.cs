/*
 * Shows one level button in a chapter: number, lock state, background sprite and earned stars.
 * Unlocked clicks open PageGame with that level's identifier, and locked clicks raise
 * onClickLocked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using XUI;

public class LevelEntry : MonoBehaviour {

	[SerializeField]
	Sprite spriteBGNormal;

	[SerializeField]
	Sprite spriteBGCurrent;

	[SerializeField]
	Sprite spriteBGLock;

	[SerializeField]
	RectTransform lockNode;

	[SerializeField]
	Image _bg;

	[SerializeField]
	StarGroup _starGroup;

	public TextMeshProUGUI text;

	int _chapterIndex;
	int _levelInChapter;

	public static event UnityAction<LevelEntry> onClickLocked;

	void Start() {
		GetComponent<Button>().onClick.AddListener(() => {
			// A hidden lock node marks the level unlocked, matching what Set decided.
			if (!lockNode.gameObject.activeSelf) {
				Debug.LogFormat("chapterIndex = {0},levelInChapter = {1}", _chapterIndex, _levelInChapter);

				this.GetScene().ToPageAsync(new PageTransactionOptions {
					toPageName = "PageGame",
					userData = new PageGame.StageInitializeConfig {
						levelIdentifier = AppConfig.GetLevelIdentifier(_chapterIndex, _levelInChapter)
					}
				});
			}
			else if (onClickLocked != null) {
				onClickLocked(this);
			}
		});
	}

	public void Set(int chapterIndex, int levelInChapter) {
		_chapterIndex = chapterIndex;
		_levelInChapter = levelInChapter;

		text.text = (levelInChapter + 1).ToString();

		int lastestPassedLevelInChapter = AppData.GetLevelProgress(chapterIndex);

		// Levels after the last passed one are locked: with progress 2, levels 0 to 2 are open and
		// 3 onward are locked.
		bool lockLevel = levelInChapter > lastestPassedLevelInChapter;

		var starCount = AppData.CalculateStar(AppConfig.GetLevelIdentifier(_chapterIndex, _levelInChapter));

		_starGroup.gameObject.SetActive(starCount > 0);
		// Any earned star shows the normal background and the star group out of 3; otherwise the
		// lock or current sprite is chosen.
		if (starCount > 0) {
			_bg.sprite = spriteBGNormal;
			_starGroup.Set(starCount, 3);
		}
		else {
			if (lockLevel)
				_bg.sprite = spriteBGLock;
			else
				_bg.sprite = spriteBGCurrent;
		}

		lockNode.gameObject.SetActive(lockLevel);
		text.gameObject.SetActive(!lockLevel);
	}

	public int chapterIndex { get { return _chapterIndex; } }

	public int levelInChapter { get { return _levelInChapter; } }

	public void OnRelease() {
	}
}
