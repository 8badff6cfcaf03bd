/*
 * Draws a chapter's star progress as a fill bar with milestone chests spaced along it, one chest
 * for every four levels (rounded up). Show sizes the fill and reuses or creates chest objects. It
 * sets each chest's state by comparing the earned stars with that chest's share of the chapter
 * total, and by whether AppData already records the reward as claimed. A chest is opened either by
 * a click, which MilestoneChest reports through onOpen, or through OpenLastChestIfCan. Both paths
 * add the rewards to AppData, mark them claimed and open PageChest. DisplayProgressAnimation,
 * OpenLastChestIfCan and HasChestToBeOpen read _starInfo, _chestCount and _chests as Show left
 * them, so Show has to run first.
 */
using System.Collections.Generic;
using MS.Task;
using UAnimation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XLocalize;
using XUI;

public class ChapterProgressBar : MonoBehaviour
{
    /// <summary>
    /// InstantiateChest calls GetComponent&lt;MilestoneChest&gt; on each copy, so the prefab needs
    /// that component.
    /// </summary>
    [SerializeField] private GameObject PrefabMilestoneChest;
    /// <summary>
    /// Fill bar; its width is set to star / totalStar of this bar's own rect width.
    /// </summary>
    [SerializeField] private RectTransform _front;

    /// <summary>
    /// Set by Show and read by OnChestOpen to look up and mark the rewards of the shown chapter.
    /// </summary>
    private int _chapterIndex;

    private StarCountInfo _starInfo;

    private void Awake()
    {
    }

    /// <summary>
    /// Needs a CanvasGroup on the same object; false stops raycasts, so the chests can't be
    /// clicked.
    /// </summary>
    public bool touchable
    {
        set { GetComponent<CanvasGroup>().blocksRaycasts = value; }
    }

    /// <summary>
    /// Adds each reward's count to the stored total of that tool or puzzle. Rewards of other types
    /// are not stored here but still go to PageChest. The chest is marked claimed before the page
    /// opens.
    /// </summary>
    private void OnChestOpen(int chestIndex)
    {
        var rewards = RewardCalculator.GetChapterChestRewards(_chapterIndex, chestIndex);
        foreach (var reward in rewards)
        {
            if (reward.type == AppConfig.RewardType.Tool)
            {
                // token 逻辑
                var count = AppData.GetToolCount(reward.toolName);
                count += reward.count;
                AppData.SetToolCount(reward.toolName, count);
            }
            else if (reward.type == AppConfig.RewardType.Puzzle)
            {
                // puzzle 逻辑
                var count = AppData.GetCharacterPuzzleCount(reward.puzzleID);
                count += reward.count;
                AppData.SetCharacterPuzzleCount(reward.puzzleID, count, true);
            }
        }


        // Once marked, later Show calls put this chest straight into Opened.
        AppData.MarkRewardClaimed(_chapterIndex, chestIndex);

        this.GetScene().ToPageAsync(new PageTransactionOptions
        {
            toPageName = "PageChest", userData = new PageChest.PageChestEnterData
            {
                rewards = rewards
            }
        });
    }

    private List<MilestoneChest> _chests = new List<MilestoneChest>();


    /// <summary>
    /// The chest keeps the chestIndex it was created with. Show reuses _chests by list position and
    /// this method appends, so index and position stay equal. On a click, MilestoneChest has
    /// already set itself to Opened before raising onOpen.
    /// </summary>
    private MilestoneChest InstantiateChest(int chestIndex)
    {
        var chest = Instantiate(PrefabMilestoneChest).GetComponent<MilestoneChest>();
        chest.transform.SetParent(transform, false);
        chest.onOpen += () =>
        {
            OnChestOpen(chestIndex);
            UpdateChestTipAsOpened(chest);
        };

        // Appending keeps list position equal to chestIndex.
        _chests.Add(chest);
        return chest;
    }

    /// <summary>
    /// Call this before the other public methods; it fills _starInfo, _chestCount and the chest
    /// list they use.
    /// </summary>
    public void Show(int chapterIndex)
    {
        gameObject.SetActive(true);

        _chapterIndex = chapterIndex;
        // 加载内容
        _starInfo = AppData.CalculateTotalStar(chapterIndex);

        var chapterConfig = AppConfig.GetChapterConfig(chapterIndex);
        var totalLevels = chapterConfig.toLevelIndex - chapterConfig.fromLevelIndex + 1;
        // Example: levels 1 to 10 give totalLevels 10, and 10 / 4 = 2.5 rounds up to 3 chests.
        var chestCount = Mathf.CeilToInt(totalLevels / 4f);

        var width = (transform as RectTransform).rect.width;
        // Chest i sits at gapWidth * (i + 1), so the last one sits at the right end. With width
        // 600 and 3 chests, they sit at 200, 400 and 600.
        var gapWidth = width / chestCount;
        // Stored so later calls only walk the chests that are active for this chapter.
        _chestCount = chestCount;
        for (var i = 0; i < chestCount; i++)
        {
            // get a chest
            MilestoneChest chest = null;

            if (i < _chests.Count)
            {
                chest = _chests[i];
            }
            else
            {
                chest = InstantiateChest(i);
            }

            chest.gameObject.SetActive(true);
            chest.rectTransform.anchoredPosition = new Vector2(gapWidth * (i + 1), 0);

            // 箱子需要耗费的星星数量
            var needStar = Mathf.CeilToInt(_starInfo.totalStar * (i + 1) * 1f / chestCount);

            var tipped = chest.GetComponent<Tipped>();

            // Threshold example: totalStar 30 and 3 chests give needStar 10, 20 and 30, so the
            // last chest needs every star. A chest that is reached but already claimed shows the
            // opened tip. A reached, unclaimed chest is Enable and shows no tip. A chest not
            // reached is Disable and shows how many stars it needs.
            if (_starInfo.star >= needStar)
            {
                // 能不能开？
                if (AppData.IsRewardClaimed(_chapterIndex, i))
                {
                    tipped.enabled = true;
                    tipped.overrideContent = Localize.GetValue("tip_chest_opened");
                    chest.state = MilestoneChest.State.Opened;
                }
                else
                {
                    tipped.enabled = false;
                    chest.state = MilestoneChest.State.Enable;
                }
            }
            else
            {
                // 不能开
                tipped.enabled = true;
                chest.state = MilestoneChest.State.Disable;

                tipped.overrideContent = Localize.GetValueFormat("tip_chest_disable", needStar);
            }
        }

        // Chests left over from a chapter with more chests are hidden but kept in _chests for
        // reuse.
        for (var i = chestCount; i < _chests.Count; i++) _chests[i].gameObject.SetActive(false);
        // Example: 12 of 30 stars on a 600-wide bar gives a fill width of 240.
        _front.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _starInfo.star * width / _starInfo.totalStar);

        // Stops any progress tween still running on this object, so it can't overwrite the layout
        // just set.
        Tween.RemoveAllAnimations(gameObject);
    }

    /// <summary>
    /// Tweens the star value from fromStar to the current star over one second, calling
    /// EvalProgress on each update. The promise resolves when the tween finishes.
    /// </summary>
    public Promise DisplayProgressAnimation(int fromStar)
    {
        return new Promise((resolver) =>
        {
            Tween.Make(gameObject, true).ValueTo(fromStar, _starInfo.star,
                (value) => { EvalProgress(value); }).Duration(1f).Go(() => { resolver.Resolve(null); });
        });
    }


    private int _chestCount;

    /// <summary>
    /// Scans from the highest index down and opens the first chest in Enable, which is the
    /// highest-threshold ready chest. It returns false when no chest is ready. The state is set to
    /// Opened before the rewards are granted, in the same order as the click path.
    /// </summary>
    public bool OpenLastChestIfCan()
    {
        // find last chest
        for (var i = _chestCount - 1; i >= 0; i -= 1)
        {
            var chest = _chests[i];
            if (chest.state == MilestoneChest.State.Enable)
            {
                chest.state = MilestoneChest.State.Opened;
                OnChestOpen(i);
                UpdateChestTipAsOpened(chest);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks only the first _chestCount chests, so hidden leftovers are ignored.
    /// </summary>
    public bool HasChestToBeOpen()
    {
        for (var i = 0; i < _chestCount; i += 1)
        {
            if (_chests[i].state == MilestoneChest.State.Enable)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same thresholds as Show for an intermediate star value. A chest below its threshold
    /// is set to Disable whatever its state. A chest at or above it moves from Disable to Enable
    /// and is otherwise left as it is.
    /// </summary>
    private void EvalProgress(float star)
    {
        var width = (transform as RectTransform).rect.width;

        var chestCount = _chestCount;
        for (var i = 0; i < chestCount; i += 1)
        {
            var chest = _chests[i];
            var needStar = Mathf.CeilToInt(_starInfo.totalStar * (i + 1) * 1f / chestCount);

            if (star >= needStar)
            {
                if (chest.state == MilestoneChest.State.Disable)
                {
                    chest.state = MilestoneChest.State.Enable;
                }
            }
            else
            {
                chest.state = MilestoneChest.State.Disable;
            }
        }

        // Same fill formula as in Show, driven by the tweened value.
        _front.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, star * width / _starInfo.totalStar);
    }

    /// <summary>
    /// Used after either opening path so the tip switches to the opened text.
    /// </summary>
    private void UpdateChestTipAsOpened(MilestoneChest chest)
    {
        var tipped = chest.GetComponent<Tipped>();
        tipped.enabled = true;
        tipped.overrideContent = Localize.GetValue("tip_chest_opened");
    }
}
