/*
 * Message dialog that shows the text passed in EnterData when the page enters, scales in from zero
 * with a half-second ease-out-back, and removes its own page when the close button is pressed.
 */
using TMPro;
using UAnimation;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class DialogMessage : MonoBehaviour, IPagePostEnterHandler {
    #region Presenter
    public GameObject dialogNode;
    public Button closeBtn;
    public TextMeshProUGUI text;    
    #endregion
    
    
    private void Start() {
        closeBtn.onClick.AddListener(() => {
            this.GetScene().RemovePageAsync(this.name);
        });
    }
    
    public class EnterData {
        public string text;
    }
    
    public void OnPagePostEnter(PageTranscationContext ctx) {
        var data = ctx.userData as EnterData;
        text.text = data.text;
        
        dialogNode.transform.localScale = Vector3.zero;
        UAnimation.Tween.Make(dialogNode, true).ScaleTo(Vector3.zero, Vector3.one).Ease(Tween.EaseFunc.EaseOutBack).Duration(0.5f).Go();
    }
}
