/*
 * Records the player's moves in a level, saves them as a replay file and loads them back for
 * playback. A Recoder packs each step into a 16-bit value. SaveRecord writes the recorder's JSON
 * (base64 steps, score, set and level) to a per-level file in persistent storage. LoadReplay reads
 * that file, checks that it belongs to the requested level, and decodes the steps through
 * LevelAnswers into a Replay, which hands them out in order.
 */
using LitJson;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// 每局游戏的框体， 
/// </summary>
public class ReplayManager {
    #region 记录

    public class Recoder {
        List<short> _buffer = new List<short>();
        int _score;

        AppConfig.LevelIdentifier _levelIdentifier;

        public Recoder(AppConfig.LevelIdentifier levelIdentifier) {
            _levelIdentifier = levelIdentifier;
        }

        public void AddStep (LevelAnswers.StepType stepType, int tileIndex) {
            // Puts the step type in the bits from bit 10 up and the tile in the low 10 bits, so
            // tileIndex must be below 1024; type 1 with tile 5 gives 1029.
            int step = (((byte)stepType) << 10) | tileIndex;
            _buffer.Add((short)step);
        }

        public void SetScore (int score) {
            _score = score;
        }

        /// <summary>
        /// Removes the most recent step, as for an undo; the buffer must not be empty.
        /// </summary>
        public void Pop () {
            _buffer.RemoveAt(_buffer.Count - 1);
        }

        public AppConfig.LevelIdentifier levelIdentifier {
            get { return _levelIdentifier; }
        }

        // {
        //      "score": 10,
        //      "step": "",
        //      "set" : "default",
        //      "level" : "1"
        // }

        public string SerializeToJson() {
            // Each step becomes two bytes, high byte first, so 1029 (0x0405) is written as 0x04
            // then 0x05; the filled array is then base64 encoded.
            var byteBuf = new byte[_buffer.Count * 2];
            var stream = new MemoryStream(byteBuf);
            var binWriter = new BinaryWriter(stream);
            foreach (var step in _buffer) {
                binWriter.Write((byte)(step >> 8));
                binWriter.Write((byte)(step));
            }

            var base64Step = Convert.ToBase64String(byteBuf);
            Debug.Log(base64Step);

            var ret = new JsonData() {
                ["step"] = base64Step,
                ["score"] = _score,
                ["set"] = _levelIdentifier.levelSet,
                ["level"] = _levelIdentifier.levelID,
            };

            return ret.ToJson();
        }
    }

    public static Recoder CreateRecorder (AppConfig.LevelIdentifier levelIdentifier) {
        return new Recoder(levelIdentifier);
    }
    #endregion

    #region 播放

    public class Replay {
        AppConfig.LevelIdentifier _levelIdentifier;
        List<LevelAnswers.Step> _steps;
        int _score;
        int _stepIndex;

        public Replay(List<LevelAnswers.Step> steps, int score, AppConfig.LevelIdentifier levelIdentifier) {
            _steps = steps;
            _score = score;
            _levelIdentifier = levelIdentifier;
        }

        public AppConfig.LevelIdentifier levelIdentifier {
            get { return _levelIdentifier; }
        }

        public int stepCount {
            get { return _steps.Count; }
        }

        public int score {
            get { return _score; }
        }

        public LevelAnswers.Step GetStep (int index) {
            return _steps[index];
        }

        /// <summary>
        /// Reads steps in order from the start and returns null once all have been read; GetStep
        /// gives indexed access without moving this position.
        /// </summary>
        public LevelAnswers.Step? ReadStep () {
            if (_stepIndex >= stepCount) return null;
            var ret = _steps[_stepIndex];
            _stepIndex++;
            return ret;
        }
    }

    /// <summary>
    /// One file per level, named from the set and level ID, so a new save replaces the earlier
    /// replay for that level.
    /// </summary>
    static string GetPath (AppConfig.LevelIdentifier levelIdentifier) {
        var persisPath = Application.persistentDataPath;
        return persisPath + "/" + levelIdentifier.levelSet + "-" + levelIdentifier.levelID;
    }

    public static void SaveRecord(Recoder recoder) {
        var json = recoder.SerializeToJson();
        var path = GetPath(recoder.levelIdentifier);
        try {
            // A write failure is logged and not rethrown.
            File.WriteAllText(path, json);
            Debug.Log(json);
        } catch (Exception ex){
            Debug.LogException(ex);
        }
    }

    public static bool ExistReplay (AppConfig.LevelIdentifier levelIdentifier) {
        var path = GetPath(levelIdentifier);
        return File.Exists(path);
    }

    public static Replay LoadReplay(AppConfig.LevelIdentifier levelIdentifier) {
        var path = GetPath(levelIdentifier);
        if (!File.Exists(path)) return null;

        var jsonData = JsonMapper.ToObject(File.ReadAllText(path));
        string base64Steps = (string)jsonData["step"];
        int score = (int)jsonData["score"];
        string set = (string)jsonData["set"];
        int level = (int)jsonData["level"];

        // Rejects a file whose stored set or level differs from the requested one.
        if (set != levelIdentifier.levelSet || level != levelIdentifier.levelID) {
            Debug.LogErrorFormat("Replay Data mismatch!! {0}", levelIdentifier);
            return null;
        }

        var steps = LevelAnswers.DecodeSteps(base64Steps);
        return new Replay(steps, score, levelIdentifier);
    }

    #endregion
}
