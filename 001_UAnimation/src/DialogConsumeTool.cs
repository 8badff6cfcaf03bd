/*
 * Dialog page that asks the player to spend one tool, or to watch a rewarded ad when they have
 * none, before running a caller-supplied action. A caller builds an EnterData, either through the
 * static helpers or by hand, and opens the page. OnPagePostEnter reads that data from the
 * transaction context, picks an ActionType from the tool count and ad readiness, and fills in the
 * text, icon and button. The button handlers wired in Start then act on the stored action type and
 * data, so they rely on OnPagePostEnter having run first.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;
using TMPro;
using UAnimation;
using XLocalize;
using MS.Taskit;
using MS.UGUIExt;
using UnityEngine.Events;
using XAds.Mediation;

public class DialogConsumeTool : MonoBehaviour, IPagePostEnterHandler {
    #region Presenter

    public GameObject dialogNode;
    public Button closeButton;
    public Button watchAnswerButton;
    public TextMeshProUGUI title;
    public TextMeshProUGUI content;
    public Image buttonIcon;
    public TextMeshProUGUI buttonLabel;
    public MineTool mineTool;

    #endregion
    
    /// <summary>
    /// Holds the texts for the three cases plus the name of the tool to spend; a null title or
    /// positiveLabel falls back to localized defaults.
    /// </summary>
    public class EnterData {
        public string title;
        public UnityAction onConfirmAction;
        
        public string toolName;
        public string contentWithTool;
        public string contentWithAD;
        public string contentNotEnoughTool;
        public string positiveLabel;
    }

    private EnterData _data;
    
    public enum ActionType {
        ActionWithTool,
        ActionWithAD,
        Cancel,
    }
    private ActionType _actionType;

    void Start () {
        closeButton.onClick.AddListener(() => { Hide(); });
        // The dialog is removed first. On the tool path, one tool is then deducted and the action
        // runs. On the ad path, the action runs only if the video reports Completed. Cancel just
        // closes the dialog.
        watchAnswerButton.onClick.AddListener(() => {
            Hide();
            if (_actionType == ActionType.ActionWithTool) {
                AppData.SetToolCount(_data.toolName, AppData.GetToolCount(_data.toolName) - 1);
                _data.onConfirmAction?.Invoke();
            }
            else if (_actionType == ActionType.ActionWithAD) {
                XAdMediation.ShowRewardVideo(ADController.Placement_Watch_Answer, new XAds.Mediation.RewardVideoAdapter.RewardVideoShowOption() {
                    onComplete = (res) => {
                        if (res == RewardVideoAdapter.RewardVideoShowResult.Completed) {
                            _data.onConfirmAction?.Invoke();
                        }
                        else {
                            Debug.LogWarning("Failed to watch ad");
                        }
                    }
                });
            } 
        });
    }

    void Hide() {
        this.GetScene().RemovePageAsync(name);
    }


    public void OnPagePostEnter(PageTranscationContext ctx) {
        _data = ctx.userData as EnterData;

        dialogNode.transform.localScale = Vector3.zero;
        UAnimation.Tween.Make(dialogNode, true).ScaleTo(Vector3.zero, Vector3.one).Ease(UAnimation.Tween.EaseFunc.EaseOutBack).Duration(0.5f).Go();
        
        var toolCount = AppData.GetToolCount(_data.toolName);
        var positiveBtnLabel = _data.positiveLabel ?? Localize.GetValue("ok");
        // Any tools left means spending one. With none left, the ad is offered if a video is
        // ready; otherwise the shortage text is shown with a plain OK button that only closes.
        if (toolCount > 0) {
            content.text = _data.contentWithTool;
            
            buttonIconVisible = true;
            buttonIcon.sprite = ToolConfigs.LoadToolIcon(_data.toolName);
            ToolConfig config = ToolConfigs.FindToolConfig(_data.toolName);
            // The icon's rotation comes from the tool's config.
            buttonIcon.transform.localEulerAngles = new Vector3(0, 0, config.iconRotation);
            buttonLabel.text = positiveBtnLabel;

            _actionType = ActionType.ActionWithTool;
        } else if (toolCount == 0){
            if (XAdMediation.IsRewardVideoReady(ADController.Placement_Watch_Answer)) {
                content.text = _data.contentWithAD;

                buttonIconVisible = true;
                buttonLabel.text = positiveBtnLabel;
                buttonIcon.sprite = ResManager.iconCameraEye;
                _actionType = ActionType.ActionWithAD;
            }
            else {
                content.text = _data.contentNotEnoughTool;
                buttonIconVisible = false;
                buttonLabel.text = Localize.GetValue("ok");
                _actionType = ActionType.Cancel;
            }
        }
        
        mineTool.Set(_data.toolName);
        
        if (_data.title != null)
            title.text = _data.title;
        else
            title.text = Localize.GetValue("message");
    }

    /// <summary>
    /// Hiding the icon recenters the label, and showing it shifts the label 37 units right to make
    /// room.
    /// </summary>
    public bool buttonIconVisible {
        set {
            buttonIcon.gameObject.SetActive(value);
            var buttonLabelTrans = (RectTransform) buttonLabel.transform;
            if (value) {
                buttonLabelTrans.anchoredPosition = new Vector2(37, -2);
            }
            else {
                buttonLabelTrans.anchoredPosition = new Vector2(0, -2);
            }
        }
    }
    

    /// <summary>
    /// Opens the page by name with the answer-viewing texts, spending the ToolStarCoin tool.
    /// </summary>
    public static void ShowGetAnswerDialog(UIScene scene, UnityAction onConfirmAction) {
        var toolName = ToolConfigs.ToolStarCoin;
        var data = new EnterData() {
            toolName = toolName,
            contentWithTool = Localize.GetValue("watch_answer_content"),
            contentWithAD = Localize.GetValue("watch_ad_content"),
            contentNotEnoughTool = Localize.GetValue("no_enough_keys"),
            positiveLabel = Localize.GetValue("watch"),
            onConfirmAction = onConfirmAction,
            title = Localize.GetValue("solution"),
        };

        scene.ToPageAsync(new PageTransactionOptions() {toPageName = "DialogConsumeTool", userData = data});
    }

    /// <summary>
    /// The returned data has no onConfirmAction, so the caller sets it before opening the page;
    /// otherwise confirming only spends the tool.
    /// </summary>
    public static EnterData GetUnlockChapterEnterData() {
        var data = new EnterData();
        data.toolName = ToolConfigs.ToolKeyGold;
        data.contentWithTool = Localize.GetValue("unlock_chapter_with_tool");
        data.contentWithAD = Localize.GetValue("unlock_chapter_with_ad");
        data.contentNotEnoughTool = Localize.GetValueFormat("no_enough_tool", ToolConfigs.FindToolConfig(ToolConfigs.ToolKeyGold).localizedName);
        data.positiveLabel = Localize.GetValue("unlock");
        data.title = Localize.GetValue("unlock");
        return data;
    }
    
    /// <summary>
    /// Same as the chapter version but with ToolKeySliver and the level texts; onConfirmAction is
    /// again left to the caller.
    /// </summary>
    public static EnterData GetUnlockLevelEnterData() {
        var data = new EnterData();
        data.toolName = ToolConfigs.ToolKeySliver;
        data.contentWithTool = Localize.GetValue("unlock_level_with_tool");
        data.contentWithAD = Localize.GetValue("unlock_level_with_ad");
        data.contentNotEnoughTool = Localize.GetValueFormat("no_enough_tool", ToolConfigs.FindToolConfig(ToolConfigs.ToolKeySliver).localizedName);
        data.positiveLabel = Localize.GetValue("unlock");
        data.title = Localize.GetValue("unlock");
        return data;
    }
}
