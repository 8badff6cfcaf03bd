/*
 * Shows the chest reward popup. On entry the chest starts at the optional fromPosition, is scaled,
 * tweens up to (0, 200) and then flies out the rewards. Only after the rewards finish does the
 * touch-to-continue prompt appear. A tap on the mask then calls onPreHide, if set, and removes the
 * page.
 */
using System.Collections.Generic;
using UnityEngine;
using XUI;
using XEffects;
using UnityEngine.UI;
using UAnimation;
using UnityEngine.Events;
using MS.Task;

public class PageChest : MonoBehaviour, IPagePostEnterHandler
{
    public class PageChestEnterData
    {
        public List<AppConfig.RewardInfo> rewards;
        public Vector3? fromPosition;
        public UnityAction onPreHide;
    }

    [SerializeField]
    private ChestView _chest;
    public GameObject touchToContinue;
    public Button mask;
    private PageChestEnterData _data;

    void Start()
    {
        mask.onClick.AddListener(() =>
        {
            // Taps are ignored until the reward fly-out has shown the prompt.
            if (!touchToContinue.activeSelf) return;
            if (_data.onPreHide != null) _data.onPreHide();
            this.GetScene().RemovePageAsync(name);
        });
    }

    public void OnPagePostEnter(PageTranscationContext ctx)
    {
        touchToContinue.SetActive(false);
        // Expects ctx.userData to be a PageChestEnterData.
        var data = ctx.userData as PageChestEnterData;
        _data = data;
        var rectTrans = _chest.transform as RectTransform;
        // Without fromPosition, the chest keeps its current anchored position.
        if (data.fromPosition.HasValue)
        {
            rectTrans.anchoredPosition = data.fromPosition.Value;
        }
        _chest.Reset();
        _chest.ScaleChest(2);

        _chest.gameObject.Make().AnchorTo(new Vector3(0f, 200f, 0f)).Duration(0.5f).Ease(Tween.EaseFunc.EaseInCubic).Go(() =>
        {
            _chest.FlyOutRewards(data.rewards).Then((res)=> {
                touchToContinue.SetActive(true);
                return null;
            });
        });

        ResManager.soundPlayer.Play("reward.mp3");
    }
}
