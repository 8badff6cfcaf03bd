/*
 * Lays out a vertically scrolling chapter map from a short array of ChapterGroup tiles, nine
 * chapters per tile, repeated cyclically so that tile index groupIndex % _backgrounds.Length
 * serves any group. UpdateViewPort maps the viewport's y to a group index and places the tiles for
 * that group and the next one at their stacked start heights. It fills both with entries and
 * releases and hides every other tile. UpdateCurrentChapterIndex stores the clamped progress and
 * drives LayoutBackgrounds, which places the cloud mask and then resizes this rect through
 * CalculateBackgroundHeight.
 */
using UnityEngine;
using MS.ULog;

public class ChapterBackground : MonoBehaviour {
	const int CHAPTER_COUNT_PER_GROUP = 9;

	[SerializeField]
	ChapterGroup[] _backgrounds;

	[SerializeField]
	CloudMask _cloud;

	int _currentChapterIndex;

	static ULogSystem.Logger logger {
		get { return ULogSystem.GetLogger(typeof(ChapterBackground)); }
	}

	/// <summary>
	/// Integer division picks the group, so chapter 20 is group 2, and the index wraps to a tile:
	/// with 3 tiles, group 4 uses tile 1.
	/// </summary>
	ChapterGroup currentGroup {
		get { 
			var index = Mathf.FloorToInt(_currentChapterIndex / CHAPTER_COUNT_PER_GROUP);
			return _backgrounds[index % _backgrounds.Length]; 
		}
	}

	/// <summary>
	/// Turns a y offset into an unbounded group index. The first loop answers inside the first
	/// cycle of tiles; a negative offset returns 0. Past the first cycle, height holds one full
	/// cycle. For example, with three 1000-high tiles, 7500 gives 2 cycles, so initialIndex is 6.
	/// The offset reduces to 1500, which falls in tile 1, giving 7.
	/// </summary>
	int CalculateGroupIndex(float offsetY) {
		float height = 0;
		for (int i = 0; i < _backgrounds.Length; i++) {
			var rt = _backgrounds[i].transform as RectTransform;
			height += rt.rect.height;
			if (offsetY < height) {
				return i;
			}
		}

		int initialIndex = Mathf.FloorToInt(offsetY / height) * _backgrounds.Length;

		offsetY -= initialIndex / _backgrounds.Length * height;
		height = 0;

		for (int i = 0; i < _backgrounds.Length; i++) {
			var rt = _backgrounds[i].transform as RectTransform;
			height += rt.rect.height;
			if (offsetY < height) {
				return initialIndex + i;
			}
		}

		// Reached only when the reduced offset is not below the cycle height.
		return initialIndex + _backgrounds.Length;
	}

	/// <summary>
	/// Stacked y of a group: the heights of the earlier tiles, plus whole cycles for groups past
	/// the first. With three 1000-high tiles, group 7 is 2 × 3000 plus start(1) = 1000, so 7000.
	/// </summary>
	Vector2 CalculateGroupStartPosition(int groupIndex) {
		float height = 0;
		for (int i = 0; i < Mathf.Min(_backgrounds.Length, groupIndex); i++) {
			var rt = _backgrounds[i].transform as RectTransform;
			height += rt.rect.height;
		}

		if (groupIndex < _backgrounds.Length) {
			return new Vector2(0, height);
		}
		else {
			var times = Mathf.FloorToInt(groupIndex / (float)_backgrounds.Length);
				return  new Vector2(0, times * height + CalculateGroupStartPosition(groupIndex % _backgrounds.Length).y);
		}
	}

	/// <summary>
	/// Makes the rect tall enough to reach five chapters past the current one, at least 2000. Each
	/// chapter beyond the total adds 200: with 30 chapters and current 28, index 33 becomes 29 plus
	/// an offset of 600.
	/// </summary>
	void CalculateBackgroundHeight() {
		var index = _currentChapterIndex + 5;

		float offset = 0;

		if (index > AppConfig.totalChapterCount) {
			offset = (index - AppConfig.totalChapterCount) * 200;
			index = AppConfig.totalChapterCount - 1;
		}

		var localPosition = GetEntryLocalPosition(index);

		localPosition.y += offset;

		var height = Mathf.Max(localPosition.y, 2000);

		var rt = transform as RectTransform;
		var currentPos = rt.anchoredPosition;
		rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		// keep vertical position set by SetSizeWithCurrentAnchors which for pixel offset purpose. 
		// Canves UI for x axis is not neccessary for this purpose.
		rt.anchoredPosition = new Vector3(0, currentPos.y);
	}

	/// <summary>
	/// Puts the cloud at the next chapter's entry, clamped to the last chapter and never below 420.
	/// The cloud height is fixed at 1920 + 500.
	/// </summary>
	void LayoutBackgrounds() {
		int offsetY = 1920;

		// decide the position to lay clouds
		var index = _currentChapterIndex + 1;

		if (index > AppConfig.totalChapterCount - 1) {
			index = AppConfig.totalChapterCount - 1;
		}

		var localPosition = GetEntryLocalPosition(index);

		float cloudOffsetY = Mathf.Max(420, localPosition.y);

		_cloud.offset = cloudOffsetY;
		_cloud.height = offsetY + 500;

		CalculateBackgroundHeight();
	}

	/// <summary>
	/// Sums the heights of _backgrounds[0..groupIndex) directly and adds the entry node's position
	/// inside its tile; chapter 20 is entry 2 of group 2.
	/// </summary>
	public Vector2 GetEntryLocalPosition(int chapterIndex) {
		int groupIndex = Mathf.FloorToInt(chapterIndex / CHAPTER_COUNT_PER_GROUP);
		int entryIndex = chapterIndex % CHAPTER_COUNT_PER_GROUP;

		float offsetY = 0;
		for (int i = 0; i < groupIndex; i++) {
			var rt = _backgrounds[i].transform as RectTransform;
			offsetY += rt.rect.height;
		}

		var localPosition = _backgrounds[groupIndex % _backgrounds.Length].GetLocalPosition(entryIndex);
		localPosition.y += offsetY;

		return localPosition;
	}

	public void UpdateCurrentChapterIndex(int currentChapterIndex) {
		logger.LogFormat("Set Chapter Progress: {0}", currentChapterIndex);
		if (currentChapterIndex > AppConfig.totalChapterCount - 1) {
			currentChapterIndex = AppConfig.totalChapterCount - 1;
		}

		_currentChapterIndex = currentChapterIndex;
		LayoutBackgrounds();
	}

	public void UpdateViewPort(Rect viewport, bool generateEntries = true) {
		float positionY = viewport.y;
		// view port to group index and entry index

		int groupIndex = CalculateGroupIndex(positionY);

		// The following group is always shown too, so scrolling past a tile edge has content below
		// it.
		int groupIndex1 = (groupIndex + 1);

		var bgIndex = groupIndex % _backgrounds.Length;

		var bgIndex1 = (groupIndex1) % _backgrounds.Length;

		_backgrounds[bgIndex].gameObject.SetActive(true);

		_backgrounds[bgIndex].rectTransform.anchoredPosition = CalculateGroupStartPosition(groupIndex);

		_backgrounds[bgIndex1].gameObject.SetActive(true);

		_backgrounds[bgIndex1].rectTransform.anchoredPosition = CalculateGroupStartPosition(groupIndex1);

		if (generateEntries) {
			_backgrounds[bgIndex].UpdateChapterEntries(groupIndex * CHAPTER_COUNT_PER_GROUP);
			_backgrounds[bgIndex1].UpdateChapterEntries(groupIndex1 * CHAPTER_COUNT_PER_GROUP);	
		}


		// Walks the remaining tiles after the next group's tile, releasing their pooled entries
		// and paths before hiding them; with two tiles the loop does nothing.
		for (int i = 0; i < _backgrounds.Length - 2; i++) {
			_backgrounds[(bgIndex1 + 1 + i) % _backgrounds.Length].Release();
			_backgrounds[(bgIndex1 + 1 + i) % _backgrounds.Length].gameObject.SetActive(false);
		}

		// The "more levels" label shows only while entries are being generated and chapter
		// progress reaches characterCount - 1.
		if (generateEntries && AppData.chapterProgress >= AppConfig.characterCount - 1) {
			// reach last unlock character, 
			_cloud.showMoreLevels = true;
		}
		else {
			_cloud.showMoreLevels = false;
		}
	}

	/// <summary>
	/// Entry node position inside its tile plus the group's stacked start, converted to world space
	/// through this transform.
	/// </summary>
	public Vector3 GetChapterEntryPosition(int chapterIndex) {
		int groupIndex = Mathf.FloorToInt(chapterIndex / CHAPTER_COUNT_PER_GROUP);

		Vector3 localPosition = _backgrounds[groupIndex % _backgrounds.Length].GetLocalPosition(chapterIndex % CHAPTER_COUNT_PER_GROUP)
		+ (Vector3)CalculateGroupStartPosition(groupIndex);

		return transform.localToWorldMatrix.MultiplyPoint3x4(localPosition);
	}

	/// <summary>
	/// Returns the entry that the tile now holding this slot built in its last UpdateChapterEntries
	/// call.
	/// </summary>
	public ChapterEntry GetChapterEntry(int chapterIndex) {
		int groupIndex = Mathf.FloorToInt(chapterIndex / CHAPTER_COUNT_PER_GROUP);
		return _backgrounds[groupIndex % _backgrounds.Length].GetEntry(chapterIndex % CHAPTER_COUNT_PER_GROUP);
	}
}
