/*
 * Runs the chapter selection page. Its buttons open other pages, the next locked chapter can be
 * unlocked through a consume dialog, and every scroll keeps the ChapterBackground viewport in step
 * with the scroll rect. Static state is shared across instances and set from other pages through
 * MarkChapterDirty and MarkWithUnlockAnmation. RefreshChapterBackground then uses that state and
 * clears it. On the first post-enter the page opens PageMenu and refreshes without entries; the
 * menu's onStart callback, and every later enter, does a full refresh. Focus changes switch Escape
 * handling and the tutorial state on and off.
 */
using System;
using System.Collections.Generic;
using UAnimation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XUI;
using XRedDot;

public class PageChapter : MonoBehaviour, IPagePostEnterHandler, IUIFocusHandler
{
    public Button         charactersShopButton;
    public Button         dailySpinButton;
    public Button         exitButton;
    public ChapterBackground  chapterBackground;
    [SerializeField]
    private GameObject chapterGoldKey;

    [SerializeField] private ScrollRect _backgroundSroll;

    /// <summary>
    /// The page moves its scroll position to the last played chapter only once. After the first
    /// refresh this static flag stays false for every instance.
    /// </summary>
    static private bool                  _relocateScrollPosition = true;
    /// <summary>
    /// A value of -1 means no unlock animation is pending. A value of 0 or more is a chapter index
    /// whose unlock animation plays on the next refresh that generates entries.
    /// </summary>
    static private int                   _firstUnlockChapterIndex = -1;
    /// <summary>
    /// Holds the indices of chapters that other pages marked as changed. RefreshChapterBackground
    /// clears the set on each call.
    /// </summary>
    static private HashSet<int>          _dirtyChapters = new HashSet<int>();
    private        bool                  _isMenuDisplayed        = false;
    private        UnityAction<ChapterEntry> _onClickLockedChapter;
    #region  Ui Init

    void Start()
    {
        charactersShopButton.onClick.AddListener(() => {
            this.GetScene().ToPageAsync(new PageTransactionOptions {
                toPageName = "PageCharacters",
            });
        });
        dailySpinButton.onClick.AddListener(() => {
            this.GetScene().ToPageAsync(new PageTransactionOptions {
                toPageName = "PageWheel",
            });
        });

        // The handler is kept in a field so that OnDestroy can remove the same delegate from the
        // static event. Only the chapter right after current progress opens the dialog (progress 3
        // means chapter 4); taps on other locked chapters do nothing.
        ChapterEntry.onClickLockedChapter += _onClickLockedChapter = (entry) => {
            if (entry.chapterIndex == AppData.chapterProgress + 1) {
                DialogConsumeTool.EnterData data = DialogConsumeTool.GetUnlockChapterEnterData();
                data.onConfirmAction += () => {
                    UnlockChapter(entry.chapterIndex);
                };
                this.GetScene().ToPageAsync(new PageTransactionOptions {
                    toPageName = "DialogConsumeTool",
                    userData  = data,
                });
            }
        };
        _backgroundSroll.onValueChanged.AddListener((scroll) => {
            CalculateChapterBackgroundViewport();
        });
        exitButton.gameObject.SetActive(true);
        exitButton.onClick.AddListener(() =>
                                       {
                                           GameUtil.DisplayExitDialog();
                                       });
    }

    void OnDestroy()
    {
        ChapterEntry.onClickLockedChapter -= _onClickLockedChapter;
    }

    /// <summary>
    /// Turns the normalized scroll into a rect in content space, where y is a lerp from 0 to the
    /// height the content overflows by. Because 0 is the bottom, content 3000 tall with a 1000
    /// viewport at scroll 0.25 gives y = 500.
    /// </summary>
    void CalculateChapterBackgroundViewport(bool generateEntries = true)
    {
	    float scroll = _backgroundSroll.verticalNormalizedPosition;
	    Rect viewPortRect = _backgroundSroll.viewport.rect;
	    float extraHeight = _backgroundSroll.content.rect.height - viewPortRect.height;
	    Rect absoluteRect = new Rect(viewPortRect.x, Mathf.Lerp(0, extraHeight, scroll), viewPortRect.width, viewPortRect.height);
	    chapterBackground.UpdateViewPort(absoluteRect,generateEntries);
    }

    void UnlockChapter(int chapterIndex)
    {
        // Checks the index again when the dialog is confirmed, so only the chapter that is still
        // next gets unlocked. The steps then run in order: unlock, update the background index,
        // mark the chapter dirty and refresh.
        if (chapterIndex == AppData.chapterProgress + 1) {
            AppData.UnlockNextChapter();
            chapterBackground.UpdateCurrentChapterIndex(AppData.chapterProgress);
            MarkChapterDirty(chapterIndex);
            RefreshChapterBackground();
        }
    }

    #endregion

    #region  Page Actions

    public void OnPagePostEnter(PageTranscationContext ctx)
    {
        chapterBackground.UpdateCurrentChapterIndex(AppData.chapterProgress);
        // On first entry the background is refreshed without entries and the gold key is hidden.
        // The full refresh waits for PageMenu's onStart to call RefreshPage.
        if (!_isMenuDisplayed) {
            var enterData = new PageMenu.EnterData {
                onStart = ()=> {
                    RefreshPage();
                },
            };
            this.GetScene().ToPageAsync(new PageTransactionOptions {
                toPageName = "PageMenu",
                userData = enterData,
            });
            RefreshChapterBackground(false);
            _isMenuDisplayed = true;
        } else {
            RefreshPage();
        }
    }

    void RefreshPage ()
    {
        RefreshChapterBackground();
        // Marks the DailySpin red dot dirty only while no spin has been used today.
        if (AppData.todaySpinCount == 0) {
	        RedSystem.MarkDirty("DailySpin");
        }
    }

    #endregion

    #region  UI Focus

    public void OnUIFocusChanged(bool focused)
    {
        // Escape is registered only while the page has focus, so the exit dialog opens only from
        // this page. The tutorial state is active only when the page is focused and the menu has
        // already been shown.
        if (focused) {
            MS.CommonUtils.AppInputRegister.RegisterKeyEvent(KeyCode.Escape, MS.CommonUtils.KeyboardEventType.KeyDown, OnKeybackDown);
        } else {
            MS.CommonUtils.AppInputRegister.UnregisterKeyEvent(KeyCode.Escape, MS.CommonUtils.KeyboardEventType.KeyDown, OnKeybackDown);
        }

        if (_isMenuDisplayed && focused) {
            TutorialController.SetStateActive("PageChapter", true);
        } else {
            TutorialController.SetStateActive("PageChapter", false);
        }
    }

    void OnKeybackDown()
    {
        GameUtil.DisplayExitDialog();
    }

    #endregion

    #region  View for chapter

    private void RefreshGoldKey (bool generateEntries)
    {
        // When entries are generated, the key is placed on the entry at chapterProgress + 1, the
        // next chapter to unlock; otherwise the key is hidden.
        if (generateEntries)
        {
            chapterGoldKey.SetActive(true);
            var position = chapterBackground.GetChapterEntryPosition(AppData.chapterProgress + 1);
            ShowGoldKeyAnimation(position);
        }
        else
        {
            chapterGoldKey.SetActive(false);
        }
    }

    private void RefreshChapterBackground (bool generateEntries = true)
    {
        // The one-time scroll shift runs first, so the viewport and the key position are computed
        // from the moved background. A pending unlock animation plays only with entries and is
        // reset to -1, so it plays once.
        CalculateChapterBackgroundPreferPosition();
        CalculateChapterBackgroundViewport(generateEntries);
        RefreshGoldKey(generateEntries);
        _dirtyChapters.Clear();
        if (generateEntries && _firstUnlockChapterIndex >= 0) {
            chapterBackground.GetChapterEntry(_firstUnlockChapterIndex).PlayUnlockAnimation();
            _firstUnlockChapterIndex = -1;
        }
    }

    private void ShowGoldKeyAnimation (Vector3 position)
    {
        // Reparents the key without keeping its world position, then sets its world position to
        // the entry plus a fixed offset. The tween rocks it 10 degrees around z in a one-second
        // ping-pong.
        chapterGoldKey.transform.SetParent(chapterBackground.transform, false);
        chapterGoldKey.transform.position = position + new Vector3(-10f, -30f, 0);
        chapterGoldKey.transform.localEulerAngles = new Vector3(0, 0, 141);
        chapterGoldKey.Make(true).RotateBy(new Vector3(0f,0f,10f)).Duration(1.0f).Mode(TweenMode.PingPong).Go();
    }

    #endregion

    #region  Chapter Entries
    public ChapterEntry GetEntry (int chapterIndex)
    {
        return chapterBackground.GetChapterEntry(chapterIndex);
    }

    /// <summary>
    /// Maps the last played entry from world to screen space, then to this page's local space. When
    /// the entry lies above the pivot (y &gt; 0), the background shifts down by that amount:
    /// newPos.y = 250 lowers anchoredPosition.y by 250. Entries below the pivot leave it unchanged.
    /// </summary>
    private void CalculateChapterBackgroundPreferPosition()
    {
        if (!_relocateScrollPosition)
            return;
        _relocateScrollPosition = false;
        var camera = transform.GetComponentInParent<Canvas>().worldCamera;
        var node = chapterBackground.GetChapterEntryPosition(AppData.lastPlayChapterIndex);
        var pos = RectTransformUtility.WorldToScreenPoint(camera, node);
        Vector2 newPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, pos, camera, out newPos);
        if (newPos.y > 0) {
            (chapterBackground.transform as RectTransform).anchoredPosition += new Vector2(0, -newPos.y);
        }
    }

    public static void MarkWithUnlockAnmation (int unlockChapterIndex)
    {
        _firstUnlockChapterIndex = unlockChapterIndex;
    }

    /// <summary>
    /// Duplicate marks are ignored, so each index is stored once until the next refresh clears the
    /// set.
    /// </summary>
    public static void MarkChapterDirty (int chapterIndex)
    {
        if (_dirtyChapters.Contains(chapterIndex)) {
            return;
        }
        _dirtyChapters.Add(chapterIndex);
    }

    /// <summary>
    /// Returns true only between a mark and the next RefreshChapterBackground call.
    /// </summary>
    public static bool IsChapterDirty (int chapterIndex)
    {
        return _dirtyChapters.Contains(chapterIndex);
    }
    #endregion
}
