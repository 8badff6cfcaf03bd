/*
 * Serves stored level solutions from a JSON asset that Load reads once; Load must run before any
 * lookup. The JSON is keyed by set name, then by the level's ID as a string. Each entry is an
 * array: element 0 is a base64 step string and element 1 is a score. GetAnswer decodes the steps
 * into a ReplayManager.Replay, GetAnswerScore reads only the score, and DecodeSteps unpacks the
 * two-byte step records.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Unity.XAssets;
using System.IO;
using System;

/// <summary>
/// 这个类讲关卡的答案返回给外部使用
/// </summary>
public class LevelAnswers 
{
    /// <summary>
    /// A read-only holder for the steps, score and level it was built with.
    /// </summary>
    public class Answer
    {
        private AppConfig.LevelIdentifier _levelIdentifier;
        private List<Step>                _steps;
        private int                       _score;

        public Answer(List<Step> steps, int score, AppConfig.LevelIdentifier levelIdentifier)
        {
            _steps = steps;
            _score = score;
            _levelIdentifier = levelIdentifier;
        }

        public AppConfig.LevelIdentifier levelIdentifier
        {
            get { return _levelIdentifier; }
        }
        
        public int score
        {
            get { return _score; }
        }
        
        public List<Step> steps
        {
            get { return _steps; }
        }
    }

    public enum StepType
    {
        Walk, //向某个方向走一步
        Move, //移动一个箱子
    }



    public struct Step
    {
        public StepType stepType;
        public int      gridIndex;
    }


    private static JsonData _answerData;
    public static void Load()
    {
        {
            var textAsset = XAssets.Load<TextAsset>("Assets/Game/Configs/sokoban_answer.json");
            _answerData = JsonMapper.ToObject(textAsset.text);
        }
    }
    /// <summary>
    /// 通过传入的关卡标识，获取这个关卡的执行路线
    /// </summary>
    /// <param name="levelIdentifier"></param>
    /// <returns></returns>
    private static JsonData GetAnswerJsonData(AppConfig.LevelIdentifier levelIdentifier)
    {
        // Returns null if either the set key or the level ID key is missing; the inner key is the
        // LevelOrders ID, not the level index.
        if (_answerData.Keys.Contains(levelIdentifier.levelSet))
        {
            var levelsData = _answerData[levelIdentifier.levelSet];
            var levelID = LevelOrders.GetLevelID(levelIdentifier.levelSet, levelIdentifier.levelIndex);
            if (levelsData.Keys.Contains(levelID.ToString()))
            {
                return levelsData[levelID.ToString()];
            }
        }

        return null;
    }

    public static ReplayManager.Replay GetAnswer(AppConfig.LevelIdentifier levelIdentifier)
    {
        var levelAnswerData = GetAnswerJsonData(levelIdentifier);
        if (levelAnswerData != null)
        {
            var base64String = (string) levelAnswerData[0];
            var score        = (int) levelAnswerData[1];
            var steps = DecodeSteps(base64String);
            // The score passed to the replay comes straight from element 1 of the entry.
            return new ReplayManager.Replay(steps, score, levelIdentifier);
        }

        return null;
    }

    public static int GetAnswerScore(AppConfig.LevelIdentifier levelIdentifier)
    {
        var levelAnswerData = GetAnswerJsonData(levelIdentifier);
        if (levelAnswerData != null)
        {
            return (int) levelAnswerData[1];
        }

        // A level without an answer scores 0.
        return 0;
    }

    /// <summary>
    /// Each step is two bytes, high byte first. The low 10 bits hold the grid index (0..1023), bits
    /// 10-11 hold the StepType, and bits 12-15 are dropped. For example, bytes 0x04 0x05 make
    /// 0x0405: grid index 5, type 1 (Move). An odd trailing byte is ignored because stepCount
    /// rounds down.
    /// </summary>
    public static List<Step> DecodeSteps(string stepBase64)
    {
        var bytes = Convert.FromBase64String(stepBase64);
        var reader = new BinaryReader(new MemoryStream(bytes));
        int stepCount = bytes.Length / 2;
        var steps = new List<Step>();
        for (int i = 0; i < stepCount; ++i)
        {
            var b1 = reader.ReadByte();
            var b2 = reader.ReadByte();
            var data = (b1 << 8) | b2;

            int   gridIndex = data & 0x3ff;
            var   stepType = (StepType)((data & 0xc00) >> 10);
            steps.Add(new Step() {stepType = stepType, gridIndex = gridIndex});
        }

        return steps;
    }
}
