/*
 * Shows a character puzzle piece. The icon comes from ResManager, and the background and puzzle
 * icon are tinted with the character's config color. The tooltip text is formatted from
 * "tip_Puzzle" with the localized character name and set on a Tipped component that is found or
 * added once and then cached.
 */
using UnityEngine;
using UnityEngine.UI;
using XLocalize;

public class PuzzleView : MonoBehaviour
{
    [SerializeField]
    Image _background;

    [SerializeField]
    Image _icon;

    [SerializeField]
    Image _puzzleIcon;

    public void SetCharaName(string charaName)
    {
        _icon.sprite = ResManager.LoadCharacterIcon(charaName);

        var config = AppConfig.GetCharacterConfig(charaName);
        _background.color = config.color;
        _puzzleIcon.color = config.color;

        EnsureTipped().overrideContent = Localize.GetValueFormat("tip_Puzzle", config.localizedName);
    }

    Tipped _tipped;

    Tipped EnsureTipped()
    {
        if (_tipped == null)
        {
            _tipped = gameObject.GetComponent<Tipped>();
            if (_tipped == null)
            {
                _tipped = gameObject.AddComponent<Tipped>();
            }
        }
        return _tipped;
    }
}
