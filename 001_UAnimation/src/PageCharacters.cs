/*
 * Lists one CharacterShopItem per configured character and reuses item instances across page
 * entries. While the page is enabled it listens for current character changes and refreshes every
 * item's action button. The close button removes the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class PageCharacters : MonoBehaviour, IPagePostEnterHandler, IUIVisibleHandler
{
    [SerializeField]
    private CharacterShopItem _prefabItem;
    [SerializeField]
    private Transform _itemsNode;
    [SerializeField]
    private Button _closeButton;
    private List<CharacterShopItem> _items = new List<CharacterShopItem>();

    void Start()
    {
        _closeButton.onClick.AddListener(() =>
        {
            this.GetScene().RemovePageAsync(name);
        });
    }

    #region IPagePostEnterHandler 实现
    /// <summary>
    /// Reuses items by index and instantiates new ones only when the count is larger than the list.
    /// If the count shrinks, the extra items stay and are not set up again: with 5 items and a
    /// count of 3, items 3 and 4 are untouched.
    /// </summary>
    public void OnPagePostEnter(PageTranscationContext ctx)
    {
        int count = AppConfig.characterCount;
        for (int i = 0; i < count; i++) {
            var conf = AppConfig.GetCharacterConfig(i);
            CharacterShopItem item = null;
            if (i >= _items.Count) {
                item = Instantiate<CharacterShopItem>(_prefabItem);
                item.transform.SetParent(_itemsNode, false);
                _items.Add(item);
            }
            else
            {
                item = _items[i];
            }
            item.Setup(conf.name);
        }
    }
    #endregion 


    #region IUIVisibleHandler 实现
    /// <summary>
    /// Subscribes in OnEnable and unsubscribes in OnDisable, so only an enabled page reacts to
    /// character changes.
    /// </summary>
    void OnEnable()
    {
        AppData.onCurrentCharacterChanged += OnCurrentCharacterChanged;
    }
    void OnDisable()
    {
        AppData.onCurrentCharacterChanged -= OnCurrentCharacterChanged;
    }
    void OnCurrentCharacterChanged(string cName)
    {
        foreach (var item in _items) {
            item.UpdateActionButtonStatus();
        }
    }

    public void OnVisibleChangedInHierarchy(bool visible)
    {
    }
    #endregion

}
