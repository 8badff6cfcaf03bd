/*
 * Holds the game's fixed tables in static fields that the static constructor fills: five
 * characters and four level sets with their level counts. Each set is split into chapters of
 * LEVEL_COUNT_PER_CHAPTER levels. Chapters are numbered across all sets in list order, so
 * converting between a chapter number and a (set, level index) pair walks the set list and adds up
 * each earlier set's chapter count. LevelIdentifier names one level by set and zero-based index.
 * The lookups here convert it to and from chapter positions, step to the next level across set
 * boundaries, and find character configs by index or name.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.XAssets;
using System.Linq;

/// <summary>
/// 游戏的主要配置
/// </summary>
public class AppConfig
{
    /// <summary>
    /// A set's last chapter can hold fewer levels: set A's 149 levels make 12 full chapters plus
    /// one chapter of 5.
    /// </summary>
    public const int LEVEL_COUNT_PER_CHAPTER = 12;//每个章节的关卡个数

    public const string DefaultCharacterName = "Man";

    private static CharacterConfig[]    _characters;
    private static List<SetConfig>      _setConfigs;
    private static int                  _totalChapterCount;


  
    /// <summary>
    /// A plain value pair; levelID is not stored but is asked of LevelOrders each time it is read.
    /// </summary>
    public struct LevelIdentifier //关卡的唯一标识
    {
        private string                  _levelSet;         //关卡套间
        private int                     _levelIndex;       //关卡的序号，从0开始

        public LevelIdentifier(string levelSet, int levelIndex)
        {
            _levelSet = levelSet;
            _levelIndex = levelIndex;
        }

        public string levelSet
        {
            get { return _levelSet; }
        }

        public int levelIndex
        {
            get { return _levelIndex; }
        }

        public int levelID
        { 
            get { return LevelOrders.GetLevelID(_levelSet, levelIndex); }
        }

        /// <summary>
        /// Gives set, level ID and index, e.g. "A-&lt;id&gt;,3" for index 3 of set A.
        /// </summary>
        public override string ToString()
        {
            return _levelSet + "-" + levelID + "," + levelIndex;
        }
    }

    public class CharacterConfig
    {
        public string   name;                       //角色的ID
        public string   hexColor;                   //角色的颜色
        public bool     negativeScaleForRight;      //当右移的时候,是不是需要把scale设置为负1,这样角色就会左右翻转.图像默认是面朝左
        public bool     defaultOwned;               //默认就已经拥有的
        
      

        /// <summary>
        /// Parses hexColor on every read; the bool returned by TryParseHtmlString is not checked.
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

        /// <summary>
        /// Looks up the localized text under "cname_" plus the character name, e.g. "cname_Rice".
        /// </summary>
        public string localizedName
        {
            get { return XLocalize.Localize.GetValue("cname_"+name); }
        }

        public int requestPuzzleCount = 10;     //碎片购买角色需要的碎片数
        public int requestGoldAmount  = 10;      //黄金币购买角色需要的数量
        public float puzzleDropWeight = 1;   //碎片掉落的权重
    }

    public class PuzzleConfig
    {
        public string charaName;            //拥有这个碎片的角色
        public float  dropWeight = 1;       //掉落的权重
    }

    public static int            characterCount  { get { return _characters.Length; } }

    /// <summary>
    /// Linear, case-sensitive search in table order; returns -1 when no character matches, which
    /// GetCharacterConfig(string) turns into null.
    /// </summary>
    public static int IndexOfCharacter(string name)
    {
        for (int i = 0; i < _characters.Length; ++i)
        {
            if (_characters[i].name == name)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// An index outside 0..characterCount-1 throws IndexOutOfRangeException.
    /// </summary>
    public static CharacterConfig GetCharacterConfig(int index)
    {
        return _characters[index];
    }

    public static CharacterConfig GetCharacterConfig(string charaName)
    {
        var index = IndexOfCharacter(charaName);
        if (index < 0)
            return null;

        return _characters[index];
    }

    public class SetConfig
    {
        public string   name;           //关卡集的名字
        public int      count;          //当前关卡集有多少个关卡
    }

    /// <summary>
    /// Both level indices are inclusive and count from the start of the set, not from the start of
    /// the game.
    /// </summary>
    public class ChapterConfig
    {
        public string   setName;        //所在的关卡集的名字
        public int      fromLevelIndex; //开始序号
        public int      toLevelIndex;   //结束序号
    }

    /// <summary>
    /// Runs once before any static member is used. List order matters: character index 0 is Man,
    /// sets follow A, S, B, C for chapter numbering and NextSetName, and -1 marks
    /// _totalChapterCount as not yet computed.
    /// </summary>
    static AppConfig()
    {
        _characters = new [] {
            new CharacterConfig() { name = AppConfig.DefaultCharacterName, hexColor = "#8DCAEE", defaultOwned = true, puzzleDropWeight = 0 /*只能通过送金币或者其他奖励来得到*/},
            new CharacterConfig() { name = "Pimento", hexColor = "#CCEE8D", negativeScaleForRight = true, requestPuzzleCount = 10, puzzleDropWeight = 200},
            new CharacterConfig() { name = "Rice",    hexColor = "#FFFFFF", negativeScaleForRight = true, requestPuzzleCount = 50, puzzleDropWeight = 100},
            new CharacterConfig() { name = "Doobu",   hexColor = "#E5D6B6", negativeScaleForRight = true, requestPuzzleCount = 100, puzzleDropWeight = 50},
            new CharacterConfig() { name = "Salary",  hexColor = "#E3C9ED", negativeScaleForRight = true, requestPuzzleCount = 200, puzzleDropWeight = 25},
        };
        
        var setConfigs = new List<SetConfig>();
        setConfigs.Add(new SetConfig() { name = "A", count = 149 });
        setConfigs.Add(new SetConfig() { name = "S", count = 15 });
        setConfigs.Add(new SetConfig() { name = "B", count = 124 });
        setConfigs.Add(new SetConfig() { name = "C", count = 95 });
        _setConfigs = setConfigs;
        _totalChapterCount = -1;
    }


    
    public static int setCount
    {
        get
        {
            return _setConfigs.Count;
        }
    }

    /// <summary>
    /// An unknown name gives -1, which never equals setCount - 1 while there are sets, so the
    /// result is false.
    /// </summary>
    public static bool isLastSet(string setName)
    {
        return IndexOfSet(setName) == setCount - 1;
    }

    public static string GetSetName(int index)
    {
        return _setConfigs[index].name;
    }

    /// <summary>
    /// Returns the position in list order, or -1 for a name not in the list.
    /// </summary>
    public static int IndexOfSet(string setName)
    {
        var index = 0;
        foreach (var setConfig in _setConfigs)
        {
            if (setConfig.name == setName)
            {
                return index;
            }

            index++;
        }

        return -1;
    }

    /// <summary>
    /// Returns null both for an unknown set and for the last set, C.
    /// </summary>
    public static string NextSetName(string setName)
    {
        var index = IndexOfSet(setName);
        if (index < 0)
        {
            return null;
        }

        index++;
        if (index >= _setConfigs.Count)
        {
            return null;
        }

        return _setConfigs[index].name;
    }

    public static int GetLevelCount(string levelSet)
    {
        int index = IndexOfSet(levelSet);
        if (index < 0)
        {
            Debug.LogError("Unknown SetName:" + levelSet);
        }

        return _setConfigs[index].count;
    }

    /// <summary>
    /// Walks the sets until the running chapter total passes chapterIndex. For example, chapter 17
    /// skips A (13 chapters) and S (2), becomes B's chapter 2, and covers B levels 24..35.
    /// </summary>
    public static ChapterConfig GetChapterConfig(int chapterIndex)
    {
        int levelStart = 0;
        foreach (var setConfig in _setConfigs)
        {
            // Chapter counts round up: ceil(149/12) = 13 for A, 2 for S, 11 for B, 8 for C.
            var chapterCount = Mathf.CeilToInt(setConfig.count * 1f / LEVEL_COUNT_PER_CHAPTER);
            // levelStart counts chapters, not levels, before this set.
            if (chapterIndex < (levelStart + chapterCount))
            {
                var chapterInSet = chapterIndex - levelStart;
                // toLevelIndex is clipped to the set's last level: chapter 14 is S's second
                // chapter, levels 12..min(14, 23) = 12..14.
                return new ChapterConfig()
                {
                    setName = setConfig.name,
                    fromLevelIndex = chapterInSet * LEVEL_COUNT_PER_CHAPTER,
                    toLevelIndex = Mathf.Min(setConfig.count - 1, (chapterInSet + 1) * LEVEL_COUNT_PER_CHAPTER - 1)
                };
            }

            levelStart += chapterCount;
        }

        // A chapter number at or past the total (34) gets through every set and returns null.
        return null;
    }

    public static int GetChapterLevelCount(int chapterIndex)
    {
        var chapterConfig = GetChapterConfig(chapterIndex);
        // The range is inclusive, so chapter 12 (A levels 144..148) gives 148 - 144 + 1 = 5.
        return chapterConfig.toLevelIndex - chapterConfig.fromLevelIndex + 1;
    }

    public static LevelIdentifier GetLevelIdentifier(int chapterIndex, int levelIndexInChapter)
    {
        var chapterConfig = GetChapterConfig(chapterIndex);
        // The offset is added to the chapter's first level; chapter 15 (B's first) with offset 3
        // gives B level 3.
        var levelIndex = chapterConfig.fromLevelIndex + levelIndexInChapter;
        return new LevelIdentifier(chapterConfig.setName, levelIndex);
    }

    /// <summary>
    /// 通过一个关卡的标识,获取下一个关卡的关卡标识
    /// </summary>
    /// <param name="identifier"></param>
    ///<param name="next"></param>
    /// <returns></returns>
    public static bool GetNextLevelIdentifier(LevelIdentifier identifier, out LevelIdentifier next)
    {
        // Inside a set the index just goes up by one. From a set's last level it moves to level 0
        // of the next set, e.g. A 148 to S 0. After C's last level (94) it returns false and next
        // is the default value.
        var set             = identifier.levelSet;
        var levelIndex      = identifier.levelIndex;
        var levelCount      = GetLevelCount(set);
        if (levelIndex < (levelCount - 1))
        {
            next =  new LevelIdentifier(set, levelIndex + 1);
            return true;
        }

        var nextSetName = NextSetName(set);
        if (nextSetName == null)
        {
            next = default(LevelIdentifier);
            return false;
        }

        next = new LevelIdentifier(nextSetName, 0);
        return true;
    }



    public static int totalChapterCount
    {
        get
        {
            // Computed on the first read and cached; with the current sets the sum is 13 + 2 + 11
            // + 8 = 34.
            if (_totalChapterCount < 0)
            {
                _totalChapterCount = 0;
                foreach (var setConfig in _setConfigs)
                {
                    var chapterCount = Mathf.CeilToInt(setConfig.count * 1f / LEVEL_COUNT_PER_CHAPTER);
                    _totalChapterCount += chapterCount;
                }
            }
            return _totalChapterCount;
        }
    }

    /// <summary>
    /// 通过关卡的标识获取标识对应关卡所在的章节的index
    /// </summary>
    public static int GetChapterIndex(LevelIdentifier levelIdentifier)
    {
        var levelSet = levelIdentifier.levelSet;
        var levelIndex = levelIdentifier.levelIndex;
        int chapterIndex = 0;
        // Adds the whole chapter counts of every set before the matching one, then the chapter
        // inside it: B level 30 gives 13 + 2 + 30/12 = 17, since the division is already integer
        // division.
        foreach (var ls in _setConfigs)
        {
            if (levelSet != ls.name)
            {
                int chapterCount = Mathf.CeilToInt(ls.count * 1f / LEVEL_COUNT_PER_CHAPTER);
                chapterIndex += chapterCount;
            }
            else
            {
                chapterIndex += Mathf.FloorToInt(levelIndex / LEVEL_COUNT_PER_CHAPTER);
                return chapterIndex;
            }
        }

        // -1 when the set name matches no set.
        return -1;
    }
    public struct ChapterLevel
    {
        public int chapterIndex;
        public int levelInChapter;
    }
    
    /// <summary>
    /// 通过获取关卡对应的章节和章节里面的关卡序号
    /// </summary>
    /// <param name="levelIdentifier"></param>
    /// <returns></returns>
    public static ChapterLevel GetChapterLevel(LevelIdentifier levelIdentifier)
    {
        var levelSet = levelIdentifier.levelSet;
        var levelIndex = levelIdentifier.levelIndex;
        int chapterIndex = 0;
        // Same walk as GetChapterIndex, but it also returns the position inside the chapter. B
        // level 30 gives chapter 17 and levelInChapter 30 % 12 = 6, which agrees with
        // GetChapterConfig(17) starting at B level 24.
        foreach (var ls in _setConfigs)
        {
            if (levelSet != ls.name)
            {
                int chapterCount = Mathf.CeilToInt(ls.count * 1f / LEVEL_COUNT_PER_CHAPTER);
                chapterIndex += chapterCount;
            }
            else
            {
                chapterIndex += Mathf.FloorToInt(levelIndex / LEVEL_COUNT_PER_CHAPTER);
                var chapterLevel = new ChapterLevel();
                chapterLevel.chapterIndex = chapterIndex;
                chapterLevel.levelInChapter = levelIndex % LEVEL_COUNT_PER_CHAPTER;
                return chapterLevel;
            }
        }

        // An unknown set gives -1 in both fields.
        return new ChapterLevel() {chapterIndex = -1, levelInChapter = -1};
    }

    public struct RewardInfo
    {
        public RewardType   type;
        public int          count;
        public string       puzzleID;
        public string       toolName;
    }
    
    public enum RewardType
    {
        Puzzle,
        Tool, 
        Character,
    }
}
