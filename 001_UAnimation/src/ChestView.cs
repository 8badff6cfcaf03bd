/*
 * Controls a reward chest whose status setter drives all of its visuals. The radial shows while
 * the status is CanOpen or Opening, the light shows only while Opening, and the open sprite is
 * used for Opened or Opening. A click while CanOpen switches the status to Opening and raises
 * onOpen. FlyOutRewards takes pooled puzzle and item views from ResManager and flies them out of
 * the chest into a centered row. ReleaseAll, which Hide and Reset both call, returns every
 * borrowed view to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using MS.Task;
using UAnimation;

public class ChestView : MonoBehaviour
{
    public enum Status
    {
        Lock,
        CanOpen,
        Opened,
        Opening
    }

    [SerializeField]
    GameObject _chestNode;

    [SerializeField]
    GameObject _radial;

    [SerializeField]
    GameObject _light;

    [SerializeField]
    Image _chestImg;

    [SerializeField]
    Sprite _chestSpriteClose;

    [SerializeField]
    Sprite _chestSpriteOpen;

    [SerializeField]
    RectTransform _rewardsNode;

    /// <summary>
    /// Raised only for a click accepted in the CanOpen status, after the status has already been
    /// set to Opening.
    /// </summary>
    public event System.Action onOpen;

    /// <summary>
    /// These views are borrowed from ResManager pools and kept here so ReleaseAll can hand each one
    /// back.
    /// </summary>
    List<PuzzleView> _rewardPuzzles = new List<PuzzleView>();
    List<DropItem> _rewardItems = new List<DropItem>();
    Status _status;

    void Start()
    {
        var button = _chestImg.GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            // Clicks in Lock, Opened or Opening are ignored, so repeated taps raise onOpen only
            // once until the status returns to CanOpen.
            if (_status != Status.CanOpen)
            {
                return;
            }

            this.status = Status.Opening;
            if (onOpen != null)
            {
                onOpen();
            }
        });
    }

    /// <summary>
    /// Returns the x centre of slot index in a row of 200-wide rewards with 40-wide gaps, with the
    /// row centred on 0. For totalCount 3 the row is 3×200 + 2×40 = 680 wide, so the slots sit at
    /// −240, 0 and 240.
    /// </summary>
    Vector2 CalculateRewardPosition(int index, int totalCount)
    {
        float interval = 40;
        float rewardWidth = 200;

        return new Vector2(-(totalCount * rewardWidth + (totalCount - 1) * interval) / 2 + rewardWidth / 2 + (interval + rewardWidth) * index, 0);
    }

    public Promise FlyOutRewards(List<AppConfig.RewardInfo> rewards)
    {
        this.status = Status.Opening;

        int count = 0;
        foreach (var reward in rewards)
        {
            RectTransform rewardTr = null;
            // Only Puzzle and Tool rewards get a view. Any other type still uses up a slot,
            // because count is incremented for it too.
            if (reward.type == AppConfig.RewardType.Puzzle)
            {
                var puzzle = ResManager.RequestPuzzle();
                puzzle.transform.SetParent(_rewardsNode.transform, false);
                puzzle.SetCharaName(reward.puzzleID);
                _rewardPuzzles.Add(puzzle);
                rewardTr = puzzle.transform as RectTransform;
            }
            else if (reward.type == AppConfig.RewardType.Tool)
            {
                var item = ResManager.RequestDropItem();
                item.transform.SetParent(_rewardsNode.transform, false);
                item.Set(reward.toolName, reward.count);
                _rewardItems.Add(item);
                rewardTr = item.transform as RectTransform;
            }
            if (rewardTr != null)
            {
                // Each reward starts at the chest's world position at zero scale. It then tweens
                // to its slot and to full size, with each one delayed 0.3 s more than the one
                // before.
                rewardTr.position = transform.position;
                rewardTr.localScale = Vector3.zero;

                var pos = CalculateRewardPosition(count, rewards.Count);
                Tween.Make(rewardTr.gameObject, true)
                    .AnchorTo(pos)
                    .Duration(0.5f)
                    .Delay(count * 0.3f)
                    .ScaleTo(Vector3.one)
                  .Go();
            }

            count++;
        }

        // The returned promise resolves after 0.5 s whatever the reward count. The reward at index
        // i finishes its tween at 0.5 + 0.3·i s.
        return Promise.WaitSeconds(0.5f);
    }

    public void Lock()
    {
        this.status = Status.Lock;
    }

    public void Unlock()
    {
        this.status = Status.CanOpen;
    }

    /// <summary>
    /// This property has only a setter. The current state is read internally through _status.
    /// </summary>
    public Status status
    {
        set
        {
            _status = value;

            _radial.SetActive(value == Status.CanOpen || value == Status.Opening);
            _light.SetActive(value == Status.Opening);
            _chestImg.sprite = (value == Status.Opened || value == Status.Opening) ? _chestSpriteOpen : _chestSpriteClose;
        }
    }

    public void ReleaseAll()
    {
        foreach (var v in _rewardPuzzles)
        {
            ResManager.ReleasePuzzle(v);
        }
        _rewardPuzzles.Clear();

        foreach (var item in _rewardItems)
        {
            ResManager.ReleaseDropItem(item);
        }
        _rewardItems.Clear();
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        ReleaseAll();
    }

    public void Reset()
    {
        // Restores the starting layout: chest scale 1.5, anchored position (0, 250), status
        // CanOpen, and no reward views held.
        _chestNode.transform.localScale = 1.5f * Vector3.one;
        (this.transform as RectTransform).anchoredPosition = new Vector2(0, 250);
        this.status = Status.CanOpen;

        ReleaseAll();
    }

    public void ScaleChest(float scale, bool withAnimation = true)
    {
        // Running tweens on the chest node are cancelled first, so a pending scale animation
        // cannot overwrite the instant value.
        if (!withAnimation)
        {
            Tween.RemoveAllAnimations(_chestNode);
            _chestNode.transform.localScale = Vector3.one * scale;
            return;
        }
        Tween.Make(_chestNode, true)
            .ScaleTo(Vector3.one * scale)
            .Ease(Tween.EaseFunc.EaseOutBack)
            .Duration(0.5f)
            .Go();
    }
}
