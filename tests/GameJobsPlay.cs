/*
 * Plays level screens through the Player: walking, pushing, revert, reset and passing a level,
 * chest rewards at level end and from the progress bar, the paid answer replay, and reopening a
 * passed level. Level1 and Pass1 are command prefixes reused across tests, and output indexes
 * count every command, including each tap of Jobs.Solve's answer.
 */
using System.IO;
using Xunit;

public class GameJobsPlay
{
    /// <summary>
    /// Start, chapter 1, level 1: three commands.
    /// </summary>
    const string Level1 = "click buttonStart;tap 290 150;tap 180 1400;";
    /// <summary>
    /// Three taps pushing level 1's box from 440 to 740,1210, where the level ends.
    /// </summary>
    const string Pass1 = "tap 440 1210;tap 540 1210;tap 640 1210;";

    [Fact]
    public void WalkPushRevertResetAndPassLevel()
    {
        var folder = Jobs.Seed();
        // Output 5 is right after the walk tap and 7 one second later; 15 follows five more taps,
        // 17 the reset and 21 the three pushing taps.
        var o = Jobs.Run(Level1 + "tap 640 1110;screen;wait 1;screen;click buttonRevert;screen;tap 440 1210;tap 540 1110;tap 540 1210;tap 240 1210;tap 540 600;screen;click buttonReset;screen;" + Pass1 + "screen", folder);
        Jobs.Has(o[5], "FootMark(Clone)", "stepText \"3 steps\"");
        Assert.EndsWith("@(640,1110)", Jobs.Line(o[7], "Man(Clone)"));
        Assert.Contains("stepText \"4 steps\"", o[7]);
        Assert.EndsWith("@(340,1210)", Jobs.Line(o[9], "Man(Clone)"));
        Assert.Contains("stepText \"0 steps\"", o[9]);
        // The taps at 240,1210 and 540,600 leave the man at 540,1110 with three steps.
        Assert.EndsWith("@(540,1110)", Jobs.Line(o[15], "Man(Clone)"));
        Jobs.Has(o[15], "Box(Clone) Stage/box.png @(540,1210)", "stepText \"3 steps\"");
        Assert.EndsWith("@(340,1210)", Jobs.Line(o[17], "Man(Clone)"));
        Jobs.Has(o[17], "Box(Clone) Stage/box.png @(440,1210)", "stepText \"0 steps\"");
        Jobs.Has(o[21], "Box(Clone) Stage/box.png #FFB800E6 @(740,1210)", "PageEnd");
        // Passing saves level progress 1 and a score of 3, matching the 3 steps, in both
        // SetStore_A and the level file A-0.
        Assert.Contains("\"LevelProgressInChapter_0\": 1", Play.Prefs(folder));
        Assert.Contains("\"0\":3", File.ReadAllText(Path.Combine(folder, "SetStore_A")));
        Assert.Contains("\"score\":3", File.ReadAllText(Path.Combine(folder, "A-0")));
    }

    [Fact]
    public void EndOfLevelOpensEarnedChestThenResetsAndEndsChapter()
    {
        // Levels 0 to 10 have three-star scores and the first two chest rewards are claimed, so
        // passing level 11 earns the third.
        var folder = Jobs.Seed("\"LevelProgressInChapter_0\":11,\"reward_0_0\":1,\"reward_0_1\":1", Jobs.Stars(0, 10));
        var solve = Jobs.Solve(11);
        var n = solve.Split(';').Length;
        // With n answer taps: Start, chapter, level (1 to 3), taps (4 to n+3), wait (n+4), screen
        // (n+5), mask, screen (n+7), reset, revert, screen (n+10), taps again, screen (2n+11),
        // next (2n+12), screen (2n+13), tap C2, screen (2n+15).
        var o = Jobs.Run("click buttonStart;tap 290 150;tap 900 920;" + solve + ";wait 3;screen;click mask;screen;click buttonReset;click buttonRevert;screen;" + solve + ";screen;click buttonNext;screen;tap 590 340;screen", folder);
        var end = o[n + 5];
        Jobs.Has(end, "title \"Level Complete\"", "MilestoneChest(Clone) UI/Chest/chest_open.png @(940,1060)");
        Assert.Equal(3, end.Split("PageEnd")[1].Split("starProgress")[0].Split("star_on").Length - 1);
        // Counts clones between the chest page and touchToContinue: four rewards.
        Assert.Equal(4, end.Split("PageChest")[1].Split("touchToContinue")[0].Split("(Clone)").Length - 1);
        Assert.DoesNotContain("PageChest", o[n + 7]);
        Assert.Contains("buttonNext UI/Common/btn_next.png", o[n + 7]);
        Assert.DoesNotContain("PageEnd", o[n + 10]);
        Assert.Contains("stepText \"0 steps\"", o[n + 10]);
        Assert.Contains("buttonNext UI/Common/btn_next.png", o[2 * n + 11]);
        // A second pass of the same level opens no chest, as reward_0_2 is already saved.
        Assert.DoesNotContain("PageChest", o[2 * n + 11]);
        Assert.Contains("PlayUnlockAnimation", o[2 * n + 12]);
        Assert.DoesNotContain("PageGame", o[2 * n + 13]);
        Jobs.Has(o[2 * n + 13], "text \"C2\"", "StickerNew(Clone)");
        Assert.Contains("title \"Chapter 2\"", o[2 * n + 15]);
        Jobs.Has(Play.Prefs(folder), "\"reward_0_2\": 1", "\"ChapterProgress\": 1");
        Assert.DoesNotContain("Exception", string.Concat(o));
        // The level file keeps the played step string and a score of 36.
        Assert.Contains("{\"step\":\"" + Jobs.Answer(11) + "\",\"score\":36,", File.ReadAllText(Path.Combine(folder, "A-11")));
    }

    [Fact]
    public void MilestoneChestGrantsRewardsOfUnownedCharacters()
    {
        // Pimento is owned and the first reward claimed; levels 0 to 7 have three-star scores.
        var folder = Jobs.Seed("\"reward_0_0\":1,\"chara_store_Pimento\":\"{\\\"owned\\\":true,\\\"puzzleCount\\\":0}\"", Jobs.Stars(0, 7));
        var o = Jobs.Run("click buttonStart;tap 290 150;tap 940 400;screen;tap 673 400;wait 3;screen;click mask;screen", folder);
        // The chest at 940,400 opens nothing; the one at 673,400 opens its reward page.
        Assert.DoesNotContain("PageChest", o[4]);
        var chest = o[7].Split("PageChest")[1];
        Assert.Equal(3, chest.Split("touchToContinue")[0].Split("(Clone)").Length - 1);
        Assert.DoesNotContain("Pimento", chest);
        Assert.Contains("MilestoneChest(Clone) UI/Chest/chest_open.png @(673,400)", o[9]);
        Assert.DoesNotContain("PageChest", o[9]);
        var prefs = Play.Prefs(folder);
        Assert.Contains("\"reward_0_1\": 1", prefs);
        Assert.DoesNotContain("reward_0_2", prefs);
        // The pattern matches any tool count or a Rice, Doobu or Salary entry.
        Assert.Matches("ToolCount_|chara_store_(Rice|Doobu|Salary)", prefs);
    }

    [Fact]
    public void AnswerCostsStarCoinAndReplaysWithControls()
    {
        var folder = Jobs.Seed("\"LevelProgressInChapter_0\":11");
        // Commands 4 to 20 open the answer dialog, pay, toggle play twice, wait, resume, wait out
        // the replay, restart, end it and ask again.
        var o = Jobs.Run("click buttonStart;tap 290 150;tap 900 920;click buttonAnswer;screen;click watchAnswerButton;click playButton;click playButton;screen;wait 2;screen;click playButton;wait 20;screen;click playButton;screen;click endButton;screen;click buttonAnswer;screen", folder);
        Jobs.Has(o[5], "title \"Solution\"", "numberText \"3\"");
        var paused = o[9].Split("PageGame")[1];
        Assert.Contains("icon_play.png", paused);
        // The paused game part is the same before and after a two-second wait, so pausing holds
        // the replay still.
        Assert.Equal(paused, o[11].Split("PageGame")[1]);
        Jobs.Has(o[14], "stepText \"36 steps\"", "icon_replay.png", "endButton");
        Assert.Contains("icon_pause.png", o[16]);
        Assert.DoesNotContain("36 steps", o[16]);
        Assert.Contains("icon UI/Game/icon_answer.png #FFB800FF", o[18]);
        // The second request opens the replay without the dialog, and only one of the three star
        // coins is spent.
        Assert.DoesNotContain("DialogConsumeTool", o[20]);
        Assert.Contains("replayUI", o[20]);
        Assert.Contains("\"ToolCount_StarCoin\": 2", Play.Prefs(folder));
    }

    [Fact]
    public void PassedLevelShowsEndStateAndMyReplay()
    {
        // Output 9 is the level list after Menu, 11 the reopened level, and 15 the player's own
        // replay two seconds in.
        var o = Jobs.Run(Level1 + Pass1 + "wait 2;click buttonMenu;screen;tap 180 1400;screen;click buttonMyReplay;click playButton;wait 2;screen", Jobs.Seed());
        Jobs.Has(o[9], "LevelEntry(Clone) UI/Level/level_normal.png @(180,1400)", "starCount \"3/36\"", "level_current.png @(420,1400)");
        var game = o[11].Split("PageGame")[1];
        // The reopened level shows the man at the start with the end panel and three stars.
        Assert.EndsWith("@(340,1210)", Jobs.Line(game, "Man(Clone)"));
        Jobs.Has(game, "stepText \"3 steps\"", "buttonNext", "buttonMyReplay");
        Assert.Equal(3, game.Split("endUI")[1].Split("star_on").Length - 1);
        Assert.EndsWith("@(640,1210)", Jobs.Line(o[15], "Man(Clone)"));
        Jobs.Has(o[15], "Box(Clone) Stage/box.png #FFB800E6 @(740,1210)", "icon_replay.png");
    }
}
