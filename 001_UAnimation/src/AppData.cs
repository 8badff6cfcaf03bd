/*
 * Keeps the player's saved progress and inventory as static state: chapter and level progress,
 * best level scores, stars, character ownership and pieces, chest claims, tool counts, the daily
 * spin count and settings. Most values are read and written directly in PlayerPrefs under string
 * keys. Level scores and character data are loaded lazily into in-memory dictionaries that act as
 * caches. Those caches are written back only by the save methods: scores go to JSON files and
 * character data to JSON strings in PlayerPrefs. Setters raise events (tool changed, character
 * equipped, character composed) and update red-dot markers so listeners and UI stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

public class AppData {
    /// <summary>
    /// Cache of per-set score stores keyed by level set name, filled by EnsureSetStore, so each
    /// set's file is read at most once per process.
    /// </summary>
    private static Dictionary<string, LevelSetDataStore> _setStores = new Dictionary<string, LevelSetDataStore>();

    //角色属性
    public static event System.Action<string> onCurrentCharacterChanged;

    /// <summary>
    /// 工具道具数量发生变化之后，比如获得道具，使用道具或者购买道具
    /// </summary>
    public static event UnityAction<string, int> onToolUpdate;

    /// <summary>
    /// 宝石合成角色
    /// </summary>
    public static event UnityAction<string> onCharacterComposed;
    private const string KEY_OF_CHAPTER_PROGRESS = "ChapterProgress";
    /// <summary>
    /// Index of the furthest unlocked chapter, 0 when nothing is stored; only UnlockNextChapter
    /// changes it, through the private setter.
    /// </summary>
    public static int chapterProgress {
        get { return PlayerPrefs.GetInt(KEY_OF_CHAPTER_PROGRESS, 0); }
        private set { PlayerPrefs.SetInt(KEY_OF_CHAPTER_PROGRESS, value); }
    }

    /// <summary>
    /// Starts at -1 and is set by UnlockNextChapter to the chapter just unlocked; it lives only in
    /// memory.
    /// </summary>
    public static int unlockingChapterIndex = -1;

    public static void UnlockNextChapter() {
        chapterProgress++;
        unlockingChapterIndex = chapterProgress;
    }

    private const string KEY_OF_LAST_CHAPTER = "LastChapterIndex";

    public static int lastPlayChapterIndex {
        get {
            int idx = PlayerPrefs.GetInt(KEY_OF_LAST_CHAPTER, -1);
            // With no stored key, or a stored -1, no chapter has been chosen yet, so the furthest
            // unlocked chapter is returned instead.
            return idx >= 0 ? idx : chapterProgress;
        }
        set { PlayerPrefs.SetInt(KEY_OF_LAST_CHAPTER, value); }
    }

    private const string KEY_OF_LEVEL_PROGRESS = "LevelProgressInChapter";
    private const string KEY_OF_LEVEL_SCORE = "LevelScore";
    /// <summary>
    /// 章节通关经度，在第几个关卡结束了
    /// </summary>
    /// <param name="chapterIndex"></param>
    /// <returns></returns>
    public static int GetLevelProgress(int chapterIndex) {
        // Progress is kept per chapter under a key such as LevelProgressInChapter_2 for chapter 2,
        // defaulting to 0.
        return PlayerPrefs.GetInt(KEY_OF_LEVEL_PROGRESS + "_" + chapterIndex, 0);
    }
    /// <summary>
    /// 设置章节通关进度
    /// </summary>
    /// <param name="chapterIndex"></param>
    /// <param name="progress"></param>
    public static void SetLevelProgress(int chapterIndex, int progress) {
        PlayerPrefs.SetInt(KEY_OF_LEVEL_PROGRESS + "_" + chapterIndex, progress);

        int chapterLevelCount = AppConfig.GetChapterLevelCount(chapterIndex);
        // Unlocks only when the finished chapter is the furthest one. For example, with
        // chapterProgress 2 and 10 levels, progress 10 in chapter 2 unlocks chapter 3, while
        // finishing chapter 1 again changes nothing. PageChapter is then asked to mark the new
        // index for its unlock animation.
        if (progress >= chapterLevelCount && chapterIndex == chapterProgress) {
            //当前章节已经通关
            UnlockNextChapter();
            PageChapter.MarkWithUnlockAnmation(AppData.chapterProgress);
        }
    }

    public static string GetCacheFilePath(string fileName) {
        return Application.persistentDataPath + "/" + fileName;
    }

    /// <summary>
    /// Returns the cached store, or else loads the set's JSON file from persistent storage. A
    /// missing or unreadable file (the exception is logged) yields an empty store, and the store is
    /// cached either way.
    /// </summary>
    private static LevelSetDataStore EnsureSetStore(string setName) {
        if (_setStores.ContainsKey(setName)) return _setStores[setName];

        var filePath = GetCacheFilePath("SetStore_" + setName);
        LevelSetDataStore ret = null;
        if (File.Exists(filePath)) {
            try {
                ret = JsonMapper.ToObject<LevelSetDataStore>(File.ReadAllText(filePath));
            } catch (Exception ex) {
                Debug.LogException(ex);
            }
        }
        if (ret == null) ret = new LevelSetDataStore();

        _setStores.Add(setName, ret);
        return ret;
    }

    /// <summary>
    /// Writes the cached store as JSON; a set never loaded through EnsureSetStore is skipped
    /// without any message.
    /// </summary>
    private static void SaveSetStore(string setName) {
        if (!_setStores.ContainsKey(setName)) return;

        var json = JsonMapper.ToJson(_setStores[setName]);
        File.WriteAllText(GetCacheFilePath("SetStore_" + setName), json);
    }

    public class LevelSetDataStore {
        public Dictionary<string, int> scores = new Dictionary<string, int>();
    }

    /// <summary>
    /// Changes only the in-memory store, keyed by the level ID as a string; nothing reaches disk
    /// until SaveSetStore runs, as it does in UpdateScoreIfBest.
    /// </summary>
    public static void SetLevelScore(AppConfig.LevelIdentifier levelIdentifier, int score) {
        var store = EnsureSetStore(levelIdentifier.levelSet);
        var key = levelIdentifier.levelID.ToString();

        if (store.scores.ContainsKey(key)) {
            store.scores[key] = score;
        }
        else {
            store.scores.Add(key, score);
        }
    }

    /// <summary>
    /// 获得当前局的成绩, 若果没有，or = 0， 则表示没有游戏过这局
    /// </summary>
    /// <param name="levelIdentifier"></param>
    /// <returns></returns>
    public static int GetLevelScore(AppConfig.LevelIdentifier levelIdentifier) {
        var store = EnsureSetStore(levelIdentifier.levelSet);
        var key = levelIdentifier.levelID.ToString();
        var score = 0;
        // A missing entry and a stored 0 both return 0, which callers treat as never played.
        if (store.scores.TryGetValue(key, out score)) {
            return score;
        }
        return 0;
    }

    /// <summary>
    /// 使用这个玩的更快的分数，则更新下
    /// </summary>
    /// <param name="levelIdentifier"></param>
    /// <param name="score"></param>
    public static bool UpdateScoreIfBest(AppConfig.LevelIdentifier levelIdentifier, int score) {
        var prevScore = GetLevelScore(levelIdentifier);

        //如果从来没有玩过，或者玩的时间更短
        if (prevScore == 0 || score < prevScore) {
            Debug.LogFormat("Update Score :{0}", score);
            SetLevelScore(levelIdentifier, score);
            SaveSetStore(levelIdentifier.levelSet);
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// 根据之前的最好的分数计算一共几颗星
    /// </summary>
    /// <param name="levelIdentifier"></param>
    /// <returns></returns>
    public static int CalculateStar(AppConfig.LevelIdentifier levelIdentifier) {
        // Stars compare the best score with the answer score, lower being better. With an answer
        // of 100, a best of 100 or less gives 3, 101 to 130 gives 2, above 130 gives 1, and no
        // best score gives 0. A non-positive answer score gives 3 to any played level.
        var answerScore = LevelAnswers.GetAnswerScore(levelIdentifier);
        var bestScore = AppData.GetLevelScore(levelIdentifier);
        if (bestScore == 0) return 0;
        if (answerScore <= 0) return 3;
        if (bestScore > answerScore * 1.3f) return 1;
        if (bestScore > answerScore) return 2;
        return 3;
    }

    /// <summary>
    /// 计算一个章节一共消灭了多少颗星
    /// </summary>
    /// <param name="chapterIndex"></param>
    /// <returns></returns>
    public static StarCountInfo CalculateTotalStar(int chapterIndex) {
        var chapterConfig = AppConfig.GetChapterConfig(chapterIndex);
        if (chapterConfig == null) {
            Debug.LogErrorFormat("can not get chapter config by index = {0}", chapterIndex);
        }

        var starCount = 0;
        // Sums stars over the chapter's inclusive level range, with a maximum of 3 per level;
        // levels 0 to 9 give a totalStar of 30.
        for (var i = chapterConfig.fromLevelIndex; i <= chapterConfig.toLevelIndex; i++) {
            var li = new AppConfig.LevelIdentifier(chapterConfig.setName, i);
            var star = CalculateStar(li);
            starCount += star;
        }
        return new StarCountInfo() { star = starCount, totalStar = (chapterConfig.toLevelIndex - chapterConfig.fromLevelIndex + 1) * 3 };
    }

    public class CharacterDataStore {
        public bool owned;
        public int puzzleCount;
    }

    /// <summary>
    /// Cache of character stores by name, filled by EnsureCharacterStore and persisted by
    /// SaveCharacterStore.
    /// </summary>
    private static Dictionary<string, CharacterDataStore> _characterStores = new Dictionary<string, CharacterDataStore>();

    public static string currentCharacterName {
        get { return PlayerPrefs.GetString("current_character", AppConfig.DefaultCharacterName); }
        // Saves the equipped character, then notifies onCurrentCharacterChanged listeners with the
        // new name.
        set {
            Debug.Log("Equip Character:" + value);
            PlayerPrefs.SetString("current_character", value);
            if (onCurrentCharacterChanged != null) onCurrentCharacterChanged(value);
        }
    }

    /// <summary>
    /// Same lazy pattern as EnsureSetStore, but the JSON comes from PlayerPrefs under chara_store_
    /// plus the name. Empty or unparsable data gives a fresh store with owned false and zero
    /// pieces.
    /// </summary>
    private static CharacterDataStore EnsureCharacterStore(string charaName) {
        if (_characterStores.TryGetValue(charaName, out var store))
            return store;
        
        store = null;
        var fileContent = PlayerPrefs.GetString("chara_store_" + charaName, "");
        if (!string.IsNullOrEmpty(fileContent)) {
            try {
                store = JsonMapper.ToObject<CharacterDataStore>(fileContent);
            } catch (Exception ex) {
                Debug.LogException(ex);
            }
        }

        if (store == null)
            store = new CharacterDataStore();

        _characterStores.Add(charaName, store);
        return store;
    }

    public static void SaveCharacterStore(string charaName) {
        if (!_characterStores.TryGetValue(charaName, out var store)) {
            Debug.LogErrorFormat("There's no data store for : {0}", charaName);
            return;
        }

        var json = JsonMapper.ToJson(store);
        PlayerPrefs.SetString("chara_store_" + charaName, json);
    }

    public static bool IsOwnCharacter(string charaName) {
        // A character counts as owned if its config marks it owned by default or its saved store
        // says so.
        return AppConfig.GetCharacterConfig(charaName).defaultOwned || EnsureCharacterStore(charaName).owned;
    }

    public static int GetCharacterPuzzleCount(string charaName) {
        return EnsureCharacterStore(charaName).puzzleCount;
    }

    public static void SetCharacterPuzzleCount(string charaName, int count, bool autoSave = true) {
        EnsureCharacterStore(charaName).puzzleCount = count;
        if (autoSave) SaveCharacterStore(charaName);
        // Keeps this character's shop red dot in step with the count: it is marked when pieces
        // reach the required amount and cleared otherwise.
        if (IsCharacterPuzzleReachMax(charaName)) {
            XRedDot.RedSystem.MarkDirty("CharaShop." + charaName);
        }
        else {
            XRedDot.RedSystem.Clean("CharaShop." + charaName);
        }
    }

    public static void AddCharacterPuzzleCount(string charaName, int deltaCount, bool autoSave = true) {
        SetCharacterPuzzleCount(charaName, GetCharacterPuzzleCount(charaName) + deltaCount, autoSave);
    }

    public static bool IsCharacterPuzzleReachMax(string charaName) {
        var curCount = GetCharacterPuzzleCount(charaName);
        var maxCount = AppConfig.GetCharacterConfig(charaName).requestPuzzleCount;
        return curCount >= maxCount;
    }

    public static bool ComposeCharacter(string charaName) {
        var charaConfig = AppConfig.GetCharacterConfig(charaName);
        var curPieceCount = GetCharacterPuzzleCount(charaName);
        if (curPieceCount < charaConfig.requestPuzzleCount) {
            return false;
        }

        // Subtracts the required pieces without saving; 12 pieces with 10 required leaves 2.
        // OwnCharacter then saves the same cached store, so the new count and the ownership are
        // written together.
        SetCharacterPuzzleCount(charaName, curPieceCount - charaConfig.requestPuzzleCount, false);

        OwnCharacter(charaName);

        // Raised only after ownership is saved; RewardCalculator listens for it to rebuild its
        // drop table.
        if (onCharacterComposed != null) onCharacterComposed(charaName);
        
        return true;
    }

    public static void OwnCharacter(string name) {
        EnsureCharacterStore(name).owned = true;
        SaveCharacterStore(name);
    }

    private const string KEY_OF_OWNED_CHARACTERS = "Owned_Characters";

    public static bool IsRewardClaimed(int chapterIndex, int chestIndex) {
        // A chest claim is a flag of 1 under reward_<chapter>_<chest>; any other value reads as
        // unclaimed.
        return PlayerPrefs.GetInt("reward_" + chapterIndex + "_" + chestIndex, 0) == 1;
    }

    public static void MarkRewardClaimed(int chapterIndex, int chestIndex) {
        PlayerPrefs.SetInt("reward_" + chapterIndex + "_" + chestIndex, 1);
    }

    /// <summary>
    /// 目前有该章下面是否有奖励没有领的
    /// </summary>
    /// <param name="chapterIndex"></param>
    /// <returns></returns>
    public static bool HasRewardToBeGet(int chapterIndex) {
        var chapter = AppConfig.GetChapterConfig(chapterIndex);
        // There is one chest per four levels, rounded up, and the star thresholds are spread
        // evenly over the chapter's total. For 10 levels there are 3 chests and 30 stars, so the
        // chests need 10, 20 and 30 stars. The method returns true as soon as one reached chest is
        // still unclaimed.
        var chestCount = Mathf.CeilToInt((chapter.toLevelIndex - chapter.fromLevelIndex + 1) / 4f);
        var starCount = CalculateTotalStar(chapterIndex);
        for (var i = 0; i < chestCount; i++) {
            var requestStar = Mathf.CeilToInt((starCount.totalStar * (i + 1)) / ((float)chestCount));
            if (starCount.star >= requestStar && !IsRewardClaimed(chapterIndex, i)) {
                return true;
            }
        }
        return false;
    }

    public static int GetToolCount(string toolName) {
        // A tool that was never saved reports its configured default count.
        var defaultCount = ToolConfigs.FindToolConfig(toolName).defaultCount;
        return PlayerPrefs.GetInt("ToolCount_" + toolName, defaultCount);
    }

    public static void SetToolCount(string toolName, int count) {
        // Negative counts are clamped to 0 before saving, so AddToolCount with a large negative
        // delta empties the tool instead of going below zero; listeners receive the clamped value.
        if (count < 0) count = 0;
        PlayerPrefs.SetInt("ToolCount_" + toolName, count);

        if (onToolUpdate != null) {
            onToolUpdate(toolName, count);
        }
    }

    public static void AddToolCount(string toolName, int deltaCount) {
        SetToolCount(toolName, GetToolCount(toolName) + deltaCount);
    }

    /// <summary>
    /// Levels whose answer was obtained, keyed as set-levelID; this set is held only in memory, not
    /// in PlayerPrefs.
    /// </summary>
    private static HashSet<string> _gotAnswerLevels = new HashSet<string>();

    public static bool HasAnswerGot(AppConfig.LevelIdentifier identifier) {
        var key = identifier.levelSet + "-" + identifier.levelID;
        return _gotAnswerLevels.Contains(key);
    }

    public static void MarkAnswerGot(AppConfig.LevelIdentifier identifier) {
        var key = identifier.levelSet + "-" + identifier.levelID;
        if (!_gotAnswerLevels.Contains(key))
            _gotAnswerLevels.Add(key);
    }

    public static DateTime GetNextDayZeroTime() {
        var now = DateTime.Now;
        // Midnight at the start of tomorrow in local time, built by dropping the time of day and
        // adding one day.
        var today = new DateTime(now.Year, now.Month, now.Day);
        return today.AddDays(1);
    }

    public static int dayOfYear { get { return DateTime.Now.DayOfYear; } } // 今天是今年中的第几天

    private static int lastSpinDay {
        get { return PlayerPrefs.GetInt("last_spin_day", -1); }
        set { PlayerPrefs.SetInt("last_spin_day", value); }
    }
    public static int todaySpinCount {
        get {
            // The stored count applies only while the saved spin day equals today's day of year;
            // on any other day it reads as 0 without clearing the stored value.
            return dayOfYear != lastSpinDay ? 0 : PlayerPrefs.GetInt("spin_count", 0);
        }

        // Writing the count also stamps today as the spin day, and a positive count clears the
        // DailySpin red dot.
        set {
            PlayerPrefs.SetInt("spin_count", value);
            lastSpinDay = dayOfYear;
            if (value > 0) {
                XRedDot.RedSystem.Clean("DailySpin");
            }
        }
    }

    public static bool soundMute {
        get { return PlayerPrefs.GetInt("sound_mute", 0) == 1; }
        set { PlayerPrefs.SetInt("sound_mute", value ? 1 : 0); }
    }

    public static DateTime lastDeclinePermissionTime {
        get {
            // Stored as the text of DateTime.ToBinary; an empty or unparsable value reads as
            // DateTime.MinValue.
            var val = PlayerPrefs.GetString("lastDeclinePermissionTime", "");
            if (string.IsNullOrEmpty(val))
                return DateTime.MinValue;
            long binaryVal;
            if (long.TryParse(val, out binaryVal)) {
                return DateTime.FromBinary(binaryVal);
            }
            return DateTime.MinValue;
        }
        set {
            PlayerPrefs.SetString("lastDeclinePermissionTime", DateTime.Now.ToBinary().ToString());
        }
    }
}
