/*
 * Checks the game's rules in process against AppConfig, AppData, MapData, the A* search and the
 * replay files. Tests that touch saved data start with InProcess.Fresh, which returns the save
 * folder, and then InProcess.LoadGameData. ClearAppDataCaches empties AppData's static store
 * caches, so the next read comes from disk and shows what was saved; it runs again at the end so
 * later tests start empty. AssertAnswerPasses replays every shipped answer on its own map, using
 * the same StageMap and AStar that MapData_ParsingAndShortestPath checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using XPathfinding;
using RedSystem = XRedDot.RedSystem;
using ID = AppConfig.LevelIdentifier;

/// <summary>The game's rules: chapters, saved data, map parsing with the shortest path, and replays.</summary>
public class RulesTests
{
    /// <summary>
    /// Reads the two private static dictionaries by reflection and clears them; the cast throws if
    /// either field is not an IDictionary.
    /// </summary>
    static void ClearAppDataCaches()
    {
        foreach (var name in new[] { "_setStores", "_characterStores" })
        {
            ((IDictionary)typeof(AppData).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }
    }

    /// <summary>Chapters cut every set into 12-level chapters; next levels run on across sets and stop after the last.</summary>
    [Fact]
    public void AppConfig_ChaptersAndNextLevelsAcrossSets()
    {
        // Chapters hold 12 levels. Chapter 12 starts at A's level 144 = 12 × 12, chapter 13 starts
        // set S, and chapter 33 is the last.
        Assert.Equal(34, AppConfig.totalChapterCount);
        var last = AppConfig.GetChapterConfig(12);
        Assert.Equal(("A", 144, 148), (last.setName, last.fromLevelIndex, last.toLevelIndex));
        Assert.Equal(3, AppConfig.GetChapterLevelCount(14));
        Assert.Null(AppConfig.GetChapterConfig(34));
        // Level 2 of chapter 13 is S 2. S 13 falls in chapter 14, which holds only three levels.
        var id = AppConfig.GetLevelIdentifier(13, 2);
        Assert.Equal(("S", 2), (id.levelSet, id.levelIndex));
        Assert.Equal(14, AppConfig.GetChapterIndex(new ID("S", 13)));
        // B 121 = 10 × 12 + 1 is level 1 of B's eleventh chapter, chapter 25, so B begins at
        // chapter 15.
        var cl = AppConfig.GetChapterLevel(new ID("B", 121));
        Assert.Equal((25, 1), (cl.chapterIndex, cl.levelInChapter));
        // A set name that AppConfig does not have gives -1.
        Assert.Equal(-1, AppConfig.GetChapterIndex(new ID("Z", 0)));
        // A 148 is A's last level, so the next one is the first level of S.
        Assert.True(AppConfig.GetNextLevelIdentifier(new ID("A", 148), out var next));
        Assert.Equal(("S", 0), (next.levelSet, next.levelIndex));
        Assert.True(AppConfig.GetNextLevelIdentifier(new ID("B", 5), out next));
        Assert.Equal(("B", 6), (next.levelSet, next.levelIndex));
        // C 94 has no next level, and C is the last set.
        Assert.False(AppConfig.GetNextLevelIdentifier(new ID("C", 94), out next));
        Assert.True(AppConfig.isLastSet("C"));
    }

    /// <summary>Best scores keep the fewest steps, persist per set, and give stars against the answer's score.</summary>
    [Fact]
    public void AppData_StarsAndBestScores()
    {
        var dir = InProcess.Fresh();
        ClearAppDataCaches();
        InProcess.LoadGameData();
        ID a0 = new ID("A", 0), a1 = new ID("A", 1), a149 = new ID("A", 149);
        // No score yet means no star.
        Assert.Equal(0, AppData.CalculateStar(a0));
        // A 0's shipped answer scores 3. A score of 4 gives 1 star; 5 is not better, so the score
        // stays 4; 3 matches the answer and gives 3 stars.
        Assert.True(AppData.UpdateScoreIfBest(a0, 4));
        Assert.Equal(1, AppData.CalculateStar(a0));
        Assert.False(AppData.UpdateScoreIfBest(a0, 5));
        Assert.Equal(4, AppData.GetLevelScore(a0));
        Assert.True(AppData.UpdateScoreIfBest(a0, 3));
        Assert.Equal(3, AppData.CalculateStar(a0));
        AppData.UpdateScoreIfBest(a1, 7);
        Assert.Equal(2, AppData.CalculateStar(a1));
        AppData.UpdateScoreIfBest(a149, 50);
        Assert.Equal(3, AppData.CalculateStar(a149));
        // Chapter 0 holds A 0 to A 11. A 0's 3 stars plus A 1's 2 make 5, out of 12 × 3 = 36; A
        // 149 is outside the chapter.
        var total = AppData.CalculateTotalStar(0);
        Assert.Equal((5, 36), (total.star, total.totalStar));
        // Scores are written to one file per set in the save folder.
        Assert.True(File.Exists(Path.Combine(dir, "SetStore_A")));
        // With the caches cleared, the scores below are read back from that file.
        ClearAppDataCaches();
        Assert.Equal(3, AppData.GetLevelScore(a0));
        Assert.Equal(7, AppData.GetLevelScore(a1));
        ClearAppDataCaches();
    }

    /// <summary>Level progress unlocks the next chapter only from the current one; chests, tools, puzzles and spins follow their rules.</summary>
    [Fact]
    public void AppData_ProgressChestsToolsCharactersSpins()
    {
        var dir = InProcess.Fresh();
        ClearAppDataCaches();
        InProcess.LoadGameData();
        // Progress 11 in chapter 0 does not finish it. Progress 12, all its levels, unlocks
        // chapter 1 and makes it both the unlocking and the last played chapter.
        AppData.SetLevelProgress(0, 11);
        Assert.Equal(0, AppData.chapterProgress);
        AppData.SetLevelProgress(0, 12);
        Assert.Equal((1, 1, 1), (AppData.chapterProgress, AppData.unlockingChapterIndex, AppData.lastPlayChapterIndex));
        // Repeating progress on chapter 0 no longer advances, since chapter 0 is not the current
        // chapter.
        AppData.SetLevelProgress(0, 12);
        Assert.Equal(1, AppData.chapterProgress);
        // Scores on three levels of chapter 0 are not enough for its chest. The fourth is, and
        // claiming chest 0 clears it.
        for (int i = 0; i < 3; i++)
        {
            AppData.UpdateScoreIfBest(new ID("A", i), 1);
        }
        Assert.False(AppData.HasRewardToBeGet(0));
        AppData.UpdateScoreIfBest(new ID("A", 3), 1);
        Assert.True(AppData.HasRewardToBeGet(0));
        AppData.MarkRewardClaimed(0, 0);
        Assert.False(AppData.HasRewardToBeGet(0));
        // Chapter 12 gets its chest at three scored levels.
        AppData.UpdateScoreIfBest(new ID("A", 144), 9);
        AppData.UpdateScoreIfBest(new ID("A", 145), 9);
        Assert.False(AppData.HasRewardToBeGet(12));
        AppData.UpdateScoreIfBest(new ID("A", 146), 9);
        Assert.True(AppData.HasRewardToBeGet(12));
        Assert.Equal(1, AppData.GetToolCount(ToolConfigs.ToolKeyGold));
        // Gold keys start at 1, and taking 5 leaves 0, not a negative count.
        AppData.AddToolCount(ToolConfigs.ToolKeyGold, -5);
        Assert.Equal(0, AppData.GetToolCount(ToolConfigs.ToolKeyGold));
        Assert.True(AppData.IsOwnCharacter("Man"));
        // Composing Pimento fails with no puzzles. 12 puzzles raise its shop red dot; composing
        // uses 10 of them, leaves 2 and cleans the dot.
        Assert.False(AppData.ComposeCharacter("Pimento"));
        AppData.AddCharacterPuzzleCount("Pimento", 12);
        Assert.True(RedSystem.IsDirty("CharaShop.Pimento"));
        Assert.True(AppData.ComposeCharacter("Pimento"));
        Assert.True(AppData.IsOwnCharacter("Pimento"));
        Assert.Equal(2, AppData.GetCharacterPuzzleCount("Pimento"));
        Assert.False(RedSystem.IsDirty("CharaShop.Pimento"));
        // Setting today's spin count to 1 cleans the DailySpin dot.
        RedSystem.MarkDirty("DailySpin");
        Assert.Equal(0, AppData.todaySpinCount);
        AppData.todaySpinCount = 1;
        Assert.Equal(1, AppData.todaySpinCount);
        Assert.False(RedSystem.IsDirty("DailySpin"));
        // After the caches are cleared and the engine is reset, ownership and the prefs file still
        // hold what was set.
        ClearAppDataCaches();
        Engine.Reset();
        Assert.True(AppData.IsOwnCharacter("Pimento"));
        Assert.Contains("\"ToolCount_KeyGold\": 0", Play.Prefs(dir));
        ClearAppDataCaches();
        // Puts the unlock state back to -1 so later tests do not see this test's unlock.
        AppData.unlockingChapterIndex = -1;
        PageChapter.MarkWithUnlockAnmation(-1);
    }

    /// <summary>A level's text becomes walls, boxes, goals, the man and grounds; the shortest path walks around walls and boxes.</summary>
    [Fact]
    public void MapData_ParsingAndShortestPath()
    {
        // Rows split on line breaks, y grows downward, and the width is the longest row, 7; the
        // short last row leaves (5, 4) Empty. # is a wall, $ a box, . a goal, * a box on a goal
        // and + the man on a goal. The + comes after the @, and it sets the man's position to (2,
        // 4).
        var map = new MapData("#######\r\n#@-#-.#\r\n#--#--#\r\n#-$---#\r\n#*+#");
        Assert.Equal((7, 5), (map.GetWidth(), map.GetHeight()));
        Assert.Equal(new Vector2Int(2, 4), map.manPosition);
        Assert.True(map.IsWallAt(3, 2) && map.IsBoxAt(2, 3) && map.IsDest(5, 1) && map.IsDest(2, 4));
        Assert.True(map.IsBoxAt(1, 4) && map.IsDest(1, 4));
        // The floor under a man mark is Stone.
        Assert.Equal(GroudType.Stone, map.GetGroundType(1, 1));
        Assert.Equal(GroudType.Empty, map.GetGroundType(5, 4));
        // A cell off the map is out of range but is not a wall.
        Assert.False(map.IsWallAt(-1, 0));
        Assert.True(map.IsOutOfRange(7, 0));
        // The man is moved back to the @ at (1, 1) before the search.
        map.UpdateManPosition(1, 1);
        var stage = new StageMap(map);
        var astar = AStar.Create(stage);
        var ids = new List<int>();
        int from = stage.PositionToID(new Vector2Int(1, 1)), to = stage.PositionToID(new Vector2Int(5, 1));
        // Column x = 3 is wall except at y = 3, and the box at (2, 3) closes that row, so there is
        // no path.
        Assert.False(astar.FindPath(from, to, ids));
        // With the box moved to (1, 3), the path is (1,1), (2,1), (2,2), (2,3), (3,3), (4,3),
        // (4,2), (4,1), (5,1): nine ids counting both ends.
        map.UpdateBoxPosition(2, 3, 1, 3);
        Assert.True(astar.FindPath(from, to, ids));
        Assert.Equal(9, ids.Count);
        Assert.Equal(from, ids[0]);
        Assert.Equal(to, ids[8]);
        // Each step must go to a walkable 4-neighbour.
        for (int i = 1; i < ids.Count; i++)
        {
            Vector2Int a = stage.IDToPosition(ids[i - 1]), b = stage.IDToPosition(ids[i]);
            Assert.Equal(1, Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y));
            Assert.True(stage.CanWalk(b));
        }
        // A path from the start to itself is just that one id.
        Assert.True(astar.FindPath(from, from, ids));
        Assert.Equal(new[] { from }, ids);
    }

    /// <summary>Recorded steps survive the replay file and decode as the answers do; a mismatched file is refused; every level that AppConfig names ships with an answer that passes it.</summary>
    [Fact]
    public void Replay_EncodingAgainstDecodeSteps()
    {
        var dir = InProcess.Fresh();
        InProcess.LoadGameData();
        ID a2 = new ID("A", 2), a3 = new ID("A", 3);
        var rec = ReplayManager.CreateRecorder(a2);
        // Grid indexes as large as 1023 are recorded, and Pop drops the last step, Move 5.
        rec.AddStep(LevelAnswers.StepType.Walk, 9);
        rec.AddStep(LevelAnswers.StepType.Move, 1023);
        rec.AddStep(LevelAnswers.StepType.Walk, 300);
        rec.AddStep(LevelAnswers.StepType.Move, 5);
        rec.Pop();
        rec.SetScore(3);
        // Nothing is on disk until SaveRecord.
        Assert.False(ReplayManager.ExistReplay(a2));
        ReplayManager.SaveRecord(rec);
        var replay = ReplayManager.LoadReplay(a2);
        Assert.Equal(3, replay.score);
        var steps = new List<(LevelAnswers.StepType, int)>();
        for (var s = replay.ReadStep(); s != null; s = replay.ReadStep())
        {
            steps.Add((s.Value.stepType, s.Value.gridIndex));
        }
        Assert.Equal(new[] { (LevelAnswers.StepType.Walk, 9), (LevelAnswers.StepType.Move, 1023), (LevelAnswers.StepType.Walk, 300) }, steps);
        // A's level 2 replay is stored as the file A-2. Copied under level 3's name, it loads as
        // null, so a file only loads for the level it was recorded for.
        File.Copy(Path.Combine(dir, "A-2"), Path.Combine(dir, "A-3"));
        Assert.Null(ReplayManager.LoadReplay(a3));
        var answer = LevelAnswers.GetAnswer(new ID("A", 0));
        // A 0's answer has 3 steps and scores 3; its third step pushes toward grid index 11.
        Assert.Equal((3, 3), (answer.stepCount, answer.score));
        Assert.Equal((LevelAnswers.StepType.Move, 11), (answer.GetStep(2).stepType, answer.GetStep(2).gridIndex));
        // S has levels 0 to 14, so S 15 has no answer.
        Assert.Null(LevelAnswers.GetAnswer(new ID("S", 15)));
        // Inside InEditorMode, every level of every chapter is checked with AssertAnswerPasses.
        InProcess.InEditorMode(() =>
        {
            for (var chapter = 0; chapter < AppConfig.totalChapterCount; chapter++)
            {
                for (var level = 0; level < AppConfig.GetChapterLevelCount(chapter); level++)
                {
                    AssertAnswerPasses(AppConfig.GetLevelIdentifier(chapter, level));
                }
            }
        });
    }

    /// <summary>Plays the shipped answer on the level's map: walks by the shortest path, pushes a box one tile away from the man; every box ends on a goal in exactly the answer's score.</summary>
    static void AssertAnswerPasses(ID id)
    {
        // Works on a freshly loaded map, moving the man and the boxes as the answer plays.
        var map = LevelParser.LoadLevel(id);
        var answer = LevelAnswers.GetAnswer(id);
        Assert.True(answer != null, "no answer for " + id);
        var stage = new StageMap(map);
        var astar = AStar.Create(stage);
        var path = new List<int>();
        var steps = 0;
        for (var s = answer.ReadStep(); s != null; s = answer.ReadStep())
        {
            // Grid indexes are row-major: x = index % width and y = index / width, so on a map 7
            // wide, index 11 is (4, 1).
            Vector2Int man = map.manPosition, to = new Vector2Int(s.Value.gridIndex % map.GetWidth(), s.Value.gridIndex / map.GetWidth());
            if (s.Value.stepType == LevelAnswers.StepType.Walk)
            {
                Assert.True(astar.FindPath(stage.PositionToID(man), stage.PositionToID(to), path), "no path in " + id);
                // The path holds both ends, so a walk costs its length minus one.
                steps += path.Count - 1;
            }
            else
            {
                // The tile past the box on the same line: a man at (2, 1) and a box at (3, 1) give
                // (4, 1).
                var beyond = to + to - man;
                Assert.True(map.IsBoxAt(to.x, to.y) && Mathf.Abs(to.x - man.x) + Mathf.Abs(to.y - man.y) == 1 && !map.IsWallAt(beyond.x, beyond.y) && !map.IsBoxAt(beyond.x, beyond.y), "bad push in " + id);
                map.UpdateBoxPosition(to.x, to.y, beyond.x, beyond.y);
                // The man steps into the box's old tile, and each push counts one step.
                steps++;
            }
            map.UpdateManPosition(to.x, to.y);
        }
        // Walk and push steps must add up exactly to the answer's score.
        Assert.Equal(answer.score, steps);
        for (var y = 0; y < map.GetHeight(); y++)
        {
            for (var x = 0; x < map.GetWidth(); x++)
            {
                // Every box must end on a goal.
                Assert.True(!map.IsBoxAt(x, y) || map.IsDest(x, y), "a box off its goal in " + id);
            }
        }
    }
}
