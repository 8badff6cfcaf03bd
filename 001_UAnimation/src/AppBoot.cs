/*
 * Starts the game in two parts. Boot runs from Unity's load hook and sets up logging from the
 * build config, error reporting to Unity Analytics and Umeng, localization, the sound mute flag,
 * red-dot markers and the tutorial. Awake on the boot object then switches to MainScene. In
 * AssetBundle simulate mode it first builds the "Game" bundle group and reloads its dirty bundles,
 * and only after that promise resolves does it load localized strings, level orders and level
 * answers. In Editor simulate mode Boot loads those tables directly. Each switch to MainScene also
 * schedules the daily wheel notification.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Unity.XAssets;
using XLocalize;
using XAudios;
using XRedDot;
using XAds.Mediation;
using System.Collections.Generic;
using MS.ULog;

public class AppBoot : MonoBehaviour
{
    /// <summary>
    /// Both Chinese variants map onto plain Chinese, so they share one string table. Any language
    /// not listed here passes through unchanged.
    /// </summary>
    static Dictionary<SystemLanguage, SystemLanguage> _languageRedir = new Dictionary<SystemLanguage, SystemLanguage>()
    {
        { SystemLanguage.ChineseSimplified, SystemLanguage.Chinese },
        { SystemLanguage.ChineseTraditional, SystemLanguage.Chinese },
    };

    void Awake()
    {
        // if use assetbundle in editor, load them first.
        if (XAssetsSetting.simulateMode == AssetSimulateMode.AssetBundle)
        {
            // The tables are loaded inside the callback so they are read only after the bundles
            // are built and reloaded.
            LoadAssetBundles().Then(_ =>
            {
                LoadAssets();
                ToMainScene();
                return null;
            });
        }
        else
        {
            ToMainScene();
        }
    }

    /// <summary>
    /// LoadSceneMode.Single closes every open scene. After that the wheel reminder is scheduled.
    /// </summary>
    static void ToMainScene()
    {
        SceneManager.LoadScene("MainScene", LoadSceneMode.Single);

        GameNotifications.AddWheelNotification();
    }

    static MS.Task.Promise LoadAssetBundles()
    {
        // Build runs first, and the reload is chained after it, so dirty bundles are reloaded only
        // once the group has finished building.
        var group = XAssets.CreateGroup("Game");
        return group.Build()
            .Then(_ =>
            {
                return group.ReloadAllDirtyBundles();
            });
    }

    static void LoadAssets()
    {
        Localize.Load();
        LevelOrders.Load();
        LevelAnswers.Load();
    }

    static void ConfigLocalization()
    {
        // For example, a device set to ChineseTraditional becomes Chinese, so mainLanguage is
        // "Chinese". English is used as the fallback.
        SystemLanguage language = Application.systemLanguage;
        if (_languageRedir.ContainsKey(language))
        {
            language = _languageRedir[language];
        }

        var config = new LocalizeConfig();
        config.mainLanguage = language.ToString();
        config.fallbackLanguages = new string[] { "English" };
        config.assetsDir = "Assets/Game/Arts/Strings";
        // Every string-table read goes through XAssets.Load as a TextAsset, using paths under
        // assetsDir.
        config.loader = path =>
        {
            return XAssets.Load<TextAsset>(path);
        };
        config.format = "csv";
        Localize.Config(config);
    }

    [RuntimeInitializeOnLoadMethod]
    static void Boot()
    {
        // This is a direct cast, so a property that is not a string throws here, while a null
        // property passes through to ULogSystem.
        string logConfigText = (string)Unity.PlayerBuilder.PlayerBuildConfig.GetProperty("logConfigFile");
        ULogSystem.Initialize(logConfigText);

        InitializeAnalytics();

        // Localization is configured before the Editor-mode LoadAssets call below, which includes
        // Localize.Load.
        ConfigLocalization();

        if (XAssetsSetting.simulateMode == AssetSimulateMode.Editor)
        {
            LoadAssets();
        }
        // The stored mute flag is applied to the player at startup. After that, SoundCtrl keeps
        // the two in step.
        SoundPlayer.muteAll = AppData.soundMute;

        InitializeRedDots();

        TutorialController.Initialize();
    }

    static void InitializeRedDots()
    {
        // The shop red dot is marked for each character that is not owned by default and whose
        // puzzle count has reached its maximum. Characters owned by default never get a shop dot.
        for (int i = 0; i < AppConfig.characterCount; ++i)
        {
            var chara = AppConfig.GetCharacterConfig(i);
            if (!chara.defaultOwned)
            {
                string name = chara.name;
                if (AppData.IsCharacterPuzzleReachMax(name))
                {
                    RedSystem.MarkDirty("CharaShop." + name);
                }

            }
        }

        if (AppData.todaySpinCount == 0)
        {
            RedSystem.MarkDirty("DailySpin");
        }

        Debug.Log(Application.persistentDataPath);
    }

    static void InitializeAnalytics()
    {
        // Only Error, Assert and Exception messages are forwarded; warnings and plain logs are
        // ignored. Each is sent as an "Error" event with its condition and stack trace to both
        // services. Two dictionaries are built because Unity Analytics takes object values and
        // Umeng takes string values.
        Application.logMessageReceived += (string condition, string stackTrace, LogType type) =>
        {
            if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception)
            {
                var eventName = "Error";

                var dict = new Dictionary<string, object>();
                dict.Add("condition", condition);
                dict.Add("stackTrace", stackTrace);
                Analytics.CustomEvent(eventName, dict);

                // umeng
                var umengDict = new Dictionary<string, string>();
                umengDict.Add("condition", condition);
                umengDict.Add("stackTrace", stackTrace);
                Umeng.Analytics.Event(eventName, umengDict);
            }
        };

        // The channel is a build variant and the app key is a build property. Both are read from
        // the player build config.
        var umengChannel = Unity.PlayerBuilder.PlayerBuildConfig.GetVariant("channel");
        Umeng.Analytics.StartWithAppKeyAndChannelId(Unity.PlayerBuilder.PlayerBuildConfig.GetProperty("umengId") as string, umengChannel);
    }
}
