/*
 * Runs the tutorial as a set of tasks. A fixed table of steps becomes task dependencies, required
 * UI states and close-by links. When a task turns active, the tutorial page opens with that step's
 * text, highlighted objects and cut-outs. Hiding the page completes the task and records the ids
 * of steps marked save. Those ids are written as JSON to PlayerPrefs on pause or quit, and closed
 * again at the next Initialize. Initialize fills the table with Dictionary.Add, so it can run only
 * once per process.
 */
using LitJson;
using MS.Taskit;
using System.Collections.Generic;
using UnityEngine;
using XLocalize;
using XUI;

public class TutorialController
{
    public enum StepOperationType
    {
        Base,
        SelectChapter,
        SelectLevel,
        IntroRule,
        TapBox
    }

    /// <summary>
    /// One tutorial step. preId names the step that must finish first, closeBy lists the step ids
    /// it is linked to for closing, requireState holds the UI state ids passed to the state
    /// trigger, and operationIdList holds indexes parsed as integers.
    /// </summary>
    public class TutorialStepConfig
    {
        public int id;
        public int preId;
        public int[] closeBy;
        public string[] requireState;
        public string contentTextKey;
        public PageTutorial.GuideRolePosition rolePos;
        public StepOperationType operation;
        public string[] operationIdList;
        public bool save;
        public bool tapToHide = true;
        public bool showHand = true;
    }

    /// <summary>
    /// Shared between Initialize, which registers it with the task system, and SetStateActive,
    /// which reports UI state changes to it.
    /// </summary>
    static TaskStateTrigger stateTrigger = new TaskStateTrigger();
    static Dictionary<int, TutorialStepConfig> _steps = new Dictionary<int, TutorialStepConfig>();
    /// <summary>
    /// Ids of finished steps marked save; they are loaded from PlayerPrefs and closed at startup so
    /// those steps do not replay.
    /// </summary>
    static HashSet<int> _saveCompleteTaskIds = new HashSet<int>();


    static void InitializeSteps()
    {
        _steps.Add(1, new TutorialStepConfig
        {
            id = 1,
            preId = -1,
            closeBy = new int[] { 3 },
            requireState = new string[] { "PageChapter" },
            contentTextKey = "tu_intro",
            rolePos = PageTutorial.GuideRolePosition.RightBottom
        });
        _steps.Add(2, new TutorialStepConfig
        {

            id = 2,
            preId = 1,
            closeBy = new int[] { 3 },
            requireState = new string[] { "PageChapter" },
            contentTextKey = "tu_tap_chapter",
            operation = StepOperationType.SelectChapter,
            operationIdList = new string[] { "0" },//select first chapter
            tapToHide = false,
            rolePos = PageTutorial.GuideRolePosition.RightBottom,
        });
        // Step 3 is the saved step of the chapter flow, and steps 1 and 2 are linked to it through
        // closeBy.
        _steps.Add(3, new TutorialStepConfig
        {
            save = true,
            id = 3,
            preId = 2,
            requireState = new string[] { "PageLevel" },
            contentTextKey = "tu_tap_level",
            operation = StepOperationType.SelectLevel,
            operationIdList = new string[] { "0" },//select first level
            tapToHide = false,
            rolePos = PageTutorial.GuideRolePosition.RightBottom,
        });
        // Step 4 has no preId, so it keeps the default 0 and gets no dependency; besides its
        // close-by link, only its two required states gate it.
        _steps.Add(4, new TutorialStepConfig
        {

            id = 4,
            closeBy = new int[] { 5 },
            operation = StepOperationType.IntroRule,
            requireState = new string[] { "Level_0_0" ,"GamePlaying"},
            contentTextKey = "tu_game_rule",
            tapToHide = true,
            rolePos = PageTutorial.GuideRolePosition.RightBottom,
        });

        _steps.Add(5, new TutorialStepConfig
        {
            id = 5,
            preId = 4,
            save = true,
            requireState = new string[] { "Level_0_0", "GamePlaying" },
            contentTextKey = "tu_tap_box",
            operation = StepOperationType.TapBox,
            operationIdList = new string[] { "7" },
            tapToHide = false,
            rolePos = PageTutorial.GuideRolePosition.RightBottom,
        });
    }

    public static void Initialize()
    {

        // Load runs first so the saved ids are ready for the CloseTask loop further down.
        Load();
        InitializeSteps();
        TaskSystem taskSystem = new TaskSystem();

        TaskDependencisTrigger dependencyTrigger = new TaskDependencisTrigger(taskSystem);
        taskSystem.AddTrigger(dependencyTrigger);

        //add all triggers
        taskSystem.AddTrigger(stateTrigger);

        TaskCloseTree taskCloser = new TaskCloseTree(taskSystem);


        foreach (var cfg in _steps)
        {
            var id = cfg.Key;
            var v = cfg.Value;

            // A preId of -1 and the default 0 both fail this test, and both mean the step has no
            // prerequisite.
            if (v.preId > 0)
            {
                dependencyTrigger.ConfigDependencies(id, v.preId);
            }
            if (v.requireState != null)
            {
                stateTrigger.ConfigRequireStates(id, v.requireState);
            }

            if (v.closeBy != null)
            {
                foreach (var closeId in v.closeBy)
                    taskCloser.AddCloseBy(id, closeId);
            }
        }

        // Listening starts before the saved ids are closed, so closing a saved step also reaches
        // the steps linked to it through closeBy.
        taskCloser.StartListen();

        foreach (var taskId in _saveCompleteTaskIds)
        {
            taskSystem.CloseTask(taskId);
        }

        // The handler is added only after the saved steps are closed, and before any task is
        // listened to.
        taskSystem.eventbus.On(TaskEventType.Active, OnTaskActive);

        foreach (var cfg in _steps)
        {
            // Only steps still in Listening status are started; saved steps closed above are
            // skipped.
            if (taskSystem.GetTaskStatus(cfg.Key) == TaskStatus.Listening)
                taskSystem.Listen(cfg.Key);
        }



        // Progress is written only on pause or quit, so a crash in between loses completions
        // recorded by onHide.
        MS.CommonUtils.AppStates.onPause += (bool paused) =>
        {
            if (paused)
            {
                Save();
            }
        };
        Application.quitting += () => { Save(); };
    }

    public static void SetStateActive(string stateId, bool active)
    {
        stateTrigger.SetStateActive(stateId, active);
    }

    static void OnTaskActive(TaskEvent evt)
    {
        var taskId = evt.taskID;

        // Tasks are configured only from _steps, so every active id has an entry in the table.
        var cfg = _steps[taskId];

        PageTutorial.EnterData enterData = new PageTutorial.EnterData();
        if (cfg.contentTextKey != null)
        {
            enterData.text = Localize.GetValue(cfg.contentTextKey);
        }
        enterData.rolePosition = cfg.rolePos;
        // Completion happens only when the tutorial page hides, not when the operation is shown.
        // The id is recorded in memory and persisted at the next Save.
        enterData.onHide = () =>
        {
            evt.system.CompleteTask(taskId);
            if (cfg.save && !_saveCompleteTaskIds.Contains(taskId))
            {
                _saveCompleteTaskIds.Add(taskId);
            }
        };

        enterData.tapToHide = cfg.tapToHide;

        UIScene uiscene = UISceneManager.top;

        if (cfg.operation == StepOperationType.SelectChapter)
        {
            // Parses the first entry, so "0" selects index 0, the first chapter entry on
            // PageChapter.
            var id = int.Parse(cfg.operationIdList[0]);
            var entry = uiscene.GetPage("PageChapter").GetComponent<PageChapter>().GetEntry(id);

            enterData.pickUpGameObjects = new GameObject[] { entry.gameObject };
        }
        else if (cfg.operation == StepOperationType.SelectLevel)
        {
            var id = int.Parse(cfg.operationIdList[0]);

            var entry = uiscene.GetPage("PageLevel").GetComponent<PageLevel>().GetEntry(id);

            enterData.pickUpGameObjects = new GameObject[] { entry.gameObject };
            enterData.dummyLeavedForPickUps = true;
        }
        else if (cfg.operation == StepOperationType.TapBox)
        {
            // Highlights the box at grid cell (2, 1) with a 100 by 100 cut-out that uses the box's
            // own sprite and world position.
            Box box = uiscene.GetPage("PageGame").GetComponent<PageGame>().stage.PickBox(new Vector2Int(2, 1));

            enterData.culls = new PageTutorial.Cull[]
            {
                new PageTutorial.Cull
                {
                    sprite = box.spriteRenderer.sprite,
                    position = box.transform.position,
                    size = new Vector2(100, 100)
                }
            };
        }
        else if (cfg.operation == StepOperationType.IntroRule)
        {
            var pos = uiscene.GetPage("PageGame").GetComponent<PageGame>().stage.center;

            enterData.culls = new PageTutorial.Cull[]
            {
                new PageTutorial.Cull
                {
                    // Instantiates a frame prefab at the stage centre, with passTouch false so the
                    // cut-out does not pass touches through.
                    gameObject = ResManager.LoadInstantiatePrefab("CullFrame.prefab"),
                    position = pos,
                    passTouch =false
                }
            };
        }

        // The page reads enterData from userData to set its text, highlights and hide callback.
        uiscene.ToPageAsync(new PageTransactionOptions() { toPageName = "PageTutorial", userData = enterData });
    }

    /// <summary>
    /// Records the id once, like onHide, but writes to PlayerPrefs at once instead of waiting for
    /// pause or quit.
    /// </summary>
    static void PersistComplete(int taskId)
    {
        if (!_saveCompleteTaskIds.Contains(taskId))
        {
            _saveCompleteTaskIds.Add(taskId);
        }
        Save();
    }

    public static void Save()
    {
        // The set is copied into a List for serialization, giving JSON such as "[3,5]".
        var str = JsonMapper.ToJson(new List<int>(_saveCompleteTaskIds));
        PlayerPrefs.SetString("tu_completed", str);
    }

    static void Load()
    {
        _saveCompleteTaskIds.Clear();
        // When no key is saved, GetString returns the default and the set stays empty, so every
        // step can run.
        var str = PlayerPrefs.GetString("tu_completed", "");

        if (string.IsNullOrEmpty(str)) return;
        // Malformed JSON throws before the loop; the exception is logged and the set is left
        // empty.
        try
        {
            var completed = JsonMapper.ToObject<List<int>>(str);
            foreach (var id in completed)
            {
                _saveCompleteTaskIds.Add(id);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
