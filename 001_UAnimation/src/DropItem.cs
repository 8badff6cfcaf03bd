/*
 * Shows one tool reward. The count label appears only when count is above one, for example "x3".
 * The icon and background color come from the tool's config, and the Tipped component gets the
 * tooltip key "tip_" plus the tool name.
 */
using UnityEngine;
using UnityEngine.UI;
using XLocalize;

public class DropItem : MonoBehaviour
{
    public Image icon;
    public Image background;
    public TMPro.TextMeshProUGUI numberText;

    public void Set(string toolName, int count)
    {
        numberText.gameObject.SetActive(count > 1);
        if (count > 1)
        {
            numberText.text = "x" + count;
        }

        ToolConfig config = ToolConfigs.FindToolConfig(toolName);
        this.icon.sprite = ToolConfigs.LoadToolIcon(toolName);
        this.background.color = config.color;

        EnsureTipped().contentLocalizeKey = "tip_" + toolName;
    }

    Tipped _tipped;

    /// <summary>
    /// Reuses a Tipped component already on the object before adding one and caches the result, so
    /// repeated Set calls on a pooled view never stack components.
    /// </summary>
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
