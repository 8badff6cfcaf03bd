/*
 * Drives the level-select page for one chapter. On entry it reads the chapter's level range and
 * progress, then builds or reuses one LevelEntry per level under the layout and hides any
 * leftovers. It also fills in the title and star totals. The _sliverKey image is re-parented onto
 * the entry just past the player's progress. Clicking that locked entry opens the
 * DialogConsumeTool page, and confirming it advances progress and refreshes the affected entries.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class PageLevel : MonoBehaviour, IPagePostEnterHandler, IUIVisibleHandler
{
    public class EnterConfig
    {
        public int chapterIndex;
    }

    public Button backButton;

    [SerializeField]
    private TextMeshProUGUI _title;

    [SerializeField]
    private Transform _layout;

    [SerializeField]
    private TextMeshProUGUI _starCount;

    [SerializeField]
    private Image _starFill;

    [SerializeField]
    private Image _sliverKey;

    private string _levelSet = "A";

    private int _chapterIndex;

    /// <summary>
    /// Entries are pooled across visits: index i always holds the entry for level i of the current
    /// chapter. Entries past the chapter's size stay in the list but are hidden.
    /// </summary>
    private List<LevelEntry> _entires = new List<LevelEntry>();

    [SerializeField]
    private ChapterProgressBar _chapterProgressBar;

    /// <summary>
    /// The handler is kept so OnDestroy can unsubscribe it. onClickLocked is static, so a missed
    /// unsubscribe would keep calling into a destroyed page.
    /// </summary>
    private UnityEngine.Events.UnityAction<LevelEntry> _onClickLocked;

    private void Start()
    {
        backButton.onClick.AddListener(delegate
        {
            this.GetScene().BackAsync();
        });
        LevelEntry.onClickLocked += _onClickLocked = delegate(LevelEntry entry)
        {
            int levelProgress = AppData.GetLevelProgress(_chapterIndex);
            // Only the single level right after the current progress can be unlocked. Clicks on
            // other locked levels, or on entries from another chapter, are ignored.
            if (entry.chapterIndex == _chapterIndex && entry.levelInChapter == levelProgress + 1)
            {
                DialogConsumeTool.EnterData unlockLevelEnterData = DialogConsumeTool.GetUnlockLevelEnterData();
                unlockLevelEnterData.onConfirmAction = delegate
                {
                    // For example, progress 4 becomes 5. Entries 4, 5 and 6 are redrawn, so the
                    // key leaves the old next level (5) and attaches to the new one (6).
                    AppData.SetLevelProgress(_chapterIndex, levelProgress + 1);
                    RefreshEntry(levelProgress);
                    RefreshEntry(levelProgress + 1);
                    RefreshEntry(levelProgress + 2);
                };
                this.GetScene().ToPageAsync(new PageTransactionOptions
                {
                    toPageName = "DialogConsumeTool",
                    userData = unlockLevelEnterData
                });
            }
        };
    }

    private void OnDestroy()
    {
        LevelEntry.onClickLocked -= _onClickLocked;
    }

    public LevelEntry GetEntry(int levelIndex)
    {
        Debug.Log(levelIndex + ":" + _entires.Count);
        // Indexes the pooled list directly, so levelIndex must be below the number of entries
        // created so far, including hidden ones.
        return _entires[levelIndex];
    }

    public void OnVisibleChangedInHierarchy(bool visible)
    {
        if (!visible)
        {
            TutorialController.SetStateActive("PageLevel", false);
        }
    }

    private void RefreshEntry(int levelIndexInChapter)
    {
        AppConfig.ChapterConfig chapterConfig = AppConfig.GetChapterConfig(_chapterIndex);
        // The chapter holds toLevelIndex - fromLevelIndex + 1 levels. For example, from 10 to 19
        // allows indexes 0..9, and 10 returns early. This guards the +2 refresh after an unlock
        // near the chapter's end.
        if (levelIndexInChapter > chapterConfig.toLevelIndex - chapterConfig.fromLevelIndex)
        {
            return;
        }
        int levelProgress = AppData.GetLevelProgress(_chapterIndex);
        LevelEntry levelEntry = null;
        // Reuses a pooled entry when one exists; otherwise it requests a new one and appends it,
        // which keeps list index equal to level index.
        if (levelIndexInChapter < _entires.Count)
        {
            levelEntry = _entires[levelIndexInChapter];
        }
        else
        {
            levelEntry = ResManager.RequestLevelEntry();
            levelEntry.transform.SetParent(_layout, worldPositionStays: false);
            _entires.Add(levelEntry);
        }
        levelEntry.gameObject.SetActive(true);
        levelEntry.Set(_chapterIndex, levelIndexInChapter);
        // The key follows whichever entry is the next unlockable level. The local offset, rotation
        // and mirrored scale place it on the entry's corner.
        if (levelIndexInChapter == levelProgress + 1)
        {
            Quaternion rotation = Quaternion.Euler(0f, 0f, 242f);
            Vector3 s = new Vector3(-1f, 1f, 1f);
            _sliverKey.gameObject.SetActive(true);
            _sliverKey.transform.SetParent(levelEntry.transform, worldPositionStays: false);
            _sliverKey.transform.localPosition = new Vector3(85f, -106f, 0f);
            _sliverKey.transform.localRotation = rotation;
            _sliverKey.transform.localScale = s;
        }
        else if (_sliverKey.transform.parent == levelEntry.transform)
        {
            _sliverKey.gameObject.SetActive(false);
        }
    }

    public void OnPagePostEnter(PageTranscationContext ctx)
    {
        EnterConfig enterConfig = ctx.userData as EnterConfig;
        // Without an EnterConfig, for example when returning to this page, the previously shown
        // chapter is kept.
        if (enterConfig != null)
        {
            _chapterIndex = enterConfig.chapterIndex;
            AppData.lastPlayChapterIndex = enterConfig.chapterIndex;
        }
        AppConfig.ChapterConfig chapterConfig = AppConfig.GetChapterConfig(_chapterIndex);
        int levelIndexInChapter = 0;
        int levelProgress = AppData.GetLevelProgress(_chapterIndex);
        // The key starts hidden each entry, and RefreshEntry re-shows it only if some level in
        // range equals progress + 1.
        _sliverKey.gameObject.SetActive(false);
        // The loop counter only counts the chapter's levels; refresh uses the zero-based
        // in-chapter index.
        for (int i = chapterConfig.fromLevelIndex; i <= chapterConfig.toLevelIndex; i++)
        {
            RefreshEntry(levelIndexInChapter);
            levelIndexInChapter++;
        }
        for (int j = levelIndexInChapter; j < _entires.Count; j++)
        {
            _entires[j].gameObject.SetActive(false);
        }
        // Chapters are zero-based internally, so chapter 0 is titled as 1.
        _title.text = XLocalize.Localize.GetValueFormat("chapter_title", _chapterIndex + 1);
        StarCountInfo starCountInfo = AppData.CalculateTotalStar(_chapterIndex);
        _starCount.text = starCountInfo.star + "/" + starCountInfo.totalStar;
        // Multiplying by 1f forces float division. For example, 12 of 30 stars gives a fill of
        // 0.4.
        _starFill.fillAmount = starCountInfo.star * 1f / starCountInfo.totalStar;
        _chapterProgressBar.Show(_chapterIndex);
        TutorialController.SetStateActive("PageLevel", true);
    }
}
