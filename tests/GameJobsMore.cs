/*
 * Checks the daily spin, the character shop, the reward page, sound mute, press-and-hold tips, the
 * tutorial, banner and reward-video ads, analytics of errors and life-cycle events, and opening a
 * message dialog by name. Most tests run Player command strings on seeded folders and read output
 * slices by command position; the last one loads the main scene in-process. Owned and ActionOf are
 * shared helpers for character prefs and shop cards.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using XUI;
using Xunit;

public class GameJobsMore
{
    /// <summary>
    /// Escaped so it can sit as a string value inside the seeded PlayerPrefs JSON: a character
    /// owned with no puzzle pieces.
    /// </summary>
    const string Owned = "{\\\"owned\\\":true,\\\"puzzleCount\\\":0}";

    static string ActionOf(string screen, string character)
    {
        // Takes the first actionText line after the character's name; a name missing from the
        // screen makes the [1] index throw.
        return Jobs.Line(screen.Split("charaName \"" + character + "\"")[1], "actionText");
    }

    [Fact]
    public void DailySpinGrantsOneDrawnRewardADay()
    {
        var folder = Jobs.Seed("\"chara_store_Pimento\":\"" + Owned + "\"");
        // Commands: Start, open spin, screen (3), spin, wait, screen (6), close with mask, spin
        // again, wait, screen (10).
        var o = Jobs.Run("click buttonStart;click dailySpinButton;screen;click buttonSpin;wait 5;screen;click mask;click buttonSpin;wait 5;screen", folder);
        Assert.Equal(8, o[3].Split("SpinItem(Clone)").Length - 1);
        // Pimento is seeded as owned and does not appear among the eight wheel items.
        Assert.DoesNotContain("Pimento", o[3]);
        Assert.Contains("btn_spin.png @(100,140)\n        redDot", o[3]);
        var drawn = Regex.Matches(string.Join("\n", o), @"\d:(Puzzle|Tool):(\w+)");
        // Each drawn reward is logged as a digit, Puzzle or Tool and a name; across the whole
        // output exactly one appears, so the second spin grants nothing.
        Assert.Single(drawn);
        Assert.Contains("PageRewardGet", o[6]);
        Assert.DoesNotContain("btn_spin.png @(100,140)\n        redDot", o[6]);
        Assert.Matches(@"timeCounterNode\n +text ""\d+h \d+m \d+s""", o[6]);
        Assert.DoesNotContain("PageRewardGet", o[10]);
        var prefs = Play.Prefs(folder);
        var name = drawn[0].Groups[2].Value;
        // A drawn tool raises its count by one over the configured default; a drawn puzzle leaves
        // its character unowned with one piece.
        Assert.Contains(drawn[0].Groups[1].Value == "Tool" ? "\"ToolCount_" + name + "\": " + (ToolConfigs.FindToolConfig(name).defaultCount + 1) : "\"chara_store_" + name + "\": \"{\\\"owned\\\":false,\\\"puzzleCount\\\":1}\"", prefs);
        Assert.Contains("\"spin_count\": 1", prefs);
    }

    [Fact]
    public void ComposeAndEquipCharacter()
    {
        var folder = Jobs.Seed("\"chara_store_Pimento\":\"{\\\"owned\\\":false,\\\"puzzleCount\\\":12}\"");
        // Pimento starts with 12 pieces; the first tap at 780,1280 composes it, mask closes the
        // reward page, the second tap equips it, then chapter 1 level 1 opens with output 13 as
        // the game screen.
        var o = Jobs.Run("click buttonStart;screen;click charactersShopButton;screen;tap 780 1280;click mask;screen;tap 780 1280;screen;click closeButton;tap 290 150;tap 180 1400;screen", folder);
        Assert.Contains("btn_characters.png @(980,140)\n        icon Characters/Man/down/down1.png @(980,140)\n        redDot", o[2]);
        Assert.Contains("\"Equipped\"", ActionOf(o[4], "Man"));
        Assert.Contains("\"Compose\"", ActionOf(o[4], "Pimento"));
        // 12/10 shows more pieces than composing needs; composing uses 10, leaving the 2 saved at
        // the end.
        Assert.Contains("requireCount \"12/10\"", o[4]);
        Assert.Contains("\"Not enough pieces\"", ActionOf(o[4], "Rice"));
        Assert.Contains("\"Equip\"", ActionOf(o[7], "Pimento"));
        Assert.DoesNotContain("redDot UI/Common/reddot.png @(1040,200)", o[7]);
        Assert.Contains("\"Equipped\"", ActionOf(o[9], "Pimento"));
        Assert.Contains("\"Equip\"", ActionOf(o[9], "Man"));
        Assert.Contains("icon Characters/Pimento/down/down1.png @(980,140)", o[9]);
        // The player object keeps the Man(Clone) name but takes Pimento's animation controller.
        Assert.Contains("Characters/Pimento/AnimationController", Jobs.Line(o[13], "Man(Clone)"));
        Jobs.Has(Play.Prefs(folder), "\"current_character\": \"Pimento\"", "\"chara_store_Pimento\": \"{\\\"owned\\\":true,\\\"puzzleCount\\\":2}\"");
    }

    [Fact]
    public void RewardPageShowsCharacterAndTool()
    {
        // Pimento has exactly the 10 pieces to compose, and Rice, Doobu and Salary are seeded as
        // owned; the test then reads the spin's draw as a tool.
        var folder = Jobs.Seed("\"chara_store_Pimento\":\"{\\\"owned\\\":false,\\\"puzzleCount\\\":10}\",\"chara_store_Rice\":\"" + Owned + "\",\"chara_store_Doobu\":\"" + Owned + "\",\"chara_store_Salary\":\"" + Owned + "\"");
        var o = Jobs.Run("click buttonStart;click charactersShopButton;tap 780 1280;screen;click mask;click closeButton;click dailySpinButton;click buttonSpin;wait 5;screen", folder);
        Jobs.Has(o[4].Split("PageRewardGet")[1], "title \"New character!\"", "name \"Pimento\" #CCEE8DFF", "radial UI/Common/radial.png #CCEE8DFF", "Man(Clone)");
        // Output 9 is the wait after the spin, where the draw is logged; output 10 is the reward
        // page.
        var tool = Regex.Match(o[9], @"\d:Tool:(\w+)").Groups[1].Value;
        var shown = o[10].Split("PageRewardGet")[1];
        Jobs.Has(shown, "title \"You got a tool!\"", "icon UI/Items/" + tool + ".png");
        // The name is tinted with the tool's configured hex colour plus an FF alpha.
        Assert.Matches("name \".+\" " + ToolConfigs.FindToolConfig(tool).hexColor + "FF", shown);
    }

    [Fact]
    public void SoundMuteIsShownAndKeptAcrossRestarts()
    {
        var folder = Jobs.Seed();
        var o = Jobs.Run("click buttonStart;click soundButton;screen", folder);
        Assert.Contains("btn_sound.png @(1000,1820)\n        line UI/Common/sound_line.png", o[3]);
        Assert.Contains("\"sound_mute\": 1", Play.Prefs(folder));
        // A second run in the same folder starts muted, and the next toggle unmutes and saves 0.
        o = Jobs.Run("screen;click buttonStart;click soundButton;screen", folder);
        Assert.Contains("sound_line.png", o[1]);
        Assert.DoesNotContain("sound_line.png", o[4]);
        Assert.Contains("\"sound_mute\": 0", Play.Prefs(folder));
    }

    [Fact]
    public void PressingTippedElementShowsTipUntilRelease()
    {
        // down and up press and release the chest without a click; output 4 is while held and
        // output 6 after release.
        var o = Jobs.Run("click buttonStart;tap 290 150;down chapterProgressBar/MilestoneChest(Clone);screen;up chapterProgressBar/MilestoneChest(Clone);screen", Jobs.Seed());
        Assert.Contains("DialogTip(Clone)\n    box UI/Common/tip_bg.png @(830,650)\n      text \"Collect 36 stars to open this chest.\"", o[4]);
        Assert.DoesNotContain("DialogTip", o[6]);
    }

    [Fact]
    public void TutorialStepsRunOnceInOrder()
    {
        // A bare save folder has no tu_completed, so the tutorial runs from the start.
        var folder = Play.NewSaveFolder();
        var o = Jobs.Run("click buttonStart;screen;tap 540 960;screen;tap 290 150;screen;tap 180 1400;screen;tap 540 960;screen;tap 440 1210;screen", folder);
        string[] texts = { "Welcome! Push every box", "Tap the first chapter.", "Tap the first level.", "Tap a floor tile to walk there.", "Tap the box to push it." };
        for (int i = 0; i < 5; i++)
        {
            // Tutorial texts sit at outputs 2, 4, 6, 8 and 10, the screens after each tutorial
            // step.
            Assert.Contains(texts[i], o[2 * i + 2].Split("PageTutorial")[1]);
        }
        Assert.Contains("title \"Chapter 1\"", o[6]);
        Assert.Contains("CullFrame(Clone)", o[8]);
        Assert.EndsWith("@(340,1210)", Jobs.Line(o[10], "Man(Clone)"));
        Assert.DoesNotContain("PageTutorial", o[12]);
        // The last tap pushes the box from 440 to 540, after which the tutorial page is gone and
        // completion is saved.
        Assert.Contains("Box(Clone) Stage/box.png @(540,1210)", o[12]);
        Assert.Contains("\"tu_completed\": \"[3,5]\"", Play.Prefs(folder));
        o = Jobs.Run("click buttonStart;screen;tap 290 150;tap 180 1400;screen", folder);
        // Indexes 2 and 5 are the screens after Start and after opening level 1.
        Assert.DoesNotContain("PageTutorial", o[2] + o[5]);
        Assert.Contains("PageGame", o[5]);
    }

    [Fact]
    public void BannerPastFirstLevelAndRewardVideoForAnswer()
    {
        // Level progress 2 opens the second level, and zero star coins make buttonAnswer offer a
        // video; the first answer dialog is closed, the second accepted.
        var o = Jobs.Run("click buttonStart;tap 290 150;tap 180 1400;click backButton;tap 420 1400;click buttonAnswer;click closeButton;click buttonAnswer;screen;click watchAnswerButton;screen;click backButton;click backButton",
            Jobs.Seed("\"LevelProgressInChapter_0\":2,\"ToolCount_StarCoin\":0"));
        Assert.DoesNotContain("banner", o[3] + o[4]);
        // No banner while in the first level; entering the second adds one.
        Assert.Contains("addView banner", o[5]);
        Assert.Contains("content \"Watch a video to see the solution?\"", o[9]);
        Assert.Contains("showAD", o[10]);
        Assert.Contains("replayUI", o[11]);
        Assert.DoesNotContain("removeView banner", o[12]);
        // The first back leaves the banner; the second back, output 13, removes it.
        Assert.Contains("removeView banner", o[13]);
    }

    [Fact]
    public void ErrorsAndLifeCycleReachAnalytics()
    {
        // tutorialDone false leaves tu_completed as just the invalid value x, which fails to parse
        // at boot and is reported to both analytics services.
        var o = Jobs.Run("pause;resume;quit", Jobs.Seed("\"tu_completed\":\"x\"", null, false));
        Jobs.Has(o[0], "[Unity Analytics] event Error {condition: JsonException", "[Umeng] event Error {condition: JsonException");
        Assert.Contains("[Umeng] onPause", o[1]);
        Assert.Contains("[Umeng] onResume", o[2]);
        Assert.Contains("[Umeng] onKillProcess", o[3]);
    }

    [Fact]
    public void DialogMessageOpensByNameAndClosesOnItsButton()
    {
        InProcess.Fresh();
        InProcess.LoadGameData();
        SceneManager.LoadScene("MainScene", LoadSceneMode.Single);
        Engine.RunSeconds(1);
        // Opens the dialog by page name, passing its text through userData.
        UISceneManager.top.ToPageAsync(new PageTransactionOptions { toPageName = "DialogMessage", userData = new DialogMessage.EnterData { text = "Saved!" } });
        Engine.RunSeconds(1);
        Assert.Contains("text \"Saved!\"", Engine.DescribeScreen().Split("DialogMessage")[1]);
        // Tapping the centre of the close button, rather than calling it, closes the dialog.
        Engine.Tap(Engine.ScreenCenterOf(Engine.FindActive("DialogMessage/dialogNode/closeBtn")).Value);
        Engine.RunSeconds(1);
        Assert.DoesNotContain("DialogMessage", Engine.DescribeScreen());
        Engine.Reset();
    }
}
