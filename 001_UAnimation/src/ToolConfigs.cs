/*
 * Keeps a fixed list of three tools, built by the static constructor, each with a drop weight,
 * colour, default count, localization key and icon rotation. Tools are found either by list
 * position or by name. Their icons load from a path built from the tool name.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.XAssets;

public class ToolConfigs
{
    public const string ToolKeyGold = "KeyGold";
    public const string ToolKeySliver = "KeySliver";
    public const string ToolStarCoin = "StarCoin";
    private static List<ToolConfig> _configs;

    static ToolConfigs()
    {
        var list = new List<ToolConfig>();
        list.Add(new ToolConfig() { toolName = ToolKeyGold, dropWeight= 10, hexColor = "#F1D461", defaultCount = 1, nameKey = "tool_gold_key", iconRotation = 150});
        list.Add(new ToolConfig() { toolName = ToolKeySliver, dropWeight = 60, hexColor = "#D8E1E7", defaultCount = 3, nameKey = "tool_sliver_key", iconRotation = 150 });
        // iconRotation is not set here, so it stays 0.
        list.Add(new ToolConfig() { toolName = ToolStarCoin, dropWeight = 50, hexColor = "#F1D461", defaultCount = 3, nameKey = "tool_star_coin" });
        _configs = list;
    }

    public static int Count
    {
        get { return _configs.Count; }
    }

    public static ToolConfig GetConfig(int index)
    {
        return _configs[index];
    }

    /// <summary>
    /// Linear search by exact name; returns null when no tool matches.
    /// </summary>
    public static ToolConfig FindToolConfig(string toolName)
    {
        foreach (var config in _configs)
        {
            if (config.toolName == toolName)
                return config;
        }

        return null;
    }

    public static string GetToolImagePath(string toolName)
    {
        // E.g. "KeyGold" maps to Assets/Game/Arts/Images/UI/Items/KeyGold.png.
        return "Assets/Game/Arts/Images/UI/Items/" + toolName + ".png";
    }

    public static Sprite LoadToolIcon(string toolName)
    {
        return XAssets.Load<Sprite>(GetToolImagePath(toolName));
    }
}

public class ToolConfig
{
    public string toolName;
    public float dropWeight;
    public string hexColor;
    public int defaultCount;
    public string nameKey;
    public float iconRotation;

    /// <summary>
    /// Parses hexColor on each read, as CharacterConfig.color does.
    /// </summary>
    public Color color
    {
        get
        {
            Color color;
            ColorUtility.TryParseHtmlString(hexColor, out color);
            return color;
        }
    }

    public string localizedName
    {
        // nameKey is used directly as the localization key, e.g. "tool_gold_key".
        get { return XLocalize.Localize.GetValue(nameKey); }
    }
}
