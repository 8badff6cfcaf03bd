/*
 * Tints the icon Image with activeColor or normalColor through the write-only hasGotAnswer
 * property.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAnswer : MonoBehaviour
{
    public Color normalColor;
    public Color activeColor;

    public Image icon;

    public bool hasGotAnswer
    {
        set
        {
            icon.color = value ? activeColor : normalColor;
        }
    }
}
