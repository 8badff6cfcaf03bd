/*
 * Shows the level complete page. It animates the title, stars and next button and plays the
 * chapter's star progress from the total before this result. If the chapter has a reward waiting,
 * the bottom buttons stay hidden until the progress animation ends and the page regains focus.
 * Otherwise they show at once. Next and Reset remove the page before calling their callbacks, Menu
 * goes back to PageLevel, and a mask tap shows the buttons. A new star marks the chapter dirty for
 * PageChapter.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;
using UAnimation;
using MS.Task;

public class PageEnd : MonoBehaviour, IPagePostEnterHandler, IUIFocusHandler
{
    public class EnterData {
        public AppConfig.LevelIdentifier levelIdentifier;
        public int oldStar;
        public int star;
        public System.Action onClickNext;
        public System.Action onClickReset;
    }
    public Button mask;
    public GameObject title;
    public StarGroup starGroup;
    public GameObject buttonsBottom;
    public Button buttonReset;
    public Button buttonNext;
    public Button buttonMenu;
    public ChapterProgressBar starProgress;
    private EnterData _data;
    /// <summary>
    /// Set when the progress animation ends while a chest is pending. The next focus gain uses it
    /// once and clears it.
    /// </summary>
    private bool _showButtonsOnFocused;

    void Start()
    {

        buttonNext.onClick.AddListener(()=> {
            // The page is removed before the caller's callback runs. Callbacks that are missing
            // are skipped.
            this.GetScene().RemovePageAsync("PageEnd");
            if (_data != null && _data.onClickNext != null) {
                _data.onClickNext.Invoke();
            }
        });
        buttonReset.onClick.AddListener(() => {
            this.GetScene().RemovePageAsync("PageEnd");
            if (_data != null && _data.onClickReset != null) {
                _data.onClickReset.Invoke();
            }
        });
        buttonMenu.onClick.AddListener(() => {
            this.GetScene().BackUntilAsync("PageLevel");
        });
        mask.onClick.AddListener(() =>
        {
            // While the buttons are hidden, a mask tap hides the progress bar and shows the
            // buttons instead.
            if (!buttonsBottom.activeSelf) {
                ToOperations();
            }
        });
    }

    void ShowBottomButtons ()
    {
        buttonsBottom.SetActive(true);
    }

    void HideBottomButtons ()
    {
        buttonsBottom.SetActive(false);
    }

    public void OnPagePostEnter(PageTranscationContext ctx)
    {
        var data = ctx.userData as EnterData;
        // The title starts at 5x scale and eases back to 1 over 0.5 s.
        title.transform.localScale = Vector3.one * 5;
        title.Make().ScaleTo(Vector3.one).Ease(UAnimation.Tween.EaseFunc.EaseOutBack).Duration(0.5f).Go();

        starGroup.Set(data.star, 3);
        starGroup.PlayAnimation();

        buttonNext.transform.localScale = Vector3.zero;
        buttonNext.gameObject.Make().Duration(0.5f).ScaleTo(Vector3.one).Ease(UAnimation.Tween.EaseFunc.EaseOutBack).Go();

        _showButtonsOnFocused = false;

        // _data must be set before ShowProgressBarAnimation, which reads it.
        _data = data;
        var isNewStar = (data.star > data.oldStar);
        int chapterIndex = AppConfig.GetChapterIndex(data.levelIdentifier);
        bool hasChest = AppData.HasRewardToBeGet(chapterIndex);
        var chapterProgressAnimationPromise = ShowProgressBarAnimation();
        if (!hasChest) {
            ShowBottomButtons();
        } else {
            Debug.Log("HasNewChest!!");
            HideBottomButtons();

            // The bar cannot be touched during its animation. Afterwards touch comes back,
            // OpenLastChestIfCan runs, and the buttons are set to show on the next focus gain.
            starProgress.touchable = false;
            chapterProgressAnimationPromise.Then((a)=> {
                _showButtonsOnFocused = true;
                starProgress.touchable = true;
                starProgress.OpenLastChestIfCan();
                return a;
            });
        }

        ResManager.soundPlayer.Play("win.mp3");

        // Only a better result than oldStar marks the chapter dirty.
        if (isNewStar) {
            PageChapter.MarkChapterDirty(chapterIndex);
        }
    }

    void ToStarRewards ()
    {
        HideBottomButtons();
        ShowProgressBarAnimation();
    }

    void ToOperations ()
    {
        HideProgressBar();
        ShowBottomButtons();
    }

    void OpenChest ()
    {
    }

    /// <summary>
    /// Passes the chapter total before this result. For a current total of 7 with star 3 and
    /// oldStar 1, it passes 5.
    /// </summary>
    Promise ShowProgressBarAnimation ()
    {
        var levelConfig = AppConfig.GetChapterLevel(_data.levelIdentifier);
        starProgress.Show(levelConfig.chapterIndex);
        var addedStar = _data.star - _data.oldStar;
        var currentStar = AppData.CalculateTotalStar(levelConfig.chapterIndex).star;
        return starProgress.DisplayProgressAnimation(currentStar - addedStar);
    }

    void HideProgressBar ()
    {
        starProgress.gameObject.SetActive(false);
    }


    public void OnUIFocusChanged (bool focused)
    {
        // Shows the bottom buttons only on the first focus gain after the flag was set.
        if (focused && _showButtonsOnFocused) {
            _showButtonsOnFocused = false;
            ShowBottomButtons();
        }
    }
}
