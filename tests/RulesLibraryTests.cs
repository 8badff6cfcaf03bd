/*
 * Drives the shared libraries in process and checks their rules through what a caller would see.
 * Most tests start with InProcess.Fresh, build objects, advance time with Engine.RunFrames, and
 * compare positions, return values or an ordered event log. InProcess.Set writes private fields by
 * name before the code under test reads them. PageProbe feeds XUI callbacks into one static log,
 * which the XUI test clears and then matches in full, so the order of calls in that test fixes the
 * expected string. The frame-based asserts imply each frame advances 1/30 s: 15 frames take a
 * one-second tween halfway.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CynoVik.Action;
using MS.CommonUtils;
using MS.Task;
using MS.Taskit;
using UAnimation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using XAds.GDT;
using XLocalize;
using XRedDot;
using XUI;
using XUI.Components;

/// <summary>Records what XUI tells a page.</summary>
public class PageProbe : MonoBehaviour, IPagePreEnterHandler, IPagePostEnterHandler, IUIFocusHandler, IUIVisibleHandler
{
    /// <summary>
    /// Shared by every probe and never cleared here, so a test must clear it before the sequence it
    /// matches. Entries read as the GameObject name and then the event, such as "P2 blur".
    /// </summary>
    public static List<string> log = new List<string>();
    /// <summary>
    /// Called right after a post-enter entry is logged, with the page's name. A test can start
    /// another transition from inside one, and must set this back to null afterwards.
    /// </summary>
    public static Action<string> onPost;

    /// <summary>
    /// Logs the transition's userData, so "P1 pre p1" shows the options given to ToPageAsync
    /// reached the page.
    /// </summary>
    public void OnPagePreEnter(PageTranscationContext ctx) => log.Add(name + " pre " + ctx.userData);
    public void OnPagePostEnter(PageTranscationContext ctx) { log.Add(name + " post"); onPost?.Invoke(name); }
    public void OnUIFocusChanged(bool focused) => log.Add(name + (focused ? " focus" : " blur"));
    public void OnVisibleChangedInHierarchy(bool visible) => log.Add(name + (visible ? " shown" : " hidden"));
}

/// <summary>The libraries' rules: red dots, CSV strings, tweens, random pies, promises, XUI, Taskit, events, GDT ids.</summary>
public class RulesLibraryTests
{
    /// <summary>Dirty marks reach parents once per dirty child; cleaning ends at nodes still dirty by themselves or other children.</summary>
    [Fact]
    public void RedSystem_PropagationAndCleaning()
    {
        // Each listener appends its id with + when its node turns dirty and - when it turns clean;
        // this builds the sequence matched at the end.
        var log = new List<string>();
        // Kept in a variable so the same delegate can be removed later. As a second listener on
        // R.a.x, it shows that a node's listeners fire in the order they were added.
        UnityEngine.Events.UnityAction<bool> onX = d => log.Add("x" + (d ? "+" : "-"));
        foreach (var id in new[] { "R", "R.a", "R.a.x", "R.a.y" })
        {
            // A foreach variable is fresh on each iteration, so each lambda logs its own id.
            RedSystem.AddDirtyStateListener(id, d => log.Add(id + (d ? "+" : "-")));
        }
        RedSystem.AddDirtyStateListener("R.a.x", onX);
        // First dirty mark: R.a.x's two listeners fire, then R.a and R, giving "R.a.x+ x+ R.a+
        // R+".
        RedSystem.MarkDirty("R.a.x");
        // Only R.a.y+ is logged: its ancestors are already dirty, so no parent event repeats.
        RedSystem.MarkDirty("R.a.y");
        // Marking an already dirty node logs nothing, here R.a.x and then R.a itself. After the
        // next line, though, R.a also counts as dirty by itself.
        RedSystem.MarkDirty("R.a.x");
        RedSystem.MarkDirty("R.a");
        // Logs R.a.x- x- and stops there, because R.a still has R.a.y dirty.
        RedSystem.Clean("R.a.x");
        // After R.a.y- the cleaning stops again, since R.a was marked directly. The assert checks
        // that R.a and R stayed dirty.
        RedSystem.Clean("R.a.y");
        Assert.True(RedSystem.IsDirty("R") && RedSystem.IsDirty("R.a"));
        RedSystem.RemoveDirtyStateListener("R.a.x", onX);
        // Cleaning R.a itself now reaches R, logging R.a- R-; the repeated clean logs nothing.
        RedSystem.Clean("R.a");
        RedSystem.Clean("R.a");
        // With onX removed, this mark logs R.a.x+ R.a+ R+ and no x+.
        RedSystem.MarkDirty("R.a.x");
        Assert.Equal("R.a.x+ x+ R.a+ R+ R.a.y+ R.a.x- x- R.a.y- R.a- R- R.a.x+ R.a+ R+", string.Join(" ", log));
    }

    /// <summary>CSV strings: the meta row's pairs, quoted cells, trimmed keys, the blank row that ends the table, and the errors.</summary>
    [Fact]
    public void Localize_CSVRules()
    {
        // The first row is the meta row of key, value pairs: language gives English, and the
        // leftover odd cell does not stop the parse. ok keeps only its first value cell, multi
        // keeps the CRLF inside quotes, doubled quotes become one, and "  spaced  " is trimmed.
        // The row with a blank key ends the table, so after is never read.
        var c = DecoderImpl.CSVDecode("language,English,odd\r\nok,\"O,K\",extra\nmulti,\"a\r\nb\"\nquote,\"say \"\"hi\"\"\"\n  spaced  ,v\n,end\nafter,x\n");
        Assert.Equal("English", c.language);
        // Indexing a key that was not read gives null, as for after.
        Assert.Equal(new[] { "O,K", "a\r\nb", "say \"hi\"", "v", null }, new[] { "ok", "multi", "quote", "spaced", "after" }.Select(k => c[k]));
        // Four keys: ok, multi, quote and spaced.
        Assert.Equal(4, c.GetAllKeys().Length);
        // In order: a first row keyed lang instead of language, a meta row with a blank first
        // cell, language given twice, the key ok given twice, and a key with no value cell.
        foreach (var bad in new[] { "lang,English\nok,OK", ",x,language,English\n", "language,English,language,French\n", "language,English\nok,OK\nok,Again", "language,English\nok" })
        {
            // Assert.Throws demands the exact Exception type, not a subclass.
            Assert.Throws<Exception>(() => DecoderImpl.CSVDecode(bad));
        }
    }

    /// <summary>
    /// Tweens a new object from the origin toward x = 10 over one second in the given mode, lets
    /// setup add options before Go, runs the frames and returns x. For example, 15 frames give x =
    /// 5, half the way.
    /// </summary>
    static float Move(TweenMode mode, int frames, Func<Tween, Tween> setup = null, Action done = null)
    {
        var go = new GameObject("t");
        var tween = Tween.Make(go).MoveTo(new Vector3(10, 0, 0)).Duration(1).Mode(mode);
        (setup ?? (t => t))(tween).Go(done);
        Engine.RunFrames(frames);
        return go.transform.localPosition.x;
    }

    /// <summary>Tween modes past the end, delay, ease, completion, removal, a matrix applied once per start, and the Bezier paths.</summary>
    [Fact]
    public void Tween_ModesDelayEaseAndPaths()
    {
        InProcess.Fresh();
        int completed = 0;
        Assert.Equal(5f, Move(TweenMode.Once, 15), 0.05);
        Assert.Equal(10f, Move(TweenMode.Once, 40, null, () => completed++), 0.05);
        Assert.Equal(1, completed);
        // 40 frames are 1.33 s. Loop has restarted and is a third in (3.33), PingPong is a third
        // of the way back (6.67), and Infinity keeps going past the end (13.33).
        Assert.Equal(3.33f, Move(TweenMode.Loop, 40), 0.05);
        Assert.Equal(6.67f, Move(TweenMode.PingPong, 40), 0.05);
        // Clamp holds at 10 but never calls done, so completed stays 1.
        Assert.Equal(10f, Move(TweenMode.Clamp, 40, null, () => completed++), 0.05);
        Assert.Equal(13.33f, Move(TweenMode.Infinity, 40), 0.05);
        Assert.Equal(1, completed);
        // With a 0.5 s delay, 10 frames have not started the move; 30 frames leave 0.5 s of
        // motion, so x = 5.
        Assert.Equal(0f, Move(TweenMode.Once, 10, t => t.Delay(0.5f)), 0.05);
        Assert.Equal(5f, Move(TweenMode.Once, 30, t => t.Delay(0.5f)), 0.05);
        // EaseInCubic at half time gives 0.5³ × 10 = 1.25.
        Assert.Equal(1.25f, Move(TweenMode.Once, 15, t => t.Ease(Tween.EaseFunc.EaseInCubic)), 0.05);
        var go = new GameObject("r");
        go.transform.localPosition = new Vector3(2, 0, 0);
        // With no Duration the move still takes one second, and it starts from the current x = 2.
        // So 15 frames give 6, halfway to 10.
        Tween.Make(go).MoveTo(new Vector3(10, 0, 0)).Go();
        Engine.RunFrames(15);
        Assert.Equal(6f, go.transform.localPosition.x, 0.05);
        // After this Make call with true, the earlier move stops: x stays at 6 while the scale
        // goes halfway from 1 to 3.
        Tween.Make(go, true).ScaleTo(new Vector3(3, 3, 3)).Go();
        Engine.RunFrames(15);
        Assert.Equal(6f, go.transform.localPosition.x, 0.05);
        Assert.Equal(2f, go.transform.localScale.x, 0.05);
        // Removal freezes the scale at 2 and leaves the runner with no tweens.
        Tween.RemoveAllAnimations(go);
        Engine.RunFrames(15);
        Assert.Equal(2f, go.transform.localScale.x, 0.05);
        Assert.Equal(0, go.GetComponent<TweenRunner>().tweenCount);
        Tween.Make(go).MoveTo(new Vector3(20, 0, 0)).Go(() => completed++);
        Engine.RunFrames(5);
        // Deactivating the object mid-move jumps it to the end at 20 and runs done, so completed
        // becomes 2.
        go.SetActive(false);
        Assert.Equal((20f, 2), (go.transform.localPosition.x, completed));
        var matrix = Matrix4x4.TRS(new Vector3(5, 0, 0), Quaternion.identity, new Vector3(2, 2, 2));
        var objects = new[] { new GameObject("a"), new GameObject("b"), new GameObject("c", typeof(RectTransform)) };
        var tweens = new[] { Tween.Make(objects[0]).Move(Vector3.right).ScaleTo(Vector3.one, new Vector3(2, 2, 2)), Tween.Make(objects[1]).MoveTo(Vector3.zero, new Vector3(10, 0, 0)), Tween.Make(objects[2]).AnchorTo(new Vector2(10, 0)) };
        // Each tween gets the scale-2, shift-5 matrix and Clamp mode before its first Go.
        foreach (var t in tweens) { t.matrix = matrix; t.enableMatrix = true; t.Mode(TweenMode.Clamp).Go(); }
        Engine.RunFrames(1);
        // One frame moves the scale from 1 toward 2 by 1/30, to 1.033; the matrix doubles that to
        // 2.07.
        Assert.Equal(2.07f, objects[0].transform.localScale.x, 0.05);
        Engine.RunFrames(40);
        // Restarting each tween after it clamped shows the matrix is not compounded across starts.
        foreach (var t in tweens) t.Go();
        Engine.RunFrames(40);
        // b's endpoint 10 maps to 10 × 2 + 5 = 25 after both starts, and so does c's anchor. a's
        // end scale 2 maps to 4, and its relative move leaves x at 4 after two starts.
        Assert.Equal((4f, 4f, 25f, 25f), (objects[0].transform.localPosition.x, objects[0].transform.localScale.x, objects[1].transform.localPosition.x, ((RectTransform)objects[2].transform).anchoredPosition.x));
        var path = new BezierList(new List<Bezier> { new Bezier(Vector3.zero, new Vector3(0, 8, 0), new Vector3(8, 0, 0), new Vector3(8, 8, 0)), new Bezier(new Vector3(8, 0, 0), new Vector3(8, -8, 0), new Vector3(16, 0, 0), new Vector3(16, -8, 0)) });
        // Each curve takes half of the 0..1 range, so 0.25 is the first curve's t = 0.5. Reading
        // the arguments as start, start handle, end, end handle, (P0 + 3·P1 + 3·P2 + P3)/8 gives
        // (4, 6, 0).
        Assert.Equal(new Vector3(4, 6, 0), path.Eval(0.25f));
        // 0.75 is the second curve's middle: (8 + 3·8 + 3·16 + 16)/8 = 12 and (0 − 24 − 24 + 0)/8
        // = −6.
        Assert.Equal(new Vector3(12, -6, 0), path.Eval(0.75f));
        Assert.Equal(new Vector3(16, 0, 0), path.Eval(1f));
    }

    /// <summary>
    /// Finds the active item whose label reads "Item n" and returns its anchored position. Null
    /// means the item is not laid out, as when it is scrolled out of view.
    /// </summary>
    static Vector2? ItemAt(FastTableView table, int index)
    {
        foreach (Transform item in table.contentNode)
        {
            if (item.gameObject.activeSelf && item.gameObject.GetComponentInChildren<Text>().text == "Item " + index)
                return ((RectTransform)item).anchoredPosition;
        }
        return null;
    }

    /// <summary>In every flex direction the table lays items along the flow, grows lines with overridden sizes and scrolls to an item.</summary>
    [Fact]
    public void FastTableView_FlexDirectionsOverridesAndScrollTo()
    {
        // Expected offset from item 0 to item 1 for each FlexDirection, in enum order: down and up
        // by 90, then right and left by 100.
        var steps = new[] { new Vector2(0, -90), new Vector2(0, 90), new Vector2(100, 0), new Vector2(-100, 0) };
        foreach (FlexDirection dir in Enum.GetValues(typeof(FlexDirection)))
        {
            InProcess.Fresh();
            var errors = new List<string>();
            // Exceptions raised during layout are collected, and there must be none at the end of
            // each pass.
            Application.logMessageReceived += (c, st, t) => { if (t == LogType.Exception) errors.Add(c); };
            SceneManager.LoadScene("Examples", LoadSceneMode.Single);
            var table = Engine.FindActive("Table").GetComponent<FastTableView>();
            // Relies on the enum order: LeftToRight and every value after it lay items across.
            bool across = dir >= FlexDirection.LeftToRight;
            // The private fields are set before any frame runs, so the first layout uses them;
            // across, each item is 100 by 80.
            InProcess.Set(table, "_flexDirection", dir);
            table.GetComponent<ScrollRect>().horizontal = across;
            if (across) InProcess.Set(table, "_itemSize", new Vector2(100, 80));
            Engine.RunFrames(2);
            table.ScrollTo(0);
            Engine.RunFrames(1);
            var step = steps[(int)dir];
            var size = table.contentNode.sizeDelta;
            // Item 1's position minus item 0's must equal the step for this direction.
            Assert.Equal(0, (step - ItemAt(table, 1).Value + ItemAt(table, 0).Value).magnitude, 3);
            // Item 0 is overridden twice in a row; the second size replaces the first, so only it
            // counts.
            table.OverrideItemSize(0, across ? new Vector2(150, 80) : new Vector2(560, 130));
            Engine.RunFrames(1);
            table.OverrideItemSize(0, across ? new Vector2(130, 80) : new Vector2(560, 110));
            Engine.RunFrames(1);
            // Down the table, item 1 moves to 7/6 of 90 = 105 away; across, to 1.15 of 100 = 115.
            // Either way the content grows by 30.
            Assert.Equal(0, (step * (across ? 1.15f : 7 / 6f) - ItemAt(table, 1).Value + ItemAt(table, 0).Value).magnitude, 3);
            Assert.Equal(30, (table.contentNode.sizeDelta - size).magnitude, 3);
            // Scrolling to the last item lays it out and takes item 0 out of view.
            table.ScrollTo(19);
            Engine.RunFrames(1);
            Assert.NotNull(ItemAt(table, 19));
            Assert.Null(ItemAt(table, 0));
            Assert.Empty(errors);
        }
    }

    /// <summary>Elements are drawn in proportion to their weights, never at weight 0.</summary>
    [Fact]
    public void RandomPie_Weights()
    {
        // A fixed seed keeps the 4000 draws the same on every run.
        UnityEngine.Random.InitState(7);
        var pie = new RandomPie<string>();
        pie.Add("zero", 0);
        pie.Add("one", 1);
        pie.Add("three", 3);
        pie.Add("last", 0);
        // Weights 1 and 3 out of 4 put about 3000 of the 4000 draws on three. Zero weights never
        // come up, even at the end of the list.
        var counts = Enumerable.Range(0, 4000).Select(_ => pie.Random()).GroupBy(s => s).ToDictionary(g => g.Key, g => g.Count());
        Assert.Equal(new[] { "one", "three" }, counts.Keys.OrderBy(k => k));
        Assert.InRange(counts["three"], 2800, 3200);
        var none = new RandomPie<string>();
        none.Add("zero", 0);
        // With no positive weight, Random returns null.
        Assert.Null(none.Random());
    }

    /// <summary>Then passes values on, waits for a returned promise, runs at once once resolved, ignores a second resolve; WaitSeconds waits frames.</summary>
    [Fact]
    public void Promise_Chaining()
    {
        InProcess.Fresh();
        var log = new List<object>();
        Promise.Resolver first = null, inner = null;
        var p = new Promise(r => first = r);
        // The first callback turns 1 into 2. The second returns a promise, so the third waits
        // until that promise resolves.
        p.Then(v => { log.Add(v); return (int)v + 1; })
            .Then(v => { log.Add(v); return new Promise(r => inner = r); })
            .Then(v => { log.Add(v); return null; });
        Assert.Empty(log);
        // Resolving runs the first two callbacks at once, logging 1 and 2; the third still waits
        // on inner.
        first.Resolve(1);
        Assert.Equal(new object[] { 1, 2 }, log);
        inner.Resolve("done");
        // A second resolve of the same promise is ignored. A later Then on p gets the first value,
        // 1, and runs immediately.
        first.Resolve(5);
        p.Then(v => { log.Add(v); return null; });
        Assert.Equal(new object[] { 1, 2, "done", 1 }, log);
        bool waited = false;
        // Half a second: 10 frames (0.33 s) are not enough, but 20 frames (0.67 s) are.
        Promise.WaitSeconds(0.5f).Then(_ => waited = true);
        Engine.RunFrames(10);
        Assert.False(waited);
        Engine.RunFrames(10);
        Assert.True(waited);
    }

    /// <summary>XUI keeps a page stack: reuse, focus on the top only, removal anywhere, back and back-until re-entering the page below, every page shown again announced, queued transitions.</summary>
    [Fact]
    public void XUI_StackAndFocus()
    {
        InProcess.Fresh();
        PageProbe.log.Clear();
        // The root stays inactive until the prefab list is set, so the scene finds the list when
        // it becomes active.
        var root = new GameObject("UIScene");
        root.SetActive(false);
        var scene = root.AddComponent<UIScene>();
        var prefabs = new List<GameObject>();
        foreach (var n in new[] { "P1", "P2", "P3" })
        {
            var prefab = new GameObject(n);
            // Each prefab is inactive and carries a probe; the expected log shows the pages under
            // the names P1, P2 and P3.
            prefab.SetActive(false);
            prefab.AddComponent<PageProbe>();
            prefabs.Add(prefab);
        }
        InProcess.Set(scene, "_pagePrefabs", prefabs);
        root.SetActive(true);
        // Adds the scene's own transition moments, such as "P1 BeforeShow", to the same log.
        scene.onPageTransition += e => PageProbe.log.Add(e.toPage + " " + e.moment);
        Action<string> to = n => scene.ToPageAsync(new PageTransactionOptions { toPageName = n, userData = n.ToLower() });
        to("P1");
        to("P2");
        var p2 = scene.GetPage("P2");
        // P1 is already shown, so going back to it logs no shown entry; P2 only loses focus.
        to("P1");
        // Removing P2, which is not on top, hides it, drops it from the scene and deactivates it,
        // while P1 keeps focus.
        scene.RemovePageAsync("P2");
        Assert.Null(scene.GetPage("P2"));
        Assert.False(p2.activeSelf);
        // When P3 finishes entering, a ToPageAsync to P2 starts from inside the callback; the log
        // shows P2's entry right after P3 post.
        PageProbe.onPost = n => { if (n == "P3") to("P2"); };
        to("P3");
        PageProbe.onPost = null;
        // The removed P2 object is brought back rather than rebuilt, and the root holds exactly
        // three pages.
        Assert.Same(p2, scene.GetPage("P2"));
        Assert.Equal(3, root.transform.childCount);
        // Back re-shows P3 without a pre entry and hides P2 after focus moves. BackUntil then does
        // the same down to P1.
        scene.BackAsync();
        scene.BackUntilAsync("P1");
        to("P2");
        // Removing the top page P2 returns focus to P1, but unlike Back this logs no P1 post.
        scene.RemovePageAsync("P2");
        Assert.Equal(string.Join(",", "P1 pre p1,P1 BeforeShow,P1 shown,P1 focus,P1 post", "P2 pre p2,P2 BeforeShow,P2 shown,P1 blur,P2 focus,P2 post",
            "P1 pre p1,P1 BeforeShow,P2 blur,P1 focus,P1 post", "P2 hidden", "P3 pre p3,P3 BeforeShow,P3 shown,P1 blur,P3 focus,P3 post",
            "P2 pre p2,P2 BeforeShow,P2 shown,P3 blur,P2 focus,P2 post", "P3 BeforeShow,P2 blur,P3 focus,P2 hidden,P3 post", "P1 BeforeShow,P3 blur,P1 focus,P3 hidden,P1 post",
            "P2 pre p2,P2 BeforeShow,P2 shown,P1 blur,P2 focus,P2 post", "P1 BeforeShow,P2 blur,P1 focus,P2 hidden"), string.Join(",", PageProbe.log));
    }

    /// <summary>Tasks activate once their prerequisites end and their states hold; closes pass down the close tree; ended tasks never activate.</summary>
    [Fact]
    public void Taskit_ActivationAndClosing()
    {
        var sys = new TaskSystem();
        var dependencies = new TaskDependencisTrigger(sys);
        var states = new TaskStateTrigger();
        sys.AddTrigger(dependencies);
        sys.AddTrigger(states);
        var closer = new TaskCloseTree(sys);
        // Task 2 needs task 1 completed and states A and B active; completing task 2 closes task
        // 3.
        dependencies.ConfigDependencies(2, 1);
        states.ConfigRequireStates(2, new[] { "A", "B" });
        closer.AddCloseBy(3, 2);
        closer.StartListen();
        var active = new List<int>();
        sys.eventbus.On(TaskEventType.Active, e => active.Add(e.taskID));
        // Closing task 4 before it is listened to keeps it from ever activating.
        sys.CloseTask(4);
        foreach (var id in new[] { 1, 2, 3, 4 })
        {
            sys.Listen(id);
        }
        // Tasks 1 and 3 have no activation conditions and activate as soon as they are listened
        // to; task 2 waits for task 1.
        Assert.Equal(new[] { 1, 3 }, active);
        states.SetStateActive("A", true);
        states.SetStateActive("B", true);
        // Both states hold, but task 1 is not completed, so task 2 keeps Listening.
        Assert.Equal(TaskStatus.Listening, sys.GetTaskStatus(2));
        sys.CompleteTask(1);
        // Completing task 1 activates task 2.
        Assert.Equal(new[] { 1, 3, 2 }, active);
        // Dropping state A after task 2 is active does not undo its activation.
        states.SetStateActive("A", false);
        sys.CompleteTask(2);
        // Task 3 was already closed when task 2 completed, so completing it changes nothing.
        sys.CompleteTask(3);
        Assert.Equal((TaskStatus.Completed, TaskStatus.Closed, TaskStatus.Closed), (sys.GetTaskStatus(2), sys.GetTaskStatus(3), sys.GetTaskStatus(4)));
        Assert.Equal(new[] { 1, 3, 2 }, active);
    }

    /// <summary>An AdvancedEventRegister runs its persisted calls before its runtime listeners, and skips them when a persisted call fails; arguments keep their values through serialization.</summary>
    [Fact]
    public void CynoVik_AdvancedEventRegister()
    {
        InProcess.Fresh();
        var target = new GameObject("target");
        // A persisted call of SetActive on target with one bool parameter and no value set; the
        // first assert shows it arrives as false.
        var call = new FunctionPersistent();
        InProcess.Set(call, "_target", target);
        InProcess.Set(call, "_funcName", "SetActive");
        InProcess.Set(call, "_paramsPersistent", new List<FuncParamPersistent> { new FuncParamPersistent { type = typeof(bool) } });
        var group = new FunctionGroupPersistent();
        group.Add(call);
        var register = new AdvancedEventRegister();
        InProcess.Set(register, "_persistentCalls", group);
        var seen = new List<bool>();
        // The runtime listener records whether target is active when it runs, which shows the
        // persisted call ran first.
        register.AddListener(() => seen.Add(target.activeSelf));
        register.Invoke();
        Assert.Equal(new[] { false }, seen);
        // Pointing the call at a missing method, with _paramsRaw null, makes Invoke throw before
        // the runtime listener runs again, so seen keeps one entry.
        InProcess.Set(call, "_funcName", "NoSuchMethod");
        InProcess.Set(call, "_paramsRaw", null);
        Assert.ThrowsAny<Exception>(() => register.Invoke());
        Assert.Single(seen);
        var number = new FuncParamPersistent { type = typeof(float), value = 1.2345678f };
        var reference = new FuncParamPersistent { type = typeof(UnityEngine.Object), value = target };
        var culture = CultureInfo.CurrentCulture;
        // Serializes under de-DE, which writes a comma as the decimal mark, then reads back under
        // the old culture. This shows the stored float does not depend on the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { number.OnBeforeSerialize(); reference.OnBeforeSerialize(); }
        finally { CultureInfo.CurrentCulture = culture; }
        number.OnAfterDeserialize();
        reference.OnAfterDeserialize();
        // A UnityEngine.Object argument comes back as the same object.
        Assert.Equal((1.2345678f, target), (number.value, reference.value));
    }

    /// <summary>GDT ids: test ids in test mode; otherwise the platform's ids by placement, none for unknown ones, which the banner adapter reports.</summary>
    [Fact]
    public void GDTSetting_TestAndPlatformIds()
    {
        // In test mode every placement, even an unknown one, gets the test ids.
        InProcess.Fresh();
        var setting = GDTSetting.Instance;
        Assert.Equal("4080052898050840", GDTSetting.GetBannerPosId("Nope"));
        Assert.Equal("6040295592058680", GDTSetting.GetRewardVideoPosId("Nope"));
        // GDTSetting.Instance is shared, so test mode is switched back on in finally, even when an
        // assert fails.
        try
        {
            InProcess.Set(setting, "_testMode", false);
            Assert.Equal("1101152570", GDTSetting.appId);
            Assert.Equal("4080052898050840", GDTSetting.GetBannerPosId("Banner"));
            Assert.Equal("6040295592058680", GDTSetting.GetRewardVideoPosId("WatchAnswer"));
            // Outside test mode an unknown placement gives null. The placement Banner has a banner
            // id but no reward-video id.
            Assert.Null(GDTSetting.GetBannerPosId("Nope"));
            Assert.Null(GDTSetting.GetRewardVideoPosId("Banner"));
            string err = null;
            // The banner adapter reports a missing id through its error callback with this
            // message.
            new GDTBannerAdapter().Load("Nope", e => err = e);
            Assert.Equal("Can not find posId for placement = Nope", err);
        }
        finally
        {
            InProcess.Set(setting, "_testMode", true);
        }
    }
}
