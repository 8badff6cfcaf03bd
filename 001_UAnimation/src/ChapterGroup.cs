/*
 * Holds one background tile whose _nodes children mark the positions of up to pointCount chapter
 * slots. UpdateChapterEntries fills those slots with pooled ChapterEntry objects and joins
 * neighbouring slots with pooled ChapterPath objects. If the same start chapter is requested
 * again, it refreshes only the dirty entries. Release returns everything to ResManager and resets
 * _startChapterIndex to -1, so the next update rebuilds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChapterGroup : MonoBehaviour {

	[SerializeField]
	Transform _nodes;

	[SerializeField]
	Transform _chapterNode;

	[SerializeField]
	Transform _pathNode;

	List<ChapterEntry> _entries = new List<ChapterEntry>();
	List<ChapterPath> _paths = new List<ChapterPath>();

	Transform nodes { get { return _nodes; } }

	/// <summary>
	/// -1 marks a tile with nothing built, so any real start index forces a rebuild.
	/// </summary>
	int _startChapterIndex = -1;

	public int pointCount { get { return nodes.childCount; } }

	public Vector3 GetLocalPosition(int index) {
		return nodes.GetChild(index).localPosition;
	}

	public Vector3 GetPosition(int index) {
		return nodes.GetChild(index).position;
	}

	public Image background { 
		get { return GetComponent<Image>(); } 
	}

	public ChapterEntry GetEntry(int index) {
		return _entries[index];
	}

	public void ReleaseEntries() {
		foreach (var item in _entries) {
			ResManager.ReleaseChapterEntry(item);
		}
		_entries.Clear();
	}

	void ReleasePaths() {
		foreach (var item in _paths) {
			ResManager.ReleaseChapterPath(item);
		}
		_paths.Clear();
	}

	public void Release() {
		ReleaseEntries();
		ReleasePaths();
		_startChapterIndex = -1;
	}

	public RectTransform rectTransform { 
		get { return transform as RectTransform; } 
	}

	void UpdateDirtyEntries() {
		for (int i = 0; i < pointCount; i++) {
			// Checks against the list because the final group can hold fewer entries than nodes.
			if (i < _entries.Count) {
				var entry = _entries[i];

				if (PageChapter.IsChapterDirty(entry.chapterIndex)) {
					entry.Refresh();
				}
			}
		}
	}

	public void UpdateChapterEntries(int startChapterIndex) {
		if (_startChapterIndex == startChapterIndex) {
			UpdateDirtyEntries();
			
			return;
		}

		Release();

		_startChapterIndex = startChapterIndex;

		int currentChapterProgress = AppData.chapterProgress;

		for (int i = 0; i < pointCount; i++) {
			// create object and initialize it

			int chapterIndex = startChapterIndex + i;

			// Slots past the last chapter stay empty and get no path.
			if (chapterIndex < AppConfig.totalChapterCount) {
				var entry = ResManager.RequestChapterEntry();
				entry.transform.SetParent(_chapterNode, false);

				var position = GetPosition(i);
				(entry.transform as RectTransform).position = position;
				entry.Set(chapterIndex, chapterIndex <= currentChapterProgress);

				_entries.Add(entry);

				// create a path to next entry
				if (i < pointCount - 1) {
					int passedLevelCount = AppData.GetLevelProgress(chapterIndex);

					var path = ResManager.RequestChapterPath();

					int levelCount = AppConfig.GetChapterLevelCount(chapterIndex);
					path.transform.SetParent(_pathNode, false);
					// Path fill comes from passed levels over the level count of the chapter the
					// path leaves.
					path.Setup(levelCount, passedLevelCount, position, GetPosition(i + 1));
					_paths.Add(path);
				}
			}
		}
	}
}
