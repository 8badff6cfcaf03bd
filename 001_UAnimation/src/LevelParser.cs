/*
 * Loads a level's text asset, using the set name and the LevelOrders level ID (not the index) as
 * path parts, and parses it into MapData; Symbols gives the character used for each kind of map
 * cell.
 */
using UnityEngine;
using Unity.XAssets;

public static class LevelParser
{
    //符号映射
    public static class Symbols
    {
        public static char Empty = '_';
        public static char Stone = '-';
        public static char Wall = '#';
        public static char Man = '@';
        public static char Box = '$';
        public static char Dest = '.';
        public static char BoxOnDest = '*';
        public static char ManOnDest = '+';
    }
    public static MapData LoadLevel(AppConfig.LevelIdentifier levelIdentifier)
    {
        var levelID = levelIdentifier.levelID;
        // E.g. "Assets/Game/Configs/Levels/A/<ID>.txt" for a level in set A.
        var levelFilePath = "Assets/Game/Configs/Levels/" + levelIdentifier.levelSet + "/" + levelID + ".txt";
        var textAsset = XAssets.Load(levelFilePath, typeof(TextAsset)) as TextAsset;
        if (!textAsset)
        {
            Debug.LogError("can not load level at:" + levelFilePath);
        }
        return new MapData(textAsset.text);
    }
}
