/*
 * Shows one tool's icon, rotation, color and owned count, and keeps the count current. While
 * enabled it listens to AppData.onToolUpdate, and OnDisable unsubscribes so a disabled view never
 * receives updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class MineTool : MonoBehaviour
{
    [SerializeField]
    Image _icon;

    [SerializeField]
    TMPro.TextMeshProUGUI _numberText;

    string _toolName;

    public void Set(string toolName)
    {
        _toolName = toolName;

        _icon.sprite = ToolConfigs.LoadToolIcon(toolName);

        var config = ToolConfigs.FindToolConfig(toolName);

        _numberText.color = config.color;
        _icon.transform.localEulerAngles = new Vector3(0, 0, config.iconRotation);

        OnToolUpdate(toolName, AppData.GetToolCount(_toolName));
    }

    void OnEnable()
    {
        AppData.onToolUpdate += OnToolUpdate;
    }

    void OnDisable()
    {
        AppData.onToolUpdate -= OnToolUpdate;
    }

    void OnToolUpdate(string toolName, int count)
    {
        // Updates for other tools are ignored. Set also calls this method directly so the current
        // count appears immediately.
        if (_toolName == toolName)
        {
            _numberText.text = count.ToString();
        }
    }
}
