/*
 * Runs one level on its page: it loads the stage, switches between play, replay and end layouts,
 * and keeps tutorial state names active. Entry goes through OnPagePostEnter to ToDefaultStatus,
 * which shows the end layout if the level already has stars. A pass reported by StageTouch reaches
 * PassGame, which saves the score and level progress and opens PageEnd. ToReplay and ToGamePlay
 * share one StageRenderer, which is requested once and reinitialised for each level. _isReplayMode
 * decides what the back button and the focus handler do.
 */
using UAnimation;
using UnityEngine;
using UnityEngine.UI;
using XLocalize;
using XUI;

public class PageGame : MonoBehaviour, IUIVisibleHandler,
  IPagePreEnterHandler,
  IPagePostEnterHandler, IUIFocusHandler
{
    #region PreEnter

    /// <summary>
    /// Passed as page userData to say which level to open.
    /// </summary>
    public class StageInitializeConfig
    {
        public AppConfig.LevelIdentifier levelIdentifier;
    }

    private StageInitializeConfig _stageConfig;

    /// <summary>
    /// Kept so OnEnable can decide whether to show the banner for this level.
    /// </summary>
    public void OnPagePreEnter(PageTranscationContext ctx)
    {
        _stageConfig = ctx.userData as StageInitializeConfig;
    }

    #endregion

    public GameObject banner;
    public StageTouch touch;

    private StageRenderer _stage;
    [SerializeField] private Transform _stageNode;

    public Button backButton;

    // Game UI
    public Button buttonReset;
    public Button buttonAnswer;
    public Button buttonRevert;
    public Button buttonNext;


    // Replay UI
    public ReplayUI replayUI;

    // UI End
    public GameObject playUI;

    public GameObject endUI;
    public Button buttonMyReplay;
    public StarGroup endStarGroup;

    public GameObject passLabel; // pass animation goal

    /// <summary>
    /// All button and pass handlers are attached once here.
    /// </summary>
    private void Start()
    {
        // Reset closes PageEnd if it is open and restarts the current level in play mode.
        buttonReset.onClick.AddListener(() =>
        {
            this.GetScene().RemovePageAsync("PageEnd");
            ToGamePlay(_levelIdentifier);
            OnStateUpdate("GamePlaying");
        });

        // An already unlocked answer replays at once. Otherwise the dialog's callback records the
        // unlock, updates the button and then replays.
        buttonAnswer.onClick.AddListener(() =>
        {
            if (AppData.HasAnswerGot(_levelIdentifier))
            {
                var answer = LevelAnswers.GetAnswer(_levelIdentifier);
                ToReplay(answer); // 回放模式下，关卡重置也能够获取到正确的地图状态

                return;
            }


            DialogConsumeTool.ShowGetAnswerDialog(this.GetScene(), () =>
            {
                AppData.MarkAnswerGot(_levelIdentifier);
                buttonAnswer.GetComponent<ButtonAnswer>().hasGotAnswer = true;

                var answer = LevelAnswers.GetAnswer(_levelIdentifier);
                ToReplay(answer); // 回放模式下，关卡重置也能够获取到正确的地图状态
                // Show Replay
            });


            // 检查 AppData Record 是否已经解锁
            // 解锁之后读入序列，开始播放
        });

        buttonRevert.onClick.AddListener(() => { touch.RevertStep(); });

        buttonNext.onClick.AddListener(() => { ToNextLevel(); });

        // _myBestReplay is loaded in ToGamePlay. ToDefaultStatus shows this button only when that
        // replay exists.
        buttonMyReplay.onClick.AddListener(() => ToReplay(_myBestReplay));

        touch.onPass += () => { PassGame(); };

        // In replay mode, back returns to play mode on the same level instead of leaving the page;
        // otherwise it closes both pages. The level's tutorial state is switched off first in
        // either case.
        backButton.onClick.AddListener(() =>
        {
            OnLevelLeave(_levelIdentifier);

            if (_isReplayMode)
            {
                ToGamePlay(_levelIdentifier);
                OnStateUpdate("GamePlaying");
                return;
            }


            this.GetScene().RemovePageAsync("PageEnd");
            this.GetScene().RemovePageAsync("PageGame");
        });
    }

    /// <summary>
    /// Reloads the stage at the answer's level and hides the play and end UI. replayUI gets two
    /// callbacks: one reloads the stage, the other returns to play mode.
    /// </summary>
    private void ToReplay(ReplayManager.Replay answer)
    {
        _isReplayMode = true;
        LoadStage(answer.levelIdentifier);
        playUI.SetActive(false);
        endUI.SetActive(false);
        replayUI.Show(answer, _stage, () => { LoadStage(answer.levelIdentifier); }, () =>
        {
            ToGamePlay(_levelIdentifier);
            OnStateUpdate("GamePlaying");
        });
        OnStateUpdate("Replay");
    }

    public StageRenderer stage => _stage;
    private bool _isReplayMode;

    /// <summary>
    /// Starts a fresh play of the level: it reloads the stage, loads the best replay, shows the
    /// play UI and rebinds touch input.
    /// </summary>
    private void ToGamePlay(AppConfig.LevelIdentifier identifier)
    {
        Debug.LogFormat("LevelIdentifier = {0}", identifier);
        _isReplayMode = false;
        LoadStage(identifier);
        _myBestReplay = ReplayManager.LoadReplay(identifier);

        playUI.SetActive(true);

        buttonRevert.gameObject.SetActive(true);
        buttonNext.gameObject.SetActive(false);
        // Must follow LoadStage, which sets _stage and _levelIdentifier that BindStage uses.
        touch.BindStage(_stage, _levelIdentifier);

        replayUI.gameObject.SetActive(false);

        endUI.SetActive(false);


        buttonAnswer.GetComponent<ButtonAnswer>().hasGotAnswer = AppData.HasAnswerGot(identifier);
    }

    /// <summary>
    /// Starts play, then switches to the end layout when the level already has stars.
    /// </summary>
    private void ToDefaultStatus(AppConfig.LevelIdentifier identifier)
    {
        ToGamePlay(identifier);
        // 判断是否已经通关？
        var starCount = AppData.CalculateStar(identifier);

        endUI.SetActive(starCount > 0);
        // Touch input stays on only while the level has no stars.
        touch.enabled = starCount == 0;

        if (starCount > 0)
        {
            // 已经通关!
            endStarGroup.Set(starCount, totalStarCount: 3);
            // Shows the stage mask under the end layout.
            _stage.maskVisible = true;

            // adjust layout

            var screenCenter = new Vector2(0, _stage.leftTop.y);
            var goalButton = new Vector2(0, _stage.rightBottom.y);
            // Stage edges are turned into this page's local space. The star group and pass label
            // go at the stage's top edge, and the replay button goes 90 units above its bottom
            // edge.
            var localCenter = transform.worldToLocalMatrix.MultiplyPoint3x4(screenCenter);
            var localGoal = transform.worldToLocalMatrix.MultiplyPoint3x4(goalButton);

            endStarGroup.transform.localPosition = localCenter;
            passLabel.transform.localPosition = localCenter + new Vector3(0, -250);
            buttonNext.gameObject.SetActive(true);
            buttonRevert.gameObject.SetActive(false);

            if (_myBestReplay != null)
            {
                // The step text shows the best replay's score instead of the live count.
                OnStepUpdate(_myBestReplay.score);
            }

            // buttonMyReplay 默认隐藏，在第一次成功通关之后显示
            buttonMyReplay.gameObject.SetActive(_myBestReplay != null);
            buttonMyReplay.transform.localPosition = localGoal + new Vector3(0, 90);

            OnStateUpdate("GameEnd");
        }
        else
        {
            // 游戏继续
            OnStateUpdate("GamePlaying");
        }
    }


    #region Tutorial

    /// <summary>
    /// Active tutorial state name; this code sets it to "GamePlaying", "Replay" or "GameEnd".
    /// </summary>
    private string _state;

    /// <summary>
    /// Turns off the previous tutorial state before turning on the new one, so only one of these
    /// stays active; null clears it.
    /// </summary>
    private void OnStateUpdate(string state)
    {
        if (_state != null)
        {
            TutorialController.SetStateActive(_state, false);
        }

        _state = state;
        if (state != null)
        {
            TutorialController.SetStateActive(state, true);
        }
    }

    #endregion

    #region 游戏状态

    /// <summary>
    /// The first call requests a stage from ResManager, parents it under _stageNode and subscribes
    /// OnStepUpdate once. Later calls reinitialise the same stage with the new level data.
    /// </summary>
    private void LoadStage(AppConfig.LevelIdentifier identifier)
    {
        buttonRevert.gameObject.SetActive(true);
        touch.enabled = true;
        _levelIdentifier = identifier;
        var data = LevelParser.LoadLevel(identifier);
        if (_stage == null)
        {
            _stage = ResManager.RequestStage();
            _stage.transform.SetParent(_stageNode, false);
            _stage.transform.localScale = Vector3.one;
            _stage.onStepUpdate += OnStepUpdate;
        }

        _stage.Initilize(data);

        // Scale is set before AdjustOffset because AdjustOffset reads localScale.
        AdjustScale();

        AdjustOffset();
    }

    private void OnStepUpdate(int step)
    {
        // Example: step 12 shows as "12" followed by the localized "step" text.
        stepText.text = step + Localize.GetValue("step");
    }

    public TMPro.TextMeshProUGUI stepText;
    private AppConfig.LevelIdentifier _levelIdentifier;
    private ReplayManager.Replay _myBestReplay;

    #endregion

    #region PostEnter

    /// <summary>
    /// Nothing happens if userData is not a StageInitializeConfig.
    /// </summary>
    public void OnPagePostEnter(PageTranscationContext ctx)
    {
        var config = ctx.userData as StageInitializeConfig;
        if (config != null)
        {
            ToDefaultStatus(config.levelIdentifier);

            OnLevelEnter(config.levelIdentifier);
        }
    }

    #endregion

    /// <summary>
    /// The banner is skipped for level 0 of chapter 0. Nothing is shown until OnPagePreEnter has
    /// stored a config.
    /// </summary>
    private void OnEnable()
    {
        if (_stageConfig != null)
        {
            var chapterLevel = AppConfig.GetChapterLevel(_stageConfig.levelIdentifier);
            if (chapterLevel.chapterIndex == 0 && chapterLevel.levelInChapter == 0)
            {
                // 第一关不显示
            }
            else
            {
                ShowBanner();
            }
        }
    }

    private void OnDisable()
    {
        HideBanner();
    }

    private void ShowBanner()
    {
        // Loading is asynchronous, so the callback shows the banner only if the page is still
        // active; errors are logged.
        XAds.Mediation.XAdMediation.LoadBanner("Banner", (err) =>
        {
            if (string.IsNullOrEmpty(err))
            {
                if (gameObject.activeInHierarchy)
                {
                    XAds.Mediation.XAdMediation.ShowBanner("Banner");
                }
            }
            else
            {
                Debug.LogError(err);
            }
        });
    }

    private void HideBanner()
    {
        XAds.Mediation.XAdMediation.HideBanner("Banner");
    }

    #region Tutorial

    /// <summary>
    /// Example: chapter 1, level 3 activates "Level_1_3".
    /// </summary>
    private void OnLevelEnter(AppConfig.LevelIdentifier levelIdentifier)
    {
        var chapterLevel = AppConfig.GetChapterLevel(levelIdentifier);
        TutorialController.SetStateActive("Level_" + chapterLevel.chapterIndex + "_" + chapterLevel.levelInChapter,
            true);
    }

    private void OnLevelLeave(AppConfig.LevelIdentifier levelIdentifier)
    {
        var chapterLevel = AppConfig.GetChapterLevel(levelIdentifier);
        TutorialController.SetStateActive("Level_" + chapterLevel.chapterIndex + "_" + chapterLevel.levelInChapter,
            false);
    }

    #endregion

    #region 地图调整

    /// <summary>
    /// Treats each grid cell as 100 units before scaling. It centres the map horizontally and sets
    /// its top at height/2 + 200. With an 8x10 grid at scale 0.8, x is -320, height is 800 and y is
    /// 600.
    /// </summary>
    private void AdjustOffset()
    {
        var self = _stage.transform.localScale;
        var mapSize = _stage.gridSize;

        var height = mapSize.y * 100 * self.y;
        var uiHeight = 200;

        _stage.transform.localPosition = new Vector3(-mapSize.x * 100 * self.x / 2, height / 2 + uiHeight, 10);
    }

    private void AdjustScale()
    {
        // Maps wider than 1024 are shrunk to fit; the cap at 1 stops narrower maps from being
        // enlarged.
        float scale = 1024 / _stage.size.x;

        if (scale > 1)
        {
            scale = 1;
        }

        _stage.transform.localScale = new Vector3(scale, scale, 1);
    }

    public Box GetBox(Vector2Int tileIndex)
    {
        return _stage.PickBox(tileIndex);
    }

    #endregion

    /// <summary>
    /// _stage is empty until the first LoadStage; after that the stage follows the page's
    /// visibility.
    /// </summary>
    public void OnVisibleChangedInHierarchy(bool visible)
    {
        if (!_stage)
        {
            return;
        }

        _stage.gameObject.SetActive(visible);
    }

    #region Game Event

    /// <summary>
    /// Goes back to PageChapter when there is no next level or the next one is in another chapter;
    /// otherwise it loads the next level in place.
    /// </summary>
    private void ToNextLevel()
    {
        OnLevelLeave(_levelIdentifier);
        AppConfig.LevelIdentifier nextLevel;

        if (!AppConfig.GetNextLevelIdentifier(_levelIdentifier, out nextLevel))
        {
            Debug.LogWarning("No More Levels");
            this.GetScene().BackUntilAsync("PageChapter");
        }
        else
        {
            var currentChapterIndex = AppConfig.GetChapterIndex(_levelIdentifier);
            var nextChapterIndex = AppConfig.GetChapterIndex(nextLevel);
            if (currentChapterIndex != nextChapterIndex)
            {
                this.GetScene().BackUntilAsync("PageChapter");
            }
            else
            {
                ToDefaultStatus(nextLevel);
                OnLevelEnter(nextLevel);
            }
        }
    }

    #endregion

    #region Game Event

    /// <summary>
    /// oldStar is read before the score update so PageEnd can compare old and new stars.
    /// </summary>
    public void PassGame()
    {
        //◊目前最高纪录
        var oldStar = AppData.CalculateStar(_levelIdentifier);
        //◊更新当前关卡步数（如果是新记录的话）
        AppData.UpdateScoreIfBest(_levelIdentifier, _stage.step);
        var star = AppData.CalculateStar(_levelIdentifier);

        // ◊ 标记当前进度：是否为新关卡的通关时刻
        //  ◊SetLevelProgress() 关卡进度（到达了第几关）
        var chapterLevel = AppConfig.GetChapterLevel(_levelIdentifier);
        var levelProgress = AppData.GetLevelProgress(chapterLevel.chapterIndex);
        // Progress moves only when the passed level is the chapter's current frontier. Example:
        // progress 3 and passing level 3 gives 4; passing level 1 leaves it at 3.
        if (levelProgress == chapterLevel.levelInChapter)
        {
            // 进度推进
            var newLevelProgress = levelProgress + 1;
            AppData.SetLevelProgress(chapterLevel.chapterIndex, newLevelProgress);
        }

        // Show UI
        this.GetScene().ToPageAsync(new PageTransactionOptions
        {
            toPageName = "PageEnd", userData = new PageEnd.EnterData
            {
                onClickNext = () => { ToNextLevel(); }, onClickReset = () => { ToGamePlay(_levelIdentifier); OnStateUpdate("GamePlaying"); },
                oldStar = oldStar,
                star = star,
                levelIdentifier = _levelIdentifier
            }
        });

        // Disable TouchEvent
        touch.enabled = false;

        // Undo is hidden because the level is finished and touch is off.
        buttonRevert.gameObject.SetActive(false);

        OnStateUpdate("GameEnd");
    }

    #endregion

    /// <summary>
    /// Hides playUI's "Bottom" child while the page lacks focus; skipped in replay mode, where
    /// playUI is hidden.
    /// </summary>
    public void OnUIFocusChanged(bool focused)
    {
        if (!_isReplayMode)
        {
            playUI.transform.Find("Bottom").gameObject.SetActive(focused);
        }
    }
}
