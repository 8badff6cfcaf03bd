using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using XLocalize;
using XRedDot;
using XAds.GDT;
using XAds.Mediation;

/// <summary>In-process helpers: a fresh engine and save folder, private fields, captured output.</summary>
public static class InProcess
{
    public static string Fresh()
    {
        var dir = Play.NewSaveFolder();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        Engine.Reset();
        return dir;
    }

    public static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(field);
    }

    public static string Capture(Action action)
    {
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { action(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    /// <summary>Loads levels, orders and answers in XAssets' Editor mode, as the boot does there.</summary>
    public static void LoadGameData()
    {
        InEditorMode(() => { LevelOrders.Load(); LevelAnswers.Load(); });
    }

    /// <summary>Runs the action with XAssets reading straight from Assets/.</summary>
    public static void InEditorMode(Action action)
    {
        Environment.SetEnvironmentVariable("XASSETS_MODE", "Editor");
        try { action(); }
        finally { Environment.SetEnvironmentVariable("XASSETS_MODE", null); }
    }
}

public class LibraryJobsTests
{
    static readonly Lazy<string> _examples = new Lazy<string>(() => Play.Run("screen;wait 2;screen;scroll Table 0;screen;click buttonInvoke", scene: "Examples"));

    static string[] Screens(string output) => output.Split("> screen\n").Skip(1).ToArray();

    static int X(string screen, string name) => int.Parse(Regex.Match(screen, " " + name + @" [^@\n]*@\((\d+),").Groups[1].Value);

    /// <summary>An object moves along WayPoints eased by a CustomEase curve and Go's callback runs at the end.</summary>
    [Fact]
    public void TweenAlongWayPoints()
    {
        var s = Screens(_examples.Value);
        Assert.InRange(X(s[0], "WayMover"), 141, 939);
        Assert.DoesNotContain("WayMove done", _examples.Value.Split("> screen")[0]);
        Assert.Contains("WayMove done at (400.00, -820.00, 0.00)", _examples.Value);
        Assert.Contains("WayMover #FF8000FF @(940,140)", s[1]);
    }

    /// <summary>Timeline tracks drive a TweenPlayer, fire the receiver's events and play a nested director.</summary>
    [Fact]
    public void TimelineDrivesTweenPlayersAndEvents()
    {
        var s = Screens(_examples.Value);
        Assert.InRange(X(s[0], "NestedBox"), 141, 939);
        Assert.Contains("TimelineBox #33CC33FF @(940,710)", s[1]);
        Assert.Contains("NestedBox #3366FFFF @(140,480)", s[1]);
        Assert.Contains("TimelineStar #FFD700FF", s[1]);
        var log = _examples.Value;
        Assert.True(log.IndexOf("] Active:ShowStar") < log.IndexOf("Deactive:ShowStar") && log.IndexOf("Deactive:ShowStar") < log.IndexOf("ShowStar: clip ended"));
    }

    /// <summary>An EnumableUnityEvents entry runs its persisted call, then its runtime listener.</summary>
    [Fact]
    public void EnumableEventsPersistedThenRuntime()
    {
        var log = _examples.Value;
        var persisted = log.IndexOf("Tapped: persisted call");
        Assert.True(persisted > log.IndexOf("> click buttonInvoke") && persisted < log.IndexOf("Tapped: runtime listener"));
    }

    /// <summary>Strings load with the English fallback, format (null without their arguments), decode asynchronously and reach a LocalizedText.</summary>
    [Fact]
    public void LocalizeLoadsFormatsDecodesAndFillsText()
    {
        InProcess.Fresh();
        Localize.Config(new LocalizeConfig { mainLanguage = "Japanese", fallbackLanguages = new[] { "English" }, assetsDir = "Assets/Game/Arts/Strings", format = "csv", loader = path => UnityEditor.AssetDatabase.LoadAssetAtPath<TextAsset>(path) });
        Localize.Load();
        Assert.Equal("OK", Localize.GetValue("ok"));
        Assert.Equal("Chapter 3", Localize.GetValueFormat("chapter_title", 3));
        Assert.Null(Localize.GetValueFormat("chapter_title"));
        var go = new GameObject("label");
        var text = go.AddComponent<Text>();
        var label = go.AddComponent<LocalizedText>();
        label.key = "cancel";
        Engine.Step();
        Assert.Equal("Cancel", text.text);
        label.key = "no_such_key";
        Assert.Equal("Cancel", text.text);
        Collection done = null;
        var csv = UnityEditor.AssetDatabase.LoadAssetAtPath<TextAsset>("Assets/Game/Arts/Strings/English/string.csv").text;
        LocalizeMono.Run(DecoderImpl.CSVDecodeAsync(csv, p => { }, c => done = c));
        Engine.RunFrames(2);
        Assert.Equal("English", done.language);
        Assert.Equal("Gold Key", done["tool_gold_key"]);
    }

    /// <summary>A RedDotView shows its node while its id or a child id is dirty.</summary>
    [Fact]
    public void RedDotViewShowsWhileDirty()
    {
        InProcess.Fresh();
        var go = new GameObject("dot");
        go.SetActive(false);
        var mark = new GameObject("mark");
        mark.transform.SetParent(go.transform, false);
        var view = go.AddComponent<RedDotView>();
        InProcess.Set(view, "_identifier", "J25.shop");
        InProcess.Set(view, "_targetNode", mark);
        RedSystem.MarkDirty("J25.shop.item");
        go.SetActive(true);
        Assert.True(mark.activeSelf);
        RedSystem.Clean("J25.shop.item");
        Assert.False(mark.activeSelf);
        RedSystem.MarkDirty("J25.shop");
        Assert.True(mark.activeSelf);
    }

    /// <summary>The table shows only the visible items of its data, and the last ones once scrolled to the end.</summary>
    [Fact]
    public void FastTableViewShowsVisibleItems()
    {
        var s = Screens(_examples.Value);
        Assert.Equal(6, Regex.Matches(s[0], "TableItem").Count);
        Assert.Contains("\"Item 0\" @(540,1280)", s[0]);
        Assert.DoesNotContain("\"Item 19\"", s[0]);
        Assert.Contains("\"Item 19\" @(540,880)", s[2]);
        Assert.DoesNotContain("\"Item 0\"", s[2]);
    }

    /// <summary>The TileImage fits whole tiles of its sprite across its width.</summary>
    [Fact]
    public void TileImageTiles()
    {
        Assert.Contains("TileImage: 4 tiles", _examples.Value);
        Assert.Contains("TileImage @(540,340)", Screens(_examples.Value)[0]);
    }

    /// <summary>The tutorial view picks up buttons, cuts culls, passes taps in its pass rect and hides on button1.</summary>
    [Fact]
    public void TutorialViewPicksCutsPassesAndHides()
    {
        var log = Play.Run("click buttonShowTutorial;screen;click buttonInvoke;click button1;screen", scene: "Examples");
        var s = Screens(log);
        Assert.Contains("Cull Assets/Game/Examples/cull.png @(290,1510)", s[0]);
        Assert.Contains("Cull Assets/Game/Examples/cull.png @(790,1510)", s[0]);
        Assert.Matches(@"Picker\n\s+button1 @\(540,1760\)\n.*\n\s+buttonInLayout @\(870,1760\)", s[0]);
        Assert.Contains("Tapped: persisted call", log);
        Assert.DoesNotContain("tutorialView", s[1]);
        Assert.Contains("button1 @(540,1760)", s[1]);
        Assert.Contains("buttonInLayout @(870,1760)", s[1]);
    }

    /// <summary>GDT adapters load, show (once, when asked twice) and hide a banner and play a reward video through the SDK; dummies answer at once.</summary>
    [Fact]
    public void GDTAdapters()
    {
        InProcess.Fresh();
        var banner = new GDTBannerAdapter();
        string loaded = "none";
        var output = InProcess.Capture(() =>
        {
            banner.Load("Banner", err => loaded = err);
            banner.Show("Banner");
            banner.Show("Banner");
            banner.Hide("Banner");
        });
        Assert.Null(loaded);
        Assert.Contains("banner " + GDTSetting.GetBannerPosId("Banner") + ": loadAD", output);
        Assert.Contains("setTranslationY 1752", output);
        Assert.True(output.IndexOf("addView") < output.IndexOf("removeView"));
        Assert.Single(Regex.Matches(output, "addView"));
        var video = new GDTRewardVideoAdapter();
        Assert.False(video.IsReady("WatchAnswer"));
        video.Load("WatchAnswer", err => loaded = err ?? "ok");
        Assert.Equal("ok", loaded);
        Assert.True(video.IsReady("WatchAnswer"));
        var result = RewardVideoAdapter.RewardVideoShowResult.Error;
        video.Show("WatchAnswer", new RewardVideoAdapter.RewardVideoShowOption { onComplete = r => result = r });
        Assert.Equal(RewardVideoAdapter.RewardVideoShowResult.Completed, result);
        new DummyBanner().Load(err => loaded = err);
        Assert.Null(loaded);
        var dummy = (GDTRewardVideo)Activator.CreateInstance(typeof(DummyBanner).Assembly.GetType("XAds.GDT.DummyRewardVideo"));
        dummy.Load(err => { });
        bool? rewarded = null;
        dummy.Show(new RewardVideoShowOptions { onClose = r => rewarded = r });
        Assert.True(dummy.isReady && rewarded == true);
    }
}
