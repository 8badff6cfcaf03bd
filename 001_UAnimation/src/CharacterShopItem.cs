/*
 * Shows one character in a shop list and drives its single action button. Setup binds the item to
 * a character name, creates its sprite model once, and fills in the name, tint and puzzle count.
 * UpdateActionButtonStatus then picks one of four states from AppData, and the buttonStatus setter
 * repaints the button for that state. The click handler in Start reads the same state: equipping
 * sets the current character, and composing builds the character, refreshes the button and opens
 * the reward page.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using XUI;
using XEffects;

public class CharacterShopItem : MonoBehaviour
{
    /// <summary>
    /// Equiped means this is the current character, Equip means owned but not current, Compose
    /// means not owned with enough puzzles, and NotCompose means not owned with too few.
    /// </summary>
    public enum ButtonStatus
    {
        Equiped,
        Equip,
        NotCompose,
        Compose,
    }
    [SerializeField]
    private Sprite imgBlue;
    [SerializeField]
    private Sprite imgGreen;
    [SerializeField]
    private TextMeshProUGUI _charaName;
    [SerializeField]
    private Transform _characterNode;
    [SerializeField]
    private Button _actionButton;
    [SerializeField]
    private TextMeshProUGUI _actionText;
    [SerializeField]
    private TextMeshProUGUI _requireCount;
    [SerializeField]
    private Image _puzzle;
    [SerializeField]
    private GameObject _requireNode;
    private Man _character;
    private ButtonStatus _buttonStatus;
    private string _charaNameID;//角色名唯一ID

    private static Color RequireNumberBlue = new Color(46 / 255f, 150 / 255f, 193 / 255f, 1);
    private static Color RequireNumberGreen = new Color(54 / 255f, 200 / 255f, 0 / 255f, 1);
    void Start () {
        _actionButton.onClick.AddListener(() =>
        {
            // Clicks in the Equiped and NotCompose states do nothing; NotCompose matches neither
            // branch below.
            if (_buttonStatus == ButtonStatus.Equiped) {
                return;
            }

            if (_buttonStatus == ButtonStatus.Equip) {
                AppData.currentCharacterName = _charaNameID;
            }
            else if (_buttonStatus == ButtonStatus.Compose) {
                AppData.ComposeCharacter(_charaNameID);
                // Refreshed right after composing, because the state was computed from ownership
                // and puzzle counts that ComposeCharacter may change.
                UpdateActionButtonStatus();
                this.GetScene().ToPageAsync(new PageTransactionOptions {
                    toPageName = "PageRewardGet",
                    userData = new PageRewardGet.EnterData
                    {
                        nameID = _charaNameID,
                        rewardType = AppConfig.RewardType.Character
                    }
                });
            }
        });
    }

    public void Setup(string characterName)
    {
        _charaNameID = characterName;
        // The model is requested and placed only on the first Setup; later calls reuse it and only
        // change its model through SetModel.
        if (_character == null) {
            _character = ResManager.RequestMan();
            _character.transform.SetParent(_characterNode, false);
            _character.transform.localPosition = new Vector3(0, 0, -1);
            _character.transform.localScale = new Vector3(2, 2, 1);
            _character.GetComponent<SpriteRenderer>().sharedMaterial = ResManager.materialSpriteMasked;

        }
        _character.SetModel(characterName);
        string localizeKey = "cname_" + characterName;
        _charaName.text = XLocalize.Localize.GetValue(localizeKey);
        var config = AppConfig.GetCharacterConfig(characterName);
        _characterNode.GetComponent<Image>().color = config.color;
        // Must come after _charaNameID is assigned above, because the status is computed from it.
        UpdateActionButtonStatus();

        var puzzleCount = AppData.GetCharacterPuzzleCount(characterName);
        // Shown as owned/required, so 3 of 10 puzzles gives "3/10".
        _requireCount.text = puzzleCount + "/" + config.requestPuzzleCount;
        _puzzle.color = config.color;
        _requireCount.color = RequireNumberBlue;
    }

    public void UpdateActionButtonStatus ()
    {
        // Being the current character takes precedence over the ownership and puzzle checks.
        if (_charaNameID == AppData.currentCharacterName) {
            buttonStatus = ButtonStatus.Equiped;
        }
        else {
            var charaConfig = AppConfig.GetCharacterConfig(_charaNameID);
            if (AppData.IsOwnCharacter(_charaNameID)) {
                buttonStatus = ButtonStatus.Equip;
            } else {
                var newPuzzleCount = AppData.GetCharacterPuzzleCount(_charaNameID);
                // Reaching the required count exactly is enough: 10 of 10 gives Compose, while 9
                // of 10 gives NotCompose.
                if (newPuzzleCount >= charaConfig.requestPuzzleCount) {
                    buttonStatus = ButtonStatus.Compose;
                } else {
                    buttonStatus = ButtonStatus.NotCompose;
                }
            }
        }
    }
    /// <summary>
    /// Setting the status is what updates the visuals, so every assignment also repaints the
    /// button.
    /// </summary>
    public ButtonStatus buttonStatus
    {
        get
        {
            return _buttonStatus;
        }

        set
        {
            _buttonStatus = value;
            var effect = _actionButton.GetComponent<UIEffect>();
            // Equiped and NotCompose keep whatever sprite the button had before and are only
            // greyed out; Equip and Compose switch to blue or green.
            effect.enableGrey = value == ButtonStatus.Equiped || value == ButtonStatus.NotCompose;
            string localizeKey = null;
            if (value == ButtonStatus.Equip) {
                _actionButton.GetComponent<Image>().sprite = imgBlue;
                localizeKey = "equip";
            }
            else if (value == ButtonStatus.Compose) {
                _actionButton.GetComponent<Image>().sprite = imgGreen;
                localizeKey = "compose";
            } else if (value == ButtonStatus.NotCompose) {
                localizeKey = "puzzle_not_enough";
            } else if (value == ButtonStatus.Equiped) {
                localizeKey = "equiped";
            }
            _actionText.text = XLocalize.Localize.GetValue(localizeKey);
            // The puzzle count row is shown only in the two states where the character is not
            // owned.
            _requireNode.SetActive(value == ButtonStatus.Compose || value == ButtonStatus.NotCompose);
        }
    }
}
