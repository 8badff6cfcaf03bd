/*
 * Drives the game's Player through scripted command strings against seeded save folders and checks
 * the described screens, logs and saved prefs for boot, the menu, the chapter map, chapter and
 * level unlocking and the level list. Jobs builds the save files and splits the Player's output.
 * Every test then picks output slices by command position, so adding or removing a command shifts
 * every later index. One test instead loads the main scene in-process three times to check locked
 * clicks after a reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Seeds a save folder, runs the Player and splits its output by command ([0] boot, [i] the i-th command).</summary>
static class Jobs
{
    /// <summary>
    /// prefs and scores are bare JSON member lists without braces, such as "ChapterProgress":2, and
    /// are spliced into objects as given.
    /// </summary>
    public static string Seed(string prefs = "", string scores = null, bool tutorialDone = true)
    {
        var folder = Play.NewSaveFolder();
        // Empty fragments are dropped so the join never leaves a stray comma; with tutorialDone
        // false and prefs empty the file holds just {}.
        var all = new[] { tutorialDone ? "\"tu_completed\":\"[3,5]\"" : "", prefs }.Where(p => p.Length > 0);
        File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), "{" + string.Join(",", all) + "}");
        // SetStore_A is written only when scores are given, so a null leaves set A without saved
        // scores.
        if (scores != null)
        {
            File.WriteAllText(Path.Combine(folder, "SetStore_A"), "{\"scores\":{" + scores + "}}");
        }
        return folder;
    }

    public static string[] Run(string commands, string folder, string language = "en_US.UTF-8")
    {
        // The leading newline lets a command echo at the very start still split off, so element 0
        // always holds whatever came before the first command, even when that is empty.
        return ("\n" + Play.Run(commands, folder, null, language)).Split("\n> ");
    }

    /// <summary>The first line of the output that holds the text, trimmed.</summary>
    public static string Line(string output, string text)
    {
        // First throws InvalidOperationException when no line holds the text.
        return output.Split('\n').First(l => l.Contains(text)).Trim();
    }

    /// <summary>Asserts that the text holds every part.</summary>
    public static void Has(string text, params string[] parts)
    {
        foreach (var part in parts)
        {
            Assert.Contains(part, text);
        }
    }

    /// <summary>Best scores of 1 (three stars) for set A's levels from..to.</summary>
    public static string Stars(int from, int to)
    {
        // Example: Stars(0, 2) gives "0":1,"1":1,"2":1; passing a to one less than from gives an
        // empty string.
        return string.Join(",", Enumerable.Range(from, to - from + 1).Select(i => "\"" + i + "\":1"));
    }

    /// <summary>The shipped answer's steps of set A's level, as the game encodes them.</summary>
    public static string Answer(int level)
    {
        var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(UnityEngine.Engine.assetsRoot, "Game/Configs/sokoban_answer.json")));
        // Only the first answer listed for the level is used.
        return json.RootElement.GetProperty("A").GetProperty(level.ToString())[0].GetString();
    }

    /// <summary>The taps on set A's level tiles (PageGame lays them 100 apart, unscaled) that play its answer, decoded by the game's LevelAnswers.</summary>
    public static string Solve(int level)
    {
        var steps = LevelAnswers.DecodeSteps(Answer(level));
        // Blank lines are skipped so they count toward neither the width nor the height.
        var rows = File.ReadAllLines(Path.Combine(UnityEngine.Engine.assetsRoot, "Game/Configs/Levels/A/" + level + ".txt")).Where(l => l.Length > 0).ToArray();
        int w = rows.Max(r => r.Length), h = rows.Length;
        // Column is gridIndex % w and row is gridIndex / w; x grows with the column around 590 and
        // y falls as the row grows. Example: w 5, h 3, gridIndex 7 gives column 2, row 1, so tap
        // 540 1160. Steps are joined by ';' with none trailing, so callers add one before the next
        // command.
        return string.Join(";", steps.Select(s => "tap " + (590 - w * 50 + 100 * (s.gridIndex % w)) + " " + (1110 + h * 50 - 100 * (s.gridIndex / w))));
    }
}

public class GameJobsMap
{
    [Fact]
    public void BootConfiguresServicesAndOpensMenuOverMap()
    {
        var o = Jobs.Run("screen", Play.NewSaveFolder(), "zh_CN.UTF-8");
        // Element 0 is the boot output; the expected time is noon of the day after the local date
        // the test runs on.
        Jobs.Has(o[0], "[Umeng] start: appKey", "mainLanguage = Chinese", "at " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + " 12:00:00");
        var screen = o[1];
        // The chapter map page is listed before the menu page in the screen description.
        Assert.True(screen.IndexOf("PageChapter") < screen.IndexOf("PageMenu"));
        Assert.Contains("label \"Start\"", screen);
        // Only the part after dailySpinButton is searched, so a red dot elsewhere does not count.
        Assert.Contains("redDot", screen.Substring(screen.IndexOf("dailySpinButton")));
    }

    [Fact]
    public void MenuStartsAndExitDialogKeepsOrQuits()
    {
        // The first Escape opens the quit dialog and its negative answer keeps the game; after
        // Start, Escape and exitButton each open it again.
        var o = Jobs.Run("key Escape;dialog negative;click buttonStart;screen;key Escape;dialog negative;click exitButton;dialog positive;screen", Jobs.Seed());
        Assert.Contains("dialog shown: \"Message\" - \"Do you want to quit the game?\"", o[1]);
        Assert.DoesNotContain("PageMenu", o[4]);
        Assert.Contains("text \"C1\"", o[4]);
        Assert.Contains("dialog shown", o[5]);
        Assert.Contains("dialog answered: Cancel", o[6]);
        Assert.Contains("dialog shown", o[7]);
        Assert.Contains("[Umeng] onKillProcess", o[8]);
        // Nine elements mean the last screen command never echoes: the positive answer ends the
        // process first.
        Assert.Equal(9, o.Length);
    }

    [Fact]
    public void ChapterMapShowsProgressAndOpensLevels()
    {
        // Chapter progress 2 plus scores for levels 0 to 2; output 2 is the map after Start and
        // output 4 is the level list after tapping C2.
        var folder = Jobs.Seed("\"ChapterProgress\":2,\"LevelProgressInChapter_0\":12,\"LevelProgressInChapter_1\":3", Jobs.Stars(0, 2));
        var o = Jobs.Run("click buttonStart;screen;tap 590 340;screen", folder);
        Jobs.Has(o[2], "chapter_blue.png @(590,340)\n                  text \"C2\"", "chapter_blue.png @(840,530)\n                  text \"C3\"", "chapter_lock.png @(590,720)",
            "star_fill.png fill=0.25 @(290,80)", "path.png fill=0.25", "chapterGoldKey UI/Common/KeyGold.png @(580,690)", "cloud UI/Chapter/cloud.png @(540,1620)");
        Assert.Contains("title \"Chapter 2\"", o[4]);
    }

    [Fact]
    public void UnlockNextChapterWithKeyOrVideo()
    {
        var folder = Jobs.Seed("\"ToolCount_KeyGold\":1");
        // 840,530 is two chapters ahead, so it opens no dialog; 590,340 offers the one gold key
        // and watchAnswerButton accepts it. With the key spent, C3 first reports no key, stays
        // locked after the button, and on the next tap offers a video instead.
        var o = Jobs.Run("click buttonStart;tap 840 530;screen;tap 590 340;screen;click watchAnswerButton;screen;tap 840 530;screen;click watchAnswerButton;screen;tap 840 530;screen;click watchAnswerButton;screen", folder);
        Assert.DoesNotContain("DialogConsumeTool", o[3]);
        Jobs.Has(o[5], "content \"Use a gold key to unlock this chapter?\"", "numberText \"1\"");
        Jobs.Has(o[7], "text \"C2\"", "StickerNew(Clone) UI/Chapter/sticker_new.png @(590,415)");
        Assert.Contains("content \"You have no Gold Key.\"", o[9]);
        Assert.Contains("chapter_lock.png @(840,530)", o[11]);
        Assert.DoesNotContain("DialogConsumeTool", o[11]);
        Assert.Contains("content \"Watch a video to unlock this chapter?\"", o[13]);
        Assert.Contains("showAD", o[14]);
        Assert.Contains("text \"C3\"", o[15]);
        // Unlocking C2 and C3 leaves ChapterProgress at 2 in the saved prefs.
        Assert.Contains("\"ChapterProgress\": 2", Play.Prefs(folder));
    }

    /// <summary>Once the main scene is loaded again, a locked chapter or level opens one dialog, from the pages now shown.</summary>
    [Fact]
    public void LockedClicksAfterSceneReload()
    {
        // Resets the engine with a new save folder, then loads levels and answers in editor mode.
        InProcess.Fresh();
        InProcess.LoadGameData();
        // The tutorial marker is set before TutorialController.Initialize so the run starts past
        // the tutorial, as Jobs.Seed does.
        PlayerPrefs.SetString("tu_completed", "[3,5]");
        TutorialController.Initialize();
        var errors = new List<string>();
        // Only exceptions logged during the three rounds are collected, and there must be none.
        Application.logMessageReceived += (c, st, t) => { if (t == LogType.Exception) errors.Add(c); };
        InProcess.InEditorMode(() =>
        {
            // Each round is a list of x,y pairs: chapter 1 then its second level, or the chapter
            // at 590,340 on the map; the first list repeats after the second reload.
            foreach (var taps in new[] { new[] { 290, 150, 420, 1400 }, new[] { 590, 340 }, new[] { 290, 150, 420, 1400 } })
            {
                SceneManager.LoadScene("MainScene", LoadSceneMode.Single);
                Engine.RunSeconds(1);
                Engine.Tap(Engine.ScreenCenterOf(Engine.FindActive("buttonStart")).Value);
                for (int i = 0; i < taps.Length; i += 2)
                {
                    Engine.RunSeconds(1);
                    Engine.Tap(new Vector2(taps[i], taps[i + 1]));
                }
                Engine.RunSeconds(1);
                // Splitting on DialogConsumeTool and skipping the first piece leaves one piece per
                // occurrence, so Single requires exactly one dialog.
                Assert.Single(Engine.DescribeScreen().Split("DialogConsumeTool").Skip(1));
            }
        });
        Assert.Empty(errors);
        Engine.Reset();
    }

    [Fact]
    public void LevelListShowsChapterStateAndGoesBack()
    {
        // Scores 1, 7, 100 and 6 for levels 0 to 3 give 3, 2, 1 and 3 stars, so 9 of the chapter's
        // 36; commands are Start, chapter 1, screen, back, screen, scroll, tap, screen.
        var folder = Jobs.Seed("\"ChapterProgress\":12,\"LastChapterIndex\":0,\"LevelProgressInChapter_0\":4", "\"0\":1,\"1\":7,\"2\":100,\"3\":6");
        var o = Jobs.Run("click buttonStart;tap 290 150;screen;click backButton;screen;scroll backgroundSroll 0.5;tap 590 1745;screen", folder);
        var list = o[3];
        Jobs.Has(list, "title \"Chapter 1\"", "starCount \"9/36\"", "starFill UI/Level/star_fill.png fill=0.25", "level_current.png @(180,1160)\n          text \"5\"",
            "level_lock.png @(420,1160)\n          lock", "sliverKey UI/Common/KeySliver.png @(505,1054)");
        // For each of the first four entries, counts star_on between its number text and the next
        // LevelEntry.
        Assert.Equal(new[] { 3, 2, 1, 3 }, Enumerable.Range(0, 4).Select(i => list.Split("text \"" + (i + 1) + "\"")[1].Split("LevelEntry")[0].Split("star_on").Length - 1));
        Assert.Equal(3, list.Split("MilestoneChest(Clone)").Length - 1);
        Assert.DoesNotContain("PageLevel", o[5]);
        Assert.Contains("title \"Chapter 13\"", o[8]);
        // After scrolling halfway and tapping 590,1745, chapter 13's list holds five level entries
        // and two chests.
        Assert.Equal((5, 2), (o[8].Split("LevelEntry(Clone)").Length - 1, o[8].Split("MilestoneChest(Clone)").Length - 1));
    }

    [Fact]
    public void UnlockNextLevelWithSilverKey()
    {
        var folder = Jobs.Seed();
        // 660,1400 is the third level, beyond the next one, so it opens nothing; 420,1400 offers a
        // silver key from the count of 3 shown.
        var o = Jobs.Run("click buttonStart;tap 290 150;tap 660 1400;screen;tap 420 1400;screen;click watchAnswerButton;screen", folder);
        Assert.DoesNotContain("DialogConsumeTool", o[4]);
        Jobs.Has(o[6], "numberText \"3\"", "content \"Use a silver key to unlock this level?\"");
        Assert.Contains("LevelEntry(Clone) UI/Level/level_current.png @(420,1400)\n          text \"2\"", o[8]);
        // Spending one key leaves 2 and raises chapter 0's level progress to 1.
        Jobs.Has(Play.Prefs(folder), "\"ToolCount_KeySliver\": 2", "\"LevelProgressInChapter_0\": 1");
    }
}
