using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

/// <summary>Seeds a save folder, runs the Player and splits its output by command ([0] boot, [i] the i-th command).</summary>
static class Jobs
{
    public static string Seed(string prefs = "", string scores = null, bool tutorialDone = true)
    {
        var folder = Play.NewSaveFolder();
        var all = new[] { tutorialDone ? "\"tu_completed\":\"[3,5]\"" : "", prefs }.Where(p => p.Length > 0);
        File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), "{" + string.Join(",", all) + "}");
        if (scores != null)
        {
            File.WriteAllText(Path.Combine(folder, "SetStore_A"), "{\"scores\":{" + scores + "}}");
        }
        return folder;
    }

    public static string[] Run(string commands, string folder, string language = "en_US.UTF-8")
    {
        return ("\n" + Play.Run(commands, folder, null, language)).Split("\n> ");
    }

    /// <summary>The first line of the output that holds the text, trimmed.</summary>
    public static string Line(string output, string text)
    {
        return output.Split('\n').First(l => l.Contains(text)).Trim();
    }

    /// <summary>Best scores of 1 (three stars) for set A's levels from..to.</summary>
    public static string Stars(int from, int to)
    {
        return string.Join(",", Enumerable.Range(from, to - from + 1).Select(i => "\"" + i + "\":1"));
    }

    /// <summary>The screen point of tile (x, y) of set A's level as PageGame lays it out (100 a tile, unscaled).</summary>
    public static string Tile(int level, int x, int y)
    {
        var rows = File.ReadAllLines(Path.Combine(UnityEngine.Engine.assetsRoot, "Game/Configs/Levels/A/" + level + ".txt")).Where(l => l.Length > 0).ToArray();
        int w = rows.Max(r => r.Length), h = rows.Length;
        return "tap " + (590 - w * 50 + 100 * x) + " " + (1110 + h * 50 - 100 * y);
    }

    /// <summary>The taps that play the level's answer (decoded by the game's LevelAnswers).</summary>
    public static string Solve(int level)
    {
        var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(UnityEngine.Engine.assetsRoot, "Game/Configs/sokoban_answer.json")));
        var steps = LevelAnswers.DecodeSteps(json.RootElement.GetProperty("A").GetProperty(level.ToString())[0].GetString());
        int w = File.ReadAllLines(Path.Combine(UnityEngine.Engine.assetsRoot, "Game/Configs/Levels/A/" + level + ".txt")).Max(r => r.Length);
        return string.Join(";", steps.Select(s => Tile(level, s.gridIndex % w, s.gridIndex / w)));
    }
}

public class GameJobsMap
{
    [Fact]
    public void Job01_BootConfiguresServicesAndOpensMenuOverMap()
    {
        var o = Jobs.Run("screen", Play.NewSaveFolder(), "zh_CN.UTF-8");
        Assert.Contains("[Umeng] start: appKey", o[0]);
        Assert.Contains("mainLanguage = Chinese", o[0]);
        Assert.Contains("at " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + " 12:00:00", o[0]);
        var screen = o[1];
        Assert.True(screen.IndexOf("PageChapter") < screen.IndexOf("PageMenu"));
        Assert.Contains("label \"Start\"", screen);
        Assert.Contains("redDot", screen.Substring(screen.IndexOf("dailySpinButton")));
    }

    [Fact]
    public void Job02_MenuStartsAndExitDialogKeepsOrQuits()
    {
        var o = Jobs.Run("key Escape;dialog negative;click buttonStart;screen;key Escape;dialog negative;click exitButton;dialog positive;screen", Jobs.Seed());
        Assert.Contains("dialog shown: \"Message\" - \"Do you want to quit the game?\"", o[1]);
        Assert.DoesNotContain("PageMenu", o[4]);
        Assert.Contains("text \"C1\"", o[4]);
        Assert.Contains("dialog shown", o[5]);
        Assert.Contains("dialog answered: Cancel", o[6]);
        Assert.Contains("dialog shown", o[7]);
        Assert.Contains("[Umeng] onKillProcess", o[8]);
        Assert.Equal(9, o.Length);
    }

    [Fact]
    public void Job03_ChapterMapShowsProgressAndOpensLevels()
    {
        var folder = Jobs.Seed("\"ChapterProgress\":2,\"LevelProgressInChapter_0\":12,\"LevelProgressInChapter_1\":3", Jobs.Stars(0, 2));
        var o = Jobs.Run("click buttonStart;screen;tap 840 1290;screen;tap 590 340;screen", folder);
        var map = o[2];
        Assert.Contains("chapter_blue.png @(590,340)\n                  text \"C2\"", map);
        Assert.Contains("chapter_blue.png @(840,530)\n                  text \"C3\"", map);
        Assert.Contains("chapter_lock.png @(590,720)", map);
        Assert.Contains("star_fill.png fill=0.25 @(290,80)", map);
        Assert.Contains("path.png fill=0.25", map);
        Assert.Contains("chapterGoldKey UI/Common/KeyGold.png @(580,690)", map);
        Assert.Contains("cloud UI/Chapter/cloud.png @(540,1620)", map);
        Assert.DoesNotContain("PageLevel", o[4]);
        Assert.Contains("title \"Chapter 2\"", o[6]);
    }

    [Fact]
    public void Job04_UnlockNextChapterWithKeyOrVideo()
    {
        var folder = Jobs.Seed("\"ToolCount_KeyGold\":1");
        var o = Jobs.Run("click buttonStart;tap 840 530;screen;tap 590 340;screen;click watchAnswerButton;screen;tap 840 530;screen;click watchAnswerButton;screen;tap 840 530;screen;click watchAnswerButton;screen", folder);
        Assert.DoesNotContain("DialogConsumeTool", o[3]);
        Assert.Contains("content \"Use a gold key to unlock this chapter?\"", o[5]);
        Assert.Contains("numberText \"1\"", o[5]);
        Assert.Contains("text \"C2\"", o[7]);
        Assert.Contains("StickerNew(Clone) UI/Chapter/sticker_new.png @(590,415)", o[7]);
        Assert.Contains("content \"You have no Gold Key.\"", o[9]);
        Assert.Contains("chapter_lock.png @(840,530)", o[11]);
        Assert.DoesNotContain("DialogConsumeTool", o[11]);
        Assert.Contains("content \"Watch a video to unlock this chapter?\"", o[13]);
        Assert.Contains("showAD", o[14]);
        Assert.Contains("text \"C3\"", o[15]);
        Assert.Contains("\"ChapterProgress\": 2", Play.Prefs(folder));
    }

    [Fact]
    public void Job05_LevelListShowsChapterStateAndGoesBack()
    {
        var folder = Jobs.Seed("\"ChapterProgress\":12,\"LastChapterIndex\":0,\"LevelProgressInChapter_0\":4", "\"0\":1,\"1\":7,\"2\":100,\"3\":6");
        var o = Jobs.Run("click buttonStart;tap 290 150;screen;click backButton;screen;scroll backgroundSroll 0.5;tap 590 1745;screen", folder);
        var list = o[3];
        Assert.Contains("title \"Chapter 1\"", list);
        Assert.Contains("starCount \"9/36\"", list);
        Assert.Contains("starFill UI/Level/star_fill.png fill=0.25", list);
        Assert.Equal(new[] { 3, 2, 1, 3 }, Enumerable.Range(0, 4).Select(i => list.Split("text \"" + (i + 1) + "\"")[1].Split("LevelEntry")[0].Split("star_on").Length - 1));
        Assert.Contains("level_current.png @(180,1160)\n          text \"5\"", list);
        Assert.Contains("level_lock.png @(420,1160)\n          lock", list);
        Assert.Contains("sliverKey UI/Common/KeySliver.png @(505,1054)", list);
        Assert.Equal(3, list.Split("MilestoneChest(Clone)").Length - 1);
        Assert.DoesNotContain("PageLevel", o[5]);
        var last = o[8];
        Assert.Contains("title \"Chapter 13\"", last);
        Assert.Equal(5, last.Split("LevelEntry(Clone)").Length - 1);
        Assert.Equal(2, last.Split("MilestoneChest(Clone)").Length - 1);
    }

    [Fact]
    public void Job06_UnlockNextLevelWithSilverKey()
    {
        var folder = Jobs.Seed();
        var o = Jobs.Run("click buttonStart;tap 290 150;tap 660 1400;screen;tap 420 1400;screen;click watchAnswerButton;screen", folder);
        Assert.DoesNotContain("DialogConsumeTool", o[4]);
        Assert.Contains("numberText \"3\"", o[6]);
        Assert.Contains("content \"Use a silver key to unlock this level?\"", o[6]);
        Assert.Contains("LevelEntry(Clone) UI/Level/level_current.png @(420,1400)\n          text \"2\"", o[8]);
        var prefs = Play.Prefs(folder);
        Assert.Contains("\"ToolCount_KeySliver\": 2", prefs);
        Assert.Contains("\"LevelProgressInChapter_0\": 1", prefs);
    }
}
